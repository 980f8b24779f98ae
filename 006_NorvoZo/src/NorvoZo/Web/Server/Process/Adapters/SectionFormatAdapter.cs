/*
 * Presents a section format through plain types: the break kind as an int, the column line colour
 * as a string, and page border, margins and size as freshly built adapters. Scalar properties read
 * and write the wrapped format directly. The column width and distance arrays are read-only here.
 */
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SectionFormatAdapter : ObteZoClassAdapter<SectionFormat>
    {
        public SectionFormatAdapter(SectionFormat format)
            : base(format)
        {

        }



        public int BreakKind
        {
            get { return (int)m_wrapped.BreakKind; }
            // The int is cast to SectionBreakKind without validation, so it must be a defined
            // value.
            set { m_wrapped.BreakKind = (SectionBreakKind)value; }
        }

        public int[] ColumnDistances
        {
            // The array the wrapped format returns is passed on as is; no copy is made here, and
            // there is no setter for it.
            get { return m_wrapped.ColumnDistances; }
        }

        public string ColumnLineColor
        {
            // The colour is converted with HtmlColorTranslator in both directions, as in the other
            // adapters.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.ColumnLineColor); }
            set { m_wrapped.ColumnLineColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int ColumnLineWidth
        {
            get { return m_wrapped.ColumnLineWidth; }
            set { m_wrapped.ColumnLineWidth = value; }
        }

        public int Columns
        {
            get { return m_wrapped.Columns; }
            set { m_wrapped.Columns = value; }
        }

        public int[] ColumnWidths
        {
            get { return m_wrapped.ColumnWidths; }
        }

        public bool EqualColumnWidth
        {
            get { return m_wrapped.EqualColumnWidth; }
            set { m_wrapped.EqualColumnWidth = value; }
        }
        public bool Landscape
        {
            get { return m_wrapped.Landscape; }
            set { m_wrapped.Landscape = value; }
        }

        /// <summary>
        /// Each read wraps the wrapped format's current page border in a new adapter, so two reads
        /// give two distinct adapter objects.
        /// </summary>
        public PageBorderAdapter PageBorder
        {
            get { return new PageBorderAdapter(m_wrapped.PageBorder); }
        }

        /// <summary>
        /// Margins and page size follow the same pattern: a new adapter around the current
        /// sub-object on each access.
        /// </summary>
        public PageMarginsAdapter PageMargins
        {
            get { return new PageMarginsAdapter(m_wrapped.PageMargins); }
        }

        public PageSizeAdapter PageSize
        {
            get { return new PageSizeAdapter(m_wrapped.PageSize); }
        }

        public bool RestartPageNumbering
        {
            get { return m_wrapped.RestartPageNumbering; }
            set { m_wrapped.RestartPageNumbering = value; }
        }
    }
}
