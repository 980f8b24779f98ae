using System;
using System.Collections.Generic;
using System.IO;

namespace NorvoZo.Web
{
	/// <summary>
	/// Represents a selection which can be made inside a document loaded into the <see cref="WebObteZo"/>.
	/// </summary>
    /// <seealso cref="NorvoZo.Web.TextPart"/>
    public class Selection
    {
        /// <summary>
        /// This is null for selections built by the user, and every Load and Save then throws.
        /// </summary>
        private WebSocketHandler _wsHandler;
		
        private int _start;
        /// <summary>
        /// Gets the start of the selection.
        /// </summary>
        public int Start
        {
            get { return _start; }
            private set { _start = value; }
        }

        private int _length;
        /// <summary>
        /// Gets the length of the selection.
        /// </summary>
        public int Length
        {
            get { return this._length; }
            private set { this._length = value; }
        }

        private TextPart _ownerPart;
        internal TextPart OwnerPart
        {
            get { return this._ownerPart; }
            private set { this._ownerPart = value; }
        }

        /// <summary>
		/// Creates an instance of the <see cref="Selection"/> class.
		/// </summary>
        public Selection()
            : this(0, 0)
        {            
        }

		/// <summary>
		/// Creates an instance of the <see cref="Selection"/> class.
		/// </summary>
		/// <param name="start">Start of the selection</param>
		/// <param name="length">Length of the selection</param>
        public Selection(int start, int length)
		{
			Start = start;
			Length = length;
            this.OwnerPart = null;
        }
        /// <summary>
        /// With no part given, the selection refers to the part that is active on the client.
        /// </summary>
        internal Selection(WebSocketHandler wsHandler)
            : this(wsHandler, null)
        {

        }
        internal Selection(WebSocketHandler wsHandler, TextPart textPart)
        {
            if (wsHandler == null)
                throw new ArgumentNullException("wsHandler");
            this._wsHandler = wsHandler;
            // A placeholder part (Auto, index -1) stands in when no part is given, so OwnerPart
            // is never null here.
            this.OwnerPart = textPart != null ? textPart : new TextPart();
            // The original textPart, which may be null, is passed on, not the placeholder, so the
            // handler decides which part to query. Start and Length are fetched from the client at
            // once.
            this._wsHandler.GetTextPartSelection(textPart).CopyStateTo(this);
        }
        internal Selection(Dictionary<string, object> dict)
        {
            // FromDictionary returns null when a key is missing or of the wrong type, so this
            // throws NullReferenceException in that case.
            FromDictionary(dict).CopyStateTo(this);
        }
        /// <summary>
        /// Loads a document into the Selection object.
        /// </summary>
        /// <param name="path">Document path.</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Load(string path, StreamType streamType)
        {
            // Loading needs a live connection, so it only works on selections obtained from a
            // TextPart.
            if (this._wsHandler != null)
                this._wsHandler.LoadBrowserText(path, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Loads a document into the Selection object.
        /// </summary>
        /// <param name="fileStream">Filestream of the document to be loaded.</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Load(FileStream fileStream, StreamType streamType)
        {
            if(this._wsHandler != null)
                this._wsHandler.LoadBrowserText(fileStream, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Loads a document into the Selection object.
        /// </summary>
        /// <param name="binaryData">Byte array</param>
        /// <param name="binaryStreamType">Type of the binary stream.</param>
        public void Load(byte[] binaryData, BinaryStreamType binaryStreamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.LoadBrowserText(binaryData, binaryStreamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Loads a document into the Selection object.
        /// </summary>
        /// <param name="stringData">_String_ representation of the document.</param>
        /// <param name="stringStreamType">Type of the string stream.</param>
        public void Load(string stringData, StringStreamType stringStreamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.LoadBrowserText(stringData, stringStreamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Saves the document into a given path.
        /// </summary>
        /// <param name="path">Document path</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Save(string path, StreamType streamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.SaveBrowserText(path, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Saves the document into a given file stream.
        /// </summary>
        /// <param name="fileStream">File Stream</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Save(FileStream fileStream, StreamType streamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.SaveBrowserText(fileStream, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Saves the document into a byte array.
        /// </summary>
        /// <param name="data">Byte array</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Save(out byte[] data, BinaryStreamType streamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.GetBrowserText(out data, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }
        /// <summary>
        /// Saves the document into a _String_.
        /// </summary>
        /// <param name="stringData">_String_</param>
        /// <param name="streamType">Type of the stream.</param>
        public void Save(out string stringData, StringStreamType streamType)
        {
            if (this._wsHandler != null)
                this._wsHandler.GetBrowserText(out stringData, streamType, this.OwnerPart);
            else
                throw new Exception(WebSocketHandler.Resources.Messages.UserCreatedSelection);
        }      

        /// <summary>
        /// Copies only Start and Length; the handler and owner part of the target stay as they
        /// were.
        /// </summary>
        internal void CopyStateTo(Selection target)
        {
            target.Start = this.Start;
            target.Length = this.Length;
        }
        /// <summary>
        /// Sends the target range to the client first, then takes the same values locally, so local
        /// state changes only after the send returns.
        /// </summary>
        internal void SyncWith(Selection target)
        {
            this._wsHandler.SetSelection(target);
            target.CopyStateTo(this);
        }
        /// <summary>
        /// Returns null, and never throws, when "Start" or "Length" is missing or is not a boxed
        /// int.
        /// </summary>
        internal static Selection FromDictionary(Dictionary<string, object> dict)
        {
            Selection c = null;
            try
            {
                // A direct unboxing cast, so a long or double value in the dictionary fails and
                // leads to null.
                int start = (int)dict["Start"];
                int length = (int)dict["Length"];
                c = new Selection(start, length);
            }
            catch
            {
            }
            return c;
        }
    }
}
