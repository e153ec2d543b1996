// Stand-in for the review-management API that ReviewTool calls (its staging address, http://localhost:3001):
// users with roles and passwords, tokens, sessions with items and statuses, all held in memory from a seed file,
// and the images uploaded with a review stored and served under /files/, beside the session files kept in files/
// (asset manifests, bundles in the engine stand-in's plain format, seeded feedback images). Node's own http only.
// Every reply is the envelope {"status":"<code>","result":{...}}; a bad password or token is HTTP 401.
// usage: node server.js [--seed FILE] [--port N]
const fs = require('fs');
const http = require('http');
const path = require('path');

const args = process.argv.slice(2);
const option = (name, value) => (args.indexOf(name) >= 0 ? args[args.indexOf(name) + 1] : value);
const seed = JSON.parse(fs.readFileSync(option('--seed', path.join(__dirname, 'seed.json')), 'utf8'));
const port = Number(option('--port', 3001));

const users = new Map(seed.users.map((u) => [u._id, u]));
const tokens = new Map(Object.entries(seed.tokens));
const sessions = seed.sessions;
const files = new Map();
let counter = 0;

const now = () => new Date().toISOString();
const userOut = (id, token) => {
    const u = users.get(id) || { _id: '', fullName: '', email: '', role: [] };
    return { _id: u._id, fullName: u.fullName, email: u.email, password: '', role: u.role, access_token: token || '' };
};
const statusOut = (s) => Object.assign({}, s, { creator: userOut(s.creator) });
const sessionOut = (s) => Object.assign({}, s, {
    creator: userOut(s.creator), artist: userOut(s.artist), reviewer: userOut(s.reviewer), approver: userOut(s.approver),
    sessionItems: s.sessionItems.map((i) => Object.assign({}, i, { status: i.status.map(statusOut) })),
});

const reply = (res, code, result) => {
    const body = JSON.stringify({ status: String(code), result });
    res.writeHead(code, { 'Content-Type': 'application/json', 'Content-Length': Buffer.byteLength(body) });
    res.end(body);
    return code;
};
const fail = (res, code, message) => reply(res, code, { message });
const bearer = (req) => (req.headers.authorization || '').replace(/^Bearer /, '');

function login(req, res, body) {
    const user = seed.users.find((u) => u.email === body.email && u.password === body.password);
    if (!user) return fail(res, 401, 'Invalid email or password');
    const token = 'tok-' + user._id + '-' + (++counter);
    tokens.set(token, user._id);
    return reply(res, 200, { user: userOut(user._id, token) });
}

function review(req, res, body, userId, siid) {
    const session = sessions.find((s) => s.sessionItems.some((i) => i._id === siid));
    if (!session) return fail(res, 404, 'No session item ' + siid);
    const item = session.sessionItems.find((i) => i._id === siid);
    const id = 'st' + (++counter);
    const stored = ((body.data && body.data.files) || []).map((f, n) => {
        const name = id + '-' + n + '.jpg';
        files.set(name, Buffer.from(f.dataUrl.substring(f.dataUrl.indexOf('base64,') + 7), 'base64'));
        return { fileName: f.fileName, fileType: f.fileType, filePath: '/files/' + name, dataUrl: '' };
    });
    const time = now();
    item.status.push({ _id: id, siid, creator: userId, comment: body.comment || '',
        data: { files: stored, camera: (body.data && body.data.camera) || { position: [], rotation: [] } },
        status: body.status, createdAt: time, updatedAt: time, closed: false });
    session.status = body.status;
    session.updatedAt = item.updatedAt = time;
    return reply(res, 200, { session: sessionOut(session) });
}

function edit(req, res, body) {
    const session = sessions.find((s) => s._id === body._id);
    if (!session) return fail(res, 404, 'No session ' + body._id);
    for (const role of ['approver', 'reviewer', 'artist']) {
        if (!(role in body)) continue;
        if (!users.has(body[role])) return fail(res, 404, 'No user ' + body[role]);
        session[role] = body[role];
    }
    session.updatedAt = now();
    return reply(res, 200, { session: sessionOut(session) });
}

function finish(req, res, body, userId, id) {
    const session = sessions.find((s) => s._id === id);
    if (!session) return fail(res, 404, 'No session ' + id);
    session.status = 'Closed';
    session.updatedAt = now();
    return reply(res, 200, {});
}

function file(req, res, body, userId, name, query) {
    if (!tokens.has(new URLSearchParams(query).get('token'))) return fail(res, 401, 'Invalid token');
    const stored = path.join(__dirname, 'files', name);
    const data = files.get(name) || (fs.existsSync(stored) && fs.readFileSync(stored));
    if (!data) return fail(res, 404, 'No file ' + name);
    const type = name.endsWith('.jpg') ? 'image/jpeg' : name.endsWith('.json') ? 'application/json' : 'application/octet-stream';
    res.writeHead(200, { 'Content-Type': type, 'Content-Length': data.length });
    res.end(data);
    return 200;
}

// [method, path, handler, needs a Bearer token]
const routes = [
    ['POST', /^\/api\/login$/, login, false],
    ['GET', /^\/api\/validatetoken$/, (req, res, body, userId) => reply(res, 200, { user: userOut(userId) }), true],
    ['GET', /^\/api\/users$/, (req, res) => reply(res, 200, { users: seed.users.map((u) => userOut(u._id)) }), true],
    ['GET', /^\/api\/sessions$/, (req, res) => reply(res, 200, { sessions: sessions.map(sessionOut) }), true],
    ['POST', /^\/api\/sessionitem\/review\/([^/]+)$/, review, true],
    ['POST', /^\/api\/session\/edit$/, edit, true],
    ['GET', /^\/api\/session\/finish\/([^/]+)$/, finish, true],
    ['GET', /^\/files\/([^/]+)$/, file, false],
];

const server = http.createServer((req, res) => {
    const chunks = [];
    req.on('data', (c) => chunks.push(c));
    req.on('end', () => {
        const [pathname, query] = req.url.split('?');
        const text = Buffer.concat(chunks).toString('utf8');
        let code;
        const route = routes.find((r) => r[0] === req.method && r[1].test(pathname));
        if (!route) code = fail(res, 404, 'No route ' + req.method + ' ' + pathname);
        else if (route[3] && !tokens.has(bearer(req))) code = fail(res, 401, 'Invalid token');
        else {
            let body;
            try { body = text ? JSON.parse(text) : {}; } catch (e) { body = null; }
            code = body === null ? fail(res, 400, 'Body is not JSON')
                : route[2](req, res, body, tokens.get(bearer(req)), ...pathname.match(route[1]).slice(1), query || '');
        }
        console.log(req.method, pathname, code);
    });
});
server.listen(port, '127.0.0.1', () => console.log('review-api: listening on http://127.0.0.1:' + port));
