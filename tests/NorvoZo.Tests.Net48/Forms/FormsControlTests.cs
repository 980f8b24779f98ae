using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using NorvoZo;
using NorvoZo.Barcode;
using NorvoZo.DataVisualization;
using NorvoZo.Drawing;
using NorvoZo.Internals;
using NorvoZo.Windows.Forms;
using Xunit;

namespace NorvoZo.Tests.Forms
{
    /// <summary>
    /// The Windows Forms control: its licence check, the events its dispatch raises for the
    /// engine's notifications and callbacks, and the comments panel. Controls are made behind the
    /// licence check (the internal constructor) and get a window, which the engine notifies.
    /// </summary>
    [Collection("LicenseManager")]
    public class FormsControlTests
    {
        static ObteZo CreateControl()
        {
            ObteZo obteZo = new ObteZo(new ObteZoCore());
            obteZo.CreateControl();
            return obteZo;
        }

        /// <summary>Sends a message to the control's window, as Windows would.</summary>
        static void Send(ObteZo obteZo, int msg, int wParam, int lParam)
        {
            Message m = Message.Create(obteZo.Handle, msg, new IntPtr(wParam), new IntPtr(lParam));
            obteZo.WindowTarget.OnMessage(ref m);
        }

        [Fact]
        public void CreatingTheControlWithoutKeyIsRefused()
        {
            LicenseException e = Assert.Throws<LicenseException>(() => new ObteZo());
            Assert.Equal(typeof(ObteZo), e.LicensedType);
        }

        [Fact]
        public void ClicksAndTypedKeysReachTheDocumentWhichIsRepaintedAndDrawn()
        {
            ObteZo obteZo = CreateControl();
            obteZo.Size = new Size(300, 150);
            obteZo.Text = "Hello world";
            int invalidated = 0;
            obteZo.Invalidated += (s, e) => invalidated++;
            Action<int, int, int> send = (msg, wParam, lParam) => Send(obteZo, msg, wParam, lParam);

            // A left click after "Hello" (1 inch margin, 8 pixels a character), a typed comma.
            send((int)LibManaged.WM.LBUTTONDOWN, 1, (96 + 5 * 8) | (96 + 5) << 16);
            send((int)LibManaged.WM.CHAR, ',', 0);
            Assert.Equal("Hello, world", obteZo.Text);
            Assert.Equal(6, obteZo.Selection.Start);
            Assert.NotEqual(0, invalidated);

            // The painted window shows the text: dark pixels in the comma's cell.
            using (Bitmap bitmap = new Bitmap(300, 150))
            {
                obteZo.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 150));
                int dark = 0;
                for (int x = 96 + 5 * 8; x < 96 + 6 * 8; x++)
                    for (int y = 96; y < 96 + 18; y++)
                        if (bitmap.GetPixel(x, y).R < 160)
                            dark++;
                Assert.NotEqual(0, dark);
            }
        }

        [Fact]
        public void InputMovesTheCaretButChangesNoTextWhereTheControlCannotEdit()
        {
            ObteZo obteZo = CreateControl();
            obteZo.Size = new Size(300, 150);
            obteZo.Text = "Hello world";
            Action<int, int, int> send = (msg, wParam, lParam) => Send(obteZo, msg, wParam, lParam);
            Action<int> click = column => send((int)LibManaged.WM.LBUTTONDOWN, 1, (96 + column * 8) | (96 + 5) << 16);

            // Read and select: a click moves the caret; a typed character, Backspace, Enter and
            // Delete change nothing.
            obteZo.EditMode = EditMode.ReadAndSelect;
            click(3);
            Assert.Equal(3, obteZo.Selection.Start);
            foreach (char c in ",\b\r")
                send((int)LibManaged.WM.CHAR, c, 0);
            send((int)LibManaged.WM.KEYDOWN, (int)Keys.Delete, 0);
            Assert.Equal("Hello world", obteZo.Text);

            // Read only: typing goes in inside the editable region over "world", not outside it.
            obteZo.EditMode = EditMode.ReadOnly;
            Assert.Equal(EditableRegionCollection.AddResult.Success, obteZo.EditableRegions.Add(new EditableRegion("me", 1, 7, 5)));
            click(8);
            send((int)LibManaged.WM.CHAR, 'o', 0);
            Assert.Equal("Hello woorld", obteZo.Text);
            click(2);
            send((int)LibManaged.WM.CHAR, 'o', 0);
            Assert.Equal("Hello woorld", obteZo.Text);
        }

        [Fact]
        public void EngineNotificationsAndCallbacksRaiseTheirEvents()
        {
            ObteZo obteZo = CreateControl();
            ObteZoCore core = obteZo.ayk;
            List<string> raised = new List<string>();
            Action<string> log = raised.Add;

            obteZo.TextFieldCreated += (s, e) => log("TextFieldCreated " + e.TextField.ID);
            obteZo.SubTextPartCreated += (s, e) => log("SubTextPartCreated " + e.SubTextPart.Name);
            obteZo.CommentCreated += (s, e) => log("CommentCreated " + e.CommentedText.Comment);
            obteZo.EditableRegionCreated += (s, e) => log("EditableRegionCreated " + e.EditableRegion.UserName);
            obteZo.TableOfContentsCreated += (s, e) => log("TableOfContentsCreated " + e.TableOfContents.ID);
            obteZo.TableCreated += (s, e) => log("TableCreated " + e.Table.Rows.Count);
            obteZo.DocumentTargetCreated += (s, e) => log("DocumentTargetCreated " + e.DocumentTarget.TargetName);
            obteZo.TrackedChangeCreated += (s, e) => log("TrackedChangeCreated " + e.TrackedChange.Text);
            obteZo.CommentedTextEntered += (s, e) => log("CommentedTextEntered " + e.CommentedText.Comment);
            obteZo.EditableRegionEntered += (s, e) => log("EditableRegionEntered " + e.EditableRegion.UserName);

            // Objects added to the document are reported as created; moving the input position
            // into one is reported as entering it.
            obteZo.Text = "Dear reader, this is the text.";
            obteZo.Selection = new Selection(0, 4);
            Assert.Equal(SubTextPartCollection.AddResult.Success, obteZo.SubTextParts.Add(new SubTextPart("part", 7)));
            Assert.Equal(CommentCollection.AddResult.Success, obteZo.Comments.Add(new CommentedText("a note")));
            Assert.Equal(EditableRegionCollection.AddResult.Success, obteZo.EditableRegions.Add(new EditableRegion("ann", 3, 14, 4)));
            obteZo.Selection = new Selection(30, 0);
            HypertextLink link = new HypertextLink("link", "http://localhost/");
            DocumentTarget target = new DocumentTarget("mark");
            TextFormField formField = new TextFormField(100);
            Assert.True(obteZo.HypertextLinks.Add(link));
            Assert.True(obteZo.DocumentTargets.Add(target));
            Assert.True(obteZo.FormFields.Add(formField));
            obteZo.Paragraphs[1].Format.StructureLevel = 1;
            TableOfContents contents = new TableOfContents(1, 3);
            Assert.Equal(TableOfContentsCollection.AddResult.Success, obteZo.TablesOfContents.Add(contents));
            Assert.True(obteZo.Tables.Add(2, 3));
            core.IsTrackChangesOn = true;
            obteZo.Selection.Text = "new";
            core.IsTrackChangesOn = false;
            Application.DoEvents();
            obteZo.Selection = new Selection(2, 0);
            obteZo.Selection = new Selection(15, 0);

            Assert.Equal(new[] { "SubTextPartCreated part", "CommentCreated a note", "EditableRegionCreated ann",
                "TextFieldCreated " + link.ID, "DocumentTargetCreated mark", "TextFieldCreated " + formField.ID,
                "TableOfContentsCreated " + contents.ID, "TableCreated 2", "TrackedChangeCreated new",
                "CommentedTextEntered a note", "EditableRegionEntered ann" }, raised);
            raised.Clear();

            // Frames: the dispatch asks the engine for the frame's kind and raises the generic
            // frame event and the event of its kind.
            NorvoZo.Image image = new NorvoZo.Image();
            TextFrame textFrame = new TextFrame(new Size(1440, 720));
            ChartFrame chart = new ChartFrame(new Chart());
            BarcodeFrame barcode = new BarcodeFrame(new TXBarcodeControl());
            DrawingFrame drawing = new DrawingFrame(new TXDrawingControl());
            Assert.True(obteZo.Images.Add(image, 0));
            Assert.True(core.TextFrames.Add(textFrame, 0));
            Assert.True(core.Charts.Add(chart, 0));
            Assert.True(core.Barcodes.Add(barcode, 0));
            Assert.True(core.Drawings.Add(drawing, 0));
            obteZo.ImageCreated += (s, e) => log("ImageCreated " + e.Image.ID);
            obteZo.BarcodeDeleted += (s, e) => log("BarcodeDeleted " + e.BarcodeFrame.ID);
            Application.DoEvents();
            obteZo.FrameClicked += (s, e) => log("FrameClicked " + e.Frame.ID);
            obteZo.ImageClicked += (s, e) => log("ImageClicked " + e.Image.ID);
            obteZo.TextFrameActivated += (s, e) => log("TextFrameActivated " + e.TextFrame.ID);
            obteZo.ChartSelected += (s, e) => log("ChartSelected " + e.ChartFrame.Chart.GetHashCode());
            obteZo.BarcodeDoubleClicked += (s, e) => log("BarcodeDoubleClicked " + e.BarcodeFrame.ID);
            obteZo.DrawingActivated += (s, e) => log("DrawingActivated " + e.DrawingFrame.ID);
            obteZo.DrawingDeactivated += (s, e) => log("DrawingDeactivated " + e.DrawingFrame.ID);
            core.Notify(WM.FrameClicked, TextPart.MainText, image.ID);
            core.Notify(WM.FrameActivated, TextPart.MainText, textFrame.ID);
            core.Notify(WM.FrameSelected, TextPart.MainText, chart.ID);
            core.Notify(WM.FrameDoubleClicked, TextPart.MainText, barcode.ID);
            core.Notify(WM.DrawingActivated, TextPart.MainText, drawing.ID);
            core.Notify(WM.DrawingDeactivated, TextPart.MainText, drawing.ID);
            Assert.True(core.Barcodes.Remove(barcode));
            Application.DoEvents();
            Assert.Equal(new[] { "ImageCreated " + image.ID, "FrameClicked " + image.ID, "ImageClicked " + image.ID, "TextFrameActivated " + textFrame.ID,
                "ChartSelected " + chart.Chart.GetHashCode(), "BarcodeDoubleClicked " + barcode.ID,
                "DrawingActivated " + drawing.ID, "DrawingDeactivated " + drawing.ID, "BarcodeDeleted " + barcode.ID }, raised);
            raised.Clear();

            // Fields, links, form fields, parts, tables and tracked changes the engine reports by id.
            obteZo.TextFieldClicked += (s, e) => log("TextFieldClicked " + e.TextField.ID);
            obteZo.HypertextLinkClicked += (s, e) => log("HypertextLinkClicked " + e.HypertextLink.Target);
            obteZo.FormFieldTextChanged += (s, e) => log("FormFieldTextChanged " + e.TextFormField.ID);
            obteZo.SubTextPartClicked += (s, e) => log("SubTextPartClicked " + e.SubTextPart.Name);
            obteZo.TableOfContentsLeft += (s, e) => log("TableOfContentsLeft " + e.TableOfContents.ID);
            obteZo.TrackedChangeStateChanged += (s, e) => log("TrackedChangeStateChanged " + e.TrackedChange.Text);
            obteZo.CommentChanged += (s, e) => log("CommentChanged " + e.CommentedText.Comment);
            obteZo.DocumentTargetDeleted += (s, e) => log("DocumentTargetDeleted");
            core.Notify(WM.TextFieldClicked, TextPart.MainText, link.ID);
            core.Notify(WM.HypertextLinkClicked, TextPart.MainText, link.ID);
            core.Notify(WM.FormFieldTextChanged, TextPart.MainText, formField.ID);
            core.Notify(WM.SubTextPartClicked, TextPart.MainText, obteZo.SubTextParts.GetItem("part").ID);
            core.Notify(WM.TableOfContentsLeft, TextPart.MainText, contents.ID);
            core.Notify(WM.TrackedChangeStateChanged, TextPart.MainText, ((IDocumentObject)obteZo.TrackedChanges[1]).Id);
            core.Notify(WM.CommentTextChanged, TextPart.MainText, obteZo.Comments[1].ID);
            Assert.True(obteZo.DocumentTargets.Remove(target));
            Application.DoEvents();
            Assert.Equal(new[] { "TextFieldClicked " + link.ID, "HypertextLinkClicked http://localhost/",
                "FormFieldTextChanged " + formField.ID, "SubTextPartClicked part", "TableOfContentsLeft " + contents.ID,
                "TrackedChangeStateChanged new", "CommentChanged a note", "DocumentTargetDeleted" }, raised);
            raised.Clear();

            // Context menu and mini toolbar: the handler's Cancel is the engine's answer (1: the
            // engine shows no menu of its own).
            obteZo.TextContextMenuOpening += (s, e) => { log("TextContextMenuOpening " + e.ContextMenuLocation); e.Cancel = true; };
            obteZo.MiniToolbarOpening += (s, e) => log("MiniToolbarOpening " + e.MiniToolbarContext);
            Assert.Equal(1, core.Notify(WM.TextContextMenuOpening, TextPart.MainText, (int)ContextMenuLocation.TextSelection));
            core.Notify(WM.MiniToolbarOpening, TextPart.MainText, (int)ContextMenuLocation.Text);
            Assert.Equal(new[] { "TextContextMenuOpening TextSelection", "MiniToolbarOpening Text" }, raised);

            // Spell check and hyphenation: the engine calls back what the control handed it.
            obteZo.SpellCheckText += (s, e) =>
            {
                Assert.Equal("Teh cat", e.Text);
                Assert.Equal(1031, e.Culture.LCID);
                e.MisspelledWords = new[] { new MisspelledWord(1, 3, MisspelledWordKind.Misspelled, e.Culture) { IsDuplicate = true } };
            };
            obteZo.HyphenateWord += (s, e) =>
            {
                Assert.Equal("Silbentrennung", e.Word);
                e.DividePos = 5;
            };
            IntPtr text = Marshal.StringToHGlobalUni("Teh cat");
            IntPtr words = core.SpellCheckTextCallback(text, 1031);
            Marshal.FreeHGlobal(text);
            Assert.Equal(new[] { 1, 1, 3, 2 }, new[] { Marshal.ReadInt32(words), Marshal.ReadInt32(words, 4),
                Marshal.ReadInt32(words, 8), (int)Marshal.ReadInt16(words, 12) });
            Marshal.FreeHGlobal(words);
            IntPtr word = Marshal.StringToHGlobalUni("Silbentrennung");
            Assert.Equal(5, core.HyphenateWordCallback(word, 14, 13, IntPtr.Zero, false, 1031));
            Marshal.FreeHGlobal(word);
        }

        [Fact]
        public void DispatchFollowsTheEngineStateAndAnswers()
        {
            ObteZo obteZo = CreateControl();
            ObteZoCore core = obteZo.ayk;
            List<string> raised = new List<string>();
            obteZo.Text = "Only this can change.";
            NorvoZo.Image image = new NorvoZo.Image();
            TextFrame textFrame = new TextFrame(new Size(1440, 720));
            Assert.True(obteZo.Images.Add(image, 0));
            Assert.True(core.TextFrames.Add(textFrame, 0));
            HypertextLink link = new HypertextLink("here", "http://localhost/");
            Assert.True(obteZo.HypertextLinks.Add(link));
            obteZo.ImageClicked += (s, e) => raised.Add("ImageClicked");
            obteZo.TextFrameClicked += (s, e) => raised.Add("TextFrameClicked");
            obteZo.HypertextLinkClicked += (s, e) => raised.Add("HypertextLinkClicked");

            // In the engine's no-events state only picture events get through.
            core.StateHandler.SetState(0x100000);
            core.Notify(WM.FrameClicked, TextPart.MainText, image.ID);
            core.Notify(WM.FrameClicked, TextPart.MainText, textFrame.ID);
            core.Notify(WM.HypertextLinkClicked, TextPart.MainText, link.ID);
            core.StateHandler.SetState(0);
            core.Notify(WM.FrameClicked, TextPart.MainText, textFrame.ID);
            core.Notify(WM.HypertextLinkClicked, TextPart.MainText, link.ID);
            Assert.Equal(new[] { "ImageClicked", "TextFrameClicked", "HypertextLinkClicked" }, raised);

            // A change that cannot be tracked goes on (1) unless a handler cancels it.
            bool cancel = false;
            obteZo.CannotTrackChange += (s, e) => { e.Handled = true; e.Cancel = cancel; };
            Assert.Equal(1, core.Notify(WM.CannotTrackChange, TextPart.MainText, 0));
            cancel = true;
            Assert.Equal(0, core.Notify(WM.CannotTrackChange, TextPart.MainText, 0));

            // Read only: the text can be edited only inside an editable region.
            obteZo.EditMode = EditMode.ReadOnly;
            Assert.False(obteZo.CanEdit);
            Assert.Equal(EditableRegionCollection.AddResult.Success, obteZo.EditableRegions.Add(new EditableRegion("me", 1, 6, 4)));
            obteZo.Selection = new Selection(7, 0);
            Assert.True(obteZo.CanEdit);
            obteZo.Selection = new Selection(1, 0);
            Assert.False(obteZo.CanEdit);
        }
    }
}
