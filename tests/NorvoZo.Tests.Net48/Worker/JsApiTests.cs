extern alias worker;

using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The JS object API of the worker (006): AccessObteZoMember reads, sets and calls members of
    /// the document objects through the adapters, and engine events reach the client as
    /// ObteZoEvent.
    /// </summary>
    [Collection(WorkerSession.Collection)]
    public class JsApiTests
    {
        private const int Get = 1, Set = 2, Attach = 0, Detach = 1, EventCategory = 0, FormatCategory = 1;

        internal static JObject Prop(string name, object value = null)
        {
            return JObject.FromObject(new { type = 1, name, value });
        }

        internal static JObject Call(string name, params object[] args)
        {
            return JObject.FromObject(new { type = 2, name, parameters = args.Select(a => new { value = a }) });
        }

        /// <summary>Sends a call sequence as the browser does.</summary>
        private static void Send(WorkerSession session, string uid, int direction, params JObject[] chain)
        {
            session.Send(ServerCommand.AccessObteZoMember, direction, 0, 0,
                JsonConvert.SerializeObject(new { messageUID = uid, callSequence = chain }));
        }

        /// <summary>Sends a call sequence; the answer's ExcMsg and value.</summary>
        private static Tuple<string, JToken> Access(WorkerSession session, int direction, params JObject[] chain)
        {
            string uid = Guid.NewGuid().ToString();
            Send(session, uid, direction, chain);
            Packet answer = session.ReceiveUntil(p => p.Command == ServerCommand.AccessObteZoMember).Last();
            Assert.Equal(ServerCommand.AccessObteZoMember, answer.Command);
            JObject json = answer.Json;
            Assert.Equal(uid, (string)json["Content"]["uid"]);
            return Tuple.Create((string)json["ExcMsg"], json["Content"]["value"]);
        }

        internal static JToken Value(WorkerSession session, int direction, params JObject[] chain)
        {
            Tuple<string, JToken> answer = Access(session, direction, chain);
            Assert.Equal("", answer.Item1);
            return answer.Item2;
        }

        [Fact]
        public void AccessObteZoMember_GetsSetsAndCallsMembersOfTheDocumentObjects()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Value(session, Set, Prop("Text", "Hello world.\nSecond line."));
                Assert.Equal("Hello world.\r\nSecond line.", (string)Value(session, Get, Prop("Text")));

                Value(session, Set, Prop("Selection"), Prop("Bounds", new { start = 6, length = 5 }));
                Value(session, Set, Prop("Selection"), Prop("Bold", true));
                Assert.Equal("world", (string)Value(session, Get, Prop("Selection"), Prop("Text")));
                Assert.True((bool)Value(session, Get, Prop("Selection"), Prop("Bold")));
                Value(session, Set, Prop("ParagraphFormat"), Prop("Alignment", 2));
                Assert.Equal(2, (int)Value(session, Get, Prop("ParagraphFormat"), Prop("Alignment")));

                // methods with parameters, and a chain through their results
                Assert.True((bool)Value(session, Get, Prop("Tables"), Call("Add", 2, 3, 10)));
                JObject[] cell = { Prop("Tables"), Call("GetItem", 10), Prop("Cells"), Call("GetItem", 1, 2) };
                Value(session, Set, cell.Concat(new[] { Prop("Text", "cell") }).ToArray());
                Assert.Equal("cell", (string)Value(session, Get, cell.Concat(new[] { Prop("Text") }).ToArray()));
                Assert.Equal(1, (int)Value(session, Get, Prop("Comments"), Call("Add", "note"))["nResult"]);
                Assert.Equal("note", (string)Value(session, Get, Prop("Comments"), Call("ElementAt", 0), Prop("Comment")));

                // the control's page size takes a change made through it
                Value(session, Set, Prop("PageSize"), Prop("Width", 1000));
                Assert.Equal(1000, (double)Value(session, Get, Prop("PageSize"), Prop("Width")));
                Value(session, Set, Prop("Sections"), Call("GetItem", 1), Prop("Format"), Prop("PageSize"), Prop("Width", 1200));
                Assert.Equal(1200, (double)Value(session, Get, Prop("Sections"), Call("GetItem", 1), Prop("Format"), Prop("PageSize"), Prop("Width")));

                // the bridge applies what the adapter only reports
                Value(session, Set, Prop("IsSpellCheckingEnabled", true));
                Assert.True((bool)Value(session, Get, Prop("IsSpellCheckingEnabled")));

                // a load answers with what it found, the page format too
                JToken loaded = Value(session, Get, Call("Load", Convert.ToBase64String(Encoding.UTF8.GetBytes("New text.")), 16, null));
                Assert.Equal(850, (double)loaded["pageSize"]["width"]);
                Assert.Equal("New text.", (string)Value(session, Get, Prop("Text")));

                // the same call on a text part: the main text's selection
                Value(session, Get, Call("Select", 4, 4));
                string uid = Guid.NewGuid().ToString();
                session.Send(ServerCommand.TextPart, 5, 0, 0, JsonConvert.SerializeObject(new
                {
                    messageUID = uid, TextPartIndex = 0, TextPartType = 1, direction = Get,
                    callSequence = new[] { Prop("Selection"), Prop("Text") }
                }));
                JObject textPart = session.ReceiveUntil(p => p.Command == ServerCommand.TextPart).Last().Json;
                Assert.Equal(uid, (string)textPart["Content"]["CreationUser"]);
                Assert.Equal("text", (string)textPart["Content"]["Parameter"]);
            }
        }

        [Fact]
        public void AccessObteZoMember_ErrorsComeBackWithTheRequest()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Tuple<string, JToken> answer = Access(session, Get, Prop("NoSuch"));
                Assert.Contains("'NoSuch' not found", answer.Item1);
                Assert.Equal(JTokenType.Null, answer.Item2.Type);
                // a member that throws: its own message, not the reflection wrapper's
                answer = Access(session, Get, Prop("Comments"), Call("ElementAt", 3));
                Assert.Contains("Index out of range", answer.Item1);
                // no overload with these parameter types
                answer = Access(session, Get, Prop("Tables"), Call("Add", "two", 3));
                Assert.Contains("No version of public method 'Add'", answer.Item1);
            }
        }

        [Fact]
        public void AccessObteZoMember_MethodWithoutParametersEntry_IsCalled()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Value(session, Set, Prop("Text", "Hello world."));
                Value(session, Get, JObject.FromObject(new { type = 2, name = "SelectAll" }));
                Assert.Equal("Hello world.", (string)Value(session, Get, Prop("Selection"), Prop("Text")));
            }
        }

        [Fact]
        public void AccessObteZoMember_AMissingHeaderOrFooterIsNull()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Value(session, Set, Prop("Text", "Hello world."));
                Assert.Equal(JTokenType.Null, Value(session, Get, Prop("Sections"), Call("GetItem", 1), Prop("HeadersAndFooters"), Call("GetItem", 1)).Type);
                Assert.Equal(JTokenType.Null, Value(session, Get, Prop("GetPages"), Call("GetItem"), Prop("Header")).Type);
            }
        }

        [Fact]
        public void AccessObteZoMember_TheInputFormatTakesBackTheNullColoursItGave()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                foreach (string color in new[] { "TextColor", "TextBackColor" })
                {
                    JToken given = Value(session, Get, Prop("InputFormat"), Prop(color));
                    Assert.Equal(JTokenType.Null, given.Type);
                    Value(session, Set, Prop("InputFormat"), Prop(color, given));
                    Assert.Equal(JTokenType.Null, Value(session, Get, Prop("InputFormat"), Prop(color)).Type);
                }
            }
        }

        [Fact]
        public void AccessObteZoMember_ATableHasTheSameLengthWhereverItStands()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Value(session, Set, Prop("Text", "Hello world."));
                foreach (int id in new[] { 10, 11 })
                {
                    Value(session, Set, Prop("Selection"), Prop("Bounds", new { start = id == 10 ? 0 : 12, length = 0 }));
                    Assert.True((bool)Value(session, Get, Prop("Tables"), Call("Add", 1, 2, id)));
                }
                JToken atStart = Value(session, Get, Prop("Tables"), Call("GetItem", 10));
                JToken afterText = Value(session, Get, Prop("Tables"), Call("GetItem", 11));
                Assert.True((int)afterText["start"] > (int)atStart["start"]);
                Assert.Equal((int)atStart["length"], (int)afterText["length"]);
            }
        }

        [Fact]
        public void AccessObteZoMember_ADateFormFieldTakesADateThatFitsAnInt()
        {
            using (var session = new WorkerSession())
            {
                session.Start();
                Value(session, Set, Prop("FormFields"), Call("AddDateFormField", 100), Prop("Date", 86400000));
                Assert.Equal(86400000, (long)Value(session, Get, Prop("FormFields"), Call("GetItem"), Prop("Date")));
            }
        }

        [Fact]
        public void ObteZoEvent_SubscribedEventsReachTheClient()
        {
            using (var session = new WorkerSession())
            {
                // subscribed before the text view exists: kept until it does
                session.Send(ServerCommand.ObteZoEvent, Attach, 0, EventCategory, "changed");
                session.Start();
                session.Send(ServerCommand.ObteZoEvent, Attach, 0, FormatCategory, "FontSizeChanged");

                Send(session, "1", Set, Prop("Text", "Some text."));
                Send(session, "2", Set, Prop("InputFormat"), Prop("FontSize", 14));
                var events = session.ReceiveFor(1500).Where(p => p.Command == ServerCommand.ObteZoEvent).ToList();
                Assert.Contains(events, p => p.Param2 == EventCategory && (string)p.Json["eventName"] == "changed");
                Packet fontSize = events.Single(p => (string)p.Json["eventName"] == "fontSizeChanged");
                Assert.Equal(FormatCategory, fontSize.Param2);
                Assert.Equal(14, (int)fontSize.Json["eventArgs"]["value"]);

                session.Send(ServerCommand.ObteZoEvent, Detach, 0, EventCategory, "changed");
                Send(session, "3", Set, Prop("Text", "Other text."));
                Assert.DoesNotContain(session.ReceiveFor(1500), p => p.Command == ServerCommand.ObteZoEvent);
            }
        }
    }
}
