/*
 * Adapts the inline style collection. Add creates a style from a name and returns an adapter only
 * if the collection accepts it, otherwise null.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class InlineStyleCollectionAdapter : FormattingStyleCollectionAdapter<InlineStyleCollection, InlineStyle>
    {
        public InlineStyleCollectionAdapter(InlineStyleCollection collection) : base(collection) { }

        public InlineStyleAdapter Add(string name)
        {
            InlineStyle inlineStyle = new InlineStyle(name);
            // A rejected style is dropped, because the adapter is only made after Add returns
            // true. Lookups and wrapping for collection listings use their own paths below.
            if (!m_wrapped.Add(inlineStyle))
                return null;

            return new InlineStyleAdapter(inlineStyle);
        }

        public InlineStyleAdapter GetItem(string styleName)
        {
            return new InlineStyleAdapter(m_wrapped.GetItem(styleName));
        }

        protected override ObteZoClassAdapter Adapt(InlineStyle item, int index)
        {
            return new InlineStyleAdapter(item, index);
        }
    }
}
