/*
 * Lets script callers create and look up paragraph styles by name, and reach each style's settings
 * through adapters. Add builds a style from the name and returns null if the collection refuses
 * it. GetItem returns null when no style has that name. Adapt gives the base collection an adapter
 * that keeps the item's index. Each access to ParagraphFormat or ListFormat builds a new adapter
 * around the style's current object.
 */
namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ParagraphStyleCollectionAdapter : FormattingStyleCollectionAdapter<ParagraphStyleCollection, ParagraphStyle> {
        public ParagraphStyleCollectionAdapter(ParagraphStyleCollection style) : base(style) {}

        public ParagraphStyleAdapter Add(string styleName) {
            // The style is only constructed here; it becomes part of the document when the Add
            // call below succeeds.
            ParagraphStyle newParagraphStyle = new ParagraphStyle(styleName);
            bool success = m_wrapped.Add(newParagraphStyle);
            if(!success) return null;
            return new ParagraphStyleAdapter(newParagraphStyle);
        }

        public ParagraphStyleAdapter GetItem(string styleName) {
            ParagraphStyle retrieved = m_wrapped.GetItem(styleName);
            if(retrieved == null) { return null; }
            return new ParagraphStyleAdapter(retrieved);
        }

        protected override ObteZoClassAdapter Adapt(ParagraphStyle item, int index) {
            return new ParagraphStyleAdapter(item, index);
        }
    }
    

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ParagraphStyleAdapter : FormattingStyleAdapter<NorvoZo.ParagraphStyle> {
        public ParagraphStyleAdapter(ParagraphStyle style, int index = -1) : base(style, index) {}

        public string FollowingStyle {
            get { return m_wrapped.FollowingStyle; }
            set { m_wrapped.FollowingStyle = value; }
        }
        public ParagraphFormatAdapter ParagraphFormat {
            get { return new ParagraphFormatAdapter(m_wrapped.ParagraphFormat); }
        }
        public ListFormatAdapter ListFormat {
            get { return new ListFormatAdapter(m_wrapped.ListFormat); }
        }
    }
}
