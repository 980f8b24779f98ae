// Engine stand-in: a document's input format follows its selection. A format set through the
// selection (GrowFont, an indent, a paragraph alignment, a list...) shows in the input format and raises
// its Changed event; a format set through the input format (a ribbon button) is applied to the
// selection. Values the selection has not set yet stay unknown (null). The style names are those
// of the document's styles.
using System;
using System.Drawing;
using System.Linq;

namespace NorvoZo
{
    public partial class InputFormat
    {
        private readonly ObteZoCore m_tx;
        private bool m_syncing;

        internal InputFormat(ObteZoCore tx) : this()
        {
            m_tx = tx;
            FromSelection();
            tx.m_selectionValues.Changed += name => FromSelection();
            tx.m_selectionParagraphFormat.m_values.Changed += name => FromSelection();
            tx.m_selectionListFormat.m_values.Changed += name => FromSelection();
            // a reset of the selection's formatting (RemoveFormatting) raises only the text's Changed
            tx.Changed += (sender, e) => FromSelection();
            m_values.Changed += ToSelection;
        }

        private Selection Sel
        {
            get { return new Selection(m_tx); }
        }

        /// <summary>Takes a value when it differs, which raises its Changed event.</summary>
        private void Take<T>(string name, T value)
        {
            if (!m_values.IsSet(name) || !Equals(m_values.Get<T>(name), value))
                m_values.Set(value, name);
        }

        private void FromSelection()
        {
            if (m_syncing)
                return;
            m_syncing = true;
            try
            {
                Selection sel = Sel;
                EngineValues values = m_tx.m_selectionValues;
                Take<bool?>("Bold", sel.Bold);
                Take<bool?>("Italic", sel.Italic);
                Take<bool?>("Strikeout", sel.Strikeout);
                Take<bool?>("Underline", sel.Underline != FontUnderlineStyle.None);
                Take("UnderlineStyle", sel.Underline);
                Take<bool?>("Superscript", sel.AutoBaseline == AutoBaseline.Superscript);
                Take<bool?>("Subscript", sel.AutoBaseline == AutoBaseline.Subscript);
                if (values.IsSet("FontName"))
                    Take("FontFamily", sel.FontName);
                if (values.IsSet("FontSize"))
                    Take<int?>("FontSize", sel.FontSize);
                if (values.IsSet("ForeColor"))
                    Take<Color?>("TextColor", sel.ForeColor);
                if (values.IsSet("TextBackColor"))
                    Take<Color?>("TextBackColor", sel.TextBackColor);
                if (values.IsSet("FormattingStyle"))
                    Take("StyleName", sel.FormattingStyle);
                string[] styleNames = m_tx.StyleNames(eStyleType.Paragraph).Concat(m_tx.StyleNames(eStyleType.Character)).ToArray();
                if (!StyleNames.SequenceEqual(styleNames))
                    StyleNames = styleNames;
                ParagraphFormat paragraph = sel.ParagraphFormat;
                Take<bool?>("LeftAligned", paragraph.Alignment == HorizontalAlignment.Left);
                Take<bool?>("Centered", paragraph.Alignment == HorizontalAlignment.Center);
                Take<bool?>("RightAligned", paragraph.Alignment == HorizontalAlignment.Right);
                Take<bool?>("Justified", paragraph.Alignment == HorizontalAlignment.Justify);
                Take<bool?>("LeftToRight", paragraph.Direction == Direction.LeftToRight);
                Take<bool?>("RightToLeft", paragraph.Direction == Direction.RightToLeft);
                Take<int?>("LeftIndent", paragraph.LeftIndent);
                Take<int?>("RightIndent", paragraph.RightIndent);
                Take<int?>("HangingIndent", paragraph.HangingIndent);
                Take<int?>("LineSpacing", paragraph.LineSpacing);
                ListFormat list = sel.ListFormat;
                Take<bool?>("BulletedList", list.Type == ListType.Bulleted);
                Take<bool?>("NumberedList", list.Type == ListType.Numbered);
                Take<bool?>("StructuredList", list.Type == ListType.Structured);
                Take<char?>("BulletCharacter", list.Type == ListType.Bulleted ? list.BulletCharacter : (char?)null);
                Take("NumberedListFormat", list.Type == ListType.Numbered ? list.NumberFormat : default(NumberFormat));
                Take("StructuredListFormat", list.Type == ListType.Structured ? list.NumberFormat : default(NumberFormat));
            }
            finally
            {
                m_syncing = false;
            }
        }

        private void ToSelection(string name)
        {
            if (m_syncing)
                return;
            m_syncing = true;
            try
            {
                Selection sel = Sel;
                ParagraphFormat paragraph = sel.ParagraphFormat;
                ListFormat list = sel.ListFormat;
                switch (name)
                {
                    case "Bold": sel.Bold = Bold == true; break;
                    case "Italic": sel.Italic = Italic == true; break;
                    case "Strikeout": sel.Strikeout = Strikeout == true; break;
                    case "Underline": sel.Underline = Underline == true ? FontUnderlineStyle.Single : FontUnderlineStyle.None; break;
                    case "UnderlineStyle": sel.Underline = UnderlineStyle; break;
                    case "Superscript": sel.AutoBaseline = Superscript == true ? AutoBaseline.Superscript : AutoBaseline.None; break;
                    case "Subscript": sel.AutoBaseline = Subscript == true ? AutoBaseline.Subscript : AutoBaseline.None; break;
                    case "FontFamily": sel.FontName = FontFamily; break;
                    case "FontSize": if (FontSize.HasValue) sel.FontSize = FontSize.Value; break;
                    case "TextColor": if (TextColor.HasValue) sel.ForeColor = TextColor.Value; break;
                    case "TextBackColor": if (TextBackColor.HasValue) sel.TextBackColor = TextBackColor.Value; break;
                    case "StyleName": sel.FormattingStyle = StyleName; break;
                    case "LeftAligned": if (LeftAligned == true) paragraph.Alignment = HorizontalAlignment.Left; break;
                    case "Centered": if (Centered == true) paragraph.Alignment = HorizontalAlignment.Center; break;
                    case "RightAligned": if (RightAligned == true) paragraph.Alignment = HorizontalAlignment.Right; break;
                    case "Justified": if (Justified == true) paragraph.Alignment = HorizontalAlignment.Justify; break;
                    case "LeftToRight": if (LeftToRight.HasValue) paragraph.Direction = LeftToRight.Value ? Direction.LeftToRight : Direction.RightToLeft; break;
                    case "RightToLeft": if (RightToLeft.HasValue) paragraph.Direction = RightToLeft.Value ? Direction.RightToLeft : Direction.LeftToRight; break;
                    case "LeftIndent": if (LeftIndent.HasValue) paragraph.LeftIndent = LeftIndent.Value; break;
                    case "RightIndent": if (RightIndent.HasValue) paragraph.RightIndent = RightIndent.Value; break;
                    case "HangingIndent": if (HangingIndent.HasValue) paragraph.HangingIndent = HangingIndent.Value; break;
                    case "LineSpacing": if (LineSpacing.HasValue) paragraph.LineSpacing = LineSpacing.Value; break;
                    case "BulletedList": list.Type = BulletedList == true ? ListType.Bulleted : ListType.None; break;
                    case "NumberedList": list.Type = NumberedList == true ? ListType.Numbered : ListType.None; break;
                    case "StructuredList": list.Type = StructuredList == true ? ListType.Structured : ListType.None; break;
                    // a bullet character makes a bulleted list of it
                    case "BulletCharacter": if (BulletCharacter.HasValue) { list.BulletCharacter = BulletCharacter.Value; list.Type = ListType.Bulleted; } break;
                    case "NumberedListFormat": if (NumberedListFormat != default(NumberFormat)) list.NumberFormat = NumberedListFormat; break;
                    case "StructuredListFormat": if (StructuredListFormat != default(NumberFormat)) list.NumberFormat = StructuredListFormat; break;
                    default: return;
                }
            }
            finally
            {
                m_syncing = false;
            }
            // the values that depend on the one set (the other alignments...) follow
            FromSelection();
        }
    }
}
