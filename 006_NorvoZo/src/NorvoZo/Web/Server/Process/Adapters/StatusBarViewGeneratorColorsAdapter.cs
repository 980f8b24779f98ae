/*
 * Exposes the status bar's nine colors as strings, converting each through HtmlColorTranslator on
 * get and set. A matching Reset method is offered for each color. As in the status bar adapter,
 * setters write straight through with no Apply call. Nothing is cached, so every read converts the
 * color again.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System;
    using System.Reflection;
    using NorvoZo.ServerVisualisation;

    [Obfuscation(Exclude = true)]
    internal class StatusBarViewGeneratorColorsAdapter : ObteZoClassAdapter<StatusBarViewGenerator.Colors>
    {
        public StatusBarViewGeneratorColorsAdapter(StatusBarViewGenerator.Colors colors) : base(colors) { }

        public String BackColor
        {
            // The getter turns the stored color into a string with ToHtml, and the setter parses
            // with FromHtml. A value read and written back therefore passes through both
            // conversions.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColor); }
            set { m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// BackColorBottom, BackColorMiddle and BackColorTop are separate properties. Setting
        /// BackColor through this adapter does not set them.
        /// </summary>
        public String BackColorBottom
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColorBottom); }
            set { m_wrapped.BackColorBottom = HtmlColorTranslator.FromHtml(value); }
        }

        public String BackColorMiddle
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColorMiddle); }
            set { m_wrapped.BackColorMiddle = HtmlColorTranslator.FromHtml(value); }
        }

        public String BackColorTop
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColorTop); }
            set { m_wrapped.BackColorTop = HtmlColorTranslator.FromHtml(value); }
        }

        public String ForeColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.ForeColor); }
            set { m_wrapped.ForeColor = HtmlColorTranslator.FromHtml(value); }
        }

        public String FrameColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.FrameColor); }
            set { m_wrapped.FrameColor = HtmlColorTranslator.FromHtml(value); }
        }

        public String GradientBackColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.GradientBackColor); }
            set { m_wrapped.GradientBackColor = HtmlColorTranslator.FromHtml(value); }
        }

        public String SeparatorColorDark
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.SeparatorColorDark); }
            set { m_wrapped.SeparatorColorDark = HtmlColorTranslator.FromHtml(value); }
        }

        public String SeparatorColorLight
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.SeparatorColorLight); }
            set { m_wrapped.SeparatorColorLight = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Each Reset method directly calls the same-named method on the colors object, and no
        /// value is converted.
        /// </summary>
        public void ResetBackColor()
        {
            m_wrapped.ResetBackColor();
        }

        public void ResetBackColorBottom()
        {
            m_wrapped.ResetBackColorBottom();
        }

        public void ResetBackColorMiddle()
        {
            m_wrapped.ResetBackColorMiddle();
        }

        public void ResetBackColorTop()
        {
            m_wrapped.ResetBackColorTop();
        }

        public void ResetForeColor()
        {
            m_wrapped.ResetForeColor();
        }

        public void ResetFrameColor()
        {
            m_wrapped.ResetFrameColor();
        }

        public void ResetGradientBackColor()
        {
            m_wrapped.ResetGradientBackColor();
        }

        public void ResetSeparatorColorDark()
        {
            m_wrapped.ResetSeparatorColorDark();
        }

        public void ResetSeparatorColorLight()
        {
            m_wrapped.ResetSeparatorColorLight();
        }
    }
}
