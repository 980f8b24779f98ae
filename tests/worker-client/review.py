"""Dialogs and review as the browser drives them, on a worker started
directly under Mono (direct.py): dialog resources, an HTML dialog and its result, an engine dialog
closed by Enter, tracked changes and comments through the review tab and the sidebars, and
CannotTrackChange. Prints each command sent and what came back."""
import json, sys
import txclient as t, session as s
from direct import Direct

QUIET = ('Ping', 'Pong', 'ImageRegions', 'Image', 'TextViewLocation', 'SelectionHTMLContent',
         'CaretStateChanged', 'InputPositionChanged', 'RibbonTab', 'RibbonTabsGenerated', 'ObteZoEvent')

def run(c, label, *cmd, secs=1.0):
    c.send(*cmd)
    print('>>', label)
    for p in c.drain(secs):
        if p and t.NAME.get(p[0]) not in QUIET:
            print('   ', t.show(p, 240))

def button(c, name):
    run(c, 'review tab: ' + name, 'RibbonButtonEvent', 1, 0, 0, {"tabName": "ribbonTabProofing", "buttonName": name})

def menu(c, menu_name, item, parameter):
    run(c, 'review tab: ' + item, 'RibbonMenuEvent', 1, 0, 0,
        {"tabName": "ribbonTabProofing", "menuName": menu_name, "menuItemName": item, "parameter": parameter})

def main():
    c = Direct()
    s.setup(c)
    c.send('LoadText', 16, 0, 0, "Hello world.\nSecond."); c.drain(2)

    # dialogs
    run(c, 'RequestControlResources', 'RequestControlResources')
    run(c, 'GetDialogResources SaveDocumentAsDialog', 'GetDialogResources', 18)
    run(c, 'ShowDialog SaveDocumentAsDialog', 'ShowDialog', 1, 18)
    run(c, 'DialogResult SaveDocumentAsDialog', 'DialogResult', 18, 0, 0, {"dialogResult": True, "fileName": "report", "streamType": 16})
    run(c, 'ShowDialog FontDialog (engine dialog)', 'ShowDialog', 0, 1)
    run(c, 'Enter in the dialog', 'ComponentEvent', 0, 4, 0, {"key": 13, "modifierKeys": 0})

    # CannotTrackChange: a table removed while changes are tracked
    run(c, 'TableCommand Create', 'TableCommand', 7, 2, 2)
    run(c, 'TrackChangesEnabledState on', 'TrackChangesEnabledState', 1)
    run(c, 'TableCommand DeleteElement WholeTable', 'TableCommand', 1, 3)
    run(c, 'DialogResult CannotTrackChangeDialog', 'DialogResult', 29, 0, 0, {"dialogResult": True})
    run(c, 'TrackChangesEnabledState off', 'TrackChangesEnabledState', 0)

    # review: the review tab needs the ribbon
    run(c, 'GenerateRibbonTabsAsync', 'GenerateRibbonTabsAsync', secs=6)
    button(c, 'btnTrackChanges')
    s.type_text(c, 'ab'); c.drain(1)
    button(c, 'tglBtnTrackedChanges')
    run(c, 'TrackChangesViewerInitiate', 'TrackChangesViewerInitiate')
    run(c, 'WindowResized (tracked changes view)', 'WindowResized', 1, 0, 0,
        {"trackChangesViewerInfo": {"location": {"X": 0, "Y": 0}, "size": {"Width": 300, "Height": 200}}})
    menu(c, 'mnuAcceptTrackedChange', 'mnuItemAcceptTrackedChange_AcceptThisChange', 'AcceptThis')
    button(c, 'tglBtnComments')
    for _ in range(5):
        s.key(c, 39, mods=1)
    c.drain(0.5)
    c.send('RibbonButtonEvent', 1, 0, 0, {"tabName": "ribbonTabProofing", "buttonName": "btnAddComment"})
    p, got = c.wait(lambda p: p and t.NAME.get(p[0]) == 'SideBarState' and p[2] == 1 and json.loads(p[4])['comments'], 5)
    hashcode = json.loads(p[4])['comments'][0]['hashcode']
    print('>> review tab: btnAddComment\n    ', t.show(p, 240))
    run(c, 'CommentsSidebarEvent ReplySent', 'CommentsSidebarEvent', 1, 0, 0, {"reply": "A reply", "repliedCommentHashcode": hashcode})
    run(c, 'CommentsSidebarEvent CommentDeleted', 'CommentsSidebarEvent', 2, 0, 0, {"hashcode": hashcode})

    print('>> saved as text:', s.save(c, 16)[0])

if __name__ == '__main__':
    main()
