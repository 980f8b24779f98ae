namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class DocumentLinkAdapter : FieldAdapter<DocumentLink> {
        /// <summary>
        /// Needed to resolve targets by hash code; without it SetDocumentTarget cannot look them
        /// up.
        /// </summary>
        private readonly DocumentTargetCollectionAdapter         m_adaptedTargetCollection;
        public DocumentLinkAdapter(DocumentLink                                   link, DocumentTargetCollectionAdapter targets = null) : this(link, -1, targets) { }
        public DocumentLinkAdapter(DocumentLink link, int index, DocumentTargetCollectionAdapter targets = null) : base(link, index) {
            this.m_adaptedTargetCollection = targets;
        }


        /// <summary>
        /// Returns the numeric value which represents the auto generation type of this instance.
        /// </summary>
        /// <remarks>
        /// Please see <see cref="NorvoZo.AutoGenerationType"/> for more information.
        /// </remarks>
        public int AutoGenerationType {
            get { return (int)m_wrapped.AutoGenerationType; }
        }

        /// <summary>
        /// Returns the target of the current DocumentLink instance.
        /// </summary>
        public DocumentTargetAdapter GetDocumentTarget() {
            return new DocumentTargetAdapter(m_wrapped.DocumentTarget);
        }

        /// <summary>
        /// Sets the target of the current DocumentLink instance.
        /// </summary>
        public void SetDocumentTarget(int targetHashcode, int targetIndex) {
            // The target is resolved by hash code and index; a changed target throws.
            DocumentTarget target = m_adaptedTargetCollection.GetAdapterByHashcode(targetHashcode, targetIndex).Wrapped as DocumentTarget;
            m_wrapped.DocumentTarget = target;
        }
        /// <summary>
        /// Calling this overload with no arguments clears the link's target.
        /// </summary>
        public void SetDocumentTarget() {
            m_wrapped.DocumentTarget = null;
        }

        public override System.Collections.Generic.Dictionary<string, object> Serialize() {
            System.Collections.Generic.Dictionary<string, object> dict = base.Serialize();
            // A link without a target serializes its target as null.
            object target = m_wrapped.DocumentTarget == null ? null : new DocumentTargetAdapter(m_wrapped.DocumentTarget).Serialize();
            dict["target"] = target;
            return dict;
        }
    }
}
