/*
 * Adapts a LineCollection, turning lookups by id or by point into LineAdapter results, or null
 * when no line is found.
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
    internal class LineCollectionAdapter : CollectionAdapter<LineCollection, Line>
    {
        public LineCollectionAdapter(LineCollection lines)
            : base(lines)
        {
        }

        public LineAdapter GetItem(Int32 id)
        {
            var line = m_wrapped.GetItem(id);
            return line == null ? null : new LineAdapter(line);
        }

        public LineAdapter GetItem(Int32 x, Int32 y)
        {
            // x and y become a System.Drawing.Point for the wrapped point lookup.
            var p = new Point(x, y);
            var line = m_wrapped.GetItem(p);
            return line == null ? null : new LineAdapter(line);
        }

        /// <summary>
        /// Called by the CollectionAdapter base with an item and its index; a null item gives null
        /// instead of an adapter.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(Line item, Int32 index)
        {
            if (item == null)
                return null;

            return new LineAdapter(item, index);
        }
    }
}
