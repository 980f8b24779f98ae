import txclient as t, json, base64, time, struct, zlib

def setup(c, width=800, height=600):
    c.send('InitTxWrapper'); c.drain(3)
    c.send('CreateObteZo'); c.drain(3)
    bounds = {"textViewerInfo": {"location": {"X": 0, "Y": 0}, "size": {"Width": width, "Height": height}}}
    c.send('WindowResized', 0, 0, 0, bounds)
    c.send('ComponentActivationState', 0, 1)   # text view, activated
    return c.drain(3)

def tiles(packets):
    """The PNG tiles of Image/ImageRegions packets: (location, size, bytes)."""
    out = []
    for p in packets:
        if p and p[0] in (t.CMD['Image'], t.CMD['ImageRegions']):
            try: d = json.loads(p[4].decode('utf-8'))
            except Exception: continue
            for tile in d.get('tiles', []):
                out.append((tile.get('location'), tile.get('size'), base64.b64decode(tile.get('imageData', ''))))
    return out

KEYDOWN, KEYUP, KEYPRESS, MOUSEMOVE, MOUSEDOWN, MOUSEUP = 0, 1, 2, 3, 4, 5
def key(c, code, kind=KEYDOWN, mods=0):
    c.send('ComponentEvent', kind, 0, 0, {"key": code, "modifierKeys": mods})

def type_text(c, text):
    for ch in text:
        key(c, ord(ch), KEYPRESS)

def click(c, x, y):
    for kind in (MOUSEDOWN, MOUSEUP):
        c.send('ComponentEvent', kind, 0, 0, {"mousePos": {"X": x, "Y": y}, "buttons": 1, "modifierKeys": 0})

def save(c, stream_type, timeout=10):
    c.send('SaveDocumentFile', stream_type)
    p, got = c.wait(lambda p: p and p[0] == t.CMD['SaveDocumentFile'], timeout)
    return (json.loads(p[4].decode('utf-8')) if p else None), got

def last_text_tile(packets):
    text_tiles = [x for x in tiles(packets) if x[1] and x[1].get('Width', 0) > 1]
    return text_tiles[-1] if text_tiles else None
