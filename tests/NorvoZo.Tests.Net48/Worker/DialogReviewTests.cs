extern alias worker;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

// The worker sessions of the tests run in one process, and libgdiplus (pango, cairo) deadlocks or
// crashes when several threads draw text at once: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The worker's dialogs and review sidebars as the browser drives them, through the pipe framing.
    /// </summary>
    public class DialogReviewTests
    {
        private const int PlainText = 16, KeyDown = 0, Delete = 46, Home = 36, End = 35, Down = 40, Enter = 13, ShiftRight = 39;
        private const int TXDialog = 0, HTMLDialog = 1, FontDialog = 1, ParagraphFormatDialog = 2;
        private const int OptionsDialog = 15, SaveDocumentAsDialog = 18, CannotTrackChangeDialog = 29, InsertBookmarkDialog = 38;
        private const int TrackChanges = 1, Comments = 4, TrackChangesView = 5;
        private const int ReplySent = 1, CommentDeleted = 2;
        private const string Text = "Hello world.\nSecond.";

        private static WorkerSession Start()
        {
            var session = new WorkerSession();
            session.Start();
            session.Send(ServerCommand.LoadText, PlainText, 0, 0, Text);
            session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
            session.ReceiveFor(500);
            return session;
        }

        private static Packet Next(WorkerSession session, ServerCommand command, Func<Packet, bool> match = null)
        {
            Packet packet = session.ReceiveUntil(p => p.Command == command && (match == null || match(p))).LastOrDefault();
            Assert.True(packet != null && packet.Command == command, "no " + command);
            return packet;
        }

        private static Packet Dialog(WorkerSession session, int category, int type)
        {
            session.Send(ServerCommand.ShowDialog, category, type);
            return Next(session, ServerCommand.ShowDialog, p => p.Param1 == category && p.Param2 == type);
        }

        private static void Answer(WorkerSession session, int type, string json)
        {
            session.Send(ServerCommand.DialogResult, type, 0, 0, json);
        }

        [Fact]
        public void HtmlDialogs_ResourcesPageResultAndEffect()
        {
            using (var session = Start())
            {
                session.Send(ServerCommand.RequestControlResources);
                Assert.Contains("WEBCONTROL_", Next(session, ServerCommand.ControlResources).Text);

                session.Send(ServerCommand.GetDialogResources, SaveDocumentAsDialog);
                JObject resources = Next(session, ServerCommand.GetDialogResources).Json;
                Assert.Equal("Save as", (string)resources["resources"]["SAVEDOCAS_DIALOG_TITLE"]);
                Assert.Contains("txDialog_SaveDocumentAsDialog", (string)resources["resourceName"]);

                // save as: the name gets the format's extension, the document comes back
                Assert.Equal(32, (int)Dialog(session, HTMLDialog, SaveDocumentAsDialog).Json["StreamType"]);
                Answer(session, SaveDocumentAsDialog, "{\"dialogResult\":true,\"fileName\":\"report\",\"streamType\":16}");
                JObject saved = Next(session, ServerCommand.SaveDocumentAs).Json;
                Assert.Equal("report.txt", (string)saved["fileName"]);
                Assert.Equal(Text.Replace("\n", "\r\n"), Encoding.UTF8.GetString(Convert.FromBase64String((string)saved["doc"])));

                // options: a confirmed dialog sets the engine, a cancelled or unreadable one does not
                Assert.False((bool)Dialog(session, HTMLDialog, OptionsDialog).Json["txsettings"]["hyphEnabled"]);
                string options = "\"cssSaveMode\":32768,\"reqPDFDocPwd\":false,\"pdfDocPwd\":\"\",\"pdfa\":false,\"hyphEnabled\":true,\"langDetectEnabled\":false,\"spellCheckEnabled\":false}";
                Answer(session, OptionsDialog, "{\"dialogResult\":true," + options);
                Assert.True((bool)Dialog(session, HTMLDialog, OptionsDialog).Json["txsettings"]["hyphEnabled"]);
                Answer(session, OptionsDialog, "not json");
                Answer(session, OptionsDialog, "{\"dialogResult\":false," + options.Replace("true", "false"));
                Assert.True((bool)Dialog(session, HTMLDialog, OptionsDialog).Json["txsettings"]["hyphEnabled"]);
            }
        }

        [Fact]
        public void InsertBookmarkDialog_AUserBookmarkIsNotReadOnly()
        {
            using (var session = Start())
            {
                JsApiTests.Value(session, 1, JsApiTests.Prop("DocumentTargets"), JsApiTests.Call("Add", "mark"));
                JToken bookmark = Dialog(session, HTMLDialog, InsertBookmarkDialog).Json["bookmarks"].Single();
                Assert.Equal("mark", (string)bookmark["name"]);
                Assert.False((bool)bookmark["isReadOnly"]);
            }
        }

        [Fact]
        public void TxDialog_ShownAsImage_ClosedByClientOrKey()
        {
            using (var session = Start())
            {
                JObject shown = Dialog(session, TXDialog, FontDialog).Json;
                Assert.Equal(360, (int)shown["image"]["size"]["Width"]);
                Assert.NotEmpty((string)shown["image"]["imageData"]);

                // one engine dialog at a time
                session.Send(ServerCommand.ShowDialog, TXDialog, ParagraphFormatDialog);
                Next(session, ServerCommand.ConsoleLog, p => p.Text.Contains("still open"));

                // closed by the client: another can open; closed by Enter: the worker says so
                session.Send(ServerCommand.CloseDialog, 0);
                Dialog(session, TXDialog, ParagraphFormatDialog);
                session.Send(ServerCommand.ComponentEvent, KeyDown, 4, 0, "{\"key\":" + Enter + ",\"modifierKeys\":0}");
                Packet closed = Next(session, ServerCommand.CloseDialog);
                Assert.Equal(ParagraphFormatDialog, closed.Param1);
                Assert.Equal(0, closed.Param2);
            }
        }

        [Fact]
        public void CannotTrackChange_AskedOnlyWhileTracking_AndAnswered()
        {
            using (var session = Start())
            {
                session.Send(ServerCommand.TableCommand, 7, 2, 2);
                session.Send(ServerCommand.TableCommand, 1, 3);
                session.Send(ServerCommand.TableCommand, 7, 2, 2);
                session.Send(ServerCommand.TrackChangesEnabledState, 1);
                Assert.DoesNotContain(session.ReceiveUntil(p => p.Command == ServerCommand.TrackChangesEnabledState), p => p.Command == ServerCommand.ShowDialog);

                session.Send(ServerCommand.TableCommand, 1, 3);
                Packet asked = Next(session, ServerCommand.ShowDialog);
                Assert.Equal(CannotTrackChangeDialog, asked.Param2);
                Assert.False(string.IsNullOrEmpty((string)asked.Json["prompt"]));
                Answer(session, CannotTrackChangeDialog, "{\"dialogResult\":true}");

                // the table went anyway: a second removal finds none and asks nothing
                session.Send(ServerCommand.TableCommand, 1, 3);
                Assert.DoesNotContain(session.ReceiveFor(1000), p => p.Command == ServerCommand.ShowDialog);
            }
        }

        private static void Button(WorkerSession session, string name)
        {
            session.Send(ServerCommand.RibbonButtonEvent, 1, 0, 0, "{\"tabName\":\"ribbonTabProofing\",\"buttonName\":\"" + name + "\"}");
        }

        private static void MenuItem(WorkerSession session, string menu, string item, string parameter)
        {
            session.Send(ServerCommand.RibbonMenuEvent, 1, 0, 0,
                "{\"tabName\":\"ribbonTabProofing\",\"menuName\":\"" + menu + "\",\"menuItemName\":\"" + item + "\",\"parameter\":\"" + parameter + "\"}");
        }

        private static WorkerSession StartWithRibbon()
        {
            var session = Start();
            session.Send(ServerCommand.GenerateRibbonTabsAsync);
            Next(session, ServerCommand.RibbonTabsGenerated);
            return session;
        }

        private static int Count(WorkerSession session, ServerCommand command)
        {
            return Next(session, command).Param1;
        }

        /// <summary>A review tab button's click and what it made (a Ping's Pong ends them).</summary>
        private static List<Packet> Click(WorkerSession session, string name)
        {
            Button(session, name);
            session.Send(ServerCommand.Ping);
            return session.ReceiveUntil(p => p.Command == ServerCommand.Pong);
        }

        private static void Select(WorkerSession session, int characters)
        {
            for (int i = 0; i < characters; i++)
                session.Send(ServerCommand.ComponentEvent, KeyDown, 0, 0, "{\"key\":" + ShiftRight + ",\"modifierKeys\":1}");
        }

        [Fact]
        public void ReviewTab_AfterTheRibbonRoundTrip_TogglesAndSpellingAct()
        {
            using (var session = Start())
            {
                FormattingCommandTests.BuildRibbon(session);
                Assert.Equal(new[] { TrackChanges }, Click(session, "tglBtnTrackedChanges").Where(p => p.Command == ServerCommand.ShowSideBar).Select(p => p.Param1));
                Assert.Equal(new[] { Comments }, Click(session, "tglBtnComments").Where(p => p.Command == ServerCommand.ShowSideBar).Select(p => p.Param1));
                Assert.Contains(Click(session, "btnSpelling"), p => p.Command == ServerCommand.ShowDialog || p.Command == ServerCommand.TCPServerMessage);
            }
        }

        [Fact]
        public void ReviewTab_AllChangesAcceptedOrRejected_AllCommentsDeleted()
        {
            using (var session = StartWithRibbon())
            {
                Button(session, "btnTrackChanges");
                session.Type("ab");
                session.Key(KeyDown, End);
                session.Type("c");
                Next(session, ServerCommand.TrackedChangesCount, p => p.Param1 == 2);
                MenuItem(session, "mnuAcceptTrackedChange", "mnuItemAcceptTrackedChange_AcceptAllChanges", "AcceptAll");
                Next(session, ServerCommand.TrackedChangesCount, p => p.Param1 == 0);

                session.Key(KeyDown, Home);
                session.Type("x");
                session.Key(KeyDown, Delete);
                Next(session, ServerCommand.TrackedChangesCount, p => p.Param1 == 2);
                MenuItem(session, "mnuRejectTrackedChange", "mnuItmRejectTrackedChange_RejectAllChanges", "RejectAll");
                Next(session, ServerCommand.TrackedChangesCount, p => p.Param1 == 0);
                Assert.Equal("abHello world.c\r\nSecond.", session.SavePlainText());

                Button(session, "btnTrackChanges");
                Button(session, "tglBtnComments");
                Select(session, 5);
                Button(session, "btnAddComment");
                session.Key(KeyDown, Down);
                Select(session, 3);
                Button(session, "btnAddComment");
                Next(session, ServerCommand.CommentsCount, p => p.Param1 == 2);
                MenuItem(session, "mnuDeleteComment", "mnuItemDeleteComment_AllComments", "AllComments");
                Next(session, ServerCommand.CommentsCount, p => p.Param1 == 0);
            }
        }

        [Fact]
        public void TrackedChanges_ReviewTab_SidebarListsThem_AcceptAndReject()
        {
            using (var session = StartWithRibbon())
            {
                Button(session, "btnTrackChanges");
                Assert.Equal(1, Next(session, ServerCommand.TrackChangesEnabledState).Param1);
                session.Type("ab");
                Assert.Equal(1, Count(session, ServerCommand.TrackedChangesCount));

                Button(session, "tglBtnTrackedChanges");
                Assert.Equal(TrackChanges, Next(session, ServerCommand.ShowSideBar).Param1);
                session.Send(ServerCommand.TrackChangesViewerInitiate);
                session.Send(ServerCommand.WindowResized, 1, 0, 0,
                    "{\"trackChangesViewerInfo\":{\"location\":{\"X\":0,\"Y\":0},\"size\":{\"Width\":300,\"Height\":200}}}");
                Packet list = Next(session, ServerCommand.ImageRegions, p => (int?)p.Json["componentType"] == TrackChangesView && (int)p.Json["tiles"][0]["size"]["Width"] == 300);
                Assert.Contains("imageData", list.Text);

                MenuItem(session, "mnuAcceptTrackedChange", "mnuItemAcceptTrackedChange_AcceptThisChange", "AcceptThis");
                Assert.Equal(0, Count(session, ServerCommand.TrackedChangesCount));
                session.Key(KeyDown, Home);
                session.Key(KeyDown, Delete);
                Assert.Equal(1, Count(session, ServerCommand.TrackedChangesCount));
                MenuItem(session, "mnuRejectTrackedChange", "mnuItmRejectTrackedChange_RejectThisChange", "RejectThis");
                Assert.Equal(0, Count(session, ServerCommand.TrackedChangesCount));
                Assert.Equal("ab" + Text.Replace("\n", "\r\n"), session.SavePlainText());
            }
        }

        [Fact]
        public void Comments_ReviewTabAndSidebar_AddedListedRepliedDeleted()
        {
            using (var session = StartWithRibbon())
            {
                Button(session, "tglBtnComments");
                Assert.Empty(Next(session, ServerCommand.SideBarState, p => p.Param1 == Comments).Json["comments"]);
                Assert.Equal(0, Count(session, ServerCommand.CommentsCount));

                // no selection: the user is told; the selected word: a comment is listed
                Button(session, "btnAddComment");
                Next(session, ServerCommand.TCPServerMessage);
                for (int i = 0; i < 5; i++)
                    session.Send(ServerCommand.ComponentEvent, KeyDown, 0, 0, "{\"key\":" + ShiftRight + ",\"modifierKeys\":1}");
                Button(session, "btnAddComment");
                JToken comment = Next(session, ServerCommand.SideBarState, p => p.Param2 == 1 && p.Json["comments"].Any()).Json["comments"][0];
                Assert.Equal(1, Count(session, ServerCommand.CommentsCount));
                Assert.Equal(5, (int)comment["length"]);
                int hashcode = (int)comment["hashcode"];

                session.Send(ServerCommand.CommentsSidebarEvent, ReplySent, 0, 0, "{\"reply\":\"A reply\",\"repliedCommentHashcode\":" + hashcode + "}");
                Assert.Equal(2, Count(session, ServerCommand.CommentsCount));
                session.Send(ServerCommand.CommentsSidebarEvent, CommentDeleted, 0, 0, "{\"hashcode\":" + hashcode + "}");
                Assert.Empty(Next(session, ServerCommand.SideBarState, p => p.Param2 == 1 && !p.Json["comments"].Any()).Json["comments"]);
                Assert.Equal(0, Count(session, ServerCommand.CommentsCount));
                Assert.Equal(Text.Replace("\n", "\r\n"), session.SavePlainText());
            }
        }
    }
}
