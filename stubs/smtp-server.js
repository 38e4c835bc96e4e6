// Stand-in for the user's SMTP server (npm's smtp-server does the work). Plain on SMTP_PORT
// (offering STARTTLS) and, where SMTPS_PORT is set, implicit TLS there; AUTH LOGIN for
// SMTP_USER / SMTP_PASSWORD; refuses the recipients listed in SMTP_REFUSE (comma-separated);
// keeps each message as a JSON file in SMTP_MAILDIR.
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');
const { SMTPConnection } = require('smtp-server/lib/smtp-connection.js');

// A client may say EHLO before it reads the greeting (Email.TestSMTP does): this stand-in greets
// at once instead of refusing such early talkers.
SMTPConnection.prototype.init = function () {
  this._setListeners(() => this.connectionReady());
};

const env = process.env;
const maildir = env.SMTP_MAILDIR;
const refused = (env.SMTP_REFUSE || '').split(',').map(x => x.trim().toLowerCase()).filter(Boolean);
const tls = env.SMTP_TLS_KEY ? { key: fs.readFileSync(env.SMTP_TLS_KEY), cert: fs.readFileSync(env.SMTP_TLS_CERT) } : {};
fs.mkdirSync(maildir, { recursive: true });
let count = 0;

function options(secure) {
  return Object.assign({
    secure,
    authMethods: ['LOGIN'],
    allowInsecureAuth: true,
    disableReverseLookup: true,
    onConnect(session, callback) {
      callback();
    },
    authOptional: true,
    onAuth(auth, session, callback) {
      if (auth.username === env.SMTP_USER && auth.password === env.SMTP_PASSWORD) {
        return callback(null, { user: auth.username });
      }
      return callback(new Error('Invalid username or password'));
    },
    onRcptTo(address, session, callback) {
      if (refused.includes(address.address.toLowerCase())) {
        const err = new Error('Recipient address rejected: ' + address.address);
        err.responseCode = 550;
        return callback(err);
      }
      return callback();
    },
    onData(stream, session, callback) {
      const chunks = [];
      stream.on('data', c => chunks.push(c));
      stream.on('end', () => {
        const message = {
          from: session.envelope.mailFrom.address,
          to: session.envelope.rcptTo.map(x => x.address),
          user: session.user || null,
          secure: session.secure,
          data: Buffer.concat(chunks).toString('utf8')
        };
        count += 1;
        fs.writeFileSync(path.join(maildir, `${Date.now()}-${count}.json`), JSON.stringify(message, null, 1));
        callback();
      });
    }
  }, tls);
}

function start(secure, port) {
  const server = new SMTPServer(options(secure));
  server.on('error', err => console.error('smtp stand-in:', err.message));
  server.listen(Number(port), '127.0.0.1');
}

start(false, env.SMTP_PORT);
if (env.SMTPS_PORT) {
  start(true, env.SMTPS_PORT);
}
