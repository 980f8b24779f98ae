/*
 * Wraps a Paragraph for the web layer as a Saveable. Its text, position and list numbering are
 * exposed read-only and its formatting style is settable. Its paragraph and list formats are
 * exposed as child adapters built once, and selecting and saving forward to the paragraph itself.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class ParagraphAdapter : Saveable<Paragraph>
    {
        /// <summary>
        /// Both child adapters are made in the constructor and never replaced, so Format and
        /// ListFormat return the same instances for this adapter's lifetime.
        /// </summary>
        private readonly ParagraphFormatAdapter fmt;
        private readonly ListFormatAdapter listFmt;

        /// <summary>
        /// p must not be null, because p.Format is read directly once the base constructor has run.
        /// The child adapters wrap the Format and ListFormat objects that p returned at this
        /// moment.
        /// </summary>
        public ParagraphAdapter(Paragraph p, Int32 index = -1) :
            base(p, index)
        {
            fmt = new ParagraphFormatAdapter(p.Format);
            listFmt = new ListFormatAdapter(p.ListFormat);
        }

        public ParagraphFormatAdapter Format
        {
            get { return fmt; }
        }

        public String FormattingStyle
        {
            get
            {
                return m_wrapped.FormattingStyle;
            }
            set
            {
                m_wrapped.FormattingStyle = value;
            }
        }

        public Int32 Length
        {
            get
            {
                return m_wrapped.Length;
            }
        }

        public Int32 Lines
        {
            get
            {
                return m_wrapped.Lines;
            }
        }

        public ListFormatAdapter ListFormat
        {
            get { return listFmt; }
        }

        public Int32 ListNumber
        {
            get
            {
                return m_wrapped.ListNumber;
            }
        }

        public String ListNumberText
        {
            get
            {
                return m_wrapped.ListNumberText;
            }
        }

        public Int32 Number
        {
            get
            {
                return m_wrapped.Number;
            }
        }

        public Int32 Start
        {
            get
            {
                return m_wrapped.Start;
            }
        }

        public Int32 StartLine
        {
            get
            {
                return m_wrapped.StartLine;
            }
        }

        public String Text
        {
            get
            {
                return m_wrapped.Text;
            }
        }

        public void Select()
        {
            m_wrapped.Select();
        }

        /// <summary>
        /// The paragraph Number is the hash code, as in LineAdapter and MisspelledWordAdapter.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return m_wrapped.Number;
        }

        /// <summary>
        /// Both Save overloads pass their arguments straight to the Paragraph's own Save.
        /// </summary>
        protected override void Save(out Byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out doc, streamType, ss);
        }

        protected override void Save(out String strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out strDoc, streamType, ss);
        }
    }
}
