using System;
using NorvoZo.Web.Server;

namespace NorvoZo.Web
{
	/// <summary>
	/// Represents a header/footer text-part in a <see cref="NorvoZo.Web"/> document
	/// </summary>
    /// <seealso cref="NorvoZo.Web.MainText"/>
    /// <seealso cref="NorvoZo.Web.TextFrame"/>
	/// <seealso cref="NorvoZo.Web.TextPart"/>
    public class HeaderFooter : TextPart
	{
        private int section;
        /// <summary>
        /// Gets the section of this <see cref="HeaderFooter"/> object.
        /// </summary>
        public int Section
        {
            get { return section; }
            private set { section = value; }
        }

        private HeaderFooterType type;
        /// <summary>
        /// Gets the <see cref="HeaderFooterType"/> of this <see cref="HeaderFooter"/> object.
        /// </summary>
        public HeaderFooterType Type
        {
            get { return this.type; }
            private set { this.type = value; }
        }
        /// <summary>
        /// The section number and header/footer type are fixed at construction, because their
        /// setters are private.
        /// </summary>
        internal HeaderFooter(int idx, int nSectNum, HeaderFooterType type, WebSocketHandler wsHandler)
            :base(TextPartType.HeaderFooter, idx, wsHandler)
		{
            this.Section = nSectNum;
            this.Type = type;
		}		
	}
}
