/*
 * Adapter for a table collection that adds table creation, a parameterless lookup, removal and a
 * grid-lines switch that can be routed through an EditorBridge.
 */
using System.Collections.Generic;
using System.Reflection;
using App.Overlays;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableCollectionAdapter : TableBaseCollectionAdapter<TableCollection>
    {
        /// <summary>
        /// Optional; when it is null, GridLines reads and writes the wrapped collection instead.
        /// </summary>
        readonly EditorBridge txWrapper;

        public TableCollectionAdapter(TableCollection tables, EditorBridge txWrapper = null)
            : base(tables) {
            this.txWrapper = txWrapper;
        }

        /// <summary>
        /// With a bridge, both get and set go through its TableGridLines; without one, the
        /// collection's own GridLines is used. The getter also falls back whenever the bridge
        /// expression yields null.
        /// </summary>
        public bool GridLines
        {
            get => txWrapper?.TableGridLines ?? m_wrapped.GridLines;
            set {
                if (txWrapper != null)
                    txWrapper.TableGridLines = value;
                else 
                    m_wrapped.GridLines = value;
            }
        }

        public bool CanAdd => m_wrapped.CanAdd;

        public bool Add() => m_wrapped.Add();
        public bool Add(int rows, int columns) => m_wrapped.Add(rows, columns);
        public bool Add(int rows, int columns, int id) => m_wrapped.Add(rows, columns, id);

        /// <summary>
        /// Returns null when the collection returns no table, rather than wrapping null.
        /// </summary>
        public TableAdapter GetItem()
        {
            var t = m_wrapped.GetItem();
            return t == null ? null : new TableAdapter(t);
        }

        public bool Remove() => m_wrapped.Remove();
    }
}
