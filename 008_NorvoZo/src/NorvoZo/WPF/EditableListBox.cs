/*
 * A ListBox subclass whose items report when their edit box opens and closes. Items call the two
 * Raise methods, which fire the matching events with the item and the cause of the change.
 * GetTextPadding measures the horizontal space the list box's template takes, which items subtract
 * from the list width.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

namespace NorvoZo.WPF
{
    [Obfuscation(Exclude = true)]
    internal class EditableListBox : System.Windows.Controls.ListBox
    {
        internal delegate void EditItemHandler(
            object oSender, EditItemEventArgs oArgs);

        [Obfuscation(Exclude = true)]
        internal enum EventTrigger
        {
            Code,
            EnterKey,
            EscapeKey,
            F2Key,
            IsItemEditableChanged,
            ItemsCollectionChanged,
            MouseClick,
            MouseDoubleClick,
            MouseMove,
            Other,
            VisibleChanged
        };

        internal class EditItemEventArgs : EventArgs
        {
            App.Automation.EditableListItem _oListBoxItem;
            internal App.Automation.EditableListItem Item
            {
                get { return _oListBoxItem; }
                set { _oListBoxItem = value; }
            }

            /// <summary>
            /// Stays Other when the creator does not set Trigger.
            /// </summary>
            EditableListBox.EventTrigger _eEventTrigger =
                EventTrigger.Other;
            internal EditableListBox.EventTrigger Trigger
            {
                get { return _eEventTrigger; }
                set { _eEventTrigger = value; }
            }
        }

        internal event EditItemHandler EditItemTextBoxActivated;
        internal void RaiseEditItemTextBoxActivated(
            EditItemEventArgs oEventArgs)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call.
            EditItemHandler evEditItemTextBoxActivated = EditItemTextBoxActivated;
            if (evEditItemTextBoxActivated != null)
            {
                evEditItemTextBoxActivated(this, oEventArgs);
            }           
        }

        internal event EditItemHandler EditItemTextBoxDeactivated;
        internal void RaiseEditItemTextBoxDeactivated(
            EditItemEventArgs oEventArgs)
        {
            EditItemHandler evEditItemTextBoxDeactivated = EditItemTextBoxDeactivated;
            if (evEditItemTextBoxDeactivated != null)
            {
                evEditItemTextBoxDeactivated(this, oEventArgs);
            }
        }

        #region internal double GetTextPadding(EditableListBox oListBox)
        /// <summary>
        /// Scans direct visual children for a Border with a child. The child's left offset is
        /// doubled to cover both sides, then the system scroll bar width plus 2 is added. Example:
        /// an offset of 1 with a ScrollWidth of 17 gives 1 * 2 + 17 + 2 = 21.
        /// </summary>
        internal double GetTextPadding(EditableListBox oListBox)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(oListBox); i++)
            {
                var child = VisualTreeHelper.GetChild(oListBox, i);

                if (child != null && child is System.Windows.Controls.Border)
                {
                    System.Windows.Controls.Border border =
                        child as System.Windows.Controls.Border;

                    UIElement oChild = border.Child;
                    
                    if (oChild != null)
                    {
                        return oChild.TranslatePoint(new Point(0, 0), border).X
                            * 2 + SystemParameters.ScrollWidth + 2;
                    }
                }
            }
            // Reached when no Border with a child is found, for example before the list box's
            // template has been applied.
            return 0;
        }
        #endregion
    }
}
