/*
 * Adapts an EditableRegionCollection, turning regions into adapters prepared for the script API
 * and resolving adapter handles back to regions for removal.
 */
using System;
using System.Linq;
using System.Reflection;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class EditableRegionCollectionAdapter : CollectionAdapter<EditableRegionCollection, EditableRegion>
    {
        public EditableRegionCollectionAdapter(EditableRegionCollection editableRegions) : base(editableRegions)
        {
        }

        public dynamic Add(string userName, int id, int start, int length)
        {
            // Negative ids are clamped before the region is built; for example, id -5 becomes 0.
            id = Math.Max(0, id);
            var editableRegion = new EditableRegion(userName, id, start, length);
            // The collection's Add result is cast to int and returned beside the prepared region
            // as Field.
            var field = (int)m_wrapped.Add(editableRegion);

            return new
            {
                EditableRegion = new EditableRegionAdapter(editableRegion).PrepareForJsApi(),
                Field = field
            };
        }

        public EditableRegionAdapter GetItem(int id)
        {
            return new EditableRegionAdapter(m_wrapped.GetItem(id));
        }

        public dynamic GetItems()
        {
            var items = m_wrapped.GetItems();

            // A null result from the collection passes through as null instead of an empty array.
            if (items == null)
                return null;

            return items.Select(itm => new EditableRegionAdapter(itm).PrepareForJsApi()).ToArray();
        }

        public bool Remove(int hashcode, int index, bool selectedPart)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var region = adapter.Wrapped as EditableRegion;

            // selectedPart is forwarded unchanged to the collection's Remove.
            return m_wrapped.Remove(region, selectedPart);
        }

        protected override ObteZoClassAdapter Adapt(EditableRegion item, int index)
        {
            return new EditableRegionAdapter(item, index);
        }
    }
}
