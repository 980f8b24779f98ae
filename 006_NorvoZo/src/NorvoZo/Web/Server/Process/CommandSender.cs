/*
 * Queues outgoing server commands from any calling thread and writes them to one stream from a
 * single dedicated thread. Every Send helper funnels into the SendCommand overloads. These fill up
 * to three integer params (0 when omitted), turn an optional object into UTF-8 JSON on the
 * caller's thread, wrap the result in a DataContainer and add it to m_commands. The "Command
 * Sender" thread, started by the constructor, takes commands in queue order, raises
 * SendingImageDataCommand or SendingPingCommand for image and ping commands, then writes each one.
 * FinishSending closes the queue and waits for that thread to drain it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Web.Script.Serialization;
using NorvoZo.Web.Server.Process.Viewers;
using Frames;
using App.Overlays;
using MemberInfoConverters;
using NorvoZo.Web.Server.Process.Commands;
using NorvoZo.Web.Server.Json;
using System.Text;

namespace NorvoZo.Web.Server.Process
{
    abstract class CommandSender : IDialogStateReceiver
    {
        /// <summary>
        /// Written only by the sender thread; after a write throws IOException or
        /// ObjectDisposedException, nothing more is written to it.
        /// </summary>
        protected Stream m_stream;
        /// <summary>
        /// Shared by every object-to-JSON step in this class; MaxJsonLength is raised to
        /// int.MaxValue so large payloads are not rejected for their length.
        /// </summary>
        protected JavaScriptSerializer m_jsSerializer;
        /// <summary>
        /// Unbounded queue between the Send methods and the sender thread; the field initializer
        /// creates it before the constructor body starts the thread.
        /// </summary>
        protected BlockingCollection<DataContainer> m_commands = new BlockingCollection<DataContainer>();
        protected Thread m_sender;
        private readonly Random m_random = new Random();

        /// <summary>
        /// The stream and serializer are assigned before StartSending, so the sender thread never
        /// sees them unset; the thread runs from the moment the instance is constructed.
        /// </summary>
        public CommandSender(Stream stream)
        {
            m_stream = stream;
            
            m_jsSerializer = new JavaScriptSerializer
            {
                MaxJsonLength = int.MaxValue
            };
            // These converters take part in every serialization through m_jsSerializer, including
            // all object payloads and SendHTMLDialogState.
            m_jsSerializer.RegisterConverters(new JavaScriptConverter[]
            {
                new MemberInfoJsConverter(),
                new ParameterValueConverter()
            });

            // sending task

            StartSending();
        }

        #region Properties

        /// <summary>
        /// Static, so it applies to every sender in the process; it starts out false, so
        /// SendCommand drops ribbon commands until something sets it to true.
        /// </summary>
        public static bool RibbonCommandsEnabled { get; set; }

        #endregion // Properties

        #region Methods

        protected void StartSending()
        {
            // There is a single consumer thread, so commands are written in exactly the order they
            // were added.
            m_sender = new Thread(() => SendCommands()) { Name = "Command Sender" };
            m_sender.Start();
        }

        /// <summary>
        /// CompleteAdding lets GetConsumingEnumerable end once the remaining commands are
        /// processed, and Join blocks the caller until that has happened; without this call the
        /// sender loop never ends.
        /// </summary>
        public void FinishSending()
        {
            m_commands.CompleteAdding();
            m_sender.Join();
        }

        private void SendCommands()
        {
            // After the first failed write the loop keeps draining the queue and raising events
            // but stops writing, so FinishSending's Join still returns.
            bool streamFailed = false;
            foreach (DataContainer command in m_commands.GetConsumingEnumerable())
            {
                // Events are raised here before the write, with Param1 as the uid; for an ObteZo
                // image the Ping with the same uid is queued first, so SendingPingCommand fires
                // before SendingImageDataCommand for that uid.
                switch (command.Command)
                {
                    case ServerCommand.Image:
                    case ServerCommand.ImageTile:
                    case ServerCommand.ImageRegions:
                        OnSendingImageDataCommand(command.Param1);
                        break;
                    case ServerCommand.Ping:
                        OnSendingPingCommand(command.Param1);
                        break;
                }

                if (streamFailed)
                    continue;

                try
                {
                    command.WriteTo(m_stream);
                }
                catch (IOException)
                {
                    streamFailed = true;
                }
                catch (ObjectDisposedException)
                {
                    streamFailed = true;
                }
            }
        }
        #region Sender commands
        public void SendDialogResourcesCommand(object resources, HTMLDialogType dialogType)
        {
            SendCommand(ServerCommand.GetDialogResources, (int)dialogType, resources);
        }

        /// <summary>
        /// Shares ServerCommand.ShowDialog with SendShowTXDialogCommand: param1 is 1 here and 0
        /// there, and the dialog type is in param2 for both.
        /// </summary>
        public void SendShowHTMLDialogCommand(HTMLDialogType dialogType, byte[] data)
        {
            SendCommand(ServerCommand.ShowDialog, 1, (int)dialogType, data);
        }

        public void SendScrollCommand(object data, int uid, ComponentType componentType)
        {
            // For the obtezo, a Ping carrying the same uid goes ahead of the scroll data.
            if (componentType == ComponentType.ObteZo)
                SendCommand(ServerCommand.Ping, uid);

            SendCommand(ServerCommand.Scroll, uid, data);
        }

        /// <summary>
        /// Component type, cursor kind and dialog type go in param1 to param3; the shorter overload
        /// passes TXDialogType.Unknown.
        /// </summary>
        public void SendCursorChangedCommand(ComponentType componentType, CursorKind cur, TXDialogType dialogType)
        {
            SendCommand(ServerCommand.CursorChanged, (int)componentType, (int)cur, (int)dialogType);
        }

        public void SendCursorChangedCommand(ComponentType componentType, CursorKind cur)
        {
            SendCursorChangedCommand(componentType, cur, TXDialogType.Unknown);
        }

        protected void SendContextMenuDataCommand(ContextMenuLocation loc, object[] items)
        {
            SendCommand(ServerCommand.ContextMenuData, (int)loc, items);
        }

        public void SendShowTXDialogCommand(TXDialogType dialogType, object data)
        {
            SendCommand(ServerCommand.ShowDialog, 0, (int)dialogType, data);
        }

        public void SendCloseTXDialogMessage(TXDialogType dialogType, int nestingDepth)
        {
            SendCommand(ServerCommand.CloseDialog, (int)dialogType, nestingDepth);
        }

        protected void SendCaretStateChangedCommand(ComponentType componentType, object caretState)
        {
            SendCaretStateChangedCommand(componentType, TXDialogType.Unknown, 0, caretState);
        }

        /// <summary>
        /// The protected overload calls this with TXDialogType.Unknown and depth 0; the caret state
        /// travels as JSON after the three integer params.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCaretStateChangedCommand(ComponentType componentType, TXDialogType dialogType, int nestingDepth, object caretState)
        {
            SendCommand(ServerCommand.CaretStateChanged, (int)componentType, (int)dialogType, nestingDepth, caretState);
        }

        protected void SendDrawShapeCommand(ComponentType componentType, object shape)
        {
            SendCommand(ServerCommand.DrawShape, (int)componentType, shape);
        }

        /// <summary>
        /// Picks a uid from 1 to int.MaxValue - 1, so never 0, and hands it back through uid; the
        /// return value is always 0. The uid goes in param1 of both the Ping and the image command,
        /// and again as id inside the JSON.
        /// </summary>
        public int SendComponentImageCommand(ComponentType componentType, TXDialogType dialogType, int nestingDepth,
            byte[] imageBuf, Rectangle clippingRectangle, out int uid, KnownImageFormat format = KnownImageFormat.Png,
            bool compress = false)
        {
            uid = m_random.Next(1, int.MaxValue);
            if (componentType == ComponentType.ObteZo)
                SendCommand(ServerCommand.Ping, uid);

            // For example, KnownImageFormat.Png becomes "PNG".
            var imageFormat = format.ToString().ToUpper();

            // The buffer is replaced with its compressed form, and the same flag goes into
            // TileData so the tile records whether its bytes are compressed.
            if (compress)
                imageBuf = imageBuf.Compress();

            var tile = new ImageTile.TileData(clippingRectangle, imageBuf, imageFormat, MimeType.FromImageFormat(format), compress, 100);

            // Serialized to JSON with the property names tile, id, componentType, dialogType and
            // depth.
            var obj = new
            {
                tile,
                id = uid,
                componentType,
                dialogType,
                depth = nestingDepth
            };

            SendCommand(ServerCommand.Image, uid, obj);

            return 0;
        }

        public int SendComponentImageCommand(ComponentType componentType, byte[] imageBuf, Rectangle clippingRectangle, out int uid, KnownImageFormat format = KnownImageFormat.Png, bool compress = false)
        {
            return SendComponentImageCommand(componentType, TXDialogType.Unknown, 0, imageBuf, clippingRectangle, out uid, format, compress);
        }

        /// <summary>
        /// Same uid range and Ping ordering as SendComponentImageCommand, but it takes already
        /// built tiles and returns nothing.
        /// </summary>
        public void SendImageRegionsCommand(ComponentType componentType, TXDialogType dialogType, int nestingDepth, object[] tiles, out int uid)
        {
            uid = m_random.Next(1, int.MaxValue);
            if (componentType == ComponentType.ObteZo)
                SendCommand(ServerCommand.Ping, uid);

            var obj = new
            {
                tiles,
                id = uid,
                componentType,
                dialogType,
                depth = nestingDepth
            };

            SendCommand(ServerCommand.ImageRegions, uid, obj);
        }

        public void SendImageRegionsCommand(ComponentType componentType, object[] tiles, out int uid)
        {
            SendImageRegionsCommand(componentType, TXDialogType.Unknown, 0, tiles, out uid);
        }

        /// <summary>
        /// The string overload sends with the Event category and the enum overload with Format.
        /// </summary>
        internal void SendObteZoEventCommand(string eventName, object eventArgs = null)
        {
            SendObteZoEventCommand(eventName, ObteZoEventCategory.Event, eventArgs);
        }

        internal void SendObteZoEventCommand(InputFormatEvent eventID, object eventArgs = null)
        {
            // The enum member name, with its first character lowered, becomes the event name; a
            // member named Abc is sent as abc.
            var eventName = System.Enum.GetName(eventID.GetType(), eventID);
            eventName = eventName.FirstCharToLowerCase();
            SendObteZoEventCommand(eventName, ObteZoEventCategory.Format, eventArgs);
        }

        private void SendObteZoEventCommand(string eventName, ObteZoEventCategory category, object eventArgs)
        {
            var data = new
            {
                eventName,
                eventArgs
            };

            // param1 is always 0 and param2 carries the category; the name and args travel
            // together as JSON.
            SendCommand(ServerCommand.ObteZoEvent, 0, (int)category, data);
        }

        /// <summary>
        /// The state is serialized to UTF-8 JSON here and sent as bytes, which gives the same
        /// payload the object overload would produce.
        /// </summary>
        public void SendHTMLDialogState(HTMLDialogType dlgType, object state)
        {
            var str = m_jsSerializer.Serialize(state);
            var objBuf = Encoding.UTF8.GetBytes(str);
            SendCommand(ServerCommand.HTMLDialogState, (int)dlgType, objBuf);
        }

        /// <summary>
        /// This and the ruler and status bar toggles below send only a command id, with all params
        /// 0 and no payload.
        /// </summary>
        protected void SendShowHorizontalRulerBar()
        {
            SendCommand(ServerCommand.ShowHorizontalRulerBar);
        }

        protected void SendHideHorizontalRulerBar()
        {
            SendCommand(ServerCommand.HideHorizontalRulerBar);
        }

        protected void SendShowVerticalRulerBar()
        {
            SendCommand(ServerCommand.ShowVerticalRulerBar);
        }

        protected void SendHideVerticalRulerBar()
        {
            SendCommand(ServerCommand.HideVerticalRulerBar);
        }

        protected void SendShowStatusBar()
        {
            SendCommand(ServerCommand.ShowStatusBar);
        }

        protected void SendHideStatusBar()
        {
            SendCommand(ServerCommand.HideStatusBar);
        }

        /// <summary>
        /// The reply becomes JSON with ExcMsg and Content; waitHandleID travels as param1, and the
        /// shorter overload sends 0 there.
        /// </summary>
        protected void SendCommandResponse(ServerCommand commandID, object content, string strExcMsg, int waitHandleID)
        {
            var resp = new
            {
                ExcMsg = strExcMsg,
                Content = content
            };

            SendCommand(commandID, waitHandleID, resp);
        }
        protected void SendCommandResponse(ServerCommand commandID, object content, string strExcMsg)
        {
            SendCommandResponse(commandID, content, strExcMsg, 0);
        }

        public void SendShowSideBarCommand(SideBarType sideBarType, bool bShow)
        {
            // The bool is sent as 1 or 0 in param2.
            SendCommand(ServerCommand.ShowSideBar, (int)sideBarType, bShow ? 1 : 0);
        }

        public void SendSideBarStateCommand(SideBarType type, int state, object data)
        {
            SendCommand(ServerCommand.SideBarState, (int)type, state, data);
        }
        #endregion // Sender commands
        #region Commands

        [System.Reflection.Obfuscation(Exclude = true)]
        /// <summary>
        /// Queues a command into the command queue
        /// </summary>
        /// <param name="command">Command which should be queued</param>
        public void SendCommand(DataContainer command)
        {
            // Ribbon commands are filtered here, at queue time, so every overload that ends in
            // this method is covered.
            if (!RibbonCommandsEnabled && command.Command.IsRibbonCommand())
                return;

            // A command sent after FinishSending, such as the rest of a selection transfer that
            // was still running when the session closed, is dropped: no one reads it any more.
            try
            {
                m_commands.Add(command);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// The overloads below fill missing integer params with 0 and end in the byte[] overload
        /// with three params, which builds the DataContainer.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command)
        {
            SendCommand(command, 0);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1)
        {
            SendCommand(command, param1, 0);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2)
        {
            SendCommand(command, param1, param2, 0);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2, int param3)
        {
            var dataCommand = new DataContainer(command, param1, param2, param3);
            SendCommand(dataCommand);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, object obj)
        {
            SendCommand(command, 0, obj);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, object obj)
        {
            SendCommand(command, param1, 0, obj);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2, object obj)
        {
            SendCommand(command, param1, param2, 0, obj);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2, int param3, object obj)
        {
            byte[] data = null;
            if (obj != null)
            {
                // Serialization runs on the calling thread, so the queued bytes reflect obj as it
                // was at this call; a null obj sends no payload.
                var strData = m_jsSerializer.Serialize(obj);
                data = Encoding.UTF8.GetBytes(strData);
            }

            SendCommand(command, param1, param2, param3, data);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, byte[] data)
        {
            SendCommand(command, 0, data);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, byte[] data)
        {
            SendCommand(command, param1, 0, data);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2, byte[] data)
        {
            SendCommand(command, param1, param2, 0, data);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public void SendCommand(ServerCommand command, int param1, int param2, int param3, byte[] data)
        {
            var dataCommand = new DataContainer(command, param1, param2, param3, data);
            SendCommand(dataCommand);
        }

        #endregion // Commands
        #endregion

        #region Events

        [System.Reflection.Obfuscation(Exclude = true)]
        public event EventHandler<DialogRequest> ClientDialogStateReceived;

        /// <summary>
        /// Wraps the dialog type and data in a DialogRequest and raises ClientDialogStateReceived
        /// on the calling thread; with no handler attached nothing happens.
        /// </summary>
        protected virtual void OnClientDialogStateReceived(HTMLDialogType dialogType, Dictionary<string, object> data)
        {
            var evtParams = new DialogRequest(dialogType, data);
            ClientDialogStateReceived?.Invoke(this, evtParams);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public event EventHandler<GenericEventArgs<int>> SendingPingCommand;

        /// <summary>
        /// In this class it is called only from SendCommands, so handlers run on the sender thread.
        /// </summary>
        protected virtual void OnSendingPingCommand(int pingCommandUid)
        {
            var evtParams = new GenericEventArgs<int>(pingCommandUid);
            SendingPingCommand?.Invoke(this, evtParams);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public event EventHandler<GenericEventArgs<int>> SendingImageDataCommand;

        /// <summary>
        /// For Image and ImageRegions commands sent from this class, the uid is the random value
        /// chosen by the sending method.
        /// </summary>
        protected virtual void OnSendingImageDataCommand(int imageDataCommandUid)
        {
            var evtParams = new GenericEventArgs<int>(imageDataCommandUid);
            SendingImageDataCommand?.Invoke(this, evtParams);
        }
        #endregion // Events

    }
}
