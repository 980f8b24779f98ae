// Engine stand-in: the selection of a document. A selection the core hands out reads and changes
// the document's selection (or a selected table cell's) and its formatting values; a selection
// made by the caller keeps its range, text and values until a document takes it
// (ObteZoCore.Selection).
using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace NorvoZo
{
    public partial class Selection
    {
        internal ObteZoCore m_tx;
        private int m_start;
        private int m_length;
        private string m_text;
        internal EngineValues m_values = new EngineValues();
        internal ParagraphFormat m_paragraphFormat = new ParagraphFormat();
        internal ListFormat m_listFormat = new ListFormat();

        public Selection()
        {
        }

        public Selection(int start, int length)
        {
            m_start = start;
            m_length = length;
        }

        internal Selection(ObteZoCore tx)
        {
            m_tx = tx;
            m_values = tx.m_selectionValues;
            m_paragraphFormat = tx.m_selectionParagraphFormat;
            m_listFormat = tx.m_selectionListFormat;
        }

        /// <summary>
        /// The attributes IsCommonValueSelected asks about.
        /// </summary>
        public enum Attribute
        {
            Baseline = 1,
            Bold,
            Culture,
            FontName,
            FontSize,
            ForeColor,
            FormattingStyle,
            Italic,
            Strikeout,
            TextBackColor,
            Underline,
            ShapeFill,
            ShapeOutline,
            ShapeOutlineWidth
        }

        /// <summary>
        /// The 0-based position of the selection.
        /// </summary>
        public int Start
        {
            get { return m_tx != null ? m_tx.SelStart : m_start; }
            set
            {
                if (m_tx != null)
                    m_tx.Select(value, m_tx.SelLength);
                else
                    m_start = value;
            }
        }

        public int Length
        {
            get { return m_tx != null ? m_tx.SelLength : m_length; }
            set
            {
                if (m_tx != null)
                    m_tx.Select(m_tx.SelStart, value);
                else
                    m_length = value;
            }
        }

        /// <summary>
        /// The selected text; setting it replaces the selected text and places the caret after
        /// the new text.
        /// </summary>
        public string Text
        {
            get { return m_tx != null ? m_tx.SelText : (m_text ?? string.Empty); }
            set
            {
                if (m_tx != null)
                    m_tx.ReplaceSelection(value);
                else
                    m_text = value;
            }
        }

        /// <summary>
        /// The text a selection made by the caller brings into a document, null when none was set.
        /// </summary>
        internal string TextToInsert
        {
            get { return m_text; }
        }

        public string FormattingStyle { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string FontName { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        /// <summary>
        /// Font size in twips.
        /// </summary>
        public int FontSize { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public bool Bold { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool Italic { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool Strikeout { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public FontUnderlineStyle Underline { get { return m_values.Get<FontUnderlineStyle>(); } set { m_values.Set(value); } }

        public Color ForeColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color TextBackColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        /// <summary>
        /// Baseline alignment in twips; positive values raise the text.
        /// </summary>
        public int Baseline { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public AutoBaseline AutoBaseline { get { return m_values.Get<AutoBaseline>(); } set { m_values.Set(value); } }

        public Capitals Capitals { get { return m_values.Get<Capitals>(); } set { m_values.Set(value); } }

        public int CharacterScaling { get { return m_values.GetOr(100); } set { m_values.Set(value); } }

        public int CharacterSpacing { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public CultureInfo Culture { get { return m_values.GetOr(CultureInfo.CurrentCulture); } set { m_values.Set(value); } }

        public ParagraphFormat ParagraphFormat
        {
            get { return m_paragraphFormat; }
            set { value.CopyTo(m_paragraphFormat); }
        }

        public ListFormat ListFormat
        {
            get { return m_listFormat; }
            set { value.CopyTo(m_listFormat); }
        }

        /// <summary>
        /// The format of the section the selection is in.
        /// </summary>
        public SectionFormat SectionFormat
        {
            get { return m_tx != null ? m_tx.SectionAt(m_tx.SelStart).Format : new SectionFormat(); }
        }

        /// <summary>
        /// The selection's values are kept as one set, so every attribute has one common value.
        /// </summary>
        public bool IsCommonValueSelected(Attribute attribute)
        {
            return true;
        }

        public bool IsCommonValueSelected(ParagraphFormat.Attribute attribute)
        {
            return true;
        }

        /// <summary>
        /// Changes the case of the selected text.
        /// </summary>
        public bool ChangeCapitalization(CapitalizationSettings settings)
        {
            int start = Start, length = Length;
            string text = Text;
            if (text.Length == 0)
                return false;
            TextInfo info = Culture.TextInfo;
            switch (settings)
            {
                case CapitalizationSettings.Uppercase: text = info.ToUpper(text); break;
                case CapitalizationSettings.Lowercase: text = info.ToLower(text); break;
                case CapitalizationSettings.CapitalizeEachWord:
                case CapitalizationSettings.TitleCase: text = info.ToTitleCase(info.ToLower(text)); break;
                case CapitalizationSettings.SentenceCase:
                    text = info.ToLower(text);
                    text = info.ToUpper(text.Substring(0, 1)) + text.Substring(1);
                    break;
                case CapitalizationSettings.ToggleCase:
                    StringBuilder toggled = new StringBuilder(text.Length);
                    foreach (char c in text)
                        toggled.Append(char.IsUpper(c) ? info.ToLower(c) : info.ToUpper(c));
                    text = toggled.ToString();
                    break;
            }
            Text = text;
            Start = start;
            Length = length;
            return true;
        }

        /// <summary>
        /// Font size one step (1 point) larger.
        /// </summary>
        public bool GrowFont()
        {
            FontSize = (FontSize == 0 ? 240 : FontSize) + 20;
            return true;
        }

        public bool ShrinkFont()
        {
            int size = FontSize == 0 ? 240 : FontSize;
            if (size <= 20)
                return false;
            FontSize = size - 20;
            return true;
        }

        /// <summary>
        /// Left indent one step (a quarter inch) larger.
        /// </summary>
        public bool IncreaseIndent()
        {
            ParagraphFormat.LeftIndent += 360;
            return true;
        }

        public bool DecreaseIndent()
        {
            if (ParagraphFormat.LeftIndent <= 0)
                return false;
            ParagraphFormat.LeftIndent = Math.Max(0, ParagraphFormat.LeftIndent - 360);
            return true;
        }

        public bool ChangeDirection(Direction direction)
        {
            ParagraphFormat.Direction = direction;
            return true;
        }

        /// <summary>
        /// Resets the character formatting to the document's defaults.
        /// </summary>
        public bool RemoveFormatting()
        {
            foreach (Attribute attribute in Enum.GetValues(typeof(Attribute)))
                if (attribute != Attribute.FormattingStyle)
                    m_values.Reset(attribute.ToString());
            if (m_tx != null)
                m_tx.OnChanged();
            return true;
        }

        public bool RemoveInlineStyles()
        {
            m_values.Reset("FormattingStyle");
            if (m_tx != null)
                m_tx.OnChanged();
            return true;
        }

        public void Load(string text, StringStreamType stringStreamType)
        {
            Load(text, stringStreamType, new LoadSettings());
        }

        /// <summary>
        /// Replaces the selection with a document given as a string.
        /// </summary>
        public void Load(string text, StringStreamType stringStreamType, LoadSettings settings)
        {
            Text = ObteZoCore.ReadString(text, (StreamType)stringStreamType, settings);
        }

        public void Load(byte[] data, BinaryStreamType binaryStreamType)
        {
            Load(data, binaryStreamType, new LoadSettings());
        }

        public void Load(byte[] data, BinaryStreamType binaryStreamType, LoadSettings settings)
        {
            Text = ObteZoCore.ReadBytes(data, (StreamType)binaryStreamType, settings);
        }

        public void Save(out string text, StringStreamType stringStreamType)
        {
            Save(out text, stringStreamType, new SaveSettings());
        }

        /// <summary>
        /// Saves the selected text.
        /// </summary>
        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType)
        {
            Save(out data, binaryStreamType, new SaveSettings());
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class ObteZoCore
    {
        internal readonly EngineValues m_selectionValues = new EngineValues();
        internal readonly ParagraphFormat m_selectionParagraphFormat = new ParagraphFormat();
        internal readonly ListFormat m_selectionListFormat = new ListFormat();

        /// <summary>
        /// The document's selection (in a selected table cell, the cell's). Setting a selection
        /// made by the caller selects its range, puts in its text when it has one (the caret after
        /// it), and takes over the values set on it.
        /// </summary>
        internal Selection Selection
        {
            get { return new Selection(InputCore); }
            set
            {
                if (value.m_tx == this || value.m_tx == InputCore)
                    return;
                Select(value.Start, value.Length);
                if (value.TextToInsert != null)
                    ReplaceSelection(value.TextToInsert);
                value.m_values.CopyTo(m_selectionValues);
                value.m_paragraphFormat.CopyTo(m_selectionParagraphFormat);
                value.m_listFormat.CopyTo(m_selectionListFormat);
                OnChanged();
            }
        }
    }
}
