/*
 * Exposes a formatting style's settings to the web process as plain values: enums travel as ints,
 * colors as strings through HtmlColorTranslator, and the culture as its name. Every setter writes
 * the property on the wrapped style and then calls the style's Apply, so setting three properties
 * in a row calls Apply three times. The separate Apply method re-applies without changing
 * anything. BaseStyle wraps whatever GetBaseStyle returns in a new adapter on each read. The hash
 * code comes from the style's name, so two adapters over styles with equal names hash alike.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Globalization;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class FormattingStyleAdapter<TFormattingStyle> : ObteZoClassAdapter<TFormattingStyle> where TFormattingStyle : FormattingStyle
    {
        /// <summary>
        /// Callers that build the adapter from a single lookup, such as BaseStyle, leave the index
        /// at its default of -1.
        /// </summary>
        public FormattingStyleAdapter(TFormattingStyle style, int index = -1) : base(style, index) { }

        public int AutoBaseline
{
            // The enum is cast to int here and cast back in the setter. A C# enum cast does no
            // range check, so an int with no matching member is still stored and applied.
            get { return (int)m_wrapped.AutoBaseline; }
            set
            {
                m_wrapped.AutoBaseline = (NorvoZo.AutoBaseline)value;
                m_wrapped.Apply();
            }
        }

        public int Baseline
        {
            get { return m_wrapped.Baseline; }
            set
            {
                m_wrapped.Baseline = value;
                m_wrapped.Apply();
            }
        }

        public FormattingStyleAdapter<FormattingStyle> BaseStyle
        {
            // A new adapter is built on every get, so two reads return different adapter objects.
            get { return new FormattingStyleAdapter<FormattingStyle>(m_wrapped.GetBaseStyle()); }
        }
    
        public bool Bold
        {
            get { return m_wrapped.Bold; }
            set
            {
                m_wrapped.Bold = value;
                m_wrapped.Apply();
            }
        }

        public int Capitals
        {
            get { return (int)m_wrapped.Capitals; }
            set
            {
                m_wrapped.Capitals = (NorvoZo.Capitals)value;
                m_wrapped.Apply();
            }
        }

        public int CharacterScaling
        {
            get { return m_wrapped.CharacterScaling; }
            set
            {
                m_wrapped.CharacterScaling = value;
                m_wrapped.Apply();
            }
        }

        public int CharacterSpacing
        {
            get { return m_wrapped.CharacterSpacing; }
            set
            {
                m_wrapped.CharacterSpacing = value;
                m_wrapped.Apply();
            }
        }

        public string Culture
        {
            // CreateSpecificCulture turns a neutral name such as "de" into a specific culture such
            // as "de-DE", so the getter can return a longer name than was set. An unknown name
            // throws CultureNotFoundException before Apply is reached.
            get { return m_wrapped.Culture.Name; }
            set
            {
                m_wrapped.Culture = CultureInfo.CreateSpecificCulture(value);
                m_wrapped.Apply();
            }
        }

        public string FontName
        {
            get { return m_wrapped.FontName; }
            set
            {
                m_wrapped.FontName = value;
                m_wrapped.Apply();
            }
        }

        public int FontSize
        {
            get { return m_wrapped.FontSize; }
            set
            {
                m_wrapped.FontSize = value;
                m_wrapped.Apply();
            }
        }

        public string ForeColor
        {
            // ForeColor and TextBackColor both cross as strings: ToHtml on read and FromHtml on
            // write, with the parse done before Apply.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.ForeColor); }
            set
            {
                m_wrapped.ForeColor = HtmlColorTranslator.FromHtml(value);
                m_wrapped.Apply();
            }
        }

        public bool Italic
        {
            get { return m_wrapped.Italic; }
            set
            {
                m_wrapped.Italic = value;
                m_wrapped.Apply();
            }
        }

        public string Name
        {
            get { return m_wrapped.Name; }
            set
            {
                m_wrapped.Name = value;
                m_wrapped.Apply();
            }
        }

        public bool Strikeout
        {
            get { return m_wrapped.Strikeout; }
            set
            {
                m_wrapped.Strikeout = value;
                m_wrapped.Apply();
            }
        }

        public string TextBackColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.TextBackColor); }
            set
            {
                m_wrapped.TextBackColor = HtmlColorTranslator.FromHtml(value);
                m_wrapped.Apply();
            }
        }

        public int Underline
        {
            get { return (int)m_wrapped.Underline; }
            set
            {
                m_wrapped.Underline = (FontUnderlineStyle)value;
                m_wrapped.Apply();
            }
        }

        /// <summary>
        /// Re-applies the style without setting a property. Each setter already ends with this same
        /// call.
        /// </summary>
        public void Apply()
        {
            m_wrapped.Apply();
        }

        public override int GetHashCode()
        {
            // The hash follows the style name, so renaming through Name changes the hash of the
            // same adapter.
            return m_wrapped.Name.GetHashCode();
        }
    }
}
