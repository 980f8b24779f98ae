using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoZo.Windows.Forms
{
    /// <summary>
    /// A docked panel beside an ObteZo that shows one content panel (such as the comments) and
    /// passes on the value its panel selects.
    /// </summary>
    internal class Sidebar : Panel
    {
        internal enum SidebarContentLayout
        {
            Comments
        }

        internal enum CommentsItem
        {
            TXITEM_CommentsCount,
            TXITEM_CommentsRefresh,
            TXITEM_CommentsViewer,
            TXITEM_DeleteComment,
            TXITEM_EditComment,
            TXITEM_ReplyComment,
            TXITEM_Close
        }

        internal class SidebarSelectionArgs : EventArgs
        {
            internal SidebarSelectionArgs(object[] values)
            {
                Values = values;
            }

            internal object[] Values { get; private set; }
        }

        /// <summary>
        /// A pinned sidebar stays open, so its panels show no close button.
        /// </summary>
        internal bool IsPinned { get; set; }

        /// <summary>
        /// Raised with the values the sidebar's content panel selects.
        /// </summary>
        internal event EventHandler<SidebarSelectionArgs> SelectionChanged;

        /// <summary>
        /// Passes on the values selected in the sidebar's content panel.
        /// </summary>
        internal void ᜀ(object[] values)
        {
            EventHandler<SidebarSelectionArgs> handler = SelectionChanged;

            if (handler != null)
                handler(this, new SidebarSelectionArgs(values));
        }
    }

    /// <summary>
    /// The comments dialog; its items are named after this enumeration.
    /// </summary>
    internal static class CommentsDialog
    {
        internal enum DialogItem
        {
            TXITEM_DeleteAllComments
        }
    }

    /// <summary>
    /// A flat button that shows only an icon, used for the refresh item of a content panel.
    /// </summary>
    internal class CommentsIconButton : Button
    {
        internal CommentsIconButton(Sidebar.SidebarContentLayout contentLayout)
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            BackColor = Color.Transparent;
            Padding = new Padding(0);
        }

        /// <summary>
        /// The icon, already scaled to the panel's resolution.
        /// </summary>
        internal System.Drawing.Image pᜀ
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}
