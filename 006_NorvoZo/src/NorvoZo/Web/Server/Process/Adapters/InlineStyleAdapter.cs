/*
 * Adds two inline-only operations to the formatting style adapter: checking whether attributes
 * come from the paragraph, and resetting them to it. Both take the attributes as an int cast to
 * InlineStyle.Attributes.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class InlineStyleAdapter : FormattingStyleAdapter<InlineStyle>
    {
        public InlineStyleAdapter(InlineStyle inlineStyle, int index = -1) : base(inlineStyle, index) { }

        public bool IsInheritedFromParagraph(int attributes)
        {
            return m_wrapped.IsInheritedFromParagraph((InlineStyle.Attributes)attributes);
        }
        
        public void ResetToParagraph(int attributes)
        {
            m_wrapped.ResetToParagraph((InlineStyle.Attributes)attributes);
        }
    }
}
