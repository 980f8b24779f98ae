extern alias web;

using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using web::NorvoZo.Web;
using Xunit;

namespace NorvoZo.Tests.Web
{
    public class WebSocketHandlerTests
    {
        // ServerCommand codes of the protocol
        const int GetFileList = 14, OpenFile = 15, Zoom = 45, ConsoleLog = 51, ImageLoaded = 52, DisplayVisualElement = 86,
            SaveDocumentFile = 94, LoadText = 107, EditMode = 111, Selection = 112, BackColor = 113, RequestControlResources = 115,
            OpenDirectory = 119, ContextMenusEnabled = 123, TextPart = 125, SetFormattingPrinter = 134, EnableSaveMenuItem = 201,
            ClientConnectionLost = 203, WebSocketHandlerState = 237, TCPServerMessage = 50;

        static string Base64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        [Fact]
        public async Task BrowserFramesReachTheServiceAndAnswersComeBackUntilTheBrowserCloses()
        {
            await using var session = await WebSession.StartAsync();
            Assert.Equal(RequestControlResources, session.RequestAfterConnectionID.Command);
            Assert.NotNull(session.Handler);

            await session.SendBrowserAsync("{\"CommandID\":45,\"Param1\":150,\"Param2\":2,\"Param3\":3}");
            Assert.Equal(new Frame(Zoom, 150, 2, 3, new byte[0]) with { Data = null }, session.ReadFrame() with { Data = null });

            session.SendFrame(33, 7, 0, 0, "{\"Line\":4}"); // InputPositionChanged
            var msg = await session.ReceiveBrowserAsync(33);
            Assert.Equal(7, msg.GetProperty("Param1").GetInt32());
            Assert.Equal(4, msg.GetProperty("Data").GetProperty("Line").GetInt32());

            await session.Browser.CloseAsync(WebSocketCloseStatus.NormalClosure, "", WebSession.Timeout());
            var commands = Enumerable.Repeat(0, 10).Select(_ => session.ReadFrame()).TakeWhile(f => f != null).Select(f => f.Command).ToList();
            Assert.Contains(ClientConnectionLost, commands);
            Assert.True(commands.All(c => c == ImageLoaded || c == ClientConnectionLost));
        }

        [Fact]
        public async Task TheServiceClosingEndsTheBrowserSession()
        {
            await using var session = await WebSession.StartAsync();
            session.ServiceConnection.Close();
            Assert.Null(await session.ReceiveBrowserAsync());
            Assert.Equal(WebSocketState.CloseReceived, session.Browser.State);
        }

        [Fact]
        public async Task LoadTextAndSaveTextAwaitTheAnswer()
        {
            await using var session = await WebSession.StartAsync();
            var load = Task.Run(() => session.Handler.LoadText("Hello", StringStreamType.PlainText));
            Frame request = session.ReadFrame(LoadText);
            Assert.Equal((16, "Hello"), (request.Param1, request.Text));
            Assert.False(load.IsCompleted);
            session.SendFrame(LoadText, 16, request.Param2, 0, "{\"excMsg\":\"\"}");
            await load.WaitAsync(TimeSpan.FromSeconds(10));

            var save = Task.Run(() => { session.Handler.SaveText(out string text, StringStreamType.PlainText); return text; });
            request = session.ReadFrame(SaveDocumentFile);
            Assert.Equal(16, request.Param1);
            session.SendFrame(SaveDocumentFile, 16, request.Param2, 0, "{\"excMsg\":\"\",\"data\":\"" + Base64("Saved text") + "\"}");
            Assert.Equal("Saved text", await save.WaitAsync(TimeSpan.FromSeconds(10)));

            // an error reported for the save is thrown to the caller
            save = Task.Run(() => { session.Handler.SaveText(out string text, StringStreamType.PlainText); return text; });
            request = session.ReadFrame(SaveDocumentFile);
            session.SendFrame(SaveDocumentFile, 16, request.Param2, 0, "{\"excMsg\":\"Disk full\"}");
            Assert.Equal("Disk full", (await Assert.ThrowsAsync<Exception>(() => save)).Message);
        }

        [Fact]
        public async Task SaveTextToAPathWritesTheFileAndEnablesSave()
        {
            await using var session = await WebSession.StartAsync();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            var save = Task.Run(() => session.Handler.SaveText(path, StreamType.PlainText));
            Frame request = session.ReadFrame(SaveDocumentFile);
            session.SendFrame(SaveDocumentFile, 16, request.Param2, 0, "{\"excMsg\":\"\",\"data\":\"" + Base64("On disk") + "\"}");
            await save.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("On disk", File.ReadAllText(path));
            Assert.Equal(1, (await session.ReceiveBrowserAsync(EnableSaveMenuItem)).GetProperty("Param1").GetInt32());
            File.Delete(path);
        }

        [Fact]
        public async Task ASaveToAPathCutShortByTheServiceClosingLeavesTheFileAsItWas()
        {
            await using var session = await WebSession.StartAsync();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, "Kept");
            var save = Task.Run(() => session.Handler.SaveText(path, StreamType.PlainText));
            session.ReadFrame(SaveDocumentFile);
            session.ServiceConnection.Close();
            await save.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("Kept", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public async Task SettingsGoToTheServiceAndTheServiceStateIsApplied()
        {
            await using var session = await WebSession.StartAsync();
            var handler = session.Handler;
            handler.EditMode = web::NorvoZo.Web.EditMode.ReadOnly;
            Assert.Equal(3, session.ReadFrame(EditMode).Param1);
            handler.ContextMenusEnabled = false;
            Assert.Equal(0, session.ReadFrame(ContextMenusEnabled).Param1);
            handler.DocumentTargetMarkers = false;
            Assert.Equal((2, 0), session.ReadFrame(DisplayVisualElement) is var f ? (f.Param1, f.Param2) : default);
            handler.BackColor = Color.FromArgb(255, 0, 128);
            Assert.Equal("{\"R\":255,\"G\":0,\"B\":128}", session.ReadFrame(BackColor).Text);

            var printer = Task.Run(() => handler.FormattingPrinter = "Office");
            Frame request = session.ReadFrame(SetFormattingPrinter);
            Assert.Equal("Office", request.Text);
            session.SendFrame(SetFormattingPrinter, request.Param3, 0, 0, "{\"ExcMsg\":\"\",\"Content\":\"Office (default)\"}");
            await printer.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("Office (default)", handler.FormattingPrinter);

            session.SendFrame(WebSocketHandlerState, 0, 0, 0, "{\"EditMode\":2,\"BackColor\":\"#00FF00\",\"StatusBarColor\":\"navy\"," +
                "\"ControlChars\":true,\"FormattingPrinter\":\"P\",\"UserNames\":[\"ann\"]}");
            for (int i = 0; i < 100 && !handler.AreTXComponentsLoaded; i++)
                await Task.Delay(50);
            Assert.True(handler.AreTXComponentsLoaded);
            Assert.Equal(web::NorvoZo.Web.EditMode.ReadAndSelect, handler.EditMode);
            Assert.Equal(Color.Lime.ToArgb(), handler.BackColor.ToArgb());
            Assert.Equal(Color.Navy.ToArgb(), handler.StatusBarColor.ToArgb());
            Assert.Equal((true, false, "P", "ann"), (handler.ControlChars, handler.TableGridLines, handler.FormattingPrinter, handler.UserNames.Single()));
        }

        [Fact]
        public async Task SelectionAndTextPartsAreAskedFromTheService()
        {
            await using var session = await WebSession.StartAsync();
            var handler = session.Handler;

            // the worker's answers as it sends them: {ExcMsg, Content}
            void Answer(Frame request, string content) =>
                session.SendFrame(request.Command, request.Param3, 0, 0, "{\"ExcMsg\":\"\",\"Content\":" + content + "}");

            var get = Task.Run(() => handler.Selection);
            Frame request = session.ReadFrame(Selection);
            Assert.Equal((0, "{\"TextPartType\":0,\"Index\":0}"), (request.Param1, request.Text));
            Answer(request, "{\"command\":0,\"Start\":3,\"Length\":4}");
            var selection = await get.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal((3, 4), (selection.Start, selection.Length));

            var set = Task.Run(() => handler.Selection = new web::NorvoZo.Web.Selection(5, 2));
            Answer(session.ReadFrame(Selection), "{\"command\":0,\"Start\":0,\"Length\":0}");
            request = session.ReadFrame(Selection);
            Assert.Equal((1, "{\"Start\":5,\"Length\":2,\"TextPart\":null}"), (request.Param1, request.Text));
            await set.WaitAsync(TimeSpan.FromSeconds(10));

            // the selection's text: saved and loaded in the text part at the input position (type 0, index -1)
            var save = Task.Run(() => { selection.Save(out string text, StringStreamType.PlainText); return text; });
            request = session.ReadFrame(Selection);
            Assert.Equal((4, 16, "{\"TextPartType\":0,\"Index\":-1}"), (request.Param1, request.Param2, request.Text));
            Answer(request, "{\"command\":4,\"DocData\":\"" + Base64("world") + "\",\"streamType\":16}");
            Assert.Equal("world", await save.WaitAsync(TimeSpan.FromSeconds(10)));
            var load = Task.Run(() => selection.Load("planet", StringStreamType.PlainText));
            request = session.ReadFrame(Selection);
            Assert.Equal((2, "{\"TextPartType\":0,\"Index\":-1,\"DocData\":\"" + Base64("planet") + "\"}"), (request.Param1, request.Text));
            Answer(request, "{\"command\":2}");
            await load.WaitAsync(TimeSpan.FromSeconds(10));

            var first = Task.Run(() => handler.TextParts.First());
            request = session.ReadFrame(TextPart);
            Assert.Equal((1, 0), (request.Param1, request.Param2));
            Answer(request, "{\"Type\":2,\"Index\":0,\"Section\":1,\"HeaderFooterType\":1}");
            var headerFooter = Assert.IsType<HeaderFooter>(await first.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal((1, HeaderFooterType.Header), (headerFooter.Section, headerFooter.Type));

            var count = Task.Run(() => handler.TextParts.Count);
            request = session.ReadFrame(TextPart);
            Assert.Equal(0, request.Param1);
            Answer(request, "{\"Count\":2}");
            Assert.Equal(2, await count.WaitAsync(TimeSpan.FromSeconds(10)));
            var activate = Task.Run(() => handler.TextParts.Activate(headerFooter));
            request = session.ReadFrame(TextPart);
            Assert.Equal((2, "{\"TextPartType\":2,\"Index\":0}"), (request.Param1, request.Text));
            Answer(request, "{\"CouldActivate\":true}");
            Assert.True(await activate.WaitAsync(TimeSpan.FromSeconds(10)));

            // an error reported for a command is thrown to the caller
            count = Task.Run(() => handler.TextParts.Count);
            request = session.ReadFrame(TextPart);
            session.SendFrame(TextPart, request.Param3, 0, 0, "{\"ExcMsg\":\"No document\",\"Content\":null}");
            Assert.Equal("No document", (await Assert.ThrowsAsync<Exception>(() => count)).Message);
        }

        [Fact]
        public async Task TheInternalFormatIsSavedAndLoadedAsBytes()
        {
            await using var session = await WebSession.StartAsync();
            byte[] document = Encoding.Unicode.GetBytes("Café Ørsted\0");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tx");
            var save = Task.Run(() => session.Handler.SaveText(path, StreamType.InternalFormat));
            Frame request = session.ReadFrame(SaveDocumentFile);
            Assert.Equal(2, request.Param1);
            session.SendFrame(SaveDocumentFile, 2, request.Param2, 0, "{\"excMsg\":\"\",\"data\":\"" + Convert.ToBase64String(document) + "\"}");
            await save.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(document, File.ReadAllBytes(path));

            var load = Task.Run(() => session.Handler.LoadText(path, StreamType.InternalFormat));
            request = session.ReadFrame(LoadText);
            Assert.Equal(2, request.Param1);
            Assert.Equal(document, request.Data);
            session.SendFrame(LoadText, 2, request.Param2, 0, "{\"excMsg\":\"\"}");
            await load.WaitAsync(TimeSpan.FromSeconds(10));
            File.Delete(path);
        }

        [Fact]
        public async Task MailMergeDataIsSentAsTheWorkerExpects()
        {
            await using var session = await WebSession.StartAsync();
            var handler = session.Handler;

            handler.LoadJsonData("[{\"Name\":\"Ann\"}]");
            Frame json = session.ReadFrame(OpenFile);
            Assert.Equal((2, 2, 1, "[{\"Name\":\"Ann\"}]"), (json.Param1, json.Param2, json.Param3, json.Text));

            var model = new[] { new { Name = "Ann", Total = 1234.5m, Orders = new[] { new { Id = 7 }, new { Id = 8 } } } };
            handler.LoadDataFromModel(model, new CultureInfo("de-DE"));
            Frame xml = session.ReadFrame(OpenFile);
            Assert.Equal((2, 1, 1), (xml.Param1, xml.Param2, xml.Param3));
            var dataSet = new DataSet();
            dataSet.ReadXml(new StringReader(xml.Text));
            DataRow master = dataSet.Tables["master"].Rows[0];
            Assert.Equal(("Ann", "1234,5"), ((string)master["Name"], (string)master["Total"]));
            Assert.Equal(new[] { "7", "8" }, master.GetChildRows(dataSet.Relations[0]).Select(r => (string)r["Id"]));

            var table = new DataTable("customers");
            table.Columns.Add("Name");
            table.Rows.Add("Bob");
            var source = new DataSet();
            source.Tables.Add(table);
            handler.LoadDatabase(source);
            xml = session.ReadFrame(OpenFile);
            dataSet = new DataSet();
            dataSet.ReadXml(new StringReader(xml.Text));
            Assert.Equal("Bob", dataSet.Tables["customers"].Rows[0]["Name"]);
        }

        [Fact]
        public async Task TheFileBrowserListsOpensAndStaysInItsFolder()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllText(Path.Combine(root, "a.txt"), "A");
            File.WriteAllText(Path.Combine(root, "sub", "b.rtf"), "{\\rtf1 B}");
            await using var session = await WebSession.StartAsync();
            session.Handler.SetFileDirectory(root, FileType.Document);

            await session.SendBrowserAsync("{\"CommandID\":14,\"Param1\":0}");
            Frame list = session.ReadFrame(GetFileList);
            session.SendFrame(GetFileList, list.Param1, 0, 0, "");
            var data = (await session.ReceiveBrowserAsync(GetFileList)).GetProperty("Data");
            Assert.Equal(("a.txt", "sub"), (data.GetProperty("FileNames")[0].GetString(), data.GetProperty("DirNames")[0].GetString()));
            Assert.Equal(1, data.GetProperty("DirNames").GetArrayLength());

            await session.SendBrowserAsync("{\"CommandID\":119,\"Data\":\"sub\"}");
            data = (await session.ReceiveBrowserAsync(GetFileList)).GetProperty("Data");
            Assert.Equal(("b.rtf", ".."), (data.GetProperty("FileNames")[0].GetString(), data.GetProperty("DirNames")[0].GetString()));

            await session.SendBrowserAsync("{\"CommandID\":119,\"Data\":\"../..\"}");
            Assert.Contains("root directory", (await session.ReceiveBrowserAsync(ConsoleLog)).GetProperty("Data").GetProperty("Message").GetString());

            await session.SendBrowserAsync("{\"CommandID\":15,\"Param1\":0,\"Data\":\"../a.txt\"}");
            Assert.Contains("a.txt", (await session.ReceiveBrowserAsync(TCPServerMessage)).GetProperty("Data").GetProperty("message").GetString());

            await session.SendBrowserAsync("{\"CommandID\":15,\"Param1\":0,\"Data\":\"b.rtf\"}");
            Frame open = session.ReadFrame(OpenFile);
            Assert.Equal((0, 8, Base64("{\\rtf1 B}")), (open.Param1, open.Param2, open.Text));
            Assert.Equal(1, (await session.ReceiveBrowserAsync(EnableSaveMenuItem)).GetProperty("Param1").GetInt32());

            // upload: a file the browser sends along is passed on as it is
            await session.SendBrowserAsync("{\"CommandID\":15,\"Param1\":1,\"Param3\":1,\"Data\":\"iVBORw0K\"}");
            Assert.Equal((1, 1, "iVBORw0K"), session.ReadFrame(OpenFile) is var up ? (up.Param1, up.Param3, up.Text) : default);

            // download: a save the browser asked for goes back to it
            await session.SendBrowserAsync("{\"CommandID\":94,\"Param1\":16,\"Param2\":-1}");
            Frame save = session.ReadFrame(SaveDocumentFile);
            session.SendFrame(SaveDocumentFile, save.Param1, save.Param2, 0, "{\"excMsg\":\"\",\"data\":\"" + Base64("Text") + "\"}");
            data = (await session.ReceiveBrowserAsync(SaveDocumentFile)).GetProperty("Data");
            Assert.Equal(("Text", 16), (data.GetProperty("Data").GetString(), data.GetProperty("StreamType").GetInt32()));
            Directory.Delete(root, true);
        }
    }
}
