/*
 * Exposes a cell format in types the client can use. Every color is converted to and from a string
 * through HtmlColorTranslator, enum values cross as ints, and widths, distances and the number
 * format pass through unchanged. Each getter and setter works directly on the wrapped format, so a
 * setter takes effect at once and the adapter holds no state of its own.
 */
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableCellFormatAdapter : ObteZoClassAdapter<TableCellFormat>
    {
        /// <summary>
        /// Takes no index, so format adapters always carry the default index of -1.
        /// </summary>
        public TableCellFormatAdapter(TableCellFormat format)
            : base(format) { }

        /// <summary>
        /// The getter returns the string HtmlColorTranslator.ToHtml produces, and the setter parses
        /// incoming strings with FromHtml from the same translator. The same pattern applies to
        /// each border color below.
        /// </summary>
        public string BackColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.BackColor);
            set => m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value);
        }
        public string BottomBorderColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.BottomBorderColor);
            set => m_wrapped.BottomBorderColor = HtmlColorTranslator.FromHtml(value);
        }
        public int BottomBorderWidth { get => m_wrapped.BottomBorderWidth; set => m_wrapped.BottomBorderWidth = value; }
        public int BottomTextDistance { get => m_wrapped.BottomTextDistance; set => m_wrapped.BottomTextDistance = value; }
        public string LeftBorderColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.LeftBorderColor);
            set => m_wrapped.LeftBorderColor = HtmlColorTranslator.FromHtml(value);
        }
        public int LeftBorderWidth { get => m_wrapped.LeftBorderWidth; set => m_wrapped.LeftBorderWidth = value; }
        public int LeftTextDistance { get => m_wrapped.LeftTextDistance; set => m_wrapped.LeftTextDistance = value; }
        public string NumberFormat { get => m_wrapped.NumberFormat; set => m_wrapped.NumberFormat = value; }
        public string RightBorderColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.RightBorderColor);
            set => m_wrapped.RightBorderColor = HtmlColorTranslator.FromHtml(value);
        }
        public int RightBorderWidth { get => m_wrapped.RightBorderWidth; set => m_wrapped.RightBorderWidth = value; }
        public int RightTextDistance { get => m_wrapped.RightTextDistance; set => m_wrapped.RightTextDistance = value; }
        /// <summary>
        /// The getter casts TextType to int, while the setter passes the int to the wrapped
        /// property as it is.
        /// </summary>
        public int TextType { get => (int)m_wrapped.TextType; set => m_wrapped.TextType = value; }
        public string TopBorderColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.TopBorderColor);
            set => m_wrapped.TopBorderColor = HtmlColorTranslator.FromHtml(value);
        }
        public int TopBorderWidth { get => m_wrapped.TopBorderWidth; set => m_wrapped.TopBorderWidth = value; }
        public int TopTextDistance { get => m_wrapped.TopTextDistance; set => m_wrapped.TopTextDistance = value; }
        /// <summary>
        /// Read as the enum's number; the setter casts the incoming int back to VerticalAlignment.
        /// </summary>
        public int VerticalAlignment {
            get => (int)m_wrapped.VerticalAlignment;
            set => m_wrapped.VerticalAlignment = (VerticalAlignment)value;
        }
    }
}
