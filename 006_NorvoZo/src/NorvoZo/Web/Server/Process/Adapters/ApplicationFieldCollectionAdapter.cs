using System.Collections.Generic;
using System.Linq;

namespace NorvoZo.Web.Server.Process.Adapters {
    /// <summary>
    /// Methods that exist both in plain C# and in TX JavaScript environment.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ApplicationFieldCollectionAdapter : FieldCollectionAdapter<ApplicationFieldCollection, ApplicationField> {
        /// <summary>
        /// Represents the ApplicationFieldCollection within the ServerObteZo.
        /// </summary>
        public ApplicationFieldCollectionAdapter(ApplicationFieldCollection collection) : base(collection) {}

        /// <summary>
        /// Adds a new application field to the collection.
        /// </summary>
        public ApplicationFieldAdapter Add(int format, string typeName, string text, object[] parameters) {
            // Every parameter must be a string, or the cast fails before the field is created.
            ApplicationField newAppField 
                = new NorvoZo.ApplicationField((NorvoZo.ApplicationFieldFormat)format, typeName, text, ((IEnumerable<object>)parameters).Cast<string>().ToArray());
            bool success = m_wrapped.Add(newAppField);
            // Null signals that the collection did not accept the field.
            if(!success) return null;
            return new ApplicationFieldAdapter(newAppField);
        }

        /// <summary>
        /// Returns the application field at the current caret position.
        /// </summary>
        public ApplicationFieldAdapter GetItem() {
            return new NorvoZo.Web.Server.Process.Adapters.ApplicationFieldAdapter(m_wrapped.GetItem());
        }
        /// <summary>
        /// Removes a given application field from the collection.
        /// </summary>
        /// <param name="hashcode">Hashcode used to identify the field that should be removed.</param>
        /// <param name="index">Field index. It may be <code>-1</code> if unknown.</param>
        /// <param name="keepText">true if the text contents of the specified field should be kept, false if the
        /// field and the text contents should be removed from the document contents.</param>
        public bool Remove(int hashcode, int index, bool keepText) {
            // Throws if the field no longer matches the hash code, so a stale reference is not
            // removed.
            NorvoZo.ApplicationField field = GetAdapterByHashcode(hashcode, index).Wrapped as NorvoZo.ApplicationField;
            return m_wrapped.Remove(field, keepText);
        }


        protected override ObteZoClassAdapter Adapt(ApplicationField item, int index) {
            // Null items are passed through as null.
            if(item == null) { return null; }
            return new ApplicationFieldAdapter(item, index);
        }
    }
}
