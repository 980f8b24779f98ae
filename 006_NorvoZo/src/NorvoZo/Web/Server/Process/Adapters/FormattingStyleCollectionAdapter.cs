/*
 * Abstract base for style collection adapters that adds removal by style name on top of
 * CollectionAdapter. Concrete collections such as InlineStyleCollectionAdapter supply the Adapt
 * override.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal abstract class FormattingStyleCollectionAdapter<IFormattingStyleCollection, TFormattingStyle> :
        CollectionAdapter<IFormattingStyleCollection, TFormattingStyle>
        where IFormattingStyleCollection : FormattingStyleCollection
        where TFormattingStyle : FormattingStyle
    {
        public FormattingStyleCollectionAdapter(IFormattingStyleCollection styles) : base(styles) { }

        public bool Remove(string styleName)
        {
            return m_wrapped.Remove(styleName);
        }
    }
}
