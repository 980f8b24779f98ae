/*
 * Gives the web process read and write access to a status bar view generator's settings. These are
 * the border style as an int, the label texts for line, column, page and section, and the Show
 * flags. Unlike the formatting style adapter, every setter writes straight to the generator with
 * no Apply step. Colors are reached through DisplayColors, a separate colors adapter.
 * ResetDisplayColors hands the reset to the generator.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System;
    using System.Reflection;
    using NorvoZo.ServerVisualisation;

    [Obfuscation(Exclude = true)]
    internal class StatusBarViewGeneratorAdapter : ObteZoClassAdapter<StatusBarViewGenerator>
    {
        public StatusBarViewGeneratorAdapter(StatusBarViewGenerator statusBar) : base(statusBar) { }

        public int BorderStyle
        {
            // BorderStyle goes out as the int value of StatusBarBorderStyle. An int with no
            // matching member is still cast and stored.
            get { return (int)m_wrapped.BorderStyle; }
            set { m_wrapped.BorderStyle = (StatusBarBorderStyle)value; }
        }

        public String ColumnText
        {
            get { return m_wrapped.ColumnText; }
            set { m_wrapped.ColumnText = value; }
        }

        public StatusBarViewGeneratorColorsAdapter DisplayColors
        {
            // Every read builds a new StatusBarViewGeneratorColorsAdapter around what
            // DisplayColors returns. Nothing is cached here.
            get { return new StatusBarViewGeneratorColorsAdapter(m_wrapped.DisplayColors); }
        }

        public String LineText
        {
            get { return m_wrapped.LineText; }
            set { m_wrapped.LineText = value; }
        }

        /// <summary>
        /// The counter texts are separate strings from PageText and SectionText, and each is set on
        /// its own.
        /// </summary>
        public String PageCounterText
        {
            get { return m_wrapped.PageCounterText; }
            set { m_wrapped.PageCounterText = value; }
        }

        public String PageText
        {
            get { return m_wrapped.PageText; }
            set { m_wrapped.PageText = value; }
        }

        public String SectionCounterText
        {
            get { return m_wrapped.SectionCounterText; }
            set { m_wrapped.SectionCounterText = value; }
        }

        public String SectionText
        {
            get { return m_wrapped.SectionText; }
            set { m_wrapped.SectionText = value; }
        }

        /// <summary>
        /// Each Show flag is an independent bool on the generator. Setting one here does not touch
        /// the others.
        /// </summary>
        public Boolean ShowColumn
        {
            get { return m_wrapped.ShowColumn; }
            set { m_wrapped.ShowColumn = value; }
        }

        public Boolean ShowKeyStates
        {
            get { return m_wrapped.ShowKeyStates; }
            set { m_wrapped.ShowKeyStates = value; }
        }

        public Boolean ShowLanguage
        {
            get { return m_wrapped.ShowLanguage; }
            set { m_wrapped.ShowLanguage = value; }
        }

        public Boolean ShowLine
        {
            get { return m_wrapped.ShowLine; }
            set { m_wrapped.ShowLine = value; }
        }

        public Boolean ShowPage
        {
            get { return m_wrapped.ShowPage; }
            set { m_wrapped.ShowPage = value; }
        }

        public Boolean ShowPageCounter
        {
            get { return m_wrapped.ShowPageCounter; }
            set { m_wrapped.ShowPageCounter = value; }
        }

        public Boolean ShowSection
        {
            get { return m_wrapped.ShowSection; }
            set { m_wrapped.ShowSection = value; }
        }

        public Boolean ShowSectionCounter
        {
            get { return m_wrapped.ShowSectionCounter; }
            set { m_wrapped.ShowSectionCounter = value; }
        }

        public Boolean ShowZoom
        {
            get { return m_wrapped.ShowZoom; }
            set { m_wrapped.ShowZoom = value; }
        }

        public Boolean ShowZoomTrackBar
        {
            get { return m_wrapped.ShowZoomTrackBar; }
            set { m_wrapped.ShowZoomTrackBar = value; }
        }

        /// <summary>
        /// Delegates to the generator. Colors adapters obtained from DisplayColors before the call
        /// are not rebuilt by it.
        /// </summary>
        public void ResetDisplayColors()
        {
            m_wrapped.ResetDisplayColors();
        }
    }
}
