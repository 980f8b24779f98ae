// Engine stand-in: the input format of a document: the formatting at the input position or
// of the selection, as the ribbons show it. Null stands for a value that is not the same over
// the whole selection. Values set are kept; each change raises its Changed event.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;

namespace NorvoZo
{
    public partial class InputFormat
    {
        internal EngineValues m_values = new EngineValues();

        internal InputFormat()
        {
            m_values.Changed += OnChanged;
        }

        public bool AllFrameLines { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool? Bold { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? BottomAligned { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public int? BottomDistance { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool BottomFrameLine { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool BoxFrame { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public char? BulletCharacter { get { return m_values.Get<char?>(); } set { m_values.Set(value); } }

        public bool? BulletedList { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? Centered { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public string FontFamily { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public int? FontSize { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public Color? FrameFillColor { get { return m_values.Get<Color?>(); } set { m_values.Set(value); } }

        public Color? FrameLineColor { get { return m_values.Get<Color?>(); } set { m_values.Set(value); } }

        public int? FrameLineWidth { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public int? HangingIndent { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool? InnerHorizontalFrameLines { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? InnerVerticalFrameLines { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? Italic { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? Justified { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? LeftAligned { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool LeftFrameLine { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public int? LeftIndent { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool? LeftToRight { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public int? LineSpacing { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool? NumberedList { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public NumberFormat NumberedListFormat { get { return m_values.Get<NumberFormat>(); } set { m_values.Set(value); } }

        public string NumberFormat { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public bool? NumberTextType { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? RightAligned { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? RightFrameLine { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public int? RightIndent { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool? RightToLeft { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? StandardTextType { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? Strikeout { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? StructuredList { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public NumberFormat StructuredListFormat { get { return m_values.Get<NumberFormat>(); } set { m_values.Set(value); } }

        public short StructureLevel { get { return m_values.Get<short>(); } set { m_values.Set(value); } }

        public string StyleName { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string[] StyleNames
        {
            get { return m_values.GetOr(new string[0]); }
            internal set { m_values.Set(value); }
        }

        public bool? Subscript { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public bool? Superscript { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public Color? TextBackColor { get { return m_values.Get<Color?>(); } set { m_values.Set(value); } }

        public Color? TextColor { get { return m_values.Get<Color?>(); } set { m_values.Set(value); } }

        public bool? TopAligned { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public int? TopDistance { get { return m_values.Get<int?>(); } set { m_values.Set(value); } }

        public bool TopFrameLine { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool? Underline { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public FontUnderlineStyle UnderlineStyle { get { return m_values.Get<FontUnderlineStyle>(); } set { m_values.Set(value); } }

        public bool? VerticallyCentered { get { return m_values.Get<bool?>(); } set { m_values.Set(value); } }

        public event EventHandler AllFrameLinesChanged;
        public event EventHandler BoldChanged;
        public event EventHandler BottomAlignedChanged;
        public event EventHandler BottomDistanceChanged;
        public event EventHandler BottomFrameLineChanged;
        public event EventHandler BoxFrameChanged;
        public event EventHandler BulletCharacterChanged;
        public event EventHandler BulletedListChanged;
        public event EventHandler CenteredChanged;
        public event EventHandler FontFamilyChanged;
        public event EventHandler FontSizeChanged;
        public event EventHandler FrameFillColorChanged;
        public event EventHandler FrameLineColorChanged;
        public event EventHandler FrameLineWidthChanged;
        public event EventHandler HangingIndentChanged;
        public event EventHandler InnerHorizontalFrameLinesChanged;
        public event EventHandler InnerVerticalFrameLinesChanged;
        public event EventHandler ItalicChanged;
        public event EventHandler JustifiedChanged;
        public event EventHandler LeftAlignedChanged;
        public event EventHandler LeftFrameLineChanged;
        public event EventHandler LeftIndentChanged;
        public event EventHandler LeftToRightChanged;
        public event EventHandler LineSpacingChanged;
        public event EventHandler NumberedListChanged;
        public event EventHandler NumberedListFormatChanged;
        public event EventHandler NumberFormatChanged;
        public event EventHandler NumberTextTypeChanged;
        public event EventHandler RightAlignedChanged;
        public event EventHandler RightFrameLineChanged;
        public event EventHandler RightIndentChanged;
        public event EventHandler RightToLeftChanged;
        public event EventHandler StandardTextTypeChanged;
        public event EventHandler StrikeoutChanged;
        public event EventHandler StructuredListChanged;
        public event EventHandler StructuredListFormatChanged;
        public event EventHandler StructureLevelChanged;
        public event EventHandler StyleNameChanged;
        public event EventHandler StyleNamesChanged;
        public event EventHandler SubscriptChanged;
        public event EventHandler SuperscriptChanged;
        public event EventHandler TextBackColorChanged;
        public event EventHandler TextColorChanged;
        public event EventHandler TopAlignedChanged;
        public event EventHandler TopDistanceChanged;
        public event EventHandler TopFrameLineChanged;
        public event EventHandler UnderlineChanged;
        public event EventHandler UnderlineStyleChanged;
        public event EventHandler VerticallyCenteredChanged;

        public NumberFormat[] NumberFormats
        {
            get { return (NumberFormat[])Enum.GetValues(typeof(NumberFormat)); }
        }

        public FontUnderlineStyle[] UnderlineStyles
        {
            get { return (FontUnderlineStyle[])Enum.GetValues(typeof(FontUnderlineStyle)); }
        }

        /// <summary>
        /// The names of the installed font families.
        /// </summary>
        public string[] GetFontFamilies()
        {
            using (InstalledFontCollection fonts = new InstalledFontCollection())
                return fonts.Families.Select(f => f.Name).Distinct().ToArray();
        }

        /// <summary>
        /// The font sizes (in points) offered for a font.
        /// </summary>
        public string[] GetFontSizes(string fontName)
        {
            return new[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
        }

        public string[] GetFontSizes()
        {
            return GetFontSizes(FontFamily);
        }

        private void OnChanged(string name)
        {
            EventHandler handler = null;
            switch (name)
            {
                case "AllFrameLines": handler = AllFrameLinesChanged; break;
                case "Bold": handler = BoldChanged; break;
                case "BottomAligned": handler = BottomAlignedChanged; break;
                case "BottomDistance": handler = BottomDistanceChanged; break;
                case "BottomFrameLine": handler = BottomFrameLineChanged; break;
                case "BoxFrame": handler = BoxFrameChanged; break;
                case "BulletCharacter": handler = BulletCharacterChanged; break;
                case "BulletedList": handler = BulletedListChanged; break;
                case "Centered": handler = CenteredChanged; break;
                case "FontFamily": handler = FontFamilyChanged; break;
                case "FontSize": handler = FontSizeChanged; break;
                case "FrameFillColor": handler = FrameFillColorChanged; break;
                case "FrameLineColor": handler = FrameLineColorChanged; break;
                case "FrameLineWidth": handler = FrameLineWidthChanged; break;
                case "HangingIndent": handler = HangingIndentChanged; break;
                case "InnerHorizontalFrameLines": handler = InnerHorizontalFrameLinesChanged; break;
                case "InnerVerticalFrameLines": handler = InnerVerticalFrameLinesChanged; break;
                case "Italic": handler = ItalicChanged; break;
                case "Justified": handler = JustifiedChanged; break;
                case "LeftAligned": handler = LeftAlignedChanged; break;
                case "LeftFrameLine": handler = LeftFrameLineChanged; break;
                case "LeftIndent": handler = LeftIndentChanged; break;
                case "LeftToRight": handler = LeftToRightChanged; break;
                case "LineSpacing": handler = LineSpacingChanged; break;
                case "NumberedList": handler = NumberedListChanged; break;
                case "NumberedListFormat": handler = NumberedListFormatChanged; break;
                case "NumberFormat": handler = NumberFormatChanged; break;
                case "NumberTextType": handler = NumberTextTypeChanged; break;
                case "RightAligned": handler = RightAlignedChanged; break;
                case "RightFrameLine": handler = RightFrameLineChanged; break;
                case "RightIndent": handler = RightIndentChanged; break;
                case "RightToLeft": handler = RightToLeftChanged; break;
                case "StandardTextType": handler = StandardTextTypeChanged; break;
                case "Strikeout": handler = StrikeoutChanged; break;
                case "StructuredList": handler = StructuredListChanged; break;
                case "StructuredListFormat": handler = StructuredListFormatChanged; break;
                case "StructureLevel": handler = StructureLevelChanged; break;
                case "StyleName": handler = StyleNameChanged; break;
                case "StyleNames": handler = StyleNamesChanged; break;
                case "Subscript": handler = SubscriptChanged; break;
                case "Superscript": handler = SuperscriptChanged; break;
                case "TextBackColor": handler = TextBackColorChanged; break;
                case "TextColor": handler = TextColorChanged; break;
                case "TopAligned": handler = TopAlignedChanged; break;
                case "TopDistance": handler = TopDistanceChanged; break;
                case "TopFrameLine": handler = TopFrameLineChanged; break;
                case "Underline": handler = UnderlineChanged; break;
                case "UnderlineStyle": handler = UnderlineStyleChanged; break;
                case "VerticallyCentered": handler = VerticallyCenteredChanged; break;
            }
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    public partial class ObteZoCore
    {
        private InputFormat m_inputFormat;

        internal InputFormat InputFormat
        {
            get { return m_inputFormat ?? (m_inputFormat = new InputFormat(this)); }
        }
    }
}
