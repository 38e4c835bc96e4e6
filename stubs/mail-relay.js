// Stand-in for the hosted mail relay's SOAP web service: answers
// SendGuidAndMachineNameWithLocalTime on RELAY_PORT (reached as the HTTP proxy of the relay's
// address; an https address comes as CONNECT and is served over TLS with SMTP_TLS_CERT) and keeps
// each message it is given as a JSON file in RELAY_DIR, noting whether it came over TLS.
const fs = require('fs');
const path = require('path');
const http = require('http');
const https = require('https');

const dir = process.env.RELAY_DIR;
fs.mkdirSync(dir, { recursive: true });
const fields = ['guid', 'to', 'subject', 'body', 'userId', 'machineName', 'localTime'];
const unescape = s => s.replace(/&lt;/g, '<').replace(/&gt;/g, '>').replace(/&quot;/g, '"').replace(/&apos;/g, "'").replace(/&#x([0-9a-f]+);/gi, (m, h) => String.fromCharCode(parseInt(h, 16))).replace(/&#(\d+);/g, (m, d) => String.fromCharCode(d)).replace(/&amp;/g, '&');
let count = 0;

const answer = (req, res) => {
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    const body = Buffer.concat(chunks).toString('utf8');
    const call = /<SendGuidAndMachineNameWithLocalTime\b/.test(body);
    if (req.method !== 'POST' || !call) {
      res.writeHead(500, { 'Content-Type': 'text/plain' });
      return res.end('Unknown call');
    }
    const secure = !!req.socket.encrypted;
    const message = { url: secure ? `https://${req.headers.host}${req.url}` : req.url, secure };
    for (const name of fields) {
      const m = new RegExp(`<${name}>([\\s\\S]*?)</${name}>`).exec(body);
      message[name] = m ? unescape(m[1]) : null;
    }
    count += 1;
    fs.writeFileSync(path.join(dir, `${Date.now()}-${count}.json`), JSON.stringify(message, null, 1));
    res.writeHead(200, { 'Content-Type': 'text/xml; charset=utf-8' });
    res.end('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>'
      + '<SendGuidAndMachineNameWithLocalTimeResponse xmlns="http://mail-relay.example/" /></soap:Body></soap:Envelope>');
  });
};

const tls = https.createServer({ key: fs.readFileSync(process.env.SMTP_TLS_KEY), cert: fs.readFileSync(process.env.SMTP_TLS_CERT) }, answer);
http.createServer(answer).on('connect', (req, socket, head) => {
  socket.write('HTTP/1.1 200 Connection Established\r\n\r\n');
  if (head.length) socket.unshift(head);
  tls.emit('connection', socket);
}).listen(Number(process.env.RELAY_PORT), '127.0.0.1');
