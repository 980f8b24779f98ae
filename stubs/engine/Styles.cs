// Engine stand-in: formatting styles. A style added to a document is kept by the core; style
// objects the core hands out for a name share the stored style's values.
using System;
using System.Collections;
using System.Drawing;

namespace NorvoZo
{
    internal enum eStyleType
    {
        Paragraph = 1,
        Character = 2
    }

    /// <summary>
    /// Style properties set explicitly.
    /// </summary>
    [Flags]
    internal enum eStyleProperties
    {
        None = 0,
        FollowingStyle = 0x0001
    }

    /// <summary>
    /// The base of paragraph and inline styles.
    /// </summary>
    public abstract partial class FormattingStyle
    {
        internal ObteZoCore m_tx;
        internal eStyleType m_type;
        internal EngineValues m_values = new EngineValues();
        internal ListFormat m_ListFormat = new ListFormat();
        internal ParagraphFormat m_ParagraphFormat = new ParagraphFormat();

        /// <summary>
        /// The style named name of the document tx; a name the document does not hold gives a
        /// style of that name that is not part of it.
        /// </summary>
        internal FormattingStyle(ObteZoCore tx, string name, eStyleType type)
        {
            m_tx = tx;
            m_type = type;
            FormattingStyle stored = tx.FindStyle(name, type);
            if (stored != null)
            {
                m_values = stored.m_values;
                m_ListFormat = stored.m_ListFormat;
                m_ParagraphFormat = stored.m_ParagraphFormat;
            }
            else
                Name = name;
        }

        internal FormattingStyle(string name, string baseStyle, eStyleType type)
        {
            m_type = type;
            Name = name;
            m_values.Set(baseStyle, "BaseStyle");
        }

        internal FormattingStyle(FormattingStyle style)
        {
            m_type = style.m_type;
            style.m_values.CopyTo(m_values);
            style.m_ListFormat.CopyTo(m_ListFormat);
            style.m_ParagraphFormat.CopyTo(m_ParagraphFormat);
        }

        internal string m_followingStyle
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        internal eStyleProperties m_flStyleProperites
        {
            get { return m_values.Get<eStyleProperties>(); }
            set { m_values.Set(value); }
        }

        public string Name
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        public string BaseStyle
        {
            get { return m_values.Get<string>(); }
        }

        public string FontName
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        public int FontSize
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        public Color ForeColor
        {
            get { return m_values.Get<Color>(); }
            set { m_values.Set(value); }
        }

        public bool Bold
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool Italic
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool Strikeout
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public FontUnderlineStyle Underline
        {
            get { return m_values.Get<FontUnderlineStyle>(); }
            set { m_values.Set(value); }
        }

        public Color TextBackColor
        {
            get { return m_values.Get<Color>(); }
            set { m_values.Set(value); }
        }

        public int Baseline
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        public AutoBaseline AutoBaseline
        {
            get { return m_values.Get<AutoBaseline>(); }
            set { m_values.Set(value); }
        }

        public Capitals Capitals
        {
            get { return m_values.Get<Capitals>(); }
            set { m_values.Set(value); }
        }

        public int CharacterScaling
        {
            get { return m_values.GetOr(100); }
            set { m_values.Set(value); }
        }

        public int CharacterSpacing
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        public System.Globalization.CultureInfo Culture
        {
            get { return m_values.Get<System.Globalization.CultureInfo>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Gives the selection of the style's document this style.
        /// </summary>
        public bool Apply()
        {
            if (m_tx == null || m_tx.FindStyle(Name, m_type) == null)
                return false;
            m_tx.Selection.FormattingStyle = Name;
            m_tx.OnChanged();
            return true;
        }

        /// <summary>
        /// Adds the style to the document tx; false when it has no name or the document already
        /// holds a style of that name and kind.
        /// </summary>
        internal bool Add(ObteZoCore tx)
        {
            if (string.IsNullOrEmpty(Name) || tx.FindStyle(Name, m_type) != null)
                return false;
            tx.m_styles.Add(this);
            m_tx = tx;
            tx.OnChanged();
            return true;
        }
    }

    /// <summary>
    /// The styles of one kind that a document holds.
    /// </summary>
    public abstract partial class FormattingStyleCollection : ICollection
    {
        internal ObteZoCore m_tx;
        internal eStyleType m_type;

        internal FormattingStyleCollection(ObteZoCore tx, eStyleType type)
        {
            m_tx = tx;
            m_type = type;
        }

        /// <summary>
        /// The names of the document's styles of this kind, in the order they were added.
        /// </summary>
        internal string[] m_strStyleNames
        {
            get { return m_tx.StyleNames(m_type); }
        }

        public int Count
        {
            get { return m_strStyleNames.Length; }
        }

        public abstract void CopyTo(Array array, int index);

        public IEnumerator GetEnumerator()
        {
            foreach (string name in m_strStyleNames)
            {
                if (m_type == eStyleType.Paragraph)
                    yield return new ParagraphStyle(m_tx, name);
                else
                    yield return new InlineStyle(m_tx, name);
            }
        }

        /// <summary>
        /// Removes the style with the name from the document.
        /// </summary>
        public bool Remove(string styleName)
        {
            FormattingStyle style = m_tx.FindStyle(styleName, m_type);
            if (style == null)
                return false;
            m_tx.m_styles.Remove(style);
            m_tx.OnChanged();
            return true;
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }
    }

    /// <summary>
    /// A character style.
    /// </summary>
    public sealed partial class InlineStyle : FormattingStyle
    {
        internal InlineStyle(ObteZoCore tx, string name)
            : base(tx, name, eStyleType.Character)
        {
        }

        public InlineStyle(string name)
            : base(name, string.Empty, eStyleType.Character)
        {
        }

        public InlineStyle(string name, string baseStyle)
            : base(name, baseStyle, eStyleType.Character)
        {
        }

        public InlineStyle(InlineStyle style)
            : base((FormattingStyle)style)
        {
        }

        /// <summary>
        /// Character attributes of a style; values combine.
        /// </summary>
        [Flags]
        public enum Attributes
        {
            FontName = 0x0001,
            FontSize = 0x0002,
            Bold = 0x0004,
            Italic = 0x0008,
            Underline = 0x0010,
            Strikeout = 0x0020,
            ForeColor = 0x0040,
            TextBackColor = 0x0080,
            Baseline = 0x0100,
            All = 0x01FF
        }

        /// <summary>
        /// Whether none of the attributes is set on the style, so they come from the paragraph.
        /// </summary>
        public bool IsInheritedFromParagraph(Attributes attributes)
        {
            foreach (Attributes attribute in Enum.GetValues(typeof(Attributes)))
                if (attribute != Attributes.All && (attributes & attribute) != 0 && m_values.IsSet(attribute.ToString()))
                    return false;
            return true;
        }

        /// <summary>
        /// Removes the attributes from the style, so they come from the paragraph.
        /// </summary>
        public void ResetToParagraph(Attributes attributes)
        {
            foreach (Attributes attribute in Enum.GetValues(typeof(Attributes)))
                if (attribute != Attributes.All && (attributes & attribute) != 0)
                    m_values.Reset(attribute.ToString());
        }
    }
}
