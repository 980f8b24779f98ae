extern alias worker;

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The worker's formatting commands and the ribbon state that follows the
    /// selection; tables, breaks, items and document targets. One session per test.
    /// </summary>
    public class FormattingCommandTests
    {
        private const int PlainText = 16;
        private const int ItemHypertextLink = 0, ItemLink = 4, ItemHeaderFooter = 12, Header = 1;
        private const int TableSelect = 0, TableDelete = 1, TableInsert = 2, TableCreate = 7, Row = 2, WholeTable = 3, After = 1;

        private static WorkerSession Open(string text)
        {
            var session = new WorkerSession();
            session.Start();
            session.Send(ServerCommand.LoadText, PlainText, 0, 0, text);
            session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
            return session;
        }

        /// <summary>The packets of a command: the worker runs commands in order, so its answer to a
        /// Ping sent after the command comes after them.</summary>
        private static List<Packet> Run(WorkerSession session, ServerCommand command, int p1 = 0, int p2 = 0, int p3 = 0, object data = null)
        {
            session.Send(command, p1, p2, p3, data == null ? null : data as string ?? JToken.FromObject(data).ToString());
            session.Send(ServerCommand.Ping);
            return session.ReceiveUntil(p => p.Command == ServerCommand.Pong);
        }

        /// <summary>The ribbon as the browser builds it: generated tabs, their definitions, each tab created.</summary>
        internal static List<JObject> BuildRibbon(WorkerSession session)
        {
            session.Send(ServerCommand.GenerateRibbonTabsAsync);
            var infos = session.ReceiveUntil(p => p.Command == ServerCommand.RibbonTabsGenerated).Last();
            Assert.Equal(ServerCommand.RibbonTabsGenerated, infos.Command);
            session.Send(ServerCommand.GetRibbonTabs, 0, 0, 0, infos.Text);
            var tabs = session.ReceiveUntil(p => p.Command == ServerCommand.RibbonTabTransferCompleted)
                .Where(p => p.Command == ServerCommand.RibbonTab).Select(p => p.Json).ToList();
            foreach (JObject tab in tabs)
                session.Send(ServerCommand.RibbonTabCreated, 0, 0, 0, new JObject { ["tabName"] = tab["name"] }.ToString());
            session.Send(ServerCommand.FinalizeRibbon);
            session.ReceiveUntil(p => p.Command == ServerCommand.RibbonTabsLoaded);
            return tabs;
        }

        private static JObject State(IEnumerable<Packet> packets, ServerCommand command, string key, string name)
        {
            return packets.Where(p => p.Command == command).Select(p => p.Json).LastOrDefault(j => (string)j[key] == name);
        }

        [Fact]
        public void Formatting_SelectionCommandsChangeTheDocumentAndTheRibbonFollows()
        {
            using (var session = Open("First paragraph.\nSecond paragraph."))
            {
                var tabs = BuildRibbon(session);
                Assert.Equal(13, tabs.Count);
                Assert.Contains(tabs, t => (string)t["name"] == "ribbonTabTableLayout" && !(bool)t["visible"]);

                // font grow/shrink: the font size box shows the selection's size (twips)
                var packets = Run(session, ServerCommand.GrowFont);
                Assert.Equal("260", (string)State(packets, ServerCommand.RibbonComboBoxState, "name", "cbFontSize")["value"]["selectedItem"]["Value"]);
                packets = Run(session, ServerCommand.ShrinkFont);
                Assert.Equal("240", (string)State(packets, ServerCommand.RibbonComboBoxState, "name", "cbFontSize")["value"]["selectedItem"]["Value"]);

                // a ribbon button sets the format; the other alignment buttons follow
                packets = Run(session, ServerCommand.RibbonButtonEvent, 1, 0, 0, new { tabName = "ribbonTabHome", buttonName = "btnBold" });
                Assert.True((bool)State(packets, ServerCommand.RibbonButtonState, "ButtonName", "btnBold")["Parameters"]);
                packets = Run(session, ServerCommand.RibbonButtonEvent, 1, 0, 0, new { tabName = "ribbonTabHome", buttonName = "tglBtnAlignCenter" });
                Assert.True((bool)State(packets, ServerCommand.RibbonButtonState, "ButtonName", "tglBtnAlignCenter")["Parameters"]);
                Assert.False((bool)State(packets, ServerCommand.RibbonButtonState, "ButtonName", "tglBtnAlignLeft")["Parameters"]);

                // indents show in the page layout tab's indent box
                packets = Run(session, ServerCommand.IncreaseIndent);
                Assert.True((double)State(packets, ServerCommand.RibbonTextBoxState, "name", "numParIndLeft")["value"] > 0);
                packets = Run(session, ServerCommand.DecreaseIndent);
                Assert.Equal(0, (double)State(packets, ServerCommand.RibbonTextBoxState, "name", "numParIndLeft")["value"]);

                // a list chosen from its menu toggles its button
                packets = Run(session, ServerCommand.RibbonMenuEvent, 1, 0, 0,
                    new { tabName = "ribbonTabHome", menuName = "mnuNumberedList", menuItemName = "mnuItemNumberedList_abc", parameter = "Letters" });
                Assert.True((bool)State(packets, ServerCommand.RibbonButtonState, "ButtonName", "drpDnBtnNumberedList")["Parameters"]);

                // landscape turns the pages
                var size = Run(session, ServerCommand.SetLandscape, 1).Last(p => p.Command == ServerCommand.DocumentSizeChanged).Json;
                Assert.True((int)size["Width"] > (int)size["Height"]);

                // the table tab shows inside a table only
                packets = Run(session, ServerCommand.TableCommand, TableCreate, 2, 2);
                Assert.True((bool)State(packets, ServerCommand.RibbonControlState, "name", "ribbonTabTableLayout")["value"]);
            }
        }

        [Fact]
        public void TablesBreaksItemsAndTargets_ChangeTheDocumentAndAnswer()
        {
            using (var session = Open("Hello world."))
            {
                // breaks: a line break moves the input position behind it; a blank page adds form feeds
                var packets = Run(session, ServerCommand.InsertBreak, 0);
                Assert.Equal(1, (int)packets.Last(p => p.Command == ServerCommand.InputPositionChanged).Json["InputPosition"]["textPosition"]);
                Run(session, ServerCommand.InsertBlankPage);
                Assert.Equal("\r\n\f\fHello world.", session.SavePlainText());

                // tables: the input position's table state follows create, delete and insert
                JToken table = Run(session, ServerCommand.TableCommand, TableCreate, 3, 2).Last(p => p.Command == ServerCommand.InputPositionChanged).Json;
                Assert.True((bool)table["IsInTable"]);
                Assert.True((bool)table["Table"]["RowsCanRemove"]);
                table = Run(session, ServerCommand.TableCommand, TableDelete, Row).Last(p => p.Command == ServerCommand.InputPositionChanged).Json["Table"];
                Assert.False((bool)table["RowsCanRemove"]);
                Run(session, ServerCommand.TableCommand, TableInsert, Row, After);
                Run(session, ServerCommand.TableCommand, TableSelect, WholeTable);
                table = Run(session, ServerCommand.TableCommand, TableSelect, Row).Last(p => p.Command == ServerCommand.InputPositionChanged).Json["Table"];
                Assert.True((bool)table["RowsCanRemove"]);

                // items: a link inserted and read back
                Run(session, ServerCommand.InsertItem, ItemHypertextLink, 0, 0, new { linkedText = "Site", linkTarget = "http://localhost/" });
                Assert.StartsWith("Site", session.SavePlainText().Substring(4));
                var link = Run(session, ServerCommand.GetItem, ItemLink).Last(p => p.Command == ServerCommand.GetItem);
                Assert.Equal(ItemHypertextLink, link.Param1);
                Assert.Equal("http://localhost/", (string)link.Json["target"]);

                // a header is activated and removed again
                packets = Run(session, ServerCommand.InsertItem, ItemHeaderFooter, Header);
                Assert.Contains(packets, p => p.Command == ServerCommand.ItemActivationStateChangedEvent && p.Param1 == ItemHeaderFooter && p.Param2 == 1);
                packets = Run(session, ServerCommand.DeleteItem, ItemHeaderFooter, Header);
                Assert.Contains(packets, p => p.Command == ServerCommand.ItemActivationStateChangedEvent && p.Param1 == ItemHeaderFooter && p.Param2 == 0);

                // document targets: a bookmark made by its dialog is listed, and can be gone to
                Run(session, ServerCommand.ShowDialog, 1, 38);
                Run(session, ServerCommand.DialogResult, 38, 0, 0, new { dialogResult = true, targetName = "intro", targetHashCode = 0, deleteable = true });
                var targets = Run(session, ServerCommand.GetDocumentTargets).Last(p => p.Command == ServerCommand.GetDocumentTargets);
                Assert.Equal("intro", (string)JArray.Parse(targets.Text).Single()["targetName"]);
                int hash = (int)Run(session, ServerCommand.ShowDialog, 1, 38).Last(p => p.Command == ServerCommand.ShowDialog).Json["bookmarks"][0]["hash"];
                Run(session, ServerCommand.CloseDialog);
                Run(session, ServerCommand.GoToItem, 3, 0, 0, new { hashcode = hash });
                // a target named by nothing is only logged, and the session goes on
                Run(session, ServerCommand.GoToItem, 3, 0, 0, "{}");
                Assert.Contains("Site", session.SavePlainText());
            }
        }

        [Fact]
        public void SubTextPart_RemoveByANameNoPartHas_RemovesNothing()
        {
            const int AddItem = 4, RemoveItem = 5;
            using (var session = Open("Hello world."))
            {
                Run(session, ServerCommand.ClientSubTextPart, AddItem, 0, 0,
                    new { TextPartType = 1, TextPartIndex = -1, SubTextPart = new { Name = "greeting", ID = 1, Start = 1, Length = 5 } });
                // the input position stands in the part; the request names a part that is gone
                var answer = Run(session, ServerCommand.ClientSubTextPart, RemoveItem, 0, 0,
                    new { TextPartType = 1, TextPartIndex = -1, SubTextPart = new { Name = "farewell", ID = 2 }, KeepText = false, KeepNested = false })
                    .Last(p => p.Command == ServerCommand.ClientSubTextPart);
                Assert.DoesNotContain("true", answer.Text);
                Assert.Equal("Hello world.", session.SavePlainText());
            }
        }
    }
}
