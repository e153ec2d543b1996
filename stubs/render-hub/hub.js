// Stand-in for the coordinating Socket.IO server of the RenderServer (localhost:3000, namespace "/"): asks the
// connected render server for its process index and status, and once it reports serverReady true sends the
// render requests named on the command line (JSON files holding a request or an array of them, or inline JSON),
// printing every reply as one line of JSON values. Exits 0 once every request is answered and the render
// server has disconnected, 1 after --timeout seconds (default 120).
// usage: node hub.js [--timeout S] [REQUEST.json | '{"bikeid":...}' ...]
const fs = require('fs');
const http = require('http');
const { Server } = require('socket.io');

const args = process.argv.slice(2);
let timeout = 120;
const requests = [];
for (let i = 0; i < args.length; i++) {
    if (args[i] === '--timeout') timeout = Number(args[++i]);
    else requests.push(...[].concat(JSON.parse(args[i].trim().startsWith('{') ? args[i] : fs.readFileSync(args[i], 'utf8'))));
}

const print = (...parts) => console.log(parts.join(' '));
const finish = (code) => { print('hub: exit', code); process.exit(code); };
setTimeout(() => { print('hub: timeout'); finish(1); }, timeout * 1000);

const server = http.createServer();
const io = new Server(server, { serveClient: false });
server.listen(3000, '127.0.0.1', () => print('hub: listening on 127.0.0.1:3000 with', requests.length, 'request(s)'));

io.on('connection', (socket) => {
    let sent = false, answered = 0;
    print('connect', JSON.stringify(socket.id));
    const ask = (event) => socket.timeout(10000).emit(event, (err, value) =>
        print(event, '->', err ? 'no answer' : JSON.stringify(value === undefined ? null : value)));
    ask('requestProcessIndex');
    ask('requestStatus');
    // The render server asks for an acknowledgement of these; a coordinating server gives none.
    socket.on('errorRequest', (text) => print('errorRequest', JSON.stringify(text)));
    socket.on('serverReady', (ready) => {
        print('serverReady', JSON.stringify(ready));
        if (!ready || sent) return;
        sent = true;
        ask('requestStatus');
        if (requests.length === 0) print('hub: all answered');
        requests.forEach((request, index) => socket.timeout(timeout * 1000).emit('requestRender', request, (err, value) => {
            print('requestRender', index + 1, JSON.stringify(request), '->', err ? 'no answer' : JSON.stringify(value === undefined ? null : value));
            if (++answered === requests.length) print('hub: all answered');
        }));
    });
    socket.on('disconnect', (reason) => {
        print('disconnect', JSON.stringify(reason));
        if (sent && answered === requests.length) finish(0);
    });
});
