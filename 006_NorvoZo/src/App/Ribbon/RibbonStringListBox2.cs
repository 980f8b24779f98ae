using System;
using System.Collections.Generic;
using System.Linq;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Web.Server;

namespace App.Ribbon
{
    /// <summary>
    /// Represents a checked list box control in the user interface.
    /// </summary>
    internal class RibbonStringListBox2 : RibbonControl
    {
        /// <summary>
        /// Gets the type of the control.
        /// </summary>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.RibbonStringListBox; }
        }

        /// <summary>
        /// Stays null if SetItems, AddItem or any count check runs before populateByDict has
        /// assigned it. The constructor assigns it before returning.
        /// </summary>
        private List<StringListItem2> m_Items;
        private int m_Width;
        private int m_Height;
        private bool m_ItemsAreCheckable;
        private int m_SelectedIndex = -1;
        private bool m_ItemsAreSelectable;

        /// <summary>
        /// Gets or sets the width of the control.
        /// </summary>
        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the control.
        /// </summary>
        public int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="StringListItem2"/> objects.
        /// </summary>
        public StringListItem2[] Items
        {
            // Returns a copy, so adding or removing on the returned array leaves the list box
            // unchanged. The items themselves are shared.
            get { return m_Items.ToArray(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the items in the list box can have a check.
        /// </summary>
        public bool ItemsAreCheckable
        {
            get
            {
                return m_ItemsAreCheckable;
            }
            private set
            {
                m_ItemsAreCheckable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the items in the list box are selectable.
        /// </summary>
        public bool ItemsAreSelectable
        {
            get
            {
                return m_ItemsAreSelectable;
            }
            private set
            {
                m_ItemsAreSelectable = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the currently selected item.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return m_SelectedIndex;
            }
            set
            {
                // Out-of-range values are stored as -1, but the raw value is still what goes to
                // the client. For example, setting 7 on a 3-item list keeps -1 here and sends 7.
                if(value != m_SelectedIndex)
                {
                    // The guard runs only after the equality test, so re-setting the same
                    // out-of-range value sends and raises nothing. An out-of-range value differs
                    // from the stored -1, so it does send.
                    if(value >= m_Items.Count || value < -1)
                        m_SelectedIndex = -1;
                    else
                        m_SelectedIndex = value;

                    // The client is updated before handlers of SelectedIndexChanged run, so a
                    // handler that reads SelectedIndex already sees the new value.
                    this.SendListBoxStateCommand(ListBoxStateType.SelectedIndex, value);

                    this.OnSelectedIndexChanged();
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonStringListBox2"/> class.
        /// </summary>
        public RibbonStringListBox2(Dictionary<string, object> dict, CommandSender commandSender, RibbonTab container)
            : base(dict, commandSender, container)
        {
            this.populateByDict(dict);
        }

        /// <summary>
        /// Every list box update is addressed by this control's name together with its container's
        /// name.
        /// </summary>
        private void SendListBoxStateCommand(ListBoxStateType type, object value)
        {
            ListBoxStateMessage<string, ListBoxStateType, string, object> state = new ListBoxStateMessage<string, ListBoxStateType, string, object>(
                this.Name,
                type,
                this.m_container.Name,
                value);

            this.m_commandSender.SendCommand(ServerCommand.ListBoxState, state);
        }

        /// <summary>
        /// Populates the object by an <see cref="Dictionary" />.
        /// </summary>
        /// <param name="dict">The object represented as a <see cref="Dictionary" />.</param>
        private void populateByDict(Dictionary<string, object> dict)
        {
            // Only the presence of "name" is checked here. "width" and "height" are cast
            // unconditionally and throw if they are missing or not boxed ints.
            if (!dict.ContainsKey("name"))
                throw new ArgumentException("A checked list box must have a name.", nameof(dict));

            ItemsAreCheckable = dict.GetValue<bool>("itemsAreCheckable");
            ItemsAreSelectable = dict.GetValue<bool>("itemsAreSelectable");
            Width = (int)dict["width"];
            Height = (int)dict["height"];

            if (dict.ContainsKey("items"))
            {
                // Each entry of "items" must be a Dictionary<string, object>, or Cast throws while
                // the list is being built.
                IEnumerable<Dictionary<string, object>> items = ((object[])dict["items"]).Cast<Dictionary<string, object>>();

                // The fifth argument passed here is ItemsAreCheckable, so ItemsAreCheckable must
                // be read from the dictionary before this line.
                m_Items = items.Select<Dictionary<string, object>, StringListItem2>( i => { return new StringListItem2(i, this.m_commandSender, this, this.m_container, this.ItemsAreCheckable); }).ToList();
            }
            else
            {
                m_Items = new List<StringListItem2>();
            }
        }

        /// <summary>
        /// Populates the list box with the items in the IEnumerable.
        /// </summary>
        /// <param name="enumerable">The IEnumerable containing the strings which are used as text for the list items.</param>
        public void SetItems(IEnumerable<string> enumerable)
        {
            // The fifth argument is ItemsAreCheckable, as in populateByDict. The selection is
            // reset before the new items are sent.
            m_Items = enumerable.Select<string, StringListItem2>(s => { return new StringListItem2(s, this.m_commandSender, this, this.m_container, ItemsAreCheckable); }).ToList<StringListItem2>();
            // When the selection was already -1, the setter does nothing, so no SelectedIndex
            // message or event is produced.
            this.SelectedIndex = -1;

            this.itemsChanged();
        }

        /// <summary>
        /// Adds a new item to the list box.
        /// </summary>
        public StringListItem2 AddItem(string uid = "", bool IsChecked = false)
        {
            // Here IsChecked is passed in the position where the other call sites pass
            // ItemsAreCheckable.
            StringListItem2 result = new StringListItem2(uid, this.m_commandSender, this, this.m_container, IsChecked);
            m_Items.Add(result);
            this.itemsChanged();
            return result;
        }

        /// <summary>
        /// Adds a new item to the list box.
        /// </summary>
        public void AddItem(StringListItem2 item)
        {
            m_Items.Add(item);
            this.itemsChanged();
        }

        /// <summary>
        /// Adds a new item to the list box.
        /// </summary>
        public void AddTextItem(string text)
        {
            this.AddItem(new StringListItem2(text, this.m_commandSender, this, this.m_container, ItemsAreCheckable));
        }

        /// <summary>
        /// Inserts the item at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void InsertItem(int index, StringListItem2 item)
        {
            // List.Insert accepts index values from 0 to Count inclusive and throws
            // ArgumentOutOfRangeException for any other value.
            m_Items.Insert(index, item);
            this.itemsChanged();
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        public void RemoveItemAt(int index)
        {
            if(index < 0 || index >= m_Items.Count)
                throw new IndexOutOfRangeException("RibbonStringListBox.RemoveItemAt(): Item index out of range.");

            // The items update is sent before the selection is adjusted, so the client briefly
            // receives the new list with the old selected index.
            m_Items.RemoveAt(index);
            this.itemsChanged();

            // Remove from selected indices if it is selected and available
            if(ItemsAreSelectable)
            {
                // The selection shifts down when an earlier item is removed. For example, with 2
                // selected, removing 0 gives 1.
                if(SelectedIndex > index)
                {
                    SelectedIndex -= 1;
                }
                else if(SelectedIndex == index || m_Items.Count == 0)
                {
                    SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected.
        /// </summary>
        internal void RemoveSelectedItem()
        {
            if (m_SelectedIndex == -1)
                return;

            this.RemoveItemAt(m_SelectedIndex);
        }

        /// <summary>
        /// Changes the check state of the item at given index.
        /// </summary>
        /// <param name="index">The index of the item to change.</param>
        /// <param name="IsChecked">A value indicating whether the item is checked.</param>
        public void SetItemChecked(int index, bool IsChecked)
        {
            if (index < 0 || index >= m_Items.Count)
                throw new IndexOutOfRangeException("RibbonStringListBox.ChangeItemCheckState(): Item index out of range.");

            StringListItem2 affectedItem = m_Items[index];
            // No message is sent to the client from this method. Only the event is raised.
            affectedItem.IsChecked = IsChecked;
            this.OnItemCheckChanged(affectedItem, index);           
        }

        internal void ClickItem(int index)
        {
            if (!m_ItemsAreSelectable)
                return;

            // This test lets index == Count through, so m_Items[index] throws
            // ArgumentOutOfRangeException instead of IndexOutOfRangeException.
            if (index < 0 || index > m_Items.Count)
                throw new IndexOutOfRangeException("RibbonStringListBox.ClickItem(): Item index out of range.");

            // Toggle selection
            if (index != m_SelectedIndex)
            {
                this.SelectedIndex = index;
            }                
            else
            {                
                // Clicking the selected item a second time clears the selection and then makes
                // that item editable.
                SelectedIndex = -1;
                this.m_Items[index].SetEditable();
            }
        }

        /// <summary>
        /// Changes the text of the item with the given unique identifier.
        /// </summary>
        /// <param name="uid">The Unique Identifier (UID) of the <see cref="StringListItem2"/>.</param>
        /// <param name="newText">The new text of the <see cref="StringListItem2"/>.</param>
        public void ChangeItemText(string uid, string newText)
        {
            StringListItem2 affectedItem = null;
            int index = 0;

            // When several items share the same Uid, only the first one is changed.
            for (index = 0; index < m_Items.Count; index++)
            {
                if (m_Items[index].Uid == uid)
                {
                    affectedItem = m_Items[index];
                    break;
                }
            }

            if (affectedItem == null)
                throw new Exception($"RibbonStringListBox.ChangeItemText(): Item with uid \"{uid}\" not found.");

            // No message is sent to the client here. The index passed to the event is the position
            // where the match was found.
            affectedItem.Text = newText;
            this.OnItemTextChanged(affectedItem, index);
        }

        /// <summary>
        /// Provides a focus handler
        /// </summary>
        public void Focus()
        {
            this.OnFocused();
        }

        /// <summary>
        /// Occurs when the IsChecked property has changed.
        /// </summary>
        public event EventHandler<ItemIndexEventArgs> ItemCheckChanged;

        /// <summary>
        /// Occurs when SelectedIndex has changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Occurs when the ItemText has changed.
        /// </summary>
        public event EventHandler<ItemIndexEventArgs> ItemTextChanged;

        /// <summary>
        /// Occurs when the focus of the control has changed.
        /// </summary>
        public event EventHandler Focused;

        /// <summary>
        /// Raises the <see cref="ItemCheckChanged"/> event.
        /// </summary>
        /// <param name="item">The <see cref="StringListItem2"/> which is affected by the event.</param>
        /// <param name="itemIndex">The index of the affected item.</param>
        protected virtual void OnItemCheckChanged(StringListItem2 item, int itemIndex)
        {
            // Provide any handler with the event
            if (this.ItemCheckChanged != null)
            {
                ItemIndexEventArgs e = new ItemIndexEventArgs(item, itemIndex);
                this.ItemCheckChanged(this, e);
            }
        }

        protected virtual void OnItemTextChanged(StringListItem2 item, int itemIndex)
        {
            // Provide any handler with the event
            if (this.ItemTextChanged != null)
            {
                ItemIndexEventArgs e = new ItemIndexEventArgs(item, itemIndex);
                this.ItemTextChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="Focused"/> event.
        /// </summary>
        protected virtual void OnFocused()
        {
            // Provide any handler with the event
            if (this.Focused != null)
            {
                this.Focused(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectedIndexChanged"/> event.
        /// </summary>
        protected virtual void OnSelectedIndexChanged()
        {
            if (this.SelectedIndexChanged != null)
            {
                this.SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        #region Preparing Control for Serialization

        /// <summary>
        /// Prepares the object for serialization internally.
        /// </summary>
        /// <param name="expando">The expando object that is used for serialization.</param>
        /// <param name="fetchType">a <see cref="SerializationDepth"/> value that determines what data to fetch from the control.</param>
        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.width = this.Width;
            expando.height = this.Height;
            // Uses the Items copy. fetchType is passed to each item, whereas itemsChanged always
            // serializes Deep.
            expando.items = this.Items.Select(delegate(StringListItem2 i) { return i.PrepareForSerialization(fetchType); }).ToArray();
            expando.itemsAreCheckable = this.ItemsAreCheckable;
            expando.itemsAreSelectable = this.ItemsAreSelectable;
        }

        #endregion // Preparing Control for Serialization

        private void itemsChanged()
        {
            // The whole item list is re-sent on every change, not just the difference.
            this.SendListBoxStateCommand(ListBoxStateType.Items, m_Items.Select(delegate (StringListItem2 i) { return i.PrepareForSerialization(SerializationDepth.Deep); }).ToArray());
        }
    }
}
