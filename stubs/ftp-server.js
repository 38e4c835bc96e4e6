// Stand-in for the user's FTP server (npm's ftp-srv does the work): on 127.0.0.1:FTP_PORT,
// passive ports FTP_PASV_MIN to FTP_PASV_MAX, one user FTP_USER / FTP_PASSWORD whose root is
// FTP_DIR; other logins are refused.
const fs = require('fs');
const FtpSrv = require('ftp-srv');

const env = process.env;
fs.mkdirSync(env.FTP_DIR, { recursive: true });
const server = new FtpSrv({
  url: 'ftp://127.0.0.1:' + env.FTP_PORT,
  pasv_url: '127.0.0.1',
  pasv_min: Number(env.FTP_PASV_MIN),
  pasv_max: Number(env.FTP_PASV_MAX),
  anonymous: false,
  log: require('bunyan').createLogger({ name: 'ftp-stand-in', level: 'fatal' })
});
server.on('login', ({ username, password }, resolve, reject) => {
  if (username === env.FTP_USER && password === env.FTP_PASSWORD) {
    return resolve({ root: env.FTP_DIR });
  }
  return reject(new Error('Login incorrect'));
});
server.listen();
