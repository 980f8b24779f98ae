/*
 * Wraps a Line for the web layer as a Saveable, exposing its read-only measurements and text and
 * letting the base save it through the two Save overrides.
 */
using System;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class LineAdapter : Saveable<Line>
    {
        /// <summary>
        /// LineCollectionAdapter.GetItem leaves index at -1, while Adapt passes the item's
        /// collection index.
        /// </summary>
        public LineAdapter(Line line, Int32 index = -1)
            : base(line, index)
        {
        }

        public Int32 Baseline
        {
            get
            {
                return m_wrapped.Baseline;
            }
        }

        public Int32 Length
        {
            get
            {
                return m_wrapped.Length;
            }
        }

        public Int32 Number
        {
            get
            {
                return m_wrapped.Number;
            }
        }

        public Int32 Page
        {
            get
            {
                return m_wrapped.Page;
            }
        }

        public Int32 Start
        {
            get
            {
                return m_wrapped.Start;
            }
        }

        public String Text
        {
            get
            {
                return m_wrapped.Text;
            }
        }

        /// <summary>
        /// The bounds are converted by their own Serialize call at read time.
        /// </summary>
        public Object TextBounds
        {
            get
            {
                return m_wrapped.TextBounds.Serialize();
            }
        }

        /// <summary>
        /// The line Number serves as the hash code, so adapters over lines with the same number
        /// hash alike.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return m_wrapped.Number;
        }

        /// <summary>
        /// Both Save overloads forward the out parameter, stream type and settings unchanged to the
        /// Line's own Save.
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
