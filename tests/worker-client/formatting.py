"""Formatting by hand: builds the ribbon as the browser does, then sends formatting
commands, ribbon events, table commands, breaks and items, and prints what comes back (images and
pings left out). Through the service: python3 formatting.py; without it: python3 formatting.py direct
(the worker under Mono on two pipes; run under xvfb-run for the chart and drawing parts)."""
import sys, json, base64
import txclient as t, session as s

def run(c, cmd, p1=0, p2=0, p3=0, data=b''):
    print('->', cmd, p1, p2, p3, data if isinstance(data, (str, bytes)) else json.dumps(data))
    c.send(cmd, p1, p2, p3, data); c.send('Ping')
    _, got = c.wait(lambda p: p and p[0] == t.CMD['Pong'], 10)
    for p in got:
        if p and p[0] not in (t.CMD['Image'], t.CMD['ImageRegions'], t.CMD['Ping'], t.CMD['Pong']):
            print('   <-', t.show(p, 240))

def ribbon(c):
    c.send('GenerateRibbonTabsAsync')
    p, _ = c.wait(lambda p: p and p[0] == t.CMD['RibbonTabsGenerated'], 20)
    c.send('GetRibbonTabs', 0, 0, 0, p[4])
    _, got = c.wait(lambda p: p and p[0] == t.CMD['RibbonTabTransferCompleted'], 20)
    tabs = [json.loads(x[4])['name'] for x in got if x and x[0] == t.CMD['RibbonTab']]
    for name in tabs:
        c.send('RibbonTabCreated', 0, 0, 0, {"tabName": name})
    c.send('FinalizeRibbon'); c.wait(lambda p: p and p[0] == t.CMD['RibbonTabsLoaded'], 20)
    print('ribbon tabs:', ', '.join(tabs))

if __name__ == '__main__':
    if sys.argv[1:2] == ['direct']:
        import direct; c = direct.Direct()
    else:
        c = t.Client(); c.send('SetConnectionID', 0, 0, 0, '%s-%d' % (__file__, id(c)))
    s.setup(c)
    run(c, 'LoadText', 16, 0, 0, 'Hello world.\nSecond paragraph.')
    ribbon(c)
    home = lambda button: {"tabName": "ribbonTabHome", "buttonName": button}
    for cmd in ('GrowFont', 'ShrinkFont', 'IncreaseIndent', 'DecreaseIndent'):
        run(c, cmd)
    run(c, 'SetLandscape', 1)
    run(c, 'RibbonButtonEvent', 1, 0, 0, home('btnBold'))
    run(c, 'RibbonButtonEvent', 1, 0, 0, home('tglBtnAlignCenter'))
    run(c, 'RibbonMenuEvent', 1, 0, 0, {"tabName": "ribbonTabHome", "menuName": "mnuLineSpacing", "menuItemName": "mnuItemLineSpacing_150", "parameter": "150"})
    run(c, 'InsertBreak', 0)
    run(c, 'InsertBlankPage')
    run(c, 'TableCommand', 7, 3, 2)        # create: 3 columns, 2 rows
    run(c, 'TableCommand', 1, 2)           # delete the row
    run(c, 'InsertItem', 0, 0, 0, {"linkedText": "Site", "linkTarget": "http://localhost/"})
    run(c, 'GetItem', 4)
    run(c, 'InsertItem', 12, 1)            # header
    run(c, 'DeleteItem', 12, 1)
    run(c, 'GetDocumentTargets')
    print('text:', repr(base64.b64decode(s.save(c, 16)[0]['data']).decode('utf-8')))
    c.send('Close')
