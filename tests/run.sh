#!/usr/bin/env bash
# Installs what is needed, builds, starts the stand-ins and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v openssl >/dev/null || ! command -v node >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update
  apt-get install -y mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-web-services4.0-cil xvfb openssl nodejs npm
fi
(cd stubs && npm ci --no-audit --no-fund)
dotnet build Backend.slnx -c Release

work=$(mktemp -d)
pids=()
cleanup() { kill "${pids[@]}" 2>/dev/null || true; }
trap cleanup EXIT

openssl req -x509 -newkey rsa:2048 -nodes -keyout "$work/key.pem" -out "$work/cert.pem" -days 2 -subj /CN=localhost 2>/dev/null
export S3_PORT=4569 SMTP_PORT=2525 SMTPS_PORT=465 RELAY_PORT=8089
export SMTP_USER=backup SMTP_PASSWORD=secret SMTP_REFUSE=refused1@example.test,refused2@example.test,refused3@example.test,refused4@example.test
export SMTP_MAILDIR="$work/smtp" RELAY_DIR="$work/relay" SMTP_TLS_KEY="$work/key.pem" SMTP_TLS_CERT="$work/cert.pem"
export DROPBOX_STANDIN_ROOT="$work/dropbox"
export AWS_ENDPOINT_URL_S3="http://127.0.0.1:$S3_PORT" S3_PROXY="http://127.0.0.1:$S3_PORT" RELAY_PROXY="http://127.0.0.1:$RELAY_PORT"
S3_DIR="$work/s3" node stubs/s3-server.js & pids+=($!)
node stubs/smtp-server.js & pids+=($!)
node stubs/mail-relay.js & pids+=($!)
for port in $S3_PORT $SMTP_PORT $SMTPS_PORT $RELAY_PORT; do
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done

runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472)/xunit.console.exe
set +e
(cd "$work" && MONO_IOMAP=all xvfb-run -a mono "$runner" "$root/tests/BackEnd.Tests/bin/Release/BackEnd.Tests.dll" -parallel none -noshadow -xml "$work/results.xml" "$@")
code=$?
set -e
if [ -f "$work/results.xml" ]; then
  total=$(grep -o '<assembly [^>]*' "$work/results.xml" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
  failed=$(grep -o '<assembly [^>]*' "$work/results.xml" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
  echo "$total passed, $failed failed"
else
  echo "0 passed, 1 failed"
  code=1
fi
exit $code
