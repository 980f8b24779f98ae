extern alias worker;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The worker's proofing (with the optional spell checker absent), mail merge and export
    /// commands, from the client's packet to the answer.
    /// </summary>
    public class ProofingMergeExportTests
    {
        private const int PlainText = 16, RichTextFormat = 8, AdobePDF = 512;
        private const int HTMLDialog = 1, OptionsDialog = 15, SpellCheckDialog = 20, MaxPreviewRowsDialog = 6;
        private const int DataBase = 2, XML = 1, JSON = 2, FieldAdapter = 6, MergeBlock = 11;

        /// <summary>Sends a command and answers the packets it made (a Ping's Pong ends them).</summary>
        private static List<Packet> Run(WorkerSession session, ServerCommand command, int param1 = 0, int param2 = 0, int param3 = 0, string data = null)
        {
            session.Send(command, param1, param2, param3, data);
            session.Send(ServerCommand.Ping);
            return session.ReceiveUntil(p => p.Command == ServerCommand.Pong);
        }

        private static WorkerSession Start(string text)
        {
            var session = new WorkerSession();
            session.Start();
            session.Send(ServerCommand.LoadText, PlainText, 0, 0, text);
            session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
            return session;
        }

        [Fact]
        public void Proofing_WithoutSpellChecker_SwitchesKeptAndSpellingAnswersThatItIsMissing()
        {
            using (var session = Start("Helo wrold."))
            {
                Run(session, ServerCommand.EnableSpellChecking, 1);
                Run(session, ServerCommand.EnableLangDetect, 1);
                Run(session, ServerCommand.EnableHyphenation, 1);
                var settings = Run(session, ServerCommand.ShowDialog, HTMLDialog, OptionsDialog).Single(p => p.Command == ServerCommand.ShowDialog).Json["txsettings"];
                Assert.Equal(new[] { true, true, true }, new[] { (bool)settings["spellCheckEnabled"], (bool)settings["langDetectEnabled"], (bool)settings["hyphEnabled"] });

                var log = Run(session, ServerCommand.SpellCheck, 7, 0, 0, "{}").Single(p => p.Command == ServerCommand.ConsoleLog);
                Assert.Contains("TXSpell assembly not found", (string)log.Json["message"]);
                var message = Run(session, ServerCommand.ShowDialog, HTMLDialog, SpellCheckDialog).Single(p => p.Command == ServerCommand.TCPServerMessage);
                Assert.Equal("Spelling", (string)message.Json["caption"]);
                Assert.Empty(Run(session, ServerCommand.SpellCheckDialogCommand, 1).Where(p => p.Command != ServerCommand.Pong));
            }
        }

        [Fact]
        public void MailMerge_JsonData_FieldsAndBlocks_PreviewNavigation_FinishAndMerge()
        {
            using (var session = Start("Dear "))
            {
                Assert.Contains("No file data given", Run(session, ServerCommand.OpenFile, DataBase, JSON, 1).Single(p => p.Command == ServerCommand.ConsoleLog).Text);
                Assert.Contains("expected", Run(session, ServerCommand.OpenFile, DataBase, JSON, 1, "{broken").Single(p => p.Command == ServerCommand.TCPServerMessage).Text);
                Run(session, ServerCommand.OpenFile, DataBase, JSON, 1,
                    "[{\"Name\":\"Ann\",\"Orders\":[{\"Item\":\"Pen\"},{\"Item\":\"Ink\"}]},{\"Name\":\"Bob\",\"Orders\":[{\"Item\":\"Cup\"}]}]");
                Run(session, ServerCommand.SelectMasterTable, 0, 0, 0, "Table");
                session.Key(0, 35);
                Run(session, ServerCommand.InsertItem, FieldAdapter, 0, 0, "{\"Name\":\"Name\"}");
                Run(session, ServerCommand.InsertItem, MergeBlock, 0, 0, "{\"type\":1,\"name\":\"Orders\",\"columnNames\":[\"Item\"]}");
                Assert.Equal("Dear «Name»\r\n«Item»\r\n", session.SavePlainText());
                Assert.Equal(1, Run(session, ServerCommand.HighlightMergeBlocks, 1).Single(p => p.Command == ServerCommand.HighlightMergeBlocks).Param1);

                // preview: the rows dialog, then the first record, the next, back to the template
                var dialog = Run(session, ServerCommand.SetAppMode, 1).Single(p => p.Command == ServerCommand.ShowDialog);
                Assert.Equal(MaxPreviewRowsDialog, dialog.Param2);
                Run(session, ServerCommand.DialogResult, MaxPreviewRowsDialog, 0, 0, "{\"value\":5,\"dialogResult\":true}");
                Assert.Equal("Dear Ann\r\nPen\r\nInk\r\n", session.SavePlainText());
                Run(session, ServerCommand.MailMergePrevNav, 2);
                Assert.Equal("Dear Bob\r\nCup\r\n", session.SavePlainText());
                Assert.Contains(Run(session, ServerCommand.SetAppMode, 0), p => p.Command == ServerCommand.SetAppMode && p.Param1 == 0);
                Assert.Equal("Dear «Name»\r\n«Item»\r\n", session.SavePlainText());

                // the merge blocks go, each record's merged text is appended
                Run(session, ServerCommand.FinishAndMerge);
                Assert.Equal("Dear «Name»\r\n\r\nDear Ann\r\nPen\r\nInk\r\n\r\nDear Bob\r\nCup\r\n", session.SavePlainText());
            }
        }

        /// <summary>The texts of a table's cells, row by row, through the JS object API.</summary>
        private static string[] Cells(WorkerSession session, int index)
        {
            const int Get = 1;
            int id = (int)JsApiTests.Value(session, Get, JsApiTests.Prop("Tables"), JsApiTests.Call("ElementAt", index), JsApiTests.Prop("ID"));
            Func<string, JObject[]> table = member => new[] { JsApiTests.Prop("Tables"), JsApiTests.Call("GetItem", id), JsApiTests.Prop(member) };
            int rows = (int)JsApiTests.Value(session, Get, table("Rows").Concat(new[] { JsApiTests.Prop("Count") }).ToArray());
            int columns = (int)JsApiTests.Value(session, Get, table("Columns").Concat(new[] { JsApiTests.Prop("Count") }).ToArray());
            return Enumerable.Range(1, rows).SelectMany(r => Enumerable.Range(1, columns).Select(c => (string)JsApiTests.Value(session, Get,
                table("Cells").Concat(new[] { JsApiTests.Call("GetItem", r, c), JsApiTests.Prop("Text") }).ToArray()))).ToArray();
        }

        [Fact]
        public void MailMerge_TableBlock_ItsRowRepeatedForEachChildRow()
        {
            using (var session = Start("Order for "))
            {
                Run(session, ServerCommand.OpenFile, DataBase, JSON, 1,
                    "[{\"Name\":\"Ann\",\"Orders\":[{\"Item\":\"Pen\",\"Qty\":\"2\"},{\"Item\":\"Ink\",\"Qty\":\"1\"}]},{\"Name\":\"Bob\",\"Orders\":[{\"Item\":\"Cup\",\"Qty\":\"4\"}]}]");
                Run(session, ServerCommand.SelectMasterTable, 0, 0, 0, "Table");
                session.Key(0, 35);
                Run(session, ServerCommand.InsertItem, FieldAdapter, 0, 0, "{\"Name\":\"Name\"}");
                Run(session, ServerCommand.InsertItem, MergeBlock, 0, 0, "{\"type\":0,\"name\":\"Orders\",\"columnNames\":[\"Item\",\"Qty\"],\"headerRow\":true}");
                Assert.Equal("Order for «Name»", session.SavePlainText());
                Assert.Equal(new[] { "Item", "Qty", "«Item»", "«Qty»" }, Cells(session, 0));

                Run(session, ServerCommand.SetAppMode, 1);
                Run(session, ServerCommand.DialogResult, MaxPreviewRowsDialog, 0, 0, "{\"value\":5,\"dialogResult\":true}");
                Assert.Equal("Order for Ann", session.SavePlainText());
                Assert.Equal(new[] { "Item", "Qty", "Pen", "2", "Ink", "1" }, Cells(session, 0));
                Run(session, ServerCommand.MailMergePrevNav, 2);
                Assert.Equal(new[] { "Item", "Qty", "Cup", "4" }, Cells(session, 0));

                // the block's row goes with the block, the template keeps its header row; the merged
                // records are appended with their tables
                Run(session, ServerCommand.SetAppMode, 0);
                Run(session, ServerCommand.FinishAndMerge);
                Assert.Equal(new[] { "Item", "Qty" }, Cells(session, 0));
                Assert.Equal(new[] { "Item", "Qty", "Cup", "4" }, Cells(session, 2));
            }
        }

        [Fact]
        public void MailMerge_XmlData_MasterTableRowsMerged()
        {
            using (var session = Start("To: "))
            {
                Run(session, ServerCommand.OpenFile, DataBase, XML, 1,
                    "<NewDataSet><master><Name>Ann</Name></master><master><Name>Bob</Name></master></NewDataSet>");
                session.Key(0, 35);
                Run(session, ServerCommand.InsertItem, FieldAdapter, 0, 0, "{\"Name\":\"Name\"}");
                Run(session, ServerCommand.FinishAndMerge);
                Assert.Equal("To: «Name»\r\nTo: Ann\r\nTo: Bob", session.SavePlainText());
            }
        }

        [Fact]
        public void MailMerge_FieldEditedThroughUpdateField_MergesWithItsNewNameAndTextBefore()
        {
            using (var session = Start("Dear "))
            {
                session.Key(0, 35);
                Run(session, ServerCommand.InsertItem, FieldAdapter, 0, 0, "{\"Name\":\"Name\"}");
                var updated = Run(session, ServerCommand.UpdateField, 0, 0, 0,
                    "{\"textField\":{\"fieldName\":\"\",\"fieldText\":\"«Name»\",\"fieldType\":\"APPLICATIONFIELD\",\"typeName\":\"MERGEFIELD\",\"start\":6,\"length\":6,\"id\":0," +
                    "\"parameters\":[\"Name\"],\"deleteable\":true,\"doubledInputPosition\":true,\"editable\":true,\"showActivated\":false,\"isSpellCheckingEnabled\":false," +
                    "\"textPart\":{\"type\":1,\"index\":-1}},\"updatedValues\":{\"Name\":\"City\",\"TextBefore\":\"in \"}}");
                Assert.DoesNotContain(updated, p => p.Command == ServerCommand.ConsoleLog);
                Run(session, ServerCommand.OpenFile, DataBase, JSON, 1, "[{\"City\":\"Oslo\"},{\"City\":\"\"}]");
                Run(session, ServerCommand.FinishAndMerge);
                Assert.Equal("Dear «City»\r\nDear in Oslo\r\nDear ", session.SavePlainText());
            }
        }

        [Fact]
        public void Exports_PrintToPdfWithAndWithoutPrintScript_PdfAndUnsupportedFormats()
        {
            using (var session = Start("Printed (text)."))
            {
                session.Send(ServerCommand.PrintToPDF, 0);
                string pdf = Encoding.GetEncoding(1252).GetString(session.ReceiveUntil(p => p.Command == ServerCommand.PrintToPDF).Last().Data);
                Assert.StartsWith("%PDF-1.4", pdf);
                Assert.Contains("(Printed \\(text\\).) Tj", pdf);
                Assert.DoesNotContain("/JavaScript", pdf);

                session.Send(ServerCommand.PrintToPDF, 1);
                pdf = Encoding.GetEncoding(1252).GetString(session.ReceiveUntil(p => p.Command == ServerCommand.PrintToPDF).Last().Data);
                Assert.Contains("/Names << /JavaScript", pdf);
                Assert.Contains("/JS (this.print\\(", pdf);
                Assert.EndsWith("%%EOF\n", pdf);

                Assert.StartsWith("%PDF-1.4", Encoding.ASCII.GetString(session.Save(AdobePDF)));
                Assert.Equal("The format RichTextFormat is not supported.", Assert.Throws<InvalidOperationException>(() => session.Save(RichTextFormat)).Message);
            }
        }
    }
}
