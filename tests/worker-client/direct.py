"""Runs the worker directly under mono with two pipes (as the service does) and speaks the pipe
framing; the worker's stderr goes to a file for reading."""
import os, subprocess, struct, threading, queue, time, json
import txclient as t

WORKER = os.path.join(t.ROOT, '006_NorvoZo/bin/Debug/net48/NorvoZo.Web.Server.Process.exe')

class Direct:
    def __init__(self, errfile='worker.err'):
        r1, w1 = os.pipe()   # service -> worker
        r2, w2 = os.pipe()   # worker -> service
        self.err = open(errfile, 'w')
        self.p = subprocess.Popen(['mono', '--debug', WORKER, str(r1), str(w2)], pass_fds=(r1, w2), stdout=self.err, stderr=self.err)
        os.close(r1); os.close(w2)
        self.w = os.fdopen(w1, 'wb', buffering=0)
        self.r = os.fdopen(r2, 'rb', buffering=0)
        self.q = queue.Queue(); self.log = []
        threading.Thread(target=self._recv, daemon=True).start()

    def _read(self, n):
        b = b''
        while len(b) < n:
            c = self.r.read(n - len(b))
            if not c: raise EOFError
            b += c
        return b

    def _recv(self):
        try:
            while True:
                (n,) = struct.unpack('<i', self._read(4))
                d = self._read(n)
                cmd, p1, p2, p3 = struct.unpack('<iiii', d[:16])
                pkt = (cmd, p1, p2, p3, d[16:]); self.log.append(pkt); self.q.put(pkt); self.ack(pkt)
        except Exception:
            self.q.put(None)

    def send(self, cmd, p1=0, p2=0, p3=0, data=b''):
        if isinstance(cmd, str): cmd = t.CMD[cmd]
        if isinstance(data, (dict, list)): data = json.dumps(data).encode()
        elif isinstance(data, str): data = data.encode()
        payload = struct.pack('<iiii', cmd, p1, p2, p3) + data
        self.w.write(struct.pack('<i', len(payload)) + payload)

    autoack = True
    ack = t.Client.ack
    wait = t.Client.wait
    drain = t.Client.drain
