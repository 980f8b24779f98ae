// Engine stand-in: the marked ranges of a document: sub text parts, comments, tracked changes,
// editable regions, tables of contents, footnotes and misspelled words. Each covers a range of
// the text and moves with edits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace NorvoZo
{
    /// <summary>
    /// An enumerator of the document's objects of one kind; Reset starts again on them as they
    /// are now.
    /// </summary>
    public class ItemEnumerator<T> : IEnumerator where T : class
    {
        private readonly ObteZoCore m_tx;
        private List<T> m_items;
        private int m_index = -1;

        internal ItemEnumerator(ObteZoCore tx)
        {
            m_tx = tx;
            m_items = tx.Items<T>();
        }

        public T Current { get { return m_items[m_index]; } }

        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext() { return ++m_index < m_items.Count; }

        public void Reset() { m_items = m_tx.Items<T>(); m_index = -1; }
    }

    public partial class SubTextPart : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;
        internal bool m_hasRange;

        /// <summary>
        /// The table row the part spans when it was added over a selected row (at the table's
        /// anchor), else null.
        /// </summary>
        internal TableRow m_row;

        /// <summary>
        /// A part over the selection, once added.
        /// </summary>
        public SubTextPart(string name, int id)
        {
            Name = name;
            m_id = id;
        }

        /// <summary>
        /// A part over length characters from the 1-based position start.
        /// </summary>
        public SubTextPart(string name, int id, int start, int length)
            : this(name, id)
        {
            m_start = start - 1;
            m_length = length;
            m_hasRange = true;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public int ID { get { return m_id; } set { m_id = value; } }

        public string Name { get; set; }

        public string Data { get; set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        /// <summary>
        /// 1-based number in text order.
        /// </summary>
        public int Number { get { return m_tx != null ? m_tx.Items<SubTextPart>().IndexOf(this) + 1 : 0; } }

        /// <summary>
        /// The part this one is nested in, or null.
        /// </summary>
        public SubTextPart OuterSubTextPart
        {
            get
            {
                return m_tx == null ? null : m_tx.Items<SubTextPart>()
                    .Where(p => p != this && p.m_start <= m_start && p.m_start + p.m_length >= m_start + m_length)
                    .OrderBy(p => p.m_length).FirstOrDefault();
            }
        }

        public SubTextPart OuterMostSubTextPart
        {
            get
            {
                SubTextPart outer = this;
                while (outer.OuterSubTextPart != null)
                    outer = outer.OuterSubTextPart;
                return outer;
            }
        }

        /// <summary>
        /// 1 for a part that is not nested.
        /// </summary>
        public int NestedLevel
        {
            get
            {
                int level = 1;
                for (SubTextPart outer = OuterSubTextPart; outer != null; outer = outer.OuterSubTextPart)
                    level++;
                return level;
            }
        }

        /// <summary>
        /// The parts nested directly in this one.
        /// </summary>
        public SubTextPart[] GetChildren()
        {
            return m_tx == null ? new SubTextPart[0] : m_tx.Items<SubTextPart>().Where(p => p.OuterSubTextPart == this).ToArray();
        }

        /// <summary>
        /// The text fields of the kinds inside the part.
        /// </summary>
        public TextField[] GetTextFields(TextFieldType textFieldType)
        {
            return m_tx == null ? new TextField[0] : m_tx.TextFieldsOf(textFieldType)
                .Where(f => f.Start - 1 >= m_start && f.Start - 1 + f.Length <= m_start + m_length).ToArray();
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class SubTextPartCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal SubTextPartCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public enum AddResult
        {
            Success = 0,
            OK = Success,
            AlreadyExists,
            InvalidPosition,
            PositionInvalid = InvalidPosition,
            InvalidSelection,
            NoSelection,
            NoTextPartExists,
            Overlapping,
            OverlappingTextParts = Overlapping,
            SelectionTooComplex,
            UnknownError
        }

        public int Count { get { return m_tx.Items<SubTextPart>().Count; } }

        /// <summary>
        /// Adds a part. Parts may nest but not overlap, and names are unique. Over a selected
        /// table row, the part spans that row.
        /// </summary>
        public AddResult Add(SubTextPart subTextPart)
        {
            int start = subTextPart.m_hasRange ? subTextPart.Start - 1 : m_tx.SelStart;
            int length = subTextPart.m_hasRange ? subTextPart.Length : m_tx.SelLength;
            Table table = m_tx.CurrentTable;
            TableRow row = null;
            if (!subTextPart.m_hasRange && table != null && table.m_selRow1 == table.m_selRow2 &&
                Math.Min(table.m_selColumn1, table.m_selColumn2) == 1 && Math.Max(table.m_selColumn1, table.m_selColumn2) == table.m_columns.Count)
            {
                row = table.m_rows[table.m_selRow1 - 1];
                start = table.m_textPosition;
                length = 0;
            }
            if (start < 0 || start + length > m_tx.Text.Length)
                return AddResult.InvalidPosition;
            List<SubTextPart> parts = m_tx.Items<SubTextPart>();
            if (parts.Any(p => p.Name == subTextPart.Name || p == subTextPart))
                return AddResult.AlreadyExists;
            foreach (SubTextPart p in parts)
            {
                int pStart = p.Start - 1, pEnd = pStart + p.Length;
                bool inside = start >= pStart && start + length <= pEnd;
                bool around = pStart >= start && pEnd <= start + length;
                bool apart = start + length <= pStart || start >= pEnd;
                if (!inside && !around && !apart)
                    return AddResult.Overlapping;
            }
            if (!m_tx.AddItemRange(subTextPart, start, length))
                return AddResult.UnknownError;
            subTextPart.m_row = row;
            return AddResult.Success;
        }

        /// <summary>
        /// Removes a part, with its text (a row part: its table row) unless keepText is set; with
        /// keepNested unset, the parts nested in it go too.
        /// </summary>
        public bool Remove(SubTextPart subTextPart, bool keepText, bool keepNested)
        {
            if (subTextPart == null || subTextPart.m_tx != m_tx)
                return false;
            if (!keepText && subTextPart.m_row != null)
                subTextPart.m_row.m_table.m_rows.Remove(subTextPart.m_row);
            if (!keepNested)
                foreach (SubTextPart child in subTextPart.GetChildren())
                    m_tx.RemoveItem(child, false);
            return m_tx.RemoveItem(subTextPart, !keepText);
        }

        /// <summary>
        /// The innermost part at the input position, or null.
        /// </summary>
        public SubTextPart GetItem() { return m_tx.ItemAt<SubTextPart>(m_tx.SelStart); }

        public SubTextPart GetItem(int id) { return m_tx.FindItem<SubTextPart>(id); }

        public IEnumerator GetEnumerator() { return m_tx.Items<SubTextPart>().GetEnumerator(); }
    }

    public partial class CommentedText : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;
        private readonly CommentedText m_repliedComment;

        public CommentedText(string comment)
        {
            Comment = comment;
            UserName = Environment.UserName;
            CreationTime = DateTime.Now;
        }

        /// <summary>
        /// A reply to a comment; it covers the same text.
        /// </summary>
        public CommentedText(string comment, CommentedText repliedComment)
            : this(comment)
        {
            m_repliedComment = repliedComment;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public int ID { get { return m_id; } set { m_id = value; } }

        public string Comment { get; set; }

        public string UserName { get; private set; }

        public DateTime CreationTime { get; private set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        public CommentedText RepliedComment { get { return m_repliedComment; } }

        public CommentedText[] Replies
        {
            get { return m_tx == null ? new CommentedText[0] : m_tx.Items<CommentedText>().Where(c => c.m_repliedComment == this).ToArray(); }
        }

        /// <summary>
        /// Whether the comment is shown (the review filters hide comments by clearing it).
        /// </summary>
        public bool Active { get; set; } = true;

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        public int Number { get { return m_tx != null ? m_tx.Items<CommentedText>().IndexOf(this) + 1 : 0; } }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }

        public bool ScrollTo(InputPosition.ScrollPosition scrollPosition)
        {
            if (scrollPosition == InputPosition.ScrollPosition.Selection && m_tx != null)
                m_tx.Select(m_start, m_length);
            return ScrollTo();
        }

        /// <summary>
        /// Makes the comment the active one to edit it.
        /// </summary>
        public bool EditComment()
        {
            Active = true;
            return m_tx != null;
        }

        /// <summary>
        /// Adds an empty reply to this comment and makes it the active one.
        /// </summary>
        public CommentedText ReplyToComment()
        {
            if (m_tx == null)
                return null;
            CommentedText reply = new CommentedText(string.Empty, this);
            if (!m_tx.AddItemRange(reply, m_start, m_length))
                return null;
            reply.Active = true;
            return reply;
        }
    }

    public partial class CommentCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal CommentCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        /// <summary>
        /// The numbers are the ones the review ribbon tab tells apart.
        /// </summary>
        public enum AddResult
        {
            UnknownError = 0,
            Success = 1,
            Successful = Success,
            Added = Success,
            InvalidSelection = 2,
            SelectionTooComplex = 3,
            InvalidSelectionPosition = 4
        }

        public int Count { get { return m_tx.Items<CommentedText>().Count; } }

        /// <summary>
        /// The comment with the 1-based number.
        /// </summary>
        public CommentedText this[int number]
        {
            get
            {
                List<CommentedText> comments = m_tx.Items<CommentedText>();
                return number >= 1 && number <= comments.Count ? comments[number - 1] : null;
            }
        }

        /// <summary>
        /// Comments the selected text with an empty comment.
        /// </summary>
        public AddResult Add()
        {
            return Add(new CommentedText(string.Empty));
        }

        /// <summary>
        /// Adds a comment to the selected text (a reply to the text of its comment).
        /// </summary>
        public AddResult Add(CommentedText commentedText)
        {
            if (commentedText.m_tx != null)
                return AddResult.UnknownError;
            CommentedText replied = commentedText.RepliedComment;
            if (commentedText.m_hasRange)
                return m_tx.AddItemRange(commentedText, commentedText.m_rangeStart, commentedText.m_rangeLength) ? AddResult.Success : AddResult.UnknownError;
            if (replied != null)
                return m_tx.AddItemRange(commentedText, replied.Start - 1, replied.Length) ? AddResult.Success : AddResult.UnknownError;
            if (m_tx.SelLength == 0)
                return AddResult.InvalidSelection;
            if (!m_tx.AddItem(commentedText, null))
                return AddResult.UnknownError;
            commentedText.Active = true;
            return AddResult.Success;
        }

        /// <summary>
        /// Removes a comment and its replies; the text stays.
        /// </summary>
        public bool Remove(CommentedText commentedText)
        {
            if (commentedText == null || commentedText.m_tx != m_tx)
                return false;
            foreach (CommentedText reply in commentedText.Replies)
                Remove(reply);
            return m_tx.RemoveItem(commentedText, false);
        }

        /// <summary>
        /// The comment at the input position, or null.
        /// </summary>
        public CommentedText GetItem()
        {
            return m_tx.ItemAt<CommentedText>(m_tx.SelStart);
        }

        /// <summary>
        /// The next (or, with next unset, the previous) comment from the input position.
        /// </summary>
        public CommentedText GetItem(bool next)
        {
            return m_tx.NextItem<CommentedText>(next);
        }

        public CommentedTextEnumerator GetEnumerator()
        {
            return new CommentedTextEnumerator(m_tx);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class CommentedTextEnumerator : ItemEnumerator<CommentedText>
        {
            internal CommentedTextEnumerator(ObteZoCore tx) : base(tx) { }
        }
    }

    public partial class TrackedChange : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;

        internal TrackedChange(ChangeKind changeKind)
        {
            ChangeKind = changeKind;
            ChangeTime = DateTime.Now;
            UserName = Environment.UserName;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public ChangeKind ChangeKind { get; private set; }

        public DateTime ChangeTime { get; private set; }

        public string UserName { get; private set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        /// <summary>
        /// Whether the change is shown (the review filters hide changes by clearing it).
        /// </summary>
        public bool Active
        {
            get { return m_active; }
            set
            {
                if (m_active == value)
                    return;
                m_active = value;
                m_tx?.OnChanged();
            }
        }

        private bool m_active = true;

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        public int Number { get { return m_tx != null ? m_tx.Items<TrackedChange>().IndexOf(this) + 1 : 0; } }

        public void Select()
        {
            if (m_tx != null)
                m_tx.Select(m_start, m_length);
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }

        public bool ScrollTo(InputPosition.ScrollPosition scrollPosition)
        {
            if (scrollPosition == InputPosition.ScrollPosition.Selection)
                Select();
            return ScrollTo();
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class TrackedChangeCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal TrackedChangeCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.Items<TrackedChange>().Count; } }

        public TrackedChange this[int number]
        {
            get
            {
                List<TrackedChange> changes = m_tx.Items<TrackedChange>();
                return number >= 1 && number <= changes.Count ? changes[number - 1] : null;
            }
        }

        /// <summary>
        /// The change at the input position, or null.
        /// </summary>
        public TrackedChange GetItem() { return m_tx.ItemAt<TrackedChange>(m_tx.SelStart); }

        public TrackedChange GetItem(bool next) { return m_tx.NextItem<TrackedChange>(next); }

        /// <summary>
        /// Accepts or rejects a change: an accepted deletion and a rejected insertion remove
        /// their text, the others keep it.
        /// </summary>
        public bool Remove(TrackedChange trackedChange, bool accept)
        {
            if (trackedChange == null || trackedChange.m_tx != m_tx)
                return false;
            bool removeText = accept == (trackedChange.ChangeKind == ChangeKind.DeletedText);
            return m_tx.RemoveItem(trackedChange, removeText);
        }

        public TrackedChangeEnumerator GetEnumerator()
        {
            return new TrackedChangeEnumerator(m_tx);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class TrackedChangeEnumerator : ItemEnumerator<TrackedChange>
        {
            internal TrackedChangeEnumerator(ObteZoCore tx) : base(tx) { }
        }
    }

    public partial class EditableRegion : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;
        internal bool m_hasRange;

        /// <summary>
        /// A region over the selection, once added, that the user may edit in a read-only
        /// document.
        /// </summary>
        public EditableRegion(string userName, int id)
        {
            UserName = userName;
            m_id = id;
        }

        /// <summary>
        /// A region over length characters from the 1-based position start.
        /// </summary>
        public EditableRegion(string userName, int id, int start, int length)
            : this(userName, id)
        {
            m_start = start - 1;
            m_length = length;
            m_hasRange = true;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public int ID { get { return m_id; } set { m_id = value; } }

        public string UserName { get; set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class EditableRegionCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal EditableRegionCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public enum AddResult
        {
            Success = 0,
            Ok = Success,
            NoSelection,
            InvalidPosition,
            PositionInvalid = InvalidPosition,
            Overlapping,
            TooComplex,
            UnknownError
        }

        public int Count { get { return m_tx.Items<EditableRegion>().Count; } }

        public EditableRegion this[int number]
        {
            get
            {
                List<EditableRegion> regions = m_tx.Items<EditableRegion>();
                return number >= 1 && number <= regions.Count ? regions[number - 1] : null;
            }
        }

        /// <summary>
        /// Adds a region; regions of one user may not overlap.
        /// </summary>
        public AddResult Add(EditableRegion editableRegion)
        {
            int start = editableRegion.m_hasRange ? editableRegion.Start - 1 : m_tx.SelStart;
            int length = editableRegion.m_hasRange ? editableRegion.Length : m_tx.SelLength;
            if (length == 0)
                return AddResult.NoSelection;
            if (start < 0 || start + length > m_tx.Text.Length)
                return AddResult.InvalidPosition;
            if (m_tx.Items<EditableRegion>().Any(r => r.UserName == editableRegion.UserName &&
                start < r.Start - 1 + r.Length && r.Start - 1 < start + length))
                return AddResult.Overlapping;
            return m_tx.AddItemRange(editableRegion, start, length) ? AddResult.Success : AddResult.UnknownError;
        }

        /// <summary>
        /// Removes a region, with removeAll all regions of its user; the text stays.
        /// </summary>
        public bool Remove(EditableRegion editableRegion, bool removeAll)
        {
            if (editableRegion == null || editableRegion.m_tx != m_tx)
                return false;
            if (removeAll)
                foreach (EditableRegion region in m_tx.Items<EditableRegion>().Where(r => r.UserName == editableRegion.UserName))
                    m_tx.RemoveItem(region, false);
            return m_tx.RemoveItem(editableRegion, false) || removeAll;
        }

        public EditableRegion GetItem(int id) { return m_tx.FindItem<EditableRegion>(id); }

        /// <summary>
        /// The regions at the input position.
        /// </summary>
        public EditableRegion[] GetItems()
        {
            int position = m_tx.SelStart;
            return m_tx.Items<EditableRegion>().Where(r => position >= r.Start - 1 && position <= r.Start - 1 + r.Length).ToArray();
        }

        public IEnumerator GetEnumerator() { return m_tx.Items<EditableRegion>().GetEnumerator(); }
    }

    public partial class TableOfContents : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;

        public TableOfContents(short minimumStructureLevel, short maximumStructureLevel)
        {
            MinimumStructureLevel = minimumStructureLevel;
            MaximumStructureLevel = maximumStructureLevel;
            HasPageNumbers = true;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public int ID { get { return m_id; } set { m_id = value; } }

        public string Name { get; set; }

        public string Title { get; set; }

        public short MinimumStructureLevel { get; set; }

        public short MaximumStructureLevel { get; set; }

        public bool HasPageNumbers { get; set; }

        public bool HasRightAlignedPageNumbers { get; set; }

        public bool HasLinks { get; set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        public int Number { get { return m_tx != null ? m_tx.Items<TableOfContents>().IndexOf(this) + 1 : 0; } }

        /// <summary>
        /// The entries: the title, then one line per paragraph of the structure levels, with its
        /// page number when asked. Empty when no paragraph has those levels.
        /// </summary>
        internal string BuildText(ObteZoCore tx)
        {
            StringBuilder text = new StringBuilder();
            if (!string.IsNullOrEmpty(Title))
                text.Append(Title).Append('\n');
            ParagraphCollection paragraphs = new ParagraphCollection(tx, TextPart.MainText);
            PageCollection pages = new PageCollection(tx);
            int entries = 0;
            foreach (Paragraph paragraph in paragraphs)
            {
                if (m_tx == tx && paragraph.Start - 1 >= m_start && paragraph.Start - 1 < m_start + m_length)
                    continue;
                int level = paragraph.Format.StructureLevel;
                if (level < Math.Max((short)1, MinimumStructureLevel) || level > MaximumStructureLevel)
                    continue;
                text.Append(new string(' ', 2 * (level - 1))).Append(paragraph.Text.TrimEnd('\n'));
                if (HasPageNumbers)
                    text.Append(HasRightAlignedPageNumbers ? '\t' : ' ').Append(pages.GetItem(paragraph.Start - 1).Number);
                text.Append('\n');
                entries++;
            }
            return entries == 0 ? null : text.ToString();
        }

        /// <summary>
        /// Builds the entries again from the document's paragraphs.
        /// </summary>
        public TableOfContentsCollection.AddResult Update()
        {
            if (m_tx == null)
                return TableOfContentsCollection.AddResult.ContentsNotFound;
            string text = BuildText(m_tx);
            if (text == null)
                return TableOfContentsCollection.AddResult.ContentsNotFound;
            int start = m_start;
            m_tx.ReplaceRange(start, m_length, text);
            m_start = start;
            m_length = text.Length;
            return TableOfContentsCollection.AddResult.Success;
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class TableOfContentsCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal TableOfContentsCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public enum AddResult
        {
            Success = 0,
            ContentsNotFound,
            NoTableOfContentsItemFound = ContentsNotFound
        }

        public int Count { get { return m_tx.Items<TableOfContents>().Count; } }

        /// <summary>
        /// Inserts the table of contents at the input position.
        /// </summary>
        public AddResult Add(TableOfContents tableOfContents)
        {
            string text = tableOfContents.BuildText(m_tx);
            if (text == null)
                return AddResult.ContentsNotFound;
            return m_tx.AddItem(tableOfContents, text) ? AddResult.Success : AddResult.ContentsNotFound;
        }

        public bool Remove(TableOfContents tableOfContents)
        {
            return tableOfContents != null && tableOfContents.m_tx == m_tx && m_tx.RemoveItem(tableOfContents, true);
        }

        public TableOfContents GetItem() { return m_tx.ItemAt<TableOfContents>(m_tx.SelStart); }

        public TableOfContents GetItem(int id) { return m_tx.FindItem<TableOfContents>(id); }

        public IEnumerator GetEnumerator() { return m_tx.Items<TableOfContents>().GetEnumerator(); }
    }

    /// <summary>
    /// A footnote: a reference mark (its number) in the text and the note's own text.
    /// </summary>
    public partial class Footnote : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;
        private readonly ObteZoCore m_content = new ObteZoCore();

        public Footnote(string text)
        {
            m_content.Text = text;
        }

        public static Color DefaultHighlightColor { get { return Color.FromArgb(255, 255, 200); } }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public int ID { get { return m_id; } set { m_id = value; } }

        public string Name { get; set; }

        public HighlightMode HighlightMode { get; set; }

        public Color HighlightColor { get; set; }

        public int Number { get { return m_tx != null ? m_tx.Items<Footnote>().IndexOf(this) + 1 : 0; } }

        public int ReferenceMarkStart { get { return m_start + 1; } }

        public int ReferenceMarkLength { get { return m_length; } }

        /// <summary>
        /// The selection in the note's text.
        /// </summary>
        public Selection Selection
        {
            get { return m_content.Selection; }
        }

        internal ObteZoCore Content { get { return m_content; } }

        /// <summary>
        /// Makes the note's text the one that takes the input.
        /// </summary>
        public bool Edit()
        {
            if (m_tx == null)
                return false;
            m_tx.ActiveFootnote = this;
            return true;
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }
    }

    public partial class FootnoteCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal FootnoteCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.Items<Footnote>().Count; } }

        public HighlightMode HighlightMode
        {
            get { return m_tx.FootnoteHighlightMode; }
            set { m_tx.FootnoteHighlightMode = value; m_tx.OnChanged(); }
        }

        /// <summary>
        /// The number of the first footnote.
        /// </summary>
        public int StartNumber
        {
            get { return m_tx.FootnoteStartNumber; }
            set { m_tx.FootnoteStartNumber = value; m_tx.OnChanged(); }
        }

        public NumberFormat NumberFormat
        {
            get { return m_tx.FootnoteNumberFormat; }
            set { m_tx.FootnoteNumberFormat = value; m_tx.OnChanged(); }
        }

        /// <summary>
        /// Inserts a footnote's reference mark at the input position; with edit set, the note's
        /// text takes the input.
        /// </summary>
        public bool Add(Footnote footnote, bool edit)
        {
            int number = m_tx.Items<Footnote>().Count(f => f.ReferenceMarkStart - 1 < m_tx.SelStart) + StartNumber;
            if (!m_tx.AddItem(footnote, number.ToString(CultureInfo.InvariantCulture)))
                return false;
            return !edit || footnote.Edit();
        }

        public bool Remove(Footnote footnote)
        {
            return footnote != null && footnote.m_tx == m_tx && m_tx.RemoveItem(footnote, true);
        }

        public Footnote GetItem() { return m_tx.ItemAt<Footnote>(m_tx.SelStart); }

        public Footnote GetItem(int id) { return m_tx.FindItem<Footnote>(id); }

        public IEnumerator GetEnumerator() { return m_tx.Items<Footnote>().GetEnumerator(); }
    }

    public partial class MisspelledWord : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id, m_start, m_length;

        /// <summary>
        /// A misspelled word of length characters from the 1-based position start.
        /// </summary>
        internal MisspelledWord(int start, int length, MisspelledWordKind kind, CultureInfo culture)
        {
            m_start = start - 1;
            m_length = length;
            Kind = kind;
            Culture = culture;
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return m_length; } set { m_length = value; } }

        public MisspelledWordKind Kind { get; private set; }

        public CultureInfo Culture { get; private set; }

        public bool IsDuplicate { get; set; }

        public bool IsIgnored { get; set; }

        public int Start { get { return m_start + 1; } }

        public int Length { get { return m_length; } }

        public string Text { get { return m_tx != null ? m_tx.TextOf(m_start, m_length) : string.Empty; } }

        public int Number { get { return m_tx != null ? m_tx.Items<MisspelledWord>().IndexOf(this) + 1 : 0; } }

        public void Select()
        {
            if (m_tx != null)
                m_tx.Select(m_start, m_length);
        }
    }

    public partial class MisspelledWordCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal MisspelledWordCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.Items<MisspelledWord>().Count; } }

        private IEnumerable<MisspelledWord> OfKind(MisspelledWordKind kind)
        {
            return m_tx.Items<MisspelledWord>().Where(w => (w.Kind & kind) != 0 && !w.IsIgnored);
        }

        public int GetCount(MisspelledWordKind kind)
        {
            return OfKind(kind).Count();
        }

        /// <summary>
        /// The first word of the kinds at or after the input position, or null.
        /// </summary>
        /// <summary>
        /// The word of the kinds at a 0-based text position, or null.
        /// </summary>
        public MisspelledWord GetItem(int textPosition, MisspelledWordKind kind)
        {
            return OfKind(kind).FirstOrDefault(w => textPosition >= w.Start - 1 && textPosition <= w.Start - 1 + w.Length);
        }

        public MisspelledWord GetItem(MisspelledWordKind kind)
        {
            return OfKind(kind).FirstOrDefault(w => w.Start - 1 + w.Length > m_tx.SelStart);
        }

        /// <summary>
        /// Removes the word from the collection; the text stays.
        /// </summary>
        public bool Remove(MisspelledWord misspelledWord)
        {
            return misspelledWord != null && misspelledWord.m_tx == m_tx && m_tx.RemoveItem(misspelledWord, false);
        }

        /// <summary>
        /// Replaces the word with a correction.
        /// </summary>
        public bool Remove(MisspelledWord misspelledWord, string correction)
        {
            if (misspelledWord == null || misspelledWord.m_tx != m_tx)
                return false;
            int start = misspelledWord.Start - 1, length = misspelledWord.Length;
            m_tx.RemoveItem(misspelledWord, false);
            m_tx.ReplaceRange(start, length, correction);
            return true;
        }

        /// <summary>
        /// Ignores every occurrence of the word's text.
        /// </summary>
        public bool Ignore(MisspelledWord misspelledWord, string text)
        {
            if (misspelledWord == null || misspelledWord.m_tx != m_tx)
                return false;
            string word = text ?? misspelledWord.Text;
            foreach (MisspelledWord w in m_tx.Items<MisspelledWord>().Where(w => w.Text == word))
                w.IsIgnored = true;
            m_tx.OnChanged();
            return true;
        }

        public MisspelledWordEnumerator GetEnumerator()
        {
            return new MisspelledWordEnumerator(m_tx);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class MisspelledWordEnumerator : ItemEnumerator<MisspelledWord>
        {
            internal MisspelledWordEnumerator(ObteZoCore tx) : base(tx) { }
        }
    }

    public partial class ObteZoCore
    {
        /// <summary>
        /// Marks the misspelled words (1-based starts) without a change event: a word marked at
        /// the same range before keeps its mark, and whether it is ignored; the other marks go.
        /// True when the marks changed.
        /// </summary>
        internal bool SetMisspelledWords(List<MisspelledWord> words)
        {
            bool changed = false;
            List<MisspelledWord> marks = Items<MisspelledWord>();
            foreach (MisspelledWord mark in marks)
                if (!words.Any(w => w.Start == mark.Start && w.Length == mark.Length))
                {
                    m_items.Remove(mark);
                    mark.m_tx = null;
                    changed = true;
                }
            foreach (MisspelledWord word in words)
            {
                MisspelledWord mark = marks.FirstOrDefault(m => m.m_tx == this && m.Start == word.Start && m.Length == word.Length);
                if (mark != null)
                {
                    mark.IsDuplicate = word.IsDuplicate;
                    continue;
                }
                word.m_tx = this;
                ((IDocumentObject)word).Id = m_nextItemId++;
                m_items.Add(word);
                changed = true;
            }
            return changed;
        }
    }

    public partial class ObteZoCore
    {
        /// <summary>
        /// While set, replacing the selection keeps the replaced text, marked as a deletion, and
        /// marks the new text as an insertion.
        /// </summary>
        internal bool IsTrackChangesOn;

        private void ReplaceSelectionTracked(string text)
        {
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            int start = m_selStart, length = m_selLength, at = start + length;
            // Deletions that end where the text goes in keep their length; an insertion that ends
            // there takes the new text.
            List<TrackedChange> deletions = Items<TrackedChange>().Where(c => c.ChangeKind == ChangeKind.DeletedText && c.Start - 1 + c.Length == at).ToList();
            ReplaceRange(at, 0, text);
            foreach (TrackedChange deletion in deletions)
                ((IRangeObject)deletion).RangeLength -= text.Length;
            if (length > 0 && !Items<TrackedChange>().Any(c => c.ChangeKind == ChangeKind.DeletedText && c.Start - 1 <= start && c.Start - 1 + c.Length >= at))
                AddItemRange(new TrackedChange(ChangeKind.DeletedText), start, length);
            if (text.Length > 0 && !Items<TrackedChange>().Any(c => c.ChangeKind == ChangeKind.InsertedText && c.Start - 1 <= at && c.Start - 1 + c.Length >= at + text.Length))
                AddItemRange(new TrackedChange(ChangeKind.InsertedText), at, text.Length);
            Select(text.Length > 0 ? at + text.Length : start, 0);
        }

        internal Footnote ActiveFootnote;
        internal HighlightMode FootnoteHighlightMode;
        internal int FootnoteStartNumber = 1;
        internal NumberFormat FootnoteNumberFormat = NumberFormat.ArabicNumbers;

        /// <summary>
        /// Adds a text object over a range without changing the text.
        /// </summary>
        internal bool AddItemRange(IRangeObject item, int start, int length)
        {
            if (item.Core != null || start < 0 || length < 0 || start + length > m_text.Length)
                return false;
            int selStart = m_selStart, selLength = m_selLength;
            m_selStart = start;
            m_selLength = length;
            bool added = AddItem(item, null);
            m_selStart = selStart;
            m_selLength = selLength;
            return added;
        }

        /// <summary>
        /// The next object of a kind after the input position (or, with next unset, the last one
        /// before it), or null.
        /// </summary>
        internal T NextItem<T>(bool next) where T : class, IRangeObject
        {
            List<T> items = Items<T>();
            return next ? items.FirstOrDefault(i => i.RangeStart > m_selStart) : items.LastOrDefault(i => i.RangeStart < m_selStart);
        }

        /// <summary>
        /// Marks words as misspelled (1-based start positions); the words before stay unless
        /// clear is set.
        /// </summary>
        internal void AddMisspelledWords(IEnumerable<MisspelledWord> words, bool clear)
        {
            if (clear)
                foreach (MisspelledWord word in Items<MisspelledWord>())
                    RemoveItem(word, false);
            foreach (MisspelledWord word in words)
                AddItemRange(word, word.Start - 1, word.Length);
        }

        /// <summary>
        /// The text fields of the kinds.
        /// </summary>
        internal List<TextField> TextFieldsOf(TextFieldType kinds)
        {
            return Items<TextField>().Where(f =>
                ((kinds & TextFieldType.TextField) != 0 && f.GetType() == typeof(TextField)) ||
                ((kinds & TextFieldType.ApplicationField) != 0 && f is ApplicationField) ||
                ((kinds & TextFieldType.AnyFormField) != 0 && f is FormField) ||
                ((kinds & TextFieldType.All) == TextFieldType.All)).ToList();
        }
    }
}
