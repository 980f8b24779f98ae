namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    /// <summary>
    /// Ruler bar colours adapter: every colour is exchanged with the script side as an HTML colour
    /// string through HtmlColorTranslator.
    /// </summary>
    [Obfuscation(Exclude = true)]
    class RulerBarViewGeneratorColorsAdapter : ObteZoClassAdapter<ServerVisualisation.RulerBarViewGenerator.Colors>
    {
        /// <summary>
        /// The index is fixed at -1 because this object is not part of any collection.
        /// </summary>
        public RulerBarViewGeneratorColorsAdapter(ServerVisualisation.RulerBarViewGenerator.Colors colors) : base(colors, -1) { }

        /// <summary>
        /// Gets or sets the background color of the ruler bar.
        /// </summary>
        public string BackColor
        {
            // Reads convert the library colour to an HTML string; writes parse the HTML string
            // back to a colour.
            get => HtmlColorTranslator.ToHtml(m_wrapped.BackColor);
            set { m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the text color of the ruler bar.
        /// </summary>
        public string ForeColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.ForeColor);
            set { m_wrapped.ForeColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the gradient background color of the ruler bar.
        /// </summary>
        public string GradientBackColor
        {
            // The gradient colour is handled the same way as the plain background colour.
            get => HtmlColorTranslator.ToHtml(m_wrapped.GradientBackColor);
            set { m_wrapped.GradientBackColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the ruler color of the ruler bar.
        /// </summary>
        public string RulerColor
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.RulerColor);
            set { m_wrapped.RulerColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the dark separator color.
        /// </summary>
        public string SeparatorColorDark
        {
            // The dark and light separator colours are separate properties, each with its own
            // reset method.
            get => HtmlColorTranslator.ToHtml(m_wrapped.SeparatorColorDark);
            set { m_wrapped.SeparatorColorDark = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the light separator color.
        /// </summary>
        public string SeparatorColorLight
        {
            get => HtmlColorTranslator.ToHtml(m_wrapped.SeparatorColorLight);
            set { m_wrapped.SeparatorColorLight = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Resets the background color to default.
        /// </summary>
        public void ResetBackColor()
        { 
            // Each Reset method restores only its own colour; the others keep their values.
            m_wrapped.ResetBackColor(); 
        }

        /// <summary>
        /// Resets the foreground color to default.
        /// </summary>
        public void ResetForeColor()
        { m_wrapped.ResetForeColor(); }

        /// <summary>
        /// Resets the gradient background color to default.
        /// </summary>
        public void ResetGradientBackColor()
        { m_wrapped.ResetGradientBackColor(); }

        /// <summary>
        /// Resets the ruler color to default.
        /// </summary>
        public void ResetRulerColor()
        { m_wrapped.ResetRulerColor(); }

        /// <summary>
        /// Resets the dark separator color to default.
        /// </summary>
        public void ResetSeparatorColorDark()
        { m_wrapped.ResetSeparatorColorDark(); }

        /// <summary>
        /// Resets the light separator color to default.
        /// </summary>
        public void ResetSeparatorColorLight()
        { m_wrapped.ResetSeparatorColorLight(); }
    }
}
