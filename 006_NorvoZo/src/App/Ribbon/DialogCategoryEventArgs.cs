/*
 * Carries a dialog category, an item index and a sub-index to event handlers; all three are set
 * once in a constructor and are read-only afterwards.
 */
using System;

namespace App.Ribbon
{
    internal class DialogCategoryEventArgs : EventArgs
    {
        /// <summary>
        /// The two-argument form sets SubIndex to 0.
        /// </summary>
        public DialogCategoryEventArgs(NorvoZo.Web.Server.DialogCategory category, int itemIndex) : this(category, itemIndex, 0) { }

        public DialogCategoryEventArgs(NorvoZo.Web.Server.DialogCategory category, int itemIndex, int subIndex)
        {
            Category = category;
            ItemIndex = itemIndex;
            SubIndex = subIndex;
        }

        public NorvoZo.Web.Server.DialogCategory Category
        {
            get; private set;
        }

        public int ItemIndex
        {
            get; private set;
        }

        public int SubIndex
        {
            get; private set;
        }
    }
}
