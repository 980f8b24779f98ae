/*
 * Adapts a collection of sub-text parts. Add builds a part and reports the collection's result
 * together with a script-ready view of the part. Remove finds its target through the base class's
 * hash code and index lookup. Every item handed out is wrapped as a SubTextPartAdapter.
 */
using System.Collections.Generic;
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SubTextPartCollectionAdapter : CollectionAdapter<SubTextPartCollection, SubTextPart>
    {
        public SubTextPartCollectionAdapter(SubTextPartCollection subTextParts)
            : base(subTextParts)
        {
        }



        public object Add(string name, int id, int start, int length)
        {
            SubTextPart subTextPart = null;
            SubTextPartCollection.AddResult addResult;
            // If the constructor or Add throws, the exception is discarded and addResult becomes
            // the enum's default value. When the constructor itself throws, subTextPart stays null
            // and is still wrapped below.
            try
            {
                subTextPart = new SubTextPart(name, id, start, length);
                addResult = m_wrapped.Add(subTextPart);
            }
            catch
            {
                addResult = default(SubTextPartCollection.AddResult);
            }
            // The dictionary always has both keys, so callers read the outcome from addResult and
            // not from an exception.
            return new Dictionary<string, object>() {
                { "addResult", addResult },
                { "subTextPart", new SubTextPartAdapter(subTextPart).PrepareForJsApi() }
            };
        }

        public ObteZoClassAdapter GetItem()
        {
            return Adapt(m_wrapped.GetItem());
        }

        public bool Remove(int hashcode, int index, bool keepText, bool keepNested)
        {
            // The adapter is looked up by hash code and index. If what it wraps is not a
            // SubTextPart, false is returned and nothing is removed.
            var adapter = GetAdapterByHashcode(hashcode, index);
            SubTextPart subTextPart = adapter.Wrapped as SubTextPart;
            if (subTextPart == null) return false;
            // keepText and keepNested are passed through unchanged to the wrapped Remove.
            return m_wrapped.Remove(subTextPart, keepText, keepNested);
        }

        /// <summary>
        /// The index defaults to -1 when no position is given.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(SubTextPart item, int index = -1)
        {
            return new SubTextPartAdapter(item, index);
        }
    }
}
