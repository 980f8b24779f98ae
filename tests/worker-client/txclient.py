"""A small client of the NorvoZo service (002): TCP on 4281, each packet is an int32 length,
a 16-byte header {Command, Param1, Param2, Param3} (little-endian int32) and the payload."""
import json, os, socket, struct, threading, time, queue, sys

ROOT = os.path.abspath(os.path.join(os.path.dirname(__file__), '..', '..'))

def load_commands(path):
    import re
    src = open(path, encoding='utf-8-sig').read()
    i = src.index('enum ServerCommand')
    body = src[src.index('{', i)+1:]
    depth, end = 1, 0
    for k, ch in enumerate(body):
        if ch == '{': depth += 1
        elif ch == '}':
            depth -= 1
            if depth == 0: end = k; break
    body = body[:end]
    body = re.sub(r'//.*', '', body)
    body = re.sub(r'/\*.*?\*/', '', body, flags=re.S)
    body = re.sub(r'\[[^\]]*\]', '', body)
    names, val = {}, -1
    for part in body.split(','):
        part = part.strip()
        if not part: continue
        if '=' in part:
            n, v = [x.strip() for x in part.split('=', 1)]
            try: val = int(v, 0)
            except ValueError: val = names[v]
        else:
            n = part; val += 1
        names[n] = val
    return names

CMD = load_commands(os.path.join(ROOT, '006_NorvoZo/src/NorvoZo/Web/Server/IWebTXServerProcess.cs'))
NAME = {}
for k, v in CMD.items(): NAME.setdefault(v, k)

class Client:
    def __init__(self, host='127.0.0.1', port=4281):
        self.s = socket.create_connection((host, port))
        self.q = queue.Queue()
        self.log = []
        self.t = threading.Thread(target=self._recv, daemon=True); self.t.start()

    def _read(self, n):
        b = b''
        while len(b) < n:
            c = self.s.recv(n - len(b))
            if not c: raise EOFError
            b += c
        return b

    def _recv(self):
        try:
            while True:
                (n,) = struct.unpack('<i', self._read(4))
                data = self._read(n)
                cmd, p1, p2, p3 = struct.unpack('<iiii', data[:16])
                pkt = (cmd, p1, p2, p3, data[16:])
                self.log.append(pkt)
                self.q.put(pkt)
                self.ack(pkt)
        except Exception as e:
            self.q.put(None)

    autoack = True

    def ack(self, pkt):
        """What the browser does on its own: answers a Ping with a Pong and acknowledges each
        image of a component (data received, image loaded)."""
        if not self.autoack: return
        cmd, p1, p2, p3, d = pkt
        if cmd == CMD['Ping']:
            self.send('Pong', p1)
        elif cmd in (CMD['Image'], CMD['ImageRegions']):
            try: component_type = json.loads(d.decode('utf-8')).get('componentType', 0)
            except Exception: component_type = 0
            self.send('ImageDataReceived', component_type, p1)
            self.send('ImageLoaded', component_type, len(d), p1)

    def send(self, cmd, p1=0, p2=0, p3=0, data=b''):
        if isinstance(cmd, str): cmd = CMD[cmd]
        if isinstance(data, (dict, list)): data = json.dumps(data).encode()
        elif isinstance(data, str): data = data.encode()
        payload = struct.pack('<iiii', cmd, p1, p2, p3) + data
        self.s.sendall(struct.pack('<i', len(payload)) + payload)

    def wait(self, pred=None, timeout=10):
        """Packets until one matches pred (or timeout); returns (matched, all received)."""
        got, end = [], time.time() + timeout
        while time.time() < end:
            try: p = self.q.get(timeout=max(0.01, end - time.time()))
            except queue.Empty: break
            if p is None: got.append(None); break
            got.append(p)
            if pred and pred(p): return p, got
        return None, got

    def drain(self, seconds=1.0):
        return self.wait(None, seconds)[1]

def show(p, maxdata=160):
    if p is None: return 'EOF'
    cmd, p1, p2, p3, d = p
    try: text = d.decode('utf-8')
    except Exception: text = '<%d bytes binary>' % len(d)
    if len(text) > maxdata: text = text[:maxdata] + '...(%d bytes)' % len(d)
    return '%s(%d) p=%d,%d,%d %s' % (NAME.get(cmd, '?'), cmd, p1, p2, p3, text)
