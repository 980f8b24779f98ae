/*
 * Models the text parts of a document held by a WebSocketHandler and lets callers walk through
 * them. TextPart keeps a part's kind and index. TextPartCollection asks the handler for the part
 * count. TextPartEnumerator fetches each part by index and turns the reply dictionary into a
 * MainText, HeaderFooter or TextFrame through CreateFromDictionary. Nothing is cached: counts,
 * parts and selections are requested again on every access.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net.WebSockets;
using NorvoZo.Web.Server;

namespace NorvoZo.Web
{
	/// <summary>
	/// Represents a text-part text in a <see cref="NorvoZo.Web"/> document in the <see cref="NorvoZo.Web"/>.
	/// </summary>
	public class TextPart : IFormattedText
	{        
        /// <summary>
        /// Gets or sets the current selection.
        /// </summary>
        public Selection Selection
        {
            // Each read builds a new Selection whose start and length are copied once from the
            // handler for this part. A Selection already returned does not follow later changes.
            get { return new Selection(this._wsHandler, this); }
            set 
            {
                // The assigned value may be a user-created Selection with no handler, so a
                // handler-bound Selection for this part does the work. SyncWith sends value to the
                // handler's SetSelection, then copies value's start and length back.
                Selection newSelection = new Selection(_wsHandler, this);
                newSelection.SyncWith(value);
            }
        }

        private int _index;
        internal int Index 
        {
            get { return this._index; }
            private set { this._index = value; }
        }

        private TextPartType _partType;
        internal TextPartType PartType 
        {
            get { return this._partType; }
            private set { this._partType = value; }
        }        
        /// <summary>
        /// Reads Type, Index, Section and HeaderFooterType, needing all four even for kinds that
        /// ignore the last two, then picks the subclass by Type. Any of these returns null: a null
        /// dict, a missing key, a value that does not unbox to its cast type, or a Type such as
        /// Auto that has no case.
        /// </summary>
        internal static TextPart CreateFromDictionary(Dictionary<string, object> dict, WebSocketHandler wsHandler)
        {
            try
            {
                TextPartType type = (TextPartType)dict["Type"];
                int index = (int)dict["Index"];
                int section = (int)dict["Section"];
                HeaderFooterType hfType = (HeaderFooterType)dict["HeaderFooterType"];
                switch (type)
                {
                    case TextPartType.MainText:
                        return new MainText(index, wsHandler);
                    case TextPartType.HeaderFooter:
                        return new HeaderFooter(index, section, hfType, wsHandler);
                    case TextPartType.TextFrame:
                        return new TextFrame(index, wsHandler);
                }
            }
            catch
            {
            }
            return null;
        }

        private readonly WebSocketHandler _wsHandler;
        internal TextPart(TextPartType type, int idx, WebSocketHandler wsHandler)
		{
            this.PartType = type;
			this.Index = idx;
            this._wsHandler = wsHandler;
		}
        /// <summary>
        /// Placeholder with kind Auto, index -1 and no handler; it is used when a Selection has no
        /// owner part.
        /// </summary>
        internal TextPart()
            : this(TextPartType.Auto, -1, null)
		{
		}
	}

    /// <summary>
    /// A read-only live view of the handler's text parts. Count and enumeration query the server on
    /// every call, and Add, Clear, Contains and Remove throw NotSupportedException.
    /// </summary>
    public class TextPartCollection : ICollection<IFormattedText>, IEnumerable<IFormattedText>, IEnumerable
    {
        private WebSocketHandler _wsHandler;
        internal WebSocketHandler SocketHandler
        {
            get { return this._wsHandler; }
            private set { this._wsHandler = value; }
        }
        public TextPartCollection(WebSocketHandler wsHandler)
        {
            this.SocketHandler = wsHandler;
        }

        #region ICollection<IFormattedText> Members

        /// <summary>
        /// Enumerates a fresh collection over the same handler and writes the parts one after
        /// another from arrayIndex. An array too short for all the parts makes SetValue throw.
        /// </summary>
        public void CopyTo(IFormattedText[] array, int arrayIndex)
        {
            TextPartCollection others = new TextPartCollection(this.SocketHandler);
            foreach (IFormattedText tPart in others)
                array.SetValue(tPart, arrayIndex++);
        }

        public int Count
        {
            get
            {
                // The reply is a dictionary whose "Count" entry holds the number of parts. A null
                // reply gives -1.
                object jsonResponse = this.SocketHandler.SendCommandWithInt(Server.ServerCommand.TextPart, (int)Server.TextPartCommand.GetCount);
                if (jsonResponse != null)
                    return (int)((Dictionary<string, object>)jsonResponse)["Count"];
                else
                    return -1;
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Activate(IFormattedText textPart)
        {
            TextPart tp = textPart as TextPart;
            if (tp == null)
                return false;
            // Only TextPart instances can be activated. The handler is told the part's kind and
            // index, and the reply's "CouldActivate" flag is returned.
            object jsonResponse = this.SocketHandler.SendTextPartCommand(Server.TextPartCommand.Activate, tp.PartType, tp.Index);
            return (bool)((Dictionary<string, object>)jsonResponse)["CouldActivate"];
        }        
        #endregion

        #region IEnumerable<IFormattedText> Members

        public TextPartEnumerator GetEnumerator()
        {
            return new TextPartEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new TextPartEnumerator(this);
        }
        System.Collections.Generic.IEnumerator<IFormattedText> System.Collections.Generic.IEnumerable<IFormattedText>.GetEnumerator()
        {
            return this.GetEnumerator();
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
        #endregion
    }
    public class TextPartEnumerator : System.Collections.Generic.IEnumerator<IFormattedText>
    {
        private TextPartCollection _collection;
        private WebSocketHandler _wsHandler;
        /// <summary>
        /// A value of -1 means the enumerator is before the first element. _count keeps the last
        /// count read in MoveNext.
        /// </summary>
        private int _index = -1;
        private int _count = 1;
        public TextPartEnumerator(TextPartCollection textPartCollection)
        {
            this._collection = textPartCollection;
            this._wsHandler = this._collection.SocketHandler;
        }
        #region IEnumerator<IFormattedText> Members
        public IFormattedText Current
        {
            get
            {
                // Before the first MoveNext, Current is null. After that, each read sends a
                // GetTextPart request for _index and builds a new object from the reply.
                if (this._index == -1)
                    return null;
                return TextPart.CreateFromDictionary(
                    (Dictionary<string, object>)this._wsHandler.SendCommandAndWaitEmpty(Server.ServerCommand.TextPart, (int)Server.TextPartCommand.GetTextPart, this._index), 
                    this._wsHandler);
            }            
        }
        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }
        /// <summary>
        /// The first call moves to index 0 and returns true without asking for the count. Later
        /// calls re-read Count and advance while _index is below Count - 1. With 3 parts the
        /// indexes are 0, 1 and 2, and the fourth call returns false, leaving _index at 2.
        /// </summary>
        public bool MoveNext()
        {
            if (this._index == -1)
            {
                this._index = 0;
                return true;
            }
            this._count = this._collection.Count;
            if (this._index >= this._count - 1)
            {
                this._index = this._count - 1;
                return false;
            }
            this._index++;
            return true;
        }
        public void Reset()
        {
            this._index = -1;
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            
        }
        #endregion
    }
}
