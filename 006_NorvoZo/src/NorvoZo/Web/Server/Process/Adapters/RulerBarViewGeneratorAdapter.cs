namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    /// <summary>
    /// Adapter for the drawn ruler bar.
    /// </summary>
    [Obfuscation(Exclude = true)]
    class RulerBarViewGeneratorAdapter : ObteZoClassAdapter<ServerVisualisation.RulerBarViewGenerator>
    {
        /// <summary>
        /// Creates a new instance of the RulerBarViewGeneratorAdapter class.
        /// </summary>
        /// <param name="rulerBar"></param>
        public RulerBarViewGeneratorAdapter(ServerVisualisation.RulerBarViewGenerator rulerBar) : base(rulerBar, -1) { }

        /// <summary>
        /// Gets or sets the border style of the ruler bar.
        /// </summary>
        public int BorderStyle
        {
            // Ruler bar adapter: the enum values are exchanged as ints and cast back without a
            // range check.
            get => (int)m_wrapped.BorderStyle;
            set => m_wrapped.BorderStyle = (ServerVisualisation.RulerBarBorderStyle)value;
        }

        /// <summary>
        /// Gets the colors of the ruler bar.
        /// </summary>
        public RulerBarViewGeneratorColorsAdapter DisplayColors => new RulerBarViewGeneratorColorsAdapter((m_wrapped.DisplayColors));

        /// <summary>
        /// Gets or sets a value that controls whether the effective page margins are drawn with a different color in the ruler bar or not.
        /// </summary>
        public bool EnablePageMargins
        {
            get => m_wrapped.EnablePageMargins;
            set => m_wrapped.EnablePageMargins = value;
        }

        /// <summary>
        /// Gets or sets the formula and field mode.
        /// </summary>
        public int FormulaMode
        {
            get => (int)m_wrapped.FormulaMode;
            // The int is cast to RulerBarFormulaMode without validation.
            set => m_wrapped.FormulaMode = (ServerVisualisation.RulerBarFormulaMode)value;
        }

        /// <summary>
        /// Gets or sets a value that controls whether the ruler bar is read-only.
        /// </summary>
        public bool ReadOnly
        {
            get => m_wrapped.ReadOnly;
            set => m_wrapped.ReadOnly = value;
        }

        /// <summary>
        /// Gets or sets the scale unit of the ruler bar.
        /// </summary>
        public int ScaleUnit
        {
            get => (int)m_wrapped.ScaleUnit;
            // The int is cast to RulerBarScaleUnit without validation.
            set => m_wrapped.ScaleUnit = (ServerVisualisation.RulerBarScaleUnit)value;
        }

        /// <summary>
        /// Resets all colors to default.
        /// </summary>
        public void ResetDisplayColors()
        {
            // Resets every display colour at once; the colours adapter offers a reset for each
            // colour.
            m_wrapped.ResetDisplayColors();
        }
    }
}
