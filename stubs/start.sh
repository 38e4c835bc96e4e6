#!/usr/bin/env bash
# Starts the stand-ins on 127.0.0.1 and exports the settings that point the tests and the example
# at them. Source it from the repository's root: . stubs/start.sh  (STANDIN_DIR names where they
# keep what they receive; a new temporary folder by default). STANDIN_PIDS lists what it started.
STANDIN_DIR=${STANDIN_DIR:-$(mktemp -d)}
export S3_PORT=4569 SMTP_PORT=2525 SMTPS_PORT=465 RELAY_PORT=8089 FTP_PORT=2121 FTP_PASV_MIN=2122 FTP_PASV_MAX=2140
export SMTP_USER=backup SMTP_PASSWORD=secret FTP_USER=backup FTP_PASSWORD=secret SMTP_REFUSE=refused1@example.test,refused2@example.test,refused3@example.test,refused4@example.test
export S3_DIR="$STANDIN_DIR/s3" SMTP_MAILDIR="$STANDIN_DIR/smtp" RELAY_DIR="$STANDIN_DIR/relay" DROPBOX_STANDIN_ROOT="$STANDIN_DIR/dropbox" FTP_DIR="$STANDIN_DIR/ftp"
export SMTP_TLS_KEY="$STANDIN_DIR/key.pem" SMTP_TLS_CERT="$STANDIN_DIR/cert.pem"
export AWS_ENDPOINT_URL_S3="http://127.0.0.1:$S3_PORT" S3_PROXY="http://127.0.0.1:$S3_PORT" RELAY_PROXY="http://127.0.0.1:$RELAY_PORT"
mkdir -p "$S3_DIR" "$DROPBOX_STANDIN_ROOT"
[ -f "$SMTP_TLS_CERT" ] || openssl req -x509 -newkey rsa:2048 -nodes -keyout "$SMTP_TLS_KEY" -out "$SMTP_TLS_CERT" -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost,DNS:mail-relay.example,IP:127.0.0.1 2>/dev/null
STANDIN_PIDS=()
node stubs/s3-server.js & STANDIN_PIDS+=($!)
node stubs/smtp-server.js & STANDIN_PIDS+=($!)
node stubs/mail-relay.js & STANDIN_PIDS+=($!)
node stubs/ftp-server.js & STANDIN_PIDS+=($!)
for port in $S3_PORT $SMTP_PORT $SMTPS_PORT $RELAY_PORT $FTP_PORT; do
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done
echo "stand-ins keep what they receive in $STANDIN_DIR"
