extern alias worker;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web;
using NorvoZo.Web.Json;
using NorvoZo.Web.MVC.Controllers;
using NorvoZo.Web.Server;
using NorvoZo.Tests.Worker;
using Xunit;
using WorkerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace Web.Tests
{
    using StreamType = NorvoZo.Web.StreamType;
    using StringStreamType = NorvoZo.Web.StringStreamType;
    using BinaryStreamType = NorvoZo.Web.BinaryStreamType;
    using FileType = NorvoZo.Web.FileType;
    using EditMode = NorvoZo.Web.EditMode;

    public class WebTests
    {
        static void Reply(FakeService service, Packet request, object content)
        {
            service.Send(request.Command, request.P3, 0, 0, new { ExcMsg = "", Content = content });
        }

        /// <summary>Hands the handler's next request of the command to the worker, and its answer back.</summary>
        static Packet Relay(FakeService service, WorkerSession worker, ServerCommand command)
        {
            var request = service.Expect(command);
            worker.Send((WorkerCommand)command, request.P1, request.P2, request.P3, request.Text);
            var answer = worker.ReceiveUntil(p => p.Command == (WorkerCommand)command).Last();
            service.Send(command, answer.Param1, answer.Param2, answer.Param3, answer.Data);
            return request;
        }

        [Fact]
        public void ObteZo_RendersEditorAndSettings_ThenWorksThroughTheHandlerItsPageConnects()
        {
            using (var service = new FakeService())
            {
                var control = new ObteZo { WebSocketHandlerPath = "/ws", ServiceAddress = IPAddress.Loopback, ServicePort = service.Port };
                var html = new StringWriter();
                control.RenderControl(new HtmlTextWriter(html));

                Assert.Contains("<div id=\"__txWebControlTempContainer\"", html.ToString());
                Assert.Contains("new WebSocket(", html.ToString());
                var json = html.ToString().Split(new[] { "var NorvoZoSettings = " }, StringSplitOptions.None)[1].Split(new[] { ";</script>" }, StringSplitOptions.None)[0];
                var settings = (Dictionary<string, object>)JsonConvert.DeserializeObject(json);
                Assert.Equal("/ws/", settings["WebSocketHandlerPath"]);
                Assert.False(control.IsReady);

                // the page's script connects a handler (as TXWebSocketController makes it) and names its ID
                using (var link = new WebLink(service, new WebSocketHandler()))
                {
                    link.BrowserSends(new { CommandID = ServerCommand.SetConnectionID, Data = settings["WebSocketID"] });
                    Assert.Equal(settings["WebSocketID"], service.Expect(ServerCommand.SetConnectionID).Text);
                    service.Send(ServerCommand.ServerEvent, 0);
                    SpinWait.SpinUntil(() => control.IsReady, 10000);
                    Assert.True(control.IsReady);

                    var load = Task.Run(() => control.LoadText("Hello", StringStreamType.PlainText));
                    var request = service.Expect(ServerCommand.LoadText);
                    Assert.Equal((int)StreamType.PlainText, request.P1);
                    Assert.Equal("Hello", request.Text);
                    service.Send(ServerCommand.LoadText, request.P1, request.P2, 0, new { excMsg = "" });
                    Assert.True(load.Wait(10000));

                    link.Handler.TableGridLines = false;
                    Assert.False(control.TableGridLines);
                    Assert.True(control.TextFrameMarkerLines);
                }
            }
        }

        [Fact]
        public void Handler_RelaysFramesBetweenBrowserAndService()
        {
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            {
                link.BrowserSends(new { CommandID = ServerCommand.Undo, Param1 = 7, Data = "x" });
                var packet = service.Expect(ServerCommand.Undo);
                Assert.Equal(7, packet.P1);
                Assert.Equal("x", packet.Text);

                service.Send(ServerCommand.InputPositionChanged, 1, 2, 3, new { page = 4 });
                var frame = link.BrowserExpects(ServerCommand.InputPositionChanged);
                Assert.Equal(new object[] { 1, 2, 3 }, new[] { frame["Param1"], frame["Param2"], frame["Param3"] });
                Assert.Equal(4, ((Dictionary<string, object>)frame["Data"])["page"]);

                // a frame without a command ID goes to the browser's console as an error
                link.BrowserSends("{\"Param1\":1}");
                Assert.Equal(4, link.BrowserExpects(ServerCommand.ConsoleLog)["Param1"]);

                // the service's Close ends the connection
                service.Send(ServerCommand.Close);
                Assert.True(link.Connection.Wait(10000));
            }
        }

        [Fact]
        public void Api_LoadsAndSavesText_AndReportsTheServiceError()
        {
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            {
                var save = Task.Run(() => { string text; link.Handler.SaveText(out text, StringStreamType.HTMLFormat); return text; });
                var request = service.Expect(ServerCommand.SaveDocumentFile);
                Assert.Equal((int)StreamType.HTMLFormat, request.P1);
                service.Send(ServerCommand.SaveDocumentFile, request.P1, request.P2, 0, new { excMsg = "", data = Convert.ToBase64String(Encoding.UTF8.GetBytes("<p>Hi</p>")) });
                Assert.Equal("<p>Hi</p>", save.Result);

                var load = Task.Run(() => link.Handler.LoadText(new byte[] { 1, 2 }, BinaryStreamType.WordprocessingML));
                request = service.Expect(ServerCommand.LoadText);
                Assert.Equal(new byte[] { 1, 2 }, request.Data);
                service.Send(ServerCommand.LoadText, request.P1, request.P2, 0, new { excMsg = "Unsupported format." });
                Assert.True(load.Wait(10000));
                Assert.Equal("Unsupported format.", ((Dictionary<string, object>)link.BrowserExpects(ServerCommand.ConsoleLog)["Data"])["message"]);
            }
        }

        [Fact]
        public void Api_SaveToAFileCutShortByTheServiceClosing_LeavesTheFileAsItWas()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Kept");
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            {
                var save = Task.Run(() => link.Handler.SaveText(path, StreamType.PlainText));
                service.Expect(ServerCommand.SaveDocumentFile);
                service.Dispose();
                Assert.True(save.Wait(10000));
            }
            Assert.Equal("Kept", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void Handler_ReconnectingWithTheSameID_StaysFoundAfterTheOldConnectionEnds()
        {
            using (var oldService = new FakeService())
            using (var newService = new FakeService())
            using (var oldLink = new WebLink(oldService))
            using (var newLink = new WebLink(newService))
            {
                oldLink.BrowserSends(new { CommandID = ServerCommand.SetConnectionID, Data = "same-id" });
                oldService.Expect(ServerCommand.SetConnectionID);
                newLink.BrowserSends(new { CommandID = ServerCommand.SetConnectionID, Data = "same-id" });
                newService.Expect(ServerCommand.SetConnectionID);

                oldService.Dispose();
                Assert.True(oldLink.Connection.Wait(10000));
                Assert.Same(newLink.Handler, WebSocketHandler.GetInstance("same-id"));
            }
        }

        [Fact]
        public void Handler_SaveAfterSaveAsInAnotherFormat_AsksForTheNewFormat()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            {
                link.Handler.SetFileDirectory(root, FileType.Document);
                service.Send(ServerCommand.SaveDocumentAs, 0, 0, 0, new
                {
                    msgBoxCaption = "Save As",
                    msgSuccess = "Saved",
                    documentData = Convert.ToBase64String(Encoding.UTF8.GetBytes("<p>Hi</p>")),
                    streamType = (int)StreamType.HTMLFormat,
                    filename = "a.htm"
                });
                service.Expect(ServerCommand.Save);

                link.BrowserSends(new { CommandID = ServerCommand.Save });
                Assert.Equal((int)StreamType.HTMLFormat, service.Expect(ServerCommand.SaveDocumentFile).P1);
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void Api_SendsSettingsSelectionAndTextPartCommands_AndReturnsTheAnswers()
        {
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            using (var worker = new WorkerSession())
            {
                var handler = link.Handler;
                handler.EditMode = EditMode.ReadAndSelect;
                Assert.Equal((int)EditMode.ReadAndSelect, service.Expect(ServerCommand.EditMode).P1);
                handler.ControlChars = true;
                var visual = service.Expect(ServerCommand.DisplayVisualElement);
                Assert.Equal(new[] { 0, 1 }, new[] { visual.P1, visual.P2 });

                var printer = Task.Run(() => handler.FormattingPrinter = "PDF");
                var request = service.Expect(ServerCommand.SetFormattingPrinter);
                Assert.Equal("PDF", request.Text);
                Reply(service, request, "PDF printer");
                printer.Wait(10000);
                Assert.Equal("PDF printer", handler.FormattingPrinter);

                // the selection and the text parts, answered by the worker
                worker.Start();
                worker.Send(WorkerCommand.LoadText, (int)StreamType.PlainText, 0, 0, "Hello world");
                worker.ReceiveUntil(p => p.Command == WorkerCommand.LoadText);

                var set = Task.Run(() => handler.Selection = new Selection(6, 5));
                Relay(service, worker, ServerCommand.Selection);
                request = Relay(service, worker, ServerCommand.Selection);
                Assert.Equal((int)SelectionCommand.SetStartAndLength, request.P1);
                Assert.True(set.Wait(10000));
                var selection = Task.Run(() => handler.Selection);
                Relay(service, worker, ServerCommand.Selection);
                Assert.Equal(new[] { 6, 5 }, new[] { selection.Result.Start, selection.Result.Length });

                var save = Task.Run(() => { string text; selection.Result.Save(out text, StringStreamType.PlainText); return text; });
                Assert.Equal((int)SelectionCommand.Save, Relay(service, worker, ServerCommand.Selection).P1);
                Assert.Equal("world", save.Result);
                var load = Task.Run(() => selection.Result.Load("planet", StringStreamType.PlainText));
                Assert.Equal((int)SelectionCommand.Load, Relay(service, worker, ServerCommand.Selection).P1);
                Assert.True(load.Wait(10000));
                Assert.Equal("Hello planet", worker.SavePlainText());

                var count = Task.Run(() => handler.TextParts.Count);
                Relay(service, worker, ServerCommand.TextPart);
                Assert.Equal(1, count.Result);
                var parts = Task.Run(() => handler.TextParts.First());
                Relay(service, worker, ServerCommand.TextPart);
                var main = Assert.IsType<MainText>(parts.Result);
                var activate = Task.Run(() => handler.TextParts.Activate(main));
                Assert.Equal((int)TextPartCommand.Activate, Relay(service, worker, ServerCommand.TextPart).P1);
                Assert.True(activate.Result);
            }
        }

        public enum Level { [Description("Gold member")] Gold, Silver }

        public class Order
        {
            public string Item { get; set; }
            public decimal Price { get; set; }
        }

        public class Customer
        {
            [DisplayName("CustomerName")]
            public string Name { get; set; }
            public Level Level { get; set; }
            public DateTime Since { get; set; }
            public List<Order> Orders { get; set; }
        }

        static readonly Customer[] s_customers =
        {
            new Customer { Name = "Ann", Level = Level.Gold, Since = new DateTime(2020, 5, 1), Orders = new List<Order> { new Order { Item = "Pen", Price = 1.5m }, new Order { Item = "Ink", Price = 12m } } },
            new Customer { Name = "Bob", Level = Level.Silver, Orders = new List<Order>() },
        };

        [Fact]
        public void ObjectRowAdapter_TurnsObjectsAndNestedListsIntoMergeRows()
        {
            var table = new ModelSerializer(s_customers, "master");
            Assert.Equal(new[] { "customername", "level", "since", "orders" }, table.ColumnNames);
            Assert.Equal(new[] { "orders" }, table.ChildTableNames);

            var ann = table.Rows[0];
            Assert.Equal("Ann", ann["CustomerName"]);
            Assert.Equal("Gold member", ann["level"]);
            Assert.Equal("Silver", table.Rows[1]["level"]);
            Assert.Equal(string.Empty, ann["unknown"]);
            Assert.Equal(new object[] { "Pen", "Ink" }, ann.GetChildRows("Orders").Select(r => r["item"]));
            Assert.Empty(table.Rows[1].GetChildRows("orders"));
            Assert.Equal(1.5m, ann.GetFieldData("Orders.Price"));

            // rows read from JSON: dictionaries with nested arrays
            var json = (object[])JsonConvert.DeserializeObject("[{\"Name\":\"Cy\",\"Tags\":[{\"Tag\":\"new\"}]}]");
            var row = new ModelSerializer(json, "master").Rows[0];
            Assert.Equal("Cy", row["name"]);
            Assert.Equal("new", row.GetChildRows("tags")[0]["tag"]);
        }

        [Fact]
        public void Api_LoadDataFromModel_SendsTheModelAsMergeData()
        {
            using (var service = new FakeService())
            using (var link = new WebLink(service))
            {
                link.Handler.LoadDataFromModel(s_customers, System.Globalization.CultureInfo.InvariantCulture);
                var request = service.Expect(ServerCommand.OpenFile);
                Assert.Equal(new[] { (int)FileType.DataBase, 1, 1 }, new[] { request.P1, request.P2, request.P3 });

                var data = new DataSet();
                data.ReadXml(new StringReader(request.Text));
                var master = data.Tables["master"];
                Assert.Equal(2, master.Rows.Count);
                Assert.Equal("Gold member", master.Rows[0]["level"]);
                Assert.Equal("05/01/2020 00:00:00", master.Rows[0]["since"]);
                var orders = master.Rows[0].GetChildRows(data.Relations[0]);
                Assert.Equal(new object[] { "Pen", "12" }, new[] { orders[0]["item"], orders[1]["price"] });
            }
        }

        [Fact]
        public void Controller_ServesTheEditorResourcesByName()
        {
            var controller = new TXWebSocketController();
            var script = controller.GetResource("JS.tx-document-editor.min.js");
            Assert.Equal(HttpStatusCode.OK, script.StatusCode);
            Assert.Contains("javascript", script.Content.Headers.ContentType.MediaType);
            Assert.Contains("NorvoZo.Web", script.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.NotFound, controller.GetResource("none.js").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, controller.GetResource("").StatusCode);
        }
    }
}
