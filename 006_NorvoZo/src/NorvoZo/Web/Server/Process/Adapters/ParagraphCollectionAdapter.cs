/*
 * Adapts a ParagraphCollection, turning lookups by point or by text position into ParagraphAdapter
 * results, or null when nothing is found.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class ParagraphCollectionAdapter : CollectionAdapter<ParagraphCollection, Paragraph>
    {
        public ParagraphCollectionAdapter(ParagraphCollection paragraphs)
            : base(paragraphs)
        {
        }

        public ParagraphAdapter GetItem(Int32 x, Int32 y)
        {
            var p = m_wrapped.GetItem(new Point(x, y));
            // Adapters made by these lookups keep the default index of -1, while Adapt passes the
            // collection index.
            return p == null ? null : new ParagraphAdapter(p);
        }

        public ParagraphAdapter GetItem(Int32 textPosition)
        {
            var p = m_wrapped.GetItem(textPosition);
            return p == null ? null : new ParagraphAdapter(p);
        }

        /// <summary>
        /// Called by the base for each item; a null item gives null instead of an adapter.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(Paragraph item, Int32 index)
        {
            if (item == null)
                return null;

            return new ParagraphAdapter(item, index);
        }
    }
}
