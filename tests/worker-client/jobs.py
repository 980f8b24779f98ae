"""A session through the real service (002, TCP 4281): start, load, edit, save."""
import txclient as t, session as s, json, time, base64, subprocess, sys, os

out = sys.argv[1] if len(sys.argv) > 1 else 'out'; os.makedirs(out, exist_ok=True)
def names(packets): return [t.NAME.get(p[0], p[0]) for p in packets if p]

print('== start')
r = subprocess.run(['mono', os.path.join(t.ROOT, '006_NorvoZo/bin/Debug/net48/NorvoZo.Web.Server.Process.exe'), 'x'], capture_output=True, text=True)
print('wrong arguments -> exit', r.returncode, '|', r.stderr.strip())
c = t.Client()
c.send('SetConnectionID', 0, 0, 0, 'jobs-%d' % os.getpid())
c.send('InitTxWrapper')
packets = c.drain(4)
print('InitTxWrapper ->', len(packets), 'packets:', sorted(set(names(packets))))
c.send('CreateObteZo')
packets = c.drain(3)
print('CreateObteZo ->', sorted(set(names(packets))))
settings = {"EditMode": 1, "ContextMenusEnabled": True, "DocumentTargetMarkers": False}
c.send('TXSettings', 0, 0, 0, settings)
p, packets = c.wait(lambda p: p and p[0] == t.CMD['TXSettings'], 5)
print('TXSettings sent back:', p[4].decode() if p else 'not forwarded: the service takes the worker\'s TXSettings for itself (TCPServer.ProcessTXSettings)')
c.send('WindowResized', 0, 0, 0, {"textViewerInfo": {"location": {"X": 0, "Y": 0}, "size": {"Width": 800, "Height": 600}}})
c.send('ComponentActivationState', 0, 1)
packets = c.drain(3)
print('WindowResized ->', sorted(set(names(packets))))

print('== load')
c.send('LoadText', 16, 0, 0, 'Hello NorvoZo.\nSecond paragraph of plain text.')
packets = c.drain(4)
p = [x for x in packets if x and x[0] == t.CMD['LoadText']][0]
print('LoadText plain ->', p[4].decode(), '| order:', [n for n in names(packets) if n in ('Ping', 'ImageRegions', 'Image', 'LoadText')])
tile = s.last_text_tile(packets); open(out + '/plain.png', 'wb').write(tile[2]); print('tile', tile[1], len(tile[2]), 'bytes PNG ->', out + '/plain.png')
html = '<html><body><p>First <b>HTML</b> paragraph.</p><p>Second one.</p></body></html>'
c.send('LoadText', 4, 0, 0, html)
packets = c.drain(4)
p = [x for x in packets if x and x[0] == t.CMD['LoadText']][0]
print('LoadText HTML ->', p[4].decode())
tile = s.last_text_tile(packets); open(out + '/html.png', 'wb').write(tile[2]); print('tile', tile[1], len(tile[2]), 'bytes PNG ->', out + '/html.png')

print('== edit')
def text(): 
    r, _ = s.save(c, 16); return base64.b64decode(r['data']).decode()
s.type_text(c, 'ABC'); packets = c.drain(2)
print('typed ABC ->', len(s.tiles(packets)), 'tiles;', repr(text()))
s.key(c, 8); c.drain(1); print('Backspace ->', repr(text()))
s.key(c, 39); s.key(c, 13); packets = c.drain(2); print('Right, Enter ->', repr(text()), len(s.tiles(packets)), 'tiles')
s.click(c, 150, 125); s.type_text(c, 'Q'); packets = c.drain(2); print('click (150,125), Q ->', repr(text()))
tile = s.last_text_tile(packets); open(out + '/edited.png', 'wb').write(tile[2])
c.send('Undo'); packets = c.drain(1); print('Undo ->', repr(text()), len(s.tiles(packets)), 'tiles')
c.send('Redo'); packets = c.drain(1); print('Redo ->', repr(text()), len(s.tiles(packets)), 'tiles')

print('== save')
for stream_type, name in ((16, 'PlainText'), (4, 'HTMLFormat'), (512, 'AdobePDF'), (2, 'InternalFormat')):
    r, _ = s.save(c, stream_type)
    data = base64.b64decode(r['data']) if r and r['data'] else b''
    print('SaveDocumentFile', name, '->', len(data), 'bytes, message', repr(r['excMsg']), '|', data[:60])
    if stream_type == 512 and data: open(out + '/saved.pdf', 'wb').write(data)
c.send('Close'); print('Close ->', names(c.drain(2)))
