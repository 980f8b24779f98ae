#region Imports

using NorvoZo.Web.Server;

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.IO;
using System.Text.Encodings.Web;
using NorvoZo.Web.Json;

#endregion

namespace NorvoZo.Web
{
    #region HelperClasses

    internal static class MyExtensions
    {
        private static readonly Random s_rnd = new Random();

        /// <summary>
        /// Discards the removed value. A missing key is a no-op.
        /// </summary>
        public static void Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            TValue temp;
            dict.TryRemove(key, out temp);
        }

        /// <summary>
        /// Draws keys in [0, int.MaxValue) until one is absent. The key is only checked, not
        /// inserted, so it stays free only until the caller adds it.
        /// </summary>
        public static int GetNextFreeRandomKey<TValue>(this ConcurrentDictionary<int, TValue> dict)
        {
            int key = s_rnd.Next(int.MaxValue);
            while (dict.ContainsKey(key))
            {
                key = s_rnd.Next(int.MaxValue);
            }

            return key;
        }
    }

    internal class CommandResponseEventArgs
    {
        public CommandResponseEventArgs(ServerCommand commandID, byte[] data, int nWaitHandleID)
        {
            CommandID = commandID;
            Data = data;
            WaitHandleID = nWaitHandleID;
        }
        public ServerCommand CommandID { get; private set; }
        public byte[] Data { get; private set; }
        public int WaitHandleID { get; private set; }
    }

    internal class FileOperationEventArgs
    {
        public FileOperationEventArgs(byte[] data, StreamType streamType, int nWaitHandleID)
        {
            Data = data;
            StreamType = streamType;
            WaitHandleID = nWaitHandleID;
        }
        public byte[] Data { get; }
        public StreamType StreamType { get; }
        public int WaitHandleID { get; }
    }

    #endregion

    #region ServerResources
    internal class StringResources
    {
        public StringResources()
        {
            EXC_USER_CREATED_SELECTION = "Can not call this method on a user created Selection object.";
            EXC_UNKNOWN_FILE_TYPE = "Unknown file type.";
            EXC_SERVER_NOT_READY = "Server not ready.";
            EXC_UNKNOWN_DLG_TYPE = "Unknown dialog type or category.";
            EXC_SAVE_COMMAND_NULL_OR_EMPTY = "Save command returned null or an empty array.";
            EXC_SAVE_COMMAND_UNKNOWN_ERROR = "Could not save for unknown reason.";
            EXC_SAVE_COMMAND_EXCEPTION_MSG = "The following exception occured while saving the document:\r\n\r\n";
            EXC_SEL_COMMAND_NULL_OR_EMPTY = "Selection command returned null or an empty array.";
            EXC_SEL_COMMAND_UNKNOWN_ERROR = "Could not execute Selection command for unknown reason.";
            EXC_COMMAND_RESPONSE_NULL_OR_EMPTY = "Command response contains null or an empty array.";
            EXC_COMMAND_RESPONSE_UNKNOWN_ERROR = "Could not execute command for unknown reason.";
            MSG_BOX_CAPTION_SAVE_AS = "Save as...";
        }
        public StringResources(Dictionary<string, object> strings)
        {
            // Keys are read in order, and the first missing key or non-string value stops the
            // rest. Earlier properties keep their text; later ones stay null.
            try
            {
                EXC_USER_CREATED_SELECTION = (string)strings["WEBCONTROL_EXC_USER_CREATED_SELECTION"];
                EXC_UNKNOWN_FILE_TYPE = (string)strings["WEBCONTROL_EXC_UNKNOWN_FILE_TYPE"];
                EXC_SERVER_NOT_READY = (string)strings["WEBCONTROL_EXC_SERVER_NOT_READY"];
                EXC_UNKNOWN_DLG_TYPE = (string)strings["WEBCONTROL_EXC_UNKNOWN_DLG_TYPE"];
                EXC_SAVE_COMMAND_NULL_OR_EMPTY = (string)strings["WEBCONTROL_EXC_SAVE_COMMAND_NULL_OR_EMPTY"];
                EXC_SAVE_COMMAND_UNKNOWN_ERROR = (string)strings["WEBCONTROL_EXC_SAVE_COMMAND_UNKNOWN_ERROR"];
                EXC_SAVE_COMMAND_EXCEPTION_MSG = (string)strings["WEBCONTROL_EXC_SAVE_COMMAND_EXCEPTION_MSG"];
                EXC_SEL_COMMAND_NULL_OR_EMPTY = (string)strings["WEBCONTROL_EXC_SEL_COMMAND_NULL_OR_EMPTY"];
                EXC_SEL_COMMAND_UNKNOWN_ERROR = (string)strings["WEBCONTROL_EXC_SEL_COMMAND_UNKNOWN_ERROR"];
                EXC_COMMAND_RESPONSE_NULL_OR_EMPTY = (string)strings["WEBCONTROL_EXC_COMMAND_RESPONSE_NULL_OR_EMPTY"];
                EXC_COMMAND_RESPONSE_UNKNOWN_ERROR = (string)strings["WEBCONTROL_EXC_COMMAND_RESPONSE_UNKNOWN_ERROR"];
                MSG_BOX_CAPTION_SAVE_AS = (string)strings["WEBCONTROL_MSG_BOX_CAPTION_SAVE_AS"];
            }
            catch
            {
            }
        }

        public string EXC_USER_CREATED_SELECTION { get; private set; }
        public string EXC_UNKNOWN_FILE_TYPE { get; private set; }
        public string EXC_SERVER_NOT_READY { get; private set; }
        public string EXC_UNKNOWN_DLG_TYPE { get; private set; }
        public string EXC_SAVE_COMMAND_NULL_OR_EMPTY { get; private set; }
        public string EXC_SAVE_COMMAND_UNKNOWN_ERROR { get; private set; }
        public string EXC_SAVE_COMMAND_EXCEPTION_MSG { get; private set; }
        public string EXC_SEL_COMMAND_NULL_OR_EMPTY { get; private set; }
        public string EXC_SEL_COMMAND_UNKNOWN_ERROR { get; private set; }
        public string EXC_COMMAND_RESPONSE_NULL_OR_EMPTY { get; private set; }
        public string EXC_COMMAND_RESPONSE_UNKNOWN_ERROR { get; private set; }
        public string MSG_BOX_CAPTION_SAVE_AS { get; private set; }
    }

    internal class ServerResources
    {
        public ServerResources()
        {
            Strings = new StringResources();
            IsDefault = true;
        }
        /// <summary>
        /// Expects an object whose "Strings" member holds the WEBCONTROL_ keys. If parsing or the
        /// lookup fails, Strings stays null and IsDefault stays false.
        /// </summary>
        public ServerResources(string json)
        {
            try
            {
                var dict = (Dictionary<string, object>)((Dictionary<string, object>)JsonConvert.DeserializeObject(json))["Strings"];
                Strings = new StringResources(dict);
                IsDefault = false;
            }
            catch
            {
            }
        }
        public bool IsDefault { get; private set; }
        public StringResources Strings { get; private set; }
    }
    #endregion

    #region Selection, TextPartCollection, TextPart(Enumerator) related classes
    /// <summary>
    /// Class for handling selection operations with ServerObteZo or provides functions to save/load text.
    /// </summary>
    public class Selection
    {
        /// <summary>
        /// This is null for selections built with the public constructors. Every Load and Save
        /// checks it and throws EXC_USER_CREATED_SELECTION.
        /// </summary>
        WebSocketHandler m_wsHandler;
        
        /// <summary>
        /// Empty constructor. Can be used to save/load the text contents e.g. of one <see cref="HeaderFooter"/> to/from another <see cref="HeaderFooter"/> as many times as needed.
        /// </summary>
        public Selection() : this(0, 0)
        {
        }
        /// <summary>
        /// Constructor to create a user defined selection which can then be assigned to the <see cref="TextPart.Selection"/> property.
        /// </summary>
        /// <param name="start">The start position of the selection.</param>
        /// <param name="length">The length of the selection.</param>
        public Selection(int start, int length)
        {
            Start = start;
            Length = length;
            TextPart = null;
        }

        internal Selection(WebSocketHandler wsHandler) : this(wsHandler, null)
        {
        }
        /// <summary>
        /// Bounds are fetched from the server right away. The server receives textPart as passed,
        /// even when null, while the TextPart property gets a placeholder with type Auto and index
        /// -1.
        /// </summary>
        internal Selection(WebSocketHandler wsHandler, TextPart textPart)
        {
            if (wsHandler == null)
            {
                throw new ArgumentNullException("wsHandler");
            }

            m_wsHandler = wsHandler;
            TextPart = textPart ?? new TextPart();
            m_wsHandler.GetSelectionBounds(textPart).CopyTo(this);
        }

        /// <summary>
        /// dict must hold Start and Length as boxed ints. Otherwise FromDict yields null and CopyTo
        /// fails on it.
        /// </summary>
        internal Selection(Dictionary<string, object> dict)
        {
            var selection = FromDict(dict);
            selection.CopyTo(this);
        }

        internal TextPart TextPart { get; private set; }
        /// <summary>
        /// Gets the start position of the selected text.
        /// </summary>
        public int Start { get; private set; }
        /// <summary>
        /// Gets the length of the selected text.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Loads the contents of the current selection from the location defined by <paramref name="path"/>. The <paramref name="streamType"/> parameter defines the file format to read.
        /// </summary>
        /// <param name="path">The path to load the text from.</param>
        /// <param name="streamType">The file format to use when loading.</param>
        public void Load(string path, StreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionLoad(path, streamType, TextPart);
        }
        /// <summary>
        /// Loads the contents of the current selection from the <paramref name="fileStream"/>. The <paramref name="streamType"/> parameter defines the file format to read.
        /// </summary>
        /// <param name="fileStream">The file stream to load the text from.</param>
        /// <param name="streamType">The file format to use when loading.</param>
        public void Load(FileStream fileStream, StreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionLoad(fileStream, streamType, TextPart);
        }
        /// <summary>
        /// Loads the contents of the current selection from <paramref name="binaryData"/>. The <paramref name="binaryStreamType"/> parameter defines the file format to read.
        /// </summary>
        /// <param name="binaryData">The byte array to load the text from.</param>
        /// <param name="binaryStreamType">The file format to use when loading.</param>
        public void Load(byte[] binaryData, BinaryStreamType binaryStreamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionLoad(binaryData, binaryStreamType, TextPart);
        }
        /// <summary>
        /// Loads the contents of the current selection from <paramref name="stringData"/>. The <paramref name="stringStreamType"/> parameter defines the file format to read.
        /// </summary>
        /// <param name="stringData">The byte array to load the text from.</param>
        /// <param name="stringStreamType">The file format to use when loading.</param>
        public void Load(string stringData, StringStreamType stringStreamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionLoad(stringData, stringStreamType, TextPart);
        }
        /// <summary>
        /// Saves the contents of the current selection to the location defined by <paramref name="path"/>. The <paramref name="streamType"/> parameter defines the file format to save the document to.
        /// </summary>
        /// <param name="path">The path to save the result to.</param>
        /// <param name="streamType">The file format to use when saving.</param>
        public void Save(string path, StreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionSave(path, streamType, TextPart);
        }
        /// <summary>
        /// Saves the contents of the current selection to the <paramref name="fileStream"/>. The <paramref name="streamType"/> parameter defines the file format to save the document to.
        /// </summary>
        /// <param name="fileStream">The stream to save the result to.</param>
        /// <param name="streamType">The file format to use when saving.</param>
        public void Save(FileStream fileStream, StreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionSave(fileStream, streamType, TextPart);
        }
        /// <summary>
        /// Saves the contents of the current selection to the <paramref name="data"/> parameter. The <paramref name="streamType"/> parameter defines the file format to save the document to.
        /// </summary>
        /// <param name="data">The byte array to save the result to.</param>
        /// <param name="streamType">The file format to use when saving.</param>
        public void Save(out byte[] data, BinaryStreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionSave(out data, streamType, TextPart);
        }
        /// <summary>
        /// Saves the contents of the current selection to the <paramref name="stringData"/> parameter. The <paramref name="streamType"/> parameter defines the file format to save the document to.
        /// </summary>
        /// <param name="stringData">The string to save the result to.</param>
        /// <param name="streamType">The file format to use when saving.</param>
        public void Save(out string stringData, StringStreamType streamType)
        {
            if (m_wsHandler == null)
            {
                throw new Exception(WebSocketHandler.ServerResources.Strings.EXC_USER_CREATED_SELECTION);
            }
            m_wsHandler.SelectionSave(out stringData, streamType, TextPart);
        }

        internal void CopyTo(Selection selection)
        {
            selection.Start = Start;
            selection.Length = Length;
        }

        /// <summary>
        /// The values copied back come from sel, not from a server reply.
        /// </summary>
        internal void SetValues(Selection sel)
        {
            m_wsHandler.SetSelectionBounds(sel);
            // update the selection values, in case someone cut out the selection
            sel.CopyTo(this);
        }

        /// <summary>
        /// Returns null instead of throwing when a key is missing or has the wrong type.
        /// </summary>
        internal static Selection FromDict(Dictionary<string, object> dictSel)
        {
            Selection sel = null;

            try
            {
                // Unboxing needs an exact boxed int; a boxed long or double fails here, and the
                // method returns null.
                int start = (int)dictSel["Start"];
                int length = (int)dictSel["Length"];

                sel = new Selection(start, length);
            }
            catch
            {
            }

            return sel;
        }
    }

    /// <summary>
    /// Class representing a collection of <see cref="IFormattedText"/> instances. An <see cref="IFormattedText"/> instance can be a <see cref="MainText"/>, <see cref="HeaderFooter"/> or <see cref="TextFrame"/> object.
    /// </summary>
    public class TextPartCollection : ICollection<IFormattedText>
    {
        /// <summary>
        /// A live view: every Count, enumeration step and Activate queries the server, and nothing
        /// is cached.
        /// </summary>
        public TextPartCollection(WebSocketHandler wsHandler)
        {
            WebSocketHandler = wsHandler;
        }
        internal WebSocketHandler WebSocketHandler { get; private set; }
        /// <summary>
        /// Copies the <see cref="TextPart"/> instances in this collection to an array.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The zero-based index in the destination array where the copying begins.</param>
        public void CopyTo(IFormattedText[] array, int arrayIndex)
        {
            var textparts = new TextPartCollection(WebSocketHandler);
            foreach (var part in textparts)
            {
                array.SetValue(part, arrayIndex++);
            }
        }
        /// <summary>
        /// Gets the number of <see cref="TextPart"/> instances in this <see cref="TextPartCollection"/>.
        /// </summary>
        public int Count
        {
            get
            {
                object res = WebSocketHandler.SendCommandAndWait(ServerCommand.TextPart, (int)TextPartCommand.GetCount);
                if (res != null)
                {
                    return (int)((Dictionary<string, object>)res)["Count"];
                }
                else
                {
                    // -1 signals that the server gave no answer. It is not a real count.
                    return -1;
                }
            }
        }
        /// <summary>
        /// The collection cannot be edited from here: Add, Clear, Contains and Remove all throw
        /// NotSupportedException.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Only TextPart instances can be activated. Any other IFormattedText returns false without
        /// contacting the server.
        /// </summary>
        public bool Activate(IFormattedText textPart)
        {
            if (!(textPart is TextPart tp))
            {
                return false;
            }

            var res = (Dictionary<string, object>)WebSocketHandler.SendTextPartCommand(TextPartCommand.Activate, tp.TextPartType, tp.Index);
            // The reply must contain a boxed bool under "CouldActivate".
            return (bool)res["CouldActivate"];
        }
        public TextPartEnumerator GetEnumerator()
        {
            return new TextPartEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new TextPartEnumerator(this);
        }
        IEnumerator<IFormattedText> IEnumerable<IFormattedText>.GetEnumerator()
        {
            return GetEnumerator();
        }
        public void Add(IFormattedText item)
        {
            throw new NotSupportedException();
        }
        public void Clear()
        {
            throw new NotSupportedException();
        }
        public bool Contains(IFormattedText item)
        {
            throw new NotSupportedException();
        }
        public bool Remove(IFormattedText item)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Class that enumerates a <see cref="TextPartCollection"/> object.
    /// </summary>
    public class TextPartEnumerator : IEnumerator<IFormattedText>
    {
        private TextPartCollection m_textparts;
        private WebSocketHandler m_wsHandler;
        /// <summary>
        /// -1 means before the first element, and Current returns null there. m_nTextPartCount is
        /// refreshed on each later MoveNext.
        /// </summary>
        private int m_iTextPart = -1;
        private int m_nTextPartCount = 1;

        public TextPartEnumerator(TextPartCollection textPartCollection)
        {
            m_textparts = textPartCollection;
            m_wsHandler = m_textparts.WebSocketHandler;
        }
        public IFormattedText Current
        {
            get
            {
                if (m_iTextPart == -1)
                {
                    return null;
                }

                // Each read sends a new server request and builds a new object, so two reads give
                // different instances.
                return TextPart.FromDictionary((Dictionary<string, object>)m_wsHandler.SendCommandAndWait(ServerCommand.TextPart, (int)TextPartCommand.GetTextPart, m_iTextPart), m_wsHandler);
            }
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }
        public bool MoveNext()
        {
            if (m_iTextPart == -1)
            {
                m_iTextPart = 0;
                return true;
            }
            else
            {
                // Count is fetched again on every step, so parts added or removed during
                // enumeration are seen. When the index reaches or passes the last part, it is set
                // to the last index.
                m_nTextPartCount = m_textparts.Count;
                if (m_iTextPart >= m_nTextPartCount - 1)
                {
                    m_iTextPart = m_nTextPartCount - 1;
                    return false;
                }
                else
                {
                    m_iTextPart++;
                    return true;
                }
            }
        }
        public void Reset()
        {
            // The next MoveNext starts again at index 0.
            m_iTextPart = -1;
        }
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Base class for text parts which can be contained in a <see cref="TextPartCollection"/>. This can be <see cref="MainText"/>, <see cref="HeaderFooter"/> or <see cref="TextFrame"/>
    /// </summary>
    public class TextPart : IFormattedText
    {
        private readonly WebSocketHandler m_wsHandler;

        internal TextPart(TextPartType type, int idx, WebSocketHandler wsHandler)
        {
            TextPartType = type;
            Index = idx;
            m_wsHandler = wsHandler;
        }

        /// <summary>
        /// Placeholder with no handler. Reading or setting Selection on it throws
        /// ArgumentNullException.
        /// </summary>
        internal TextPart() : this(TextPartType.Auto, -1, null)
        {
        }

        internal int Index { get; private set; }
        /// <summary>
        /// Gets or sets the <see cref="Web.Selection"/> object for this text part.
        /// </summary>
        public Selection Selection
        {
            // Not cached: each get builds a new Selection and fetches the current bounds from the
            // server.
            get
            {
                return new Selection(m_wsHandler, this);
            }
            set
            {
                // Fetches the current bounds first, then sends value's bounds to the server.
                var sel = new Selection(m_wsHandler, this);
                sel.SetValues(value);
            }
        }

        internal TextPartType TextPartType { get; private set; }

        /// <summary>
        /// All four keys must be present with the right types, even for parts that are not
        /// header/footer. A missing key, a bad cast or an unhandled type returns null.
        /// </summary>
        internal static TextPart FromDictionary(Dictionary<string, object> dict, WebSocketHandler wsHandler)
        {
            try
            {
                var type = (TextPartType)dict["Type"];
                int idx = (int)dict["Index"];
                // Section and HeaderFooterType are read for every type but used only by
                // HeaderFooter.
                int sect = (int)dict["Section"];
                var headerFooterType = (HeaderFooterType)dict["HeaderFooterType"];

                switch (type)
                {
                    case TextPartType.MainText:
                        return new MainText(idx, wsHandler);
                    case TextPartType.HeaderFooter:
                        return new HeaderFooter(idx, sect, headerFooterType, wsHandler);
                    case TextPartType.TextFrame:
                        return new TextFrame(idx, wsHandler);
                }
            }
            catch
            {
            }

            return null;
        }
    }

    public class MainText : TextPart
    {
        internal MainText(int idx, WebSocketHandler wsHandler) : base(TextPartType.MainText, idx, wsHandler)
        {
        }
    }

    public class HeaderFooter : TextPart
    {
        internal HeaderFooter(int idx, int nSectNum, HeaderFooterType type, WebSocketHandler wsHandler)
            : base(TextPartType.HeaderFooter, idx, wsHandler)
        {
            Section = nSectNum;
            Type = type;
        }
        public int Section { get; private set; }

        public HeaderFooterType Type { get; private set; }
    }

    public class TextFrame : TextPart
    {
        internal TextFrame(int idx, WebSocketHandler wsHandler) : base(TextPartType.TextFrame, idx, wsHandler)
        {
        }
    }
    #endregion
}
