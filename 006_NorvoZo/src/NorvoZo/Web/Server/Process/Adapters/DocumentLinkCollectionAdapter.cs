using System.Collections.Generic;

namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class DocumentLinkCollectionAdapter : FieldCollectionAdapter<DocumentLinkCollection, DocumentLink> {
        /// <summary>
        /// Passed to every link adapter created here so those links can resolve targets too.
        /// </summary>
        private readonly DocumentTargetCollectionAdapter         m_adaptedTargetCollection;

        public DocumentLinkCollectionAdapter(DocumentLinkCollection collection, DocumentTargetCollectionAdapter targets) : base(collection) {
            this.m_adaptedTargetCollection = targets;
        }


        /// <summary>
        /// Adds a new DocumentLink to the collection. The link is set to a given target.
        /// </summary>
        /// <param name="text">Text of the link.</param>
        /// <param name="targetHashcode">The target of the link.</param>
        public DocumentLinkAdapter Add(string text, int targetHashcode, int targetIndex) {
            // A stale target hash code throws before the link is created.
            DocumentTarget target = m_adaptedTargetCollection.GetAdapterByHashcode(targetHashcode, targetIndex).Wrapped as DocumentTarget;
            DocumentLink newLink = new DocumentLink(text, target);
            bool success = m_wrapped.Add(newLink);
            if(!success) return null;
            // The shared target collection is handed on so the new link can change its target
            // later.
            return new DocumentLinkAdapter(newLink, m_adaptedTargetCollection);
        }


        public void Clear(bool keepText) {
            // keepText decides whether link text stays in the document.
            m_wrapped.Clear(keepText);
        }

        /// <summary>
        /// Returns a link specified by the current caret position.
        /// </summary>
        public DocumentLinkAdapter GetItem() {
            return new DocumentLinkAdapter(m_wrapped.GetItem(), m_adaptedTargetCollection);
        }
        /// <summary>
        /// Returns a link specified by its id.
        /// </summary>
        public DocumentLinkAdapter GetItem(int id) {
            return new DocumentLinkAdapter(m_wrapped.GetItem(id), m_adaptedTargetCollection);
        }

        /// <summary>
        /// Removes a given DocumentLink from the collection.
        /// </summary>
        /// <param name="hashcode">Hashcode used to identify the specific DocumentLink within the DocumentLinkCollection</param>
        /// <param name="index">
        /// DocumentLink index. It may be <code>-1</code> if unknown, but supplying it improves performance.
        /// </param>
        public bool Remove(int hashcode, int index) {
            // A stale hash code throws here, before anything is removed.
            DocumentLink link = GetAdapterByHashcode(hashcode, index).Wrapped as DocumentLink;
            return m_wrapped.Remove(link);
        }

        /// <summary>
        /// Removes a given DocumentLink from the collection.
        /// </summary>
        /// <param name="hashcode">Hashcode used to identify the specific DocumentLink within the DocumentLinkCollection</param>
        /// <param name="index">
        /// DocumentLink index. It may be <code>-1</code> if unknown, but supplying it improves performance.
        /// </param>
        /// <param name="keepText">True if the text contents should be kept, False if the link,
        /// as well as the link content should be deleted from the document.</param>
        public bool Remove(int hashcode, int index, bool keepText) {
            DocumentLink link = GetAdapterByHashcode(hashcode, index).Wrapped as DocumentLink;
            return m_wrapped.Remove(link, keepText);
        }


        protected override ObteZoClassAdapter Adapt(DocumentLink item, int index) {
            // The index and target collection are both carried into each adapted link.
            return new DocumentLinkAdapter(item, index, this.m_adaptedTargetCollection);
        }
    }
}
