/*
 * Adapts a FrameCollection whose items may be text frames, barcode frames, images or other frames.
 * Every lookup funnels through Adapt, which picks the adapter class from the item's runtime type.
 */
using System.Reflection;
using NorvoZo.DataVisualization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class FrameCollectionAdapter : FrameBaseCollectionAdapter<FrameCollection, FrameBase>
    {
        public FrameCollectionAdapter(FrameCollection collection)
            : base(collection)
        {
        }

        public ObteZoClassAdapter GetItem()
        {
            return Adapt(m_wrapped.GetItem());
        }

        public ObteZoClassAdapter GetItem(int id)
        {
            return Adapt(m_wrapped.GetItem(id));
        }

        public ObteZoClassAdapter GetItem(string name)
        {
            return Adapt(m_wrapped.GetItem(name));
        }

        public bool Remove(int hashcode, int index)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var frame = adapter.Wrapped as FrameBase;

            return m_wrapped.Remove(frame);
        }

        protected override ObteZoClassAdapter Adapt(FrameBase item, int index = -1)
        {
            // Lookups that find nothing return null instead of an adapter around null.
            if (item == null)
                return null;

            // Checks run in this order and the first match wins. Only the TextFrame adapter keeps
            // the index; the barcode and image adapters get their default.
            if (item is TextFrame)
                return new TextFrameAdapter((TextFrame)item, index, false);

            if (item is BarcodeFrame)
                return new BarcodeFrameAdapter((BarcodeFrame)item);

            if (item is Image)
                return new ImageAdapter((Image)item);

            return new FrameBaseAdapter<FrameBase>(item, index);
        }
    }
}
