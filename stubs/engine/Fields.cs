// Engine stand-in: text fields, form fields, links and targets. A field covers a range of the
// document's text; a field made by the caller keeps its text until it is added. Field objects
// the core hands out for an id share the stored field's values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo
{
    public partial class TextField : IRangeObject
    {
        internal ObteZoCore m_tx;
        internal TextPart m_textPart = TextPart.MainText;
        internal int m_id;
        internal EngineValues m_values = new EngineValues();

        public TextField()
        {
            Editable = true;
            Deleteable = true;
        }

        public TextField(string text)
            : this()
        {
            Text = text;
        }

        /// <summary>
        /// The field with the id of the document tx.
        /// </summary>
        internal TextField(ObteZoCore tx, TextPart textPart, int id)
        {
            m_textPart = textPart;
            m_id = id;
            TextField stored = tx.FindItem<TextField>(id);
            if (stored != null)
            {
                m_tx = tx;
                m_values = stored.m_values;
            }
        }

        ObteZoCore IDocumentObject.Core
        {
            get { return m_tx; }
            set { m_tx = value; }
        }

        int IDocumentObject.Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        int IRangeObject.RangeStart
        {
            get { return m_values.Get<int>("RangeStart"); }
            set { m_values.Set(value, "RangeStart"); }
        }

        int IRangeObject.RangeLength
        {
            get { return m_values.Get<int>("RangeLength"); }
            set { m_values.Set(value, "RangeLength"); }
        }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Name
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        public void SetName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The field's text; in a document it is the text the field covers.
        /// </summary>
        public string Text
        {
            get { return m_tx != null ? m_tx.TextOf(Range.RangeStart, Range.RangeLength) : m_values.GetOr(string.Empty); }
            set
            {
                if (m_tx != null)
                {
                    int start = Range.RangeStart;
                    m_tx.ReplaceRange(start, Range.RangeLength, value);
                    Range.RangeStart = start;
                    Range.RangeLength = (value ?? string.Empty).Length;
                }
                else
                    m_values.Set(value ?? string.Empty);
            }
        }

        /// <summary>
        /// The first character position (1-based) of the field.
        /// </summary>
        public int Start
        {
            get { return Range.RangeStart + 1; }
        }

        public int Length
        {
            get { return m_tx != null ? Range.RangeLength : Text.Length; }
        }

        public bool Editable
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool Deleteable
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool DoubledInputPosition
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool DoubleClickEvent
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool IsSpellCheckingEnabled
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public HighlightMode HighlightMode
        {
            get { return m_values.Get<HighlightMode>(); }
            set { m_values.Set(value); }
        }

        public Color HighlightColor
        {
            get { return m_values.Get<Color>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// The field's rectangle in twips, relative to the document.
        /// </summary>
        public Rectangle Bounds
        {
            get { return m_tx != null ? m_tx.BoundsOf(Range.RangeStart, Range.RangeLength) : Rectangle.Empty; }
        }

        public Rectangle FormattingBounds
        {
            get { return Bounds; }
        }

        public bool ContainsInputPosition
        {
            get { return m_tx != null && m_tx.SelStart >= Range.RangeStart && m_tx.SelStart <= Range.RangeStart + Range.RangeLength; }
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(Range.RangeStart);
        }

        private IRangeObject Range
        {
            get { return this; }
        }
    }

    public partial class ApplicationField : TextField
    {
        public ApplicationField(ApplicationFieldFormat format, string typeName, string text, string[] parameters)
            : base(text)
        {
            Format = format;
            TypeName = typeName;
            Parameters = parameters;
        }

        internal ApplicationField(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
        }

        public ApplicationFieldFormat Format
        {
            get { return m_values.Get<ApplicationFieldFormat>(); }
            set { m_values.Set(value); }
        }

        public string TypeName
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        public string[] Parameters
        {
            get { return m_values.GetOr(new string[0]); }
            set { m_values.Set(value ?? new string[0]); }
        }
    }

    public abstract partial class FormField : TextField
    {
        protected FormField()
        {
            Enabled = true;
        }

        internal FormField(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
        }

        internal FormFieldType m_iFieldType
        {
            get { return m_values.Get<FormFieldType>(); }
            set { m_values.Set(value); }
        }

        internal int m_emptyWidth
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        internal string[] m_items
        {
            get { return m_values.Get<string[]>(); }
            set { m_values.Set(value); }
        }

        internal bool m_bIsDropDownArrowVisible
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public FormFieldType FormFieldType
        {
            get { return m_iFieldType; }
        }

        public bool Enabled
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }
    }

    public partial class CheckFormField : FormField
    {
        public CheckFormField(bool isChecked)
        {
            m_iFieldType = FormFieldType.CheckFormField;
            CheckedCharacter = '\u2612';
            UncheckedCharacter = '\u2610';
            Checked = isChecked;
        }

        internal CheckFormField(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
            m_iFieldType = FormFieldType.CheckFormField;
        }

        /// <summary>
        /// The field shows CheckedCharacter or UncheckedCharacter.
        /// </summary>
        public bool Checked
        {
            get { return m_values.Get<bool>(); }
            set
            {
                m_values.Set(value);
                Text = (value ? CheckedCharacter : UncheckedCharacter).ToString();
            }
        }

        public char CheckedCharacter
        {
            get { return m_values.Get<char>(); }
            set { m_values.Set(value); }
        }

        public char UncheckedCharacter
        {
            get { return m_values.Get<char>(); }
            set { m_values.Set(value); }
        }
    }

    public partial class DateFormField : FormField
    {
        private static readonly string[] s_dateFormats = { "d", "D", "M/d/yyyy", "dd.MM.yyyy", "yyyy-MM-dd", "MMMM d, yyyy" };

        public DateFormField(int emptyWidth)
        {
            m_iFieldType = FormFieldType.DateFormField;
            EmptyWidth = emptyWidth;
            DateFormat = s_dateFormats[0];
        }

        internal DateFormField(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
            m_iFieldType = FormFieldType.DateFormField;
        }

        public int EmptyWidth
        {
            get { return m_emptyWidth; }
            set { m_emptyWidth = value; }
        }

        /// <summary>
        /// The field shows the date in DateFormat; null: no date, an empty field.
        /// </summary>
        public DateTime? Date
        {
            get { return m_values.Get<DateTime?>(); }
            set
            {
                m_values.Set(value);
                Text = value.HasValue ? value.Value.ToString(DateFormat) : string.Empty;
            }
        }

        public string DateFormat
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        public string[] SupportedDateFormats
        {
            get { return (string[])s_dateFormats.Clone(); }
        }
    }

    public partial class HypertextLink : TextField
    {
        public HypertextLink(string text, string target)
            : base(text)
        {
            Target = target;
        }

        internal HypertextLink(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
        }

        public string Target
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }
    }

    public partial class DocumentLink : TextField
    {
        public DocumentLink(string text, DocumentTarget documentTarget)
            : base(text)
        {
            DocumentTarget = documentTarget;
        }

        internal DocumentLink(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id)
        {
        }

        public DocumentTarget DocumentTarget
        {
            get { return m_values.Get<DocumentTarget>(); }
            set { m_values.Set(value); }
        }

        public AutoGenerationType AutoGenerationType
        {
            get { return m_values.Get<AutoGenerationType>(); }
            set { m_values.Set(value); }
        }
    }

    /// <summary>
    /// A named position in the text that document links point to.
    /// </summary>
    public partial class DocumentTarget : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id;
        private int m_start;

        public DocumentTarget(string targetName)
        {
            TargetName = targetName;
            Deleteable = true;
        }

        ObteZoCore IDocumentObject.Core
        {
            get { return m_tx; }
            set { m_tx = value; }
        }

        int IDocumentObject.Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        int IRangeObject.RangeStart
        {
            get { return m_start; }
            set { m_start = value; }
        }

        int IRangeObject.RangeLength
        {
            get { return 0; }
            set { }
        }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string TargetName { get; set; }

        public string Name { get; set; }

        public bool Deleteable { get; set; }

        public AutoGenerationType AutoGenerationType { get; set; }

        /// <summary>
        /// 1-based position of the target.
        /// </summary>
        public int Start
        {
            get { return m_start + 1; }
        }

        /// <summary>
        /// 1-based number of the target in text order.
        /// </summary>
        public int Number
        {
            get { return m_tx != null ? m_tx.Items<DocumentTarget>().IndexOf(this) + 1 : 0; }
        }

        public bool ScrollTo()
        {
            return m_tx != null && m_tx.ScrollTo(m_start);
        }
    }
}
