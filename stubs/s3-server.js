// Stand-in for Amazon S3: npm's s3rver keeps the buckets in S3_DIR, behind a front on S3_PORT
// (reached as the S3 endpoint or as the HTTP proxy of the S3 host names) that decodes the SDK's
// aws-chunked uploads, which s3rver does not read, and aborts multipart uploads, which s3rver
// does not do, before handing each other request on.
const fs = require('fs');
const path = require('path');
const http = require('http');
const S3rver = require('s3rver');

const port = Number(process.env.S3_PORT);
const innerPort = port + 1;

// "<hex size>;chunk-signature=<sig>\r\n<data>\r\n" ... ending in a chunk of size 0.
function decodeChunked(body) {
  const parts = [];
  let at = 0;
  for (;;) {
    const lineEnd = body.indexOf('\r\n', at);
    const size = parseInt(body.toString('latin1', at, lineEnd).split(';')[0], 16);
    if (!size) return Buffer.concat(parts);
    parts.push(body.subarray(lineEnd + 2, lineEnd + 2 + size));
    at = lineEnd + 2 + size + 2;
  }
}

// s3rver keeps the parts of an upload in <bucket>/._S3rver_uploads/<upload id>.
function abortUpload(uploadId, res) {
  const dir = fs.readdirSync(process.env.S3_DIR)
    .map(bucket => path.join(process.env.S3_DIR, bucket, '._S3rver_uploads', path.basename(uploadId)))
    .find(x => fs.existsSync(x));
  if (!dir) {
    res.writeHead(404, { 'Content-Type': 'application/xml' });
    return res.end('<?xml version="1.0" encoding="UTF-8"?><Error><Code>NoSuchUpload</Code><Message>The specified upload does not exist.</Message></Error>');
  }
  fs.rmSync(dir, { recursive: true, force: true });
  res.writeHead(204);
  res.end();
}

new S3rver({ address: '127.0.0.1', port: innerPort, directory: process.env.S3_DIR, silent: true }).run().then(() => {
  http.createServer((req, res) => {
    const chunks = [];
    req.on('data', c => chunks.push(c));
    req.on('end', () => {
      const uploadId = new URL(req.url, 'http://host').searchParams.get('uploadId');
      if (req.method === 'DELETE' && uploadId) {
        return abortUpload(uploadId, res);
      }
      let body = Buffer.concat(chunks);
      const headers = Object.assign({}, req.headers);
      if ((headers['x-amz-content-sha256'] || '').startsWith('STREAMING-')) {
        body = decodeChunked(body);
        headers['x-amz-content-sha256'] = 'UNSIGNED-PAYLOAD';
        headers['content-encoding'] = (headers['content-encoding'] || '').split(',').map(x => x.trim()).filter(x => x && x !== 'aws-chunked').join(',');
        if (!headers['content-encoding']) delete headers['content-encoding'];
        delete headers['x-amz-decoded-content-length'];
      }
      if (req.method !== 'GET' && req.method !== 'HEAD') headers['content-length'] = body.length;
      const inner = http.request({ host: '127.0.0.1', port: innerPort, method: req.method, path: req.url, headers }, answer => {
        res.writeHead(answer.statusCode, answer.headers);
        answer.pipe(res);
      });
      inner.on('error', err => { res.writeHead(502); res.end(err.message); });
      inner.end(body);
    });
  }).listen(port, '127.0.0.1');
});
