"""By hand: proofing with the spell checker absent, mail merge (JSON
data, merge field and block, preview and its navigation, finish and merge) and the exports
(PrintToPDF with and without the print script, saves in each format).

    python3 merge_export.py [outdir] [--direct]

Through the service on 127.0.0.1:4281, or with --direct the worker under Mono on two pipes. The
PDFs are written to outdir (default: the current folder)."""
import sys, os, json, base64
import txclient as t, session as s

def run(c, name, *a, wait=1.0):
    c.send(name, *a)
    return [p for p in c.drain(wait) if p]

def shown(packets, *names):
    return [t.show(p, 200) for p in packets if t.NAME.get(p[0]) in names]

def text(c):
    return base64.b64decode(s.save(c, 16)[0]['data']).decode('utf-8')

def main():
    args = [a for a in sys.argv[1:] if a != '--direct']
    out = args[0] if args else '.'
    if '--direct' in sys.argv:
        from direct import Direct
        c = Direct()
    else:
        c = t.Client(); c.send('SetConnectionID', 0, 0, 0, '%s-%d' % (__file__, id(c)))
    s.setup(c)

    print('== proofing (spell checker absent)')
    run(c, 'LoadText', 16, 0, 0, 'Helo wrold.')
    for cmd in ('EnableSpellChecking', 'EnableLangDetect', 'EnableHyphenation'):
        run(c, cmd, 1)
    print(shown(run(c, 'SpellCheck', 7, 0, 0, '{}'), 'ConsoleLog'))
    print(shown(run(c, 'ShowDialog', 1, 20, 0), 'TCPServerMessage'))
    print(shown(run(c, 'ShowDialog', 1, 15, 0), 'ShowDialog'))

    print('== mail merge')
    data = [{"Name": "Ann", "Orders": [{"Item": "Pen"}, {"Item": "Ink"}]}, {"Name": "Bob", "Orders": [{"Item": "Cup"}]}]
    run(c, 'LoadText', 16, 0, 0, 'Dear ')
    run(c, 'OpenFile', 2, 2, 1, json.dumps(data))
    run(c, 'SelectMasterTable', 0, 0, 0, 'Table')
    s.key(c, 35)
    run(c, 'InsertItem', 6, 0, 0, json.dumps({"Name": "Name"}))
    run(c, 'InsertItem', 11, 0, 0, json.dumps({"type": 1, "name": "Orders", "columnNames": ["Item"]}))
    print('template:', repr(text(c)))
    print(shown(run(c, 'SetAppMode', 1), 'ShowDialog'))
    run(c, 'DialogResult', 6, 0, 0, json.dumps({"value": 5, "dialogResult": True}), wait=2)
    print('record 1:', repr(text(c)))
    run(c, 'MailMergePrevNav', 2)
    print('record 2:', repr(text(c)))
    run(c, 'SetAppMode', 0)
    run(c, 'FinishAndMerge', wait=2)
    print('merged:', repr(text(c)))

    print('== exports')
    for script in (0, 1):
        c.send('PrintToPDF', script)
        p, _ = c.wait(lambda p: p and p[0] == t.CMD['PrintToPDF'], 10)
        name = os.path.join(out, 'print%d.pdf' % script)
        open(name, 'wb').write(p[4])
        print(name, len(p[4]), 'bytes', 'with print script' if b'/JavaScript' in p[4] else '')
    for stream_type in (4, 8, 16, 32, 64, 512, 1024):
        r, _ = s.save(c, stream_type)
        print(stream_type, r['excMsg'] or '%d bytes' % len(base64.b64decode(r['data'])))
    c.send('Close')

if __name__ == '__main__':
    main()
