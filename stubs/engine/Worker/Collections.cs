// Engine stand-in: the document's collections as collections: a count, copying, and the
// shared collection kinds (frames, tables, fields) the worker's adapters are written against.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo
{
    /// <summary>
    /// A collection of frames: frames, images, text frames, signature fields, barcodes.
    /// </summary>
    public interface FrameBaseCollection : ICollection
    {
        void Clear();
    }

    /// <summary>
    /// A collection of tables: the tables of a text or the tables nested in a table.
    /// </summary>
    public interface TableBaseCollection : ICollection
    {
        Table GetItem(int id);

        bool Remove(int id);
    }

    /// <summary>
    /// A collection of fields of a text.
    /// </summary>
    public interface TextFieldCollectionBase : ICollection
    {
        bool CanAdd { get; }
    }

    internal static class CollectionCopy
    {
        internal static void CopyTo(IEnumerable items, Array array, int index)
        {
            foreach (object item in items)
                array.SetValue(item, index++);
        }
    }

    public partial class DocumentTargetCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class EditableRegionCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class HeaderFooterCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class LineCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class CommentCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class FootnoteCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class PageCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class ParagraphCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class SectionCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class SubTextPartCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TableCellCollection : ICollection
    {
        public int Count { get { return this.Cast<object>().Count(); } }

        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TableColumnCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TableOfContentsCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TableRowCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TextCharCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TrackedChangeCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class MisspelledWordCollection : ICollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class TextFieldCollection : TextFieldCollectionBase
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>A field can be added where the input position is in no other object.</summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }
    }

    public partial class ApplicationFieldCollection : TextFieldCollectionBase
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>A field can be added where the input position is in no other object.</summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }
    }

    public partial class FormFieldCollection : TextFieldCollectionBase
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>A field can be added where the input position is in no other object.</summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }
    }

    public partial class DocumentLinkCollection : TextFieldCollectionBase
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>A field can be added where the input position is in no other object.</summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }
    }

    public partial class HypertextLinkCollection : TextFieldCollectionBase
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        /// <summary>A field can be added where the input position is in no other object.</summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }
    }

    public partial class FrameCollection : FrameBaseCollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        public void Clear()
        {
            foreach (FrameBase frame in m_tx.FramesOf<FrameBase>())
                m_tx.RemoveFrame(frame);
        }
    }

    public partial class ImageCollection : FrameBaseCollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        public void Clear()
        {
            foreach (Image frame in m_tx.FramesOf<Image>())
                m_tx.RemoveFrame(frame);
        }
    }

    public partial class TextFrameCollection : FrameBaseCollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        public void Clear()
        {
            foreach (TextFrame frame in m_tx.FramesOf<TextFrame>())
                m_tx.RemoveFrame(frame);
        }
    }

    public partial class TableCollection : TableBaseCollection
    {
        void ICollection.CopyTo(Array array, int index) { CollectionCopy.CopyTo(this, array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        public bool Remove(int id)
        {
            Table table = GetItem(id);
            return table != null && table.Delete();
        }
    }

    /// <summary>
    /// The tables nested in a table. The stand-in's tables hold text only, so none.
    /// </summary>
    public class NestedTableCollection : TableBaseCollection
    {
        public int Count { get { return 0; } }

        public Table GetItem(int id) { return null; }

        public bool Remove(int id) { return false; }

        public IEnumerator GetEnumerator() { return Enumerable.Empty<Table>().GetEnumerator(); }

        void ICollection.CopyTo(Array array, int index) { }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class Table
    {
        public TableBaseCollection NestedTables { get { return new NestedTableCollection(); } }
    }
}

namespace NorvoZo.DataVisualization
{
    public partial class BarcodeCollection : FrameBaseCollection
    {
    }
}
