// Engine stand-in: what a Windows Forms control asks of its document beyond the shared model:
// deleting the whole contents, and the marked ranges by name and at the input position.
using System;
using System.Linq;
using NorvoZo.Internals;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        /// <summary>
        /// Deletes the text and every object in it, then reports ContentsReset and Update.
        /// </summary>
        internal void ResetContents()
        {
            bool suppressed = m_suppressNotifications;
            m_suppressNotifications = true;
            try
            {
                foreach (int id in m_objects.Keys.ToArray())
                    RemoveObject(id);
                foreach (IDocumentObject item in m_items.ToArray())
                    RemoveItem(item, false);
                Text = string.Empty;
            }
            finally
            {
                m_suppressNotifications = suppressed;
            }
            m_notifiedItems.Clear();
            m_notifiedFrames.Clear();
            Array.Clear(m_itemsAtInput, 0, m_itemsAtInput.Length);
            Notify(WM.ContentsReset, TextPart.MainText, 0);
            Notify(WM.Update, TextPart.MainText, 0);
        }
    }

    public partial class ObteZoCore
    {
        /// <summary>
        /// Forgets the steps Undo could go back to.
        /// </summary>
        internal void ClearUndo()
        {
            m_undo.Clear();
        }
    }

    public partial class SubTextPartCollection
    {
        /// <summary>
        /// The part with the name, or null.
        /// </summary>
        public SubTextPart GetItem(string name)
        {
            return m_tx.Items<SubTextPart>().FirstOrDefault(p => p.Name == name);
        }
    }

    public partial class EditableRegionCollection
    {
        /// <summary>
        /// The innermost editable region at the input position, or null.
        /// </summary>
        public EditableRegion GetItem()
        {
            return m_tx.ItemAt<EditableRegion>(m_tx.SelStart);
        }
    }
}
