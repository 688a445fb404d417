// Stand-in for the server that the phone bar logs into, which can't be had: its REST API of
// version 1 or 2 and its Socket.IO pushes, over HTTPS with a self-signed certificate made at the
// start, answering from data.json and changing that state in memory.
//
//   node stubs/server/server.js <port> <api version 1 or 2>
//
// POST /control/push/<user id>/<event> with a JSON body pushes that event and payload to the
// user's sockets, playing the rest of the server's part.
'use strict';
const fs = require('fs');
const https = require('https');
const path = require('path');
const querystring = require('querystring');
const selfsigned = require('selfsigned');
const socketio = require('socket.io');
const data = require('./data.json');

const port = parseInt(process.argv[2], 10);
const version = parseInt(process.argv[3], 10);
const channels = ['voice', 'mail', 'chat', 'fax', 'sms', 'openchannel'];

const pem = selfsigned.generate([{ name: 'commonName', value: 'localhost' }], {
  days: 30, keySize: 2048, algorithm: 'sha256',
  extensions: [{ name: 'subjectAltName', altNames: [{ type: 2, value: 'localhost' }] }],
});
// Written out for whoever needs to trust it, as the program checks the server's certificate.
fs.writeFileSync(path.join(__dirname, 'cert.pem'), pem.cert);

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

function findUser(id) {
  return data.users.find((u) => u.id === parseInt(id, 10));
}

function profile(user) {
  const copy = Object.assign({}, user);
  delete copy.password;
  delete copy.channels;
  return copy;
}

function pauseState(user) {
  const state = { id: user.id, pauseType: user.pauseType, online: user.online, loginInPause: user.loginInPause };
  channels.forEach((c) => { state[c + 'Pause'] = user[c + 'Pause']; });
  return state;
}

// The user named by the request's basic credentials, or undefined.
function credentialsUser(req) {
  const match = /^Basic (.+)$/.exec(req.headers.authorization || '');
  if (!match) return undefined;
  const text = Buffer.from(match[1], 'base64').toString();
  const colon = text.indexOf(':');
  return data.users.find((u) => u.name === text.slice(0, colon) && u.password === text.slice(colon + 1));
}

function rows(list) {
  return { rows: list, count: list.length };
}

function push(userId, event, payload) {
  [ioV1, ioV2].forEach((io) => io.to('user:' + userId).emit(event, payload));
}

// A pause pauses the user's own channels; unpause (type null) clears them all.
function setPause(user, type) {
  channels.forEach((c) => { user[c + 'Pause'] = type !== null && user.channels.includes(c); });
  user.pauseType = type;
  const state = pauseState(user);
  ioV2.to('user:' + user.id).emit('user:update', state);
  ioV1.to('user:' + user.id).emit('agent:save', state);
}

function userQueues(user, channel) {
  if (channel !== 'voice') return [];
  return data.queues.filter((q) => q.members.includes(user.id)).map((q) => ({ id: q.id, name: q.name, type: q.type }));
}

function queueCounters(queue) {
  const copy = Object.assign({}, queue);
  delete copy.members;
  return copy;
}

// Routes of both versions: [method, pattern, version or 0 for both, handler(match, body, query,
// res, caller)]. All but the logins, which check the name and password they are sent, need the
// basic credentials of a user.
const routes = [
  ['POST', /^\/api\/auth\/local$/, 2, (m, body, q, res) => login(body, res, (u) => ({ id: u.id, token: 'token-' + u.id }))],
  ['POST', /^\/auth\/local$/, 1, (m, body, q, res) => login(body, res, (u) => ({ userId: u.id, token: 'token-' + u.id }))],
  ['GET', /^\/api\/users\/(\d+)$/, 2, (m, body, q, res) => withUser(m[1], res, (u) => {
    const full = profile(u);
    if (!q.fields) return send(res, 200, full);
    const picked = {};
    q.fields.split(',').filter((f) => f in full).forEach((f) => { picked[f] = full[f]; });
    send(res, 200, picked);
  })],
  ['GET', /^\/api\/agents\/(\d+)$/, 1, (m, body, q, res) => withUser(m[1], res, (u) => send(res, 200, profile(u)))],
  ['POST', /^\/api\/users\/(\d+)\/login$/, 2, (m, body, q, res) => withUser(m[1], res, (u) => send(res, 200, pauseState(u)))],
  ['POST', /^\/api\/users\/(\d+)\/logout$/, 2, (m, body, q, res) => withUser(m[1], res, (u) => {
    u.online = false;
    send(res, 200, {});
  })],
  ['GET', /^\/auth\/local\/logout$/, 1, (m, body, q, res, caller) => {
    caller.online = false;
    send(res, 200, {});
  }],
  ['POST', /^\/api\/users\/(\d+)\/pause$/, 2, (m, body, q, res) => withUser(m[1], res, (u) => {
    setPause(u, body.type || 'DEFAULT PAUSE');
    send(res, 200, pauseState(u));
  })],
  ['POST', /^\/api\/users\/(\d+)\/unpause$/, 2, (m, body, q, res) => withUser(m[1], res, (u) => {
    setPause(u, null);
    send(res, 200, pauseState(u));
  })],
  ['POST', /^\/api\/actions\/pause$/, 1, (m, body, q, res) => withUser(body.agent, res, (u) => {
    setPause(u, body.type || 'DEFAULT PAUSE');
    send(res, 200, pauseState(u));
  })],
  ['POST', /^\/api\/actions\/unpause$/, 1, (m, body, q, res) => withUser(body.agent, res, (u) => {
    setPause(u, null);
    send(res, 200, pauseState(u));
  })],
  ['GET', /^\/api\/pauses$/, 0, (m, body, q, res) => send(res, 200, rows(data.pauses))],
  ['GET', /^\/api\/rpc\/agents$/, 0, (m, body, q, res) => send(res, 200, rows(data.agents))],
  ['GET', /^\/api\/rpc\/voice\/queues$/, 0, (m, body, q, res) => send(res, 200, rows(data.queues.map(queueCounters)))],
  ['GET', /^\/api\/users\/(\d+)\/queues$/, 0, (m, body, q, res) => withUser(m[1], res, (u) => send(res, 200, rows(userQueues(u, q.channel))))],
  ['GET', /^\/api\/voice\/queues\/(\d+)\/users$/, 0, (m, body, q, res) => {
    const queue = data.queues.find((x) => x.id === parseInt(m[1], 10));
    if (!queue) return send(res, 404, { message: 'Queue not found' });
    send(res, 200, rows(queue.members.map((id) => ({ id: id, name: findUser(id).name }))));
  }],
];

function login(body, res, reply) {
  const user = data.users.find((u) => u.name === body.name && u.password === body.password);
  if (!user) return send(res, 401, { message: 'Wrong user name or password' });
  user.online = true;
  send(res, 200, reply(user));
}

function withUser(id, res, fn) {
  const user = findUser(id);
  if (!user) return send(res, 404, { message: 'User not found' });
  fn(user);
}

function parseBody(req, text) {
  if (!text) return {};
  if ((req.headers['content-type'] || '').includes('json')) return JSON.parse(text);
  return querystring.parse(text);
}

// The WebSocket transport of the .NET Socket.IO client offers TLS 1.0 only.
const server = https.createServer({ key: pem.private, cert: pem.cert, minVersion: 'TLSv1', ciphers: 'DEFAULT:@SECLEVEL=0' }, (req, res) => {
  let text = '';
  req.on('data', (chunk) => { text += chunk; });
  req.on('end', () => {
    try {
      const url = new URL(req.url, 'https://localhost');
      const query = Object.fromEntries(url.searchParams);
      const body = parseBody(req, text);
      if (req.method === 'GET' && url.pathname === '/api/version') return send(res, 200, { phonebar: version });
      const control = /^\/control\/push\/(\d+)\/([^/]+)$/.exec(url.pathname);
      if (req.method === 'POST' && control) {
        push(control[1], decodeURIComponent(control[2]), body);
        return send(res, 200, {});
      }
      const route = routes.find((r) => r[0] === req.method && (r[2] === 0 || r[2] === version) && r[1].test(url.pathname));
      if (!route) return send(res, 404, { message: 'Not found' });
      const caller = credentialsUser(req);
      if (!caller && !/\/auth\/local$/.test(url.pathname)) return send(res, 401, { message: 'Unauthorized' });
      route[3](route[1].exec(url.pathname), body, query, res, caller);
    } catch (e) {
      send(res, 500, { message: e.message });
    }
  });
});

// Version 2 clients connect on the default path with ?id=, version 1 clients on /socket.io-client
// with ?userId=, and stay on polling: under Mono the client's upgrade probe can't be written. An
// event that a client emits goes back to that user's sockets.
function socketServer(path, userKey, transports) {
  const io = socketio(server, { path: path, transports: transports, destroyUpgrade: false });
  io.on('connection', (socket) => {
    const room = 'user:' + socket.handshake.query[userKey];
    socket.join(room);
    socket.use((packet, next) => {
      io.to(room).emit(...packet);
      next();
    });
    // Under Mono the client's WebSocket transport can't write while its read waits: a steady
    // no-op packet from here lets each read end, so that the client's writes go out.
    const tick = setInterval(() => {
      if (socket.conn.transport.name === 'websocket') socket.conn.sendPacket('noop');
    }, 20);
    socket.on('disconnect', () => clearInterval(tick));
  });
  return io;
}
const ioV2 = socketServer('/socket.io', 'id', ['websocket', 'polling']);
const ioV1 = socketServer('/socket.io-client', 'userId', ['polling']);

server.listen(port, '127.0.0.1', () => console.log('server stand-in, API version ' + version + ', on https://127.0.0.1:' + port));
