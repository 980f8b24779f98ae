extern alias worker;

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The worker process (006) as the service drives it: start, load, edit, save. One session per
    /// test, through the pipe framing. Worker sessions run one at a time (WorkerSession.Collection).
    /// </summary>
    [Collection(WorkerSession.Collection)]
    public class WorkerJobTests
    {
        private const int PlainText = 16, HTMLFormat = 4;
        private const int KeyDown = 0, Backspace = 8, Enter = 13, Right = 39;

        /// <summary>Whether a bitmap has dark (text) pixels in a rectangle.</summary>
        private static bool HasInk(Bitmap bitmap, Rectangle area)
        {
            for (int y = area.Top; y < Math.Min(area.Bottom, bitmap.Height); y++)
                for (int x = area.Left; x < Math.Min(area.Right, bitmap.Width); x++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            return false;
        }

        [Fact]
        public void Start_WrongArgumentsAndSessionSetup()
        {
            // wrong arguments: the message and -1
            var error = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(error);
            object exitCode;
            try
            {
                exitCode = typeof(worker::App.Overlays.ChildProcessHost).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "only-one" } });
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Equal(-1, exitCode);
            Assert.Contains("Wrong number of arguments", error.ToString());

            // started on two pipes, the session sets up and sends its settings back
            using (var session = new WorkerSession())
            {
                session.Send(ServerCommand.InitTxWrapper);
                var init = session.ReceiveUntil(p => p.Command == ServerCommand.TransferCSharpType && p.Text.Contains("\"BarcodeTextAlignment\""));
                Assert.Contains(init, p => p.Command == ServerCommand.SetAppMode);
                session.Send(ServerCommand.CreateObteZo);
                var created = session.ReceiveUntil(p => p.Command == ServerCommand.CaretStateChanged);
                Assert.Contains(created, p => p.Command == ServerCommand.DocumentSizeChanged);
                session.Send(ServerCommand.TXSettings, 0, 0, 0, "{\"EditMode\":1,\"ContextMenusEnabled\":true}");
                var settings = session.ReceiveUntil(p => p.Command == ServerCommand.TXSettings).Last();
                Assert.Equal(ServerCommand.TXSettings, settings.Command);
                Assert.Contains("ContextMenusEnabled", settings.Text);
            }
        }

        [Fact]
        public void Load_PlainTextAndHtml_ViewSendsTilesWithText()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                session.Send(ServerCommand.LoadText, PlainText, 0, 0, "Hello NorvoZo.\nSecond paragraph.");
                var packets = session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
                Assert.Equal("", (string)packets.Last().Json["excMsg"]);
                packets.AddRange(session.ReceiveFor(1500));
                int ping = packets.FindIndex(p => p.Command == ServerCommand.Ping);
                Assert.True(ping >= 0);
                Assert.Equal(ServerCommand.ImageRegions, packets[ping + 1].Command);
                Assert.Equal(packets[ping].Param1, packets[ping + 1].Param1);
                Bitmap tile = packets.Select(WorkerSession.TextViewTile).Last(b => b != null);
                Assert.Equal(new Size(800, 600), tile.Size);
                Assert.True(HasInk(tile, new Rectangle(90, 90, 300, 50)));
                Assert.False(HasInk(tile, new Rectangle(90, 300, 300, 200)));

                session.Send(ServerCommand.LoadText, HTMLFormat, 0, 0, "<html><body><p>First <b>HTML</b> paragraph.</p><p>Second one.</p></body></html>");
                packets = session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
                Assert.Equal("", (string)packets.Last().Json["excMsg"]);
                Assert.Equal("First HTML paragraph.\r\nSecond one.", session.SavePlainText());
            }
        }

        [Fact]
        public void Edit_KeysClickUndoRedo_ChangeTheDocumentAndSendTiles()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                session.Send(ServerCommand.LoadText, PlainText, 0, 0, "First line.\nSecond line.");
                session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
                session.ReceiveFor(1000);

                session.Type("AB");
                var packets = session.ReceiveFor(1500);
                Assert.Contains(packets, p => WorkerSession.TextViewTile(p) != null);
                Assert.Equal("ABFirst line.\r\nSecond line.", session.SavePlainText());

                session.Key(KeyDown, Backspace);
                session.Key(KeyDown, Right);
                session.Key(KeyDown, Enter);
                Assert.Equal("AF\r\nirst line.\r\nSecond line.", session.SavePlainText());

                // a click on the third line, at its start
                session.Click(97, 140);
                session.Type("Z");
                Assert.Equal("AF\r\nirst line.\r\nZSecond line.", session.SavePlainText());

                session.Send(ServerCommand.Undo);
                Assert.Equal("AF\r\nirst line.\r\nSecond line.", session.SavePlainText());
                session.Send(ServerCommand.Redo);
                Assert.Equal("AF\r\nirst line.\r\nZSecond line.", session.SavePlainText());
            }
        }

        [Fact]
        public void Click_FractionalCoordinates_PlaceTheCaretThere()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                session.Send(ServerCommand.LoadText, PlainText, 0, 0, "First line.\nSecond line.");
                session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);

                // a click at the second line's start, as a scaled page reports it
                foreach (int kind in new[] { 4, 5 })
                    session.Send(ServerCommand.ComponentEvent, kind, 0, 0, "{\"mousePos\":{\"X\":97.5,\"Y\":120.25},\"buttons\":1,\"modifierKeys\":0}");
                session.Type("Z");
                Assert.Equal("First line.\r\nZSecond line.", session.SavePlainText());
            }
        }

        [Fact]
        public void TrackedChangesViewerRefresh_BeforeTheViewerIsOpened_SessionGoesOn()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                session.Send(ServerCommand.TrackedChangesViewerRefresh);
                session.Type("A");
                Assert.Equal("A", session.SavePlainText());
            }
        }

        [Fact]
        public void Save_AnswersWithTheDocumentInTheFormatAsked()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                session.Send(ServerCommand.LoadText, HTMLFormat, 0, 0, "<p>Saved text.</p>");
                session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
                session.Type("New ");

                Assert.Equal("New Saved text.", session.SavePlainText());
                string html = Encoding.UTF8.GetString(session.Save(HTMLFormat));
                Assert.Contains("<p>New Saved text.</p>", html);
            }
        }
    }
}
