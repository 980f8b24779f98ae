/*
 * Shared base for frame collection adapters that adds Clear, forwarded to the wrapped frame
 * collection. Item typing and adaptation are left to subclasses.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal abstract class FrameBaseCollectionAdapter<TCollection, TItem> :
        CollectionAdapter<TCollection, TItem>
        where TCollection : class, FrameBaseCollection
        where TItem : FrameBase
    {
        public FrameBaseCollectionAdapter(TCollection frames) :
            base(frames)
        {
        }

        public void Clear()
        {
            this.m_wrapped.Clear();
        }
    }
}
