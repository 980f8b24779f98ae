"""The JS object API: AccessObteZoMember as the browser client sends it, and
ObteZoEvent subscriptions. Run as a script it tries one member of each adapter family on a worker
started directly under Mono (direct.py) and prints what comes back."""
import json, sys, uuid
import txclient as t, session as s
from direct import Direct

GET, SET = 1, 2

def prop(name, value=None):
    return {"type": 1, "name": name, "value": value}

def call(name, *args):
    return {"type": 2, "name": name, "parameters": [{"value": a} for a in args]}

def access(c, chain, direction=GET, timeout=10):
    """Sends a call sequence (TextViewGenerator first) and returns (value, ExcMsg)."""
    uid = str(uuid.uuid4())
    c.send('AccessObteZoMember', direction, 0, 0, {"messageUID": uid, "callSequence": chain})
    p, got = c.wait(lambda p: p and p[0] == t.CMD['AccessObteZoMember'], timeout)
    if not p: return None, 'no answer'
    d = json.loads(p[4].decode('utf-8'))
    assert d['Content']['uid'] == uid
    return d['Content']['value'], d['ExcMsg']

def access_text_part(c, index, kind, chain, direction=GET, timeout=10):
    """The same call on a text part (TextPart command AccessObteZoMember); returns the answer."""
    uid = str(uuid.uuid4())
    c.send('TextPart', 5, 0, 0, {"messageUID": uid, "TextPartIndex": index, "TextPartType": kind,
                                 "callSequence": chain, "direction": direction})
    p, got = c.wait(lambda p: p and p[0] == t.CMD['TextPart'], timeout)
    return json.loads(p[4].decode('utf-8')) if p else None

def subscribe(c, name, category=0):
    c.send('ObteZoEvent', 0, 0, category, name)

PNG = 'iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg=='

TRIES = [
    ("TextViewGenerator.Text set", [prop("Text", "Hello world.\nSecond line.")], SET),
    ("TextViewGenerator.Text", [prop("Text")], GET),
    ("TextViewGenerator.EditMode", [prop("EditMode")], GET),
    ("Selection.Start set", [prop("Selection"), prop("Start", 6)], SET),
    ("Selection.Length set", [prop("Selection"), prop("Length", 5)], SET),
    ("Selection.Text", [prop("Selection"), prop("Text")], GET),
    ("Selection.Bold set", [prop("Selection"), prop("Bold", True)], SET),
    ("Selection.Bold", [prop("Selection"), prop("Bold")], GET),
    ("InputFormat.FontSize set", [prop("InputFormat"), prop("FontSize", 14)], SET),
    ("InputFormat.FontSize", [prop("InputFormat"), prop("FontSize")], GET),
    ("InputFormat.TextColor", [prop("InputFormat"), prop("TextColor")], GET),
    ("ParagraphFormat.Alignment set", [prop("ParagraphFormat"), prop("Alignment", 2)], SET),
    ("ParagraphFormat.Alignment", [prop("ParagraphFormat"), prop("Alignment")], GET),
    ("ParagraphFormat.LeftIndent set", [prop("ParagraphFormat"), prop("LeftIndent", 500)], SET),
    ("Tables.Add", [prop("Tables"), call("Add", 2, 3, 10)], GET),
    ("Tables.Count", [prop("Tables"), prop("Count")], GET),
    ("Tables.GetItem", [prop("Tables"), call("GetItem", 10)], GET),
    ("Table.Cells.GetItem.Text set", [prop("Tables"), call("GetItem", 10), prop("Cells"), call("GetItem", 1, 2), prop("Text", "cell")], SET),
    ("Table.Cells.GetItem.Text", [prop("Tables"), call("GetItem", 10), prop("Cells"), call("GetItem", 1, 2), prop("Text")], GET),
    ("Images.Count", [prop("Images"), prop("Count")], GET),
    ("TextFrames.Count", [prop("TextFrames"), prop("Count")], GET),
    ("FormFields.Count", [prop("FormFields"), prop("Count")], GET),
    ("Sections.Count", [prop("Sections"), prop("Count")], GET),
    ("Sections.GetItem.Format.PageSize.Width", [prop("Sections"), call("GetItem", 1), prop("Format"), prop("PageSize"), prop("Width")], GET),
    ("PageSize.Width", [prop("PageSize"), prop("Width")], GET),
    ("PageSize.Width set", [prop("PageSize"), prop("Width", 1000)], SET),
    ("Comments.Count", [prop("Comments"), prop("Count")], GET),
    ("Comments.Add", [prop("Comments"), call("Add", "note")], GET),
    ("Comments.ElementAt(0).Comment", [prop("Comments"), call("ElementAt", 0), prop("Comment")], GET),
    ("Comments.GetItem", [prop("Comments"), call("GetItem")], GET),
    ("Images.AddInline", [prop("Images"), call("AddInline", PNG, 0)], GET),
    ("Images.ElementAt(0).Size", [prop("Images"), call("ElementAt", 0), prop("Size")], GET),
    ("Images.ElementAt(0).HorizontalScaling set", [prop("Images"), call("ElementAt", 0), prop("HorizontalScaling", 50)], SET),
    ("Images.ElementAt(0).HorizontalScaling", [prop("Images"), call("ElementAt", 0), prop("HorizontalScaling")], GET),
    ("TextFrames.AddInline", [prop("TextFrames"), call("AddInline", {"width": 2000, "height": 1000}, 0)], GET),
    ("TextFrames.ElementAt(0).Selection.Text set", [prop("TextFrames"), call("ElementAt", 0), prop("Selection"), prop("Text", "in frame")], SET),
    ("TextFrames.ElementAt(0).Selection.Text", [prop("TextFrames"), call("ElementAt", 0), prop("Selection"), prop("Text")], GET),
    ("TextFrames.ElementAt(0).BorderWidth", [prop("TextFrames"), call("ElementAt", 0), prop("BorderWidth")], GET),
    ("FormFields.AddTextFormField", [prop("FormFields"), call("AddTextFormField", 1000)], GET),
    ("FormFields.ElementAt(0).Text set", [prop("FormFields"), call("ElementAt", 0), prop("Text", "typed")], SET),
    ("FormFields.ElementAt(0).Text", [prop("FormFields"), call("ElementAt", 0), prop("Text")], GET),
    ("FormFields.AddCheckFormField", [prop("FormFields"), call("AddCheckFormField", True)], GET),
    ("Sections.GetItem.Format.PageSize.Width set", [prop("Sections"), call("GetItem", 1), prop("Format"), prop("PageSize"), prop("Width", 1200)], SET),
    ("PageSize.Width (after)", [prop("PageSize"), prop("Width")], GET),
    ("Sections.GetItem.Format.PageSize.Width (after)", [prop("Sections"), call("GetItem", 1), prop("Format"), prop("PageSize"), prop("Width")], GET),
    ("InputPosition.TextPosition", [prop("InputPosition"), prop("TextPosition")], GET),
    ("Select(0,5)", [call("Select", 0, 5)], GET),
    ("Find", [call("Find", "Second", 0, 0)], GET),
    ("Zoom(150)", [call("Zoom", 150)], GET),
    ("Selection.Save", [prop("Selection"), call("Save", 16, None)], GET),
    ("Paragraphs.Count", [prop("Paragraphs"), prop("Count")], GET),
    ("Lines.Count", [prop("Lines"), prop("Count")], GET),
    ("TextParts.Count", [prop("TextParts"), prop("Count")], GET),
    ("Text", [prop("Text")], GET),
    ("NoSuch", [prop("NoSuch")], GET),
    ("Selection.Load", [prop("Selection"), call("Load", "TG9hZGVkIA==", 16, None)], GET),
    ("Selection.Bounds set", [prop("Selection"), prop("Bounds", {"start": 0, "length": 5})], SET),
    ("Selection.Bounds", [prop("Selection"), prop("Bounds")], GET),
    ("Selection.FontSize set", [prop("Selection"), prop("FontSize", 18)], SET),
    ("Selection.FontSize", [prop("Selection"), prop("FontSize")], GET),
    ("Selection.ForeColor set", [prop("Selection"), prop("ForeColor", "#ff0000")], SET),
    ("Selection.ForeColor", [prop("Selection"), prop("ForeColor")], GET),
    ("Selection.GrowFont", [prop("Selection"), call("GrowFont")], GET),
    ("Selection.IsCommonValueSelected_Selection", [prop("Selection"), call("IsCommonValueSelected_Selection", 1)], GET),
    ("Selection.GetListFormatProperty", [prop("Selection"), call("GetListFormatProperty", "Type")], GET),
    ("Selection.SetListFormatProperty", [prop("Selection"), call("SetListFormatProperty", "Type", 1)], GET),
    ("Selection.ParagraphFormat.Alignment", [prop("Selection"), prop("ParagraphFormat"), prop("Alignment")], GET),
    ("Selection.SectionFormat.Columns", [prop("Selection"), prop("SectionFormat"), prop("Columns")], GET),
    ("InputFormat.Bold set", [prop("InputFormat"), prop("Bold", True)], SET),
    ("InputFormat.Bold", [prop("InputFormat"), prop("Bold")], GET),
    ("ParagraphFormat.LineSpacing set", [prop("ParagraphFormat"), prop("LineSpacing", 150)], SET),
    ("ParagraphFormat.LineSpacing", [prop("ParagraphFormat"), prop("LineSpacing")], GET),
    ("Table.Rows.Count", [prop("Tables"), call("GetItem", 10), prop("Rows"), prop("Count")], GET),
    ("Table.Columns.Count", [prop("Tables"), call("GetItem", 10), prop("Columns"), prop("Count")], GET),
    ("Table.Cell.CellFormat.BackColor set", [prop("Tables"), call("GetItem", 10), prop("Cells"), call("GetItem", 1, 1), prop("CellFormat"), prop("BackColor", "#00ff00")], SET),
    ("Table.Cell.CellFormat.BackColor", [prop("Tables"), call("GetItem", 10), prop("Cells"), call("GetItem", 1, 1), prop("CellFormat"), prop("BackColor")], GET),
    ("Table.Cells.ElementAt(0)", [prop("Tables"), call("GetItem", 10), prop("Cells"), call("ElementAt", 0)], GET),
    ("Table.Rows.ElementAt(0)", [prop("Tables"), call("GetItem", 10), prop("Rows"), call("ElementAt", 0)], GET),
    ("Comments.ElementAt(0).Comment set", [prop("Comments"), call("ElementAt", 0), prop("Comment", "changed note")], SET),
    ("Comments.ElementAt(0).Comment", [prop("Comments"), call("ElementAt", 0), prop("Comment")], GET),
    ("FormFields.ElementAt(1).Checked set", [prop("FormFields"), call("ElementAt", 1), prop("Checked", False)], SET),
    ("FormFields.ElementAt(1).Checked", [prop("FormFields"), call("ElementAt", 1), prop("Checked")], GET),
    ("Sections.GetItem(1).Format.Columns set", [prop("Sections"), call("GetItem", 1), prop("Format"), prop("Columns", 2)], SET),
    ("Sections.GetItem(1).Format.Columns", [prop("Sections"), call("GetItem", 1), prop("Format"), prop("Columns")], GET),
    ("PageMargins.Left set", [prop("PageMargins"), prop("Left", 200)], SET),
    ("PageMargins.Left", [prop("PageMargins"), prop("Left")], GET),
    ("InputPosition.Page", [prop("InputPosition"), prop("Page")], GET),
    ("InputPosition.Location", [prop("InputPosition"), prop("Location")], GET),
    ("GetPages.Count", [prop("GetPages"), prop("Count")], GET),
    ("GetSupportedPaperSizes", [call("GetSupportedPaperSizes")], GET),
    ("Save(16)", [call("Save", 16, None)], GET),
    ("Load", [call("Load", "TmV3IHRleHQu", 16, None)], GET),
    ("Text", [prop("Text")], GET),
    ("Append", [call("Append", "IE1vcmUu", 16, None, 1)], GET),
    ("Text", [prop("Text")], GET),
    ("DisplayColors.DesktopColor", [prop("DisplayColors"), prop("DesktopColor")], GET),
    ("RulerBar", [prop("RulerBar")], GET),
    ("StatusBar", [prop("StatusBar")], GET),
    ("DocumentSettings.Author set", [prop("DocumentSettings"), prop("Author", "me")], SET),
    ("DocumentSettings.Author", [prop("DocumentSettings"), prop("Author")], GET),
    ("ParagraphStyles.Count", [prop("ParagraphStyles"), prop("Count")], GET),
    ("HeadersAndFooters.Count", [prop("HeadersAndFooters"), prop("Count")], GET),
    ("ApplicationFields.Add", [prop("ApplicationFields"), call("Add", 0, "MERGEFIELD", "name", ["name"])], GET),
    ("ApplicationFields.Count", [prop("ApplicationFields"), prop("Count")], GET),
    ("ApplicationFields.ElementAt(0).Parameters", [prop("ApplicationFields"), call("ElementAt", 0), prop("Parameters")], GET),
    ("TextFields.Add", [prop("TextFields"), call("Add", "field text")], GET),
    ("TextFields.GetItem", [prop("TextFields"), call("GetItem")], GET),
    ("GetTextFields(1)", [call("GetTextFields", 1)], GET),
    ("FormFields.AddDateFormField", [prop("FormFields"), call("AddDateFormField", 1000)], GET),
    ("Frames.Count", [prop("Frames"), prop("Count")], GET),
    ("SetInputPositionByLocation", [call("SetInputPositionByLocation", {"x": 1440, "y": 1440})], GET),
    ("InputPosition.TextPosition", [prop("InputPosition"), prop("TextPosition")], GET),
    ("Text", [prop("Text")], GET),
    # more families, once each
    ("HeadersAndFooters.Add(1)", [prop("HeadersAndFooters"), call("Add", 1)], GET),
    ("HeadersAndFooters.GetItem(1).Selection.Text set", [prop("HeadersAndFooters"), call("GetItem", 1), prop("Selection"), prop("Text", "Header")], SET),
    ("HeadersAndFooters.GetItem(1)", [prop("HeadersAndFooters"), call("GetItem", 1)], GET),
    ("Footnotes.Add", [prop("Footnotes"), call("Add", "foot", "fn", 5)], GET),
    ("HypertextLinks.Add", [prop("HypertextLinks"), call("Add", "link", "http://localhost/")], GET),
    ("SubTextParts.Add", [prop("SubTextParts"), call("Add", "part", 7, 0, 3)], GET),
    ("EditableRegions.Add", [prop("EditableRegions"), call("Add", "user", 8, 0, 3)], GET),
    ("EditableRegions.GetItems", [prop("EditableRegions"), call("GetItems")], GET),
    ("ParagraphStyles.Add", [prop("ParagraphStyles"), call("Add", "Mine")], GET),
    ("InlineStyles.Add", [prop("InlineStyles"), call("Add", "MineInline")], GET),
    ("Barcodes.AddInline", [prop("Barcodes"), call("AddInline", 0, "123", -1)], GET),
    ("TablesOfContents.Count", [prop("TablesOfContents"), prop("Count")], GET),
    ("TrackedChanges.Count", [prop("TrackedChanges"), prop("Count")], GET),
    ("MisspelledWords.Count", [prop("MisspelledWords"), prop("Count")], GET),
    ("SignatureFields.AddInline", [prop("SignatureFields"), call("AddInline", {"width": 2000, "height": 600}, -1)], GET),
    ("Paragraphs.GetItem(0).Text", [prop("Paragraphs"), call("GetItem", 0), prop("Text")], GET),
    ("Lines.ElementAt(0).Text", [prop("Lines"), call("ElementAt", 0), prop("Text")], GET),
    ("TextChars.ElementAt(0).Char", [prop("TextChars"), call("ElementAt", 0), prop("Char")], GET),
    ("GetPages.GetItem().Bounds", [prop("GetPages"), call("GetItem"), prop("Bounds")], GET),
    ("GetPages.GetItem().GetImage", [prop("GetPages"), call("GetItem"), call("GetImage", 5, 50, 7)], GET),
    ("RulerBar.ScaleUnit set", [prop("RulerBar"), prop("ScaleUnit", 1)], SET),
    ("RulerBar.ScaleUnit", [prop("RulerBar"), prop("ScaleUnit")], GET),
    ("StatusBar.PageText", [prop("StatusBar"), prop("PageText")], GET),
    ("DocumentPermissions", [prop("DocumentPermissions")], GET),
    ("DisplayColors.DesktopColor set", [prop("DisplayColors"), prop("DesktopColor", "#808080")], SET),
    ("DisplayColors.DesktopColor", [prop("DisplayColors"), prop("DesktopColor")], GET),
    ("ListFormat.Type", [prop("ListFormat"), prop("Type")], GET),
    ("Undo", [call("Undo")], GET),
    ("CanRedo", [prop("CanRedo")], GET),
]


if __name__ == '__main__':
    c = Direct(sys.argv[1] if len(sys.argv) > 1 else 'worker.err')
    subscribe(c, "changed")    # before the text view exists: queued, attached on CreateObteZo
    s.setup(c)
    subscribe(c, "BoldChanged", 1)
    subscribe(c, "FontSizeChanged", 1)
    for name, chain, d in TRIES:
        v, e = access(c, chain, d)
        print('%-45s -> %s %s' % (name, json.dumps(v)[:150], ('ERROR: ' + e) if e else ''))
    print('text part 0 (main text) Selection.Text:', access_text_part(c, 0, 1, [prop("Selection"), prop("Text")]))
    print('text part 1 (text frame) Selection.Start:', access_text_part(c, 1, 3, [prop("Selection"), prop("Start")]))
    c.drain(1.5)
    events = [p for p in c.log if p and p[0] == t.CMD['ObteZoEvent']]
    print('events:', sorted(set(t.show(p) for p in events)))
    c.send('Close')
