"""Spell checking by hand, on the stand-in of the spell checker assembly (stubs/txspell).

    tests/worker-client/txspell_key.sh STORE
    MONO_REGISTRY_PATH=STORE NORVOZO_WORKER=… dotnet run --project 002_NorvoZo &
    python3 spelling.py [outdir] [--direct]

Through the service on 127.0.0.1:4281 (started with MONO_REGISTRY_PATH naming the store with the
key), or with --direct the worker under Mono on two pipes (this script's MONO_REGISTRY_PATH). The
text view's tile with the underlined words is written to outdir (default: the current folder)."""
import sys, os, json, base64
import txclient as t, session as s
from jsapi import access, prop, call

SPELLCHECK_DIALOG, LOAD_DICTIONARY_DIALOG = 20, 22
IGNORE_ONCE, ADD_TO_DICT, CHANGE, SUGGESTION_SELECTED = 1, 3, 4, 6

def run(c, name, *a, wait=1.5):
    c.send(name, *a)
    return [p for p in c.drain(wait) if p]

def shown(packets, *names):
    return [t.show(p, 600) for p in packets if t.NAME.get(p[0]) in names]

def text(c):
    return base64.b64decode(s.save(c, 16)[0]['data']).decode('utf-8')

def misspelled(c):
    n, _ = access(c, [prop("MisspelledWords"), prop("Count")])
    word = lambda i, name: access(c, [prop("MisspelledWords"), call("ElementAt", i), prop(name)])[0]
    return [(word(i, "Text"), word(i, "Start")) for i in range(n or 0)]

def dialog(c, command, data=b''):
    return shown(run(c, 'SpellCheckDialogCommand', command, 0, 0, data), 'HTMLDialogState', 'ShowDialog', 'TCPServerMessage')

def main():
    args = [a for a in sys.argv[1:] if a != '--direct']
    out = args[0] if args else '.'
    if '--direct' in sys.argv:
        from direct import Direct
        c = Direct()
    else:
        c = t.Client(); c.send('SetConnectionID', 0, 0, 0, '%s-%d' % (__file__, id(c)))
    s.setup(c)

    print('== spell checking as you type')
    run(c, 'LoadText', 16, 0, 0, 'Helo world, this is my wrold.')
    packets = run(c, 'EnableSpellChecking', 1, wait=3)
    print(shown(packets, 'ConsoleLog'))
    print('misspelled:', misspelled(c))
    s.key(c, 35)                                # End: type a third, then remove it again
    s.type_text(c, ' Tset'); c.drain(1.5)
    print('after typing " Tset":', misspelled(c))
    tile = s.last_text_tile(c.drain(1.5) or c.log)
    for _ in range(5):
        s.key(c, 8); c.drain(0.3)
    print('after Backspace x5:', misspelled(c), repr(text(c)))
    tile = s.last_text_tile(c.log)
    if tile:
        name = os.path.join(out, 'spelling.png'); open(name, 'wb').write(tile[2]); print('tile:', name)

    print('== spell check dialog')
    print(shown(run(c, 'ShowDialog', 1, SPELLCHECK_DIALOG, 0, wait=3), 'ShowDialog', 'TCPServerMessage', 'HTMLDialogState'))
    dialog(c, SUGGESTION_SELECTED, 'Hello')
    print('Change to Hello:', dialog(c, CHANGE))
    print('text:', repr(text(c)))
    print('Ignore:', dialog(c, IGNORE_ONCE))
    run(c, 'DialogResult', SPELLCHECK_DIALOG, 0, 0, {"dialogResult": False})

    print('== add to dictionary')
    run(c, 'LoadText', 16, 0, 0, 'Norvozo wrold.', wait=2)
    print('misspelled:', misspelled(c))
    print(shown(run(c, 'ShowDialog', 1, SPELLCHECK_DIALOG, 0, wait=3), 'ShowDialog'))
    print('Add to dictionary:', dialog(c, ADD_TO_DICT))
    run(c, 'DialogResult', SPELLCHECK_DIALOG, 0, 0, {"dialogResult": False})
    s.key(c, 35); s.type_text(c, ' Norvozo'); c.drain(1.5)
    print('text:', repr(text(c)), 'misspelled:', misspelled(c))

    print('== proofing tab: load dictionary dialog, dictionary list')
    print(shown(run(c, 'ShowDialog', 1, LOAD_DICTIONARY_DIALOG, 0), 'ShowDialog'))
    print(shown(run(c, 'SpellCheck', 7, 0, 0, '{}'), 'SpellCheck', 'ConsoleLog'))
    c.send('Close')

if __name__ == '__main__':
    main()
