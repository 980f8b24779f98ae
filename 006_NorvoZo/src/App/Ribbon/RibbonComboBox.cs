using System;
using System.Collections.Generic;
using System.Linq;

using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// Represents a combo box as a ribbon control.
    /// </summary>
    class RibbonComboBox : RibbonControl
    {
        private ComboBoxItem m_selectedItem;
        private int m_width;
        private int m_height;
        private List<ComboBoxItem> m_Items = new List<ComboBoxItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonComboBox"/> class.
        /// </summary>
        /// <param name="name">Name of the control.</param>
        /// <param name="items">Items of the combo box.</param>
        /// <param name="commandSender">Command sender for dispatching.</param>
        /// <param name="ribbonTab">Containing ribbon tab.</param>
        public RibbonComboBox(string name, List<ComboBoxItem> items, CommandSender commandSender, RibbonTab ribbonTab)
            : base(name, commandSender, ribbonTab)
        {
            // The caller's list is kept by reference, so later changes made through either
            // reference affect this control.
            m_Items = items;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonComboBox"/> class from a dictionary.
        /// </summary>
        /// <param name="dict">Dictionary of property values.</param>
        /// <param name="commandSender">Command sender for dispatching.</param>
        /// <param name="ribbonTab">Containing ribbon tab.</param>
        public RibbonComboBox(Dictionary<string, object> dict, CommandSender commandSender, RibbonTab ribbonTab)
            : base(dict, commandSender, ribbonTab)
        {
            GenerateFormDictionary(dict);
        }

        /// <summary>
        /// Gets or sets the width of the combo part.
        /// </summary>
        public int Width { get => m_width; set => m_width = value; }

        /// <summary>
        /// Gets or sets the height of the drop-down part.
        /// </summary>
        public int Height { get => m_height; set => m_height = value; }

        /// <summary>
        /// Gets the type of this instance.
        /// </summary>
        public override RibbonControlType ControlType => RibbonControlType.ComboBox;

        /// <summary>
        /// Gets or sets the list of all items.
        /// </summary>
        /// <remarks>
        /// Replace the items of the combo box.
        /// </remarks>
        public List<ComboBoxItem> Items
        {
            get { return m_Items; }
            set
            {
                // A null value empties the list object currently held, which may be a list the
                // caller passed in earlier, rather than installing a new empty list.
                if (value == null)
                    m_Items.Clear();
                else
                    m_Items = value;

                // Only text and value go to the client here; the Hidden flag is not part of this
                // message.
                var itemObjects = m_Items.Select(itm => new TextValuePair<string, string>(itm.Text, itm.Value)).ToArray();
                UpdateComboBoxState(ComboBoxStateType.Items, new ItemPairArrayState<TextValuePair<string, string>[]>(itemObjects));

                // set the selected item
                if (m_selectedItem != null)
                {
                    // Selection is re-resolved by Equals against the new list. If no new item
                    // matches, the selection becomes null and no SelectedItem message is sent, so
                    // the client receives only the new items.
                    m_selectedItem = Items.FirstOrDefault(a => m_selectedItem.Equals(a));
                    if (m_selectedItem != null)
                        UpdateComboBoxState(ComboBoxStateType.SelectedItem, new SelectedItemState<ComboBoxItem>(m_selectedItem));
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected item in the combo box.
        /// </summary>
        public ComboBoxItem SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                if (m_selectedItem != value)
                {
                    // Items not in the list are ignored without error. Membership uses the list's
                    // own equality, the same rule the Items setter uses to keep the selection.
                    if (value == null || m_Items.Contains(value))
                    {
                        m_selectedItem = value;
                        // Clearing to null raises no Change event, but the client is still told
                        // that the selection is now null.
                        if (value != null)
                            OnValueChanged(value.Value);

                        UpdateComboBoxState(ComboBoxStateType.SelectedItem, new SelectedItemState<ComboBoxItem>(m_selectedItem));
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the selected value changes.
        /// </summary>
        /// <remarks>
        /// The method <see cref="ChangeSelectedValue(string)"/> is used to change the selected value.
        /// </remarks>
        public event EventHandler<TextHolder> Change;

        /// <summary>
        /// Prepares this instance for serialization by internally converting state sub objects to new objects.
        /// </summary>
        /// <param name="expando">Expando object.</param>
        /// <param name="fetchType">Depth of the serialization.</param>
        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            // The selected item and each item's Hidden flag are not serialized, so a full reload
            // shows all items with no selection.
            expando.items = Items.Select(item => new TextValuePair<string, string>(item.Text, item.Value)).ToArray();
            expando.width = Width;
            expando.height = Height;
        }

        /// <summary>
        /// Fills the member variables based on the supplied object.
        /// </summary>
        /// <param name="obj">Handover object generated during JS to C# object conversion process.</param>
        private void GenerateFormDictionary(Dictionary<string, object> obj)
        {
            // The parameter name reported is "dict", which matches the public constructor rather
            // than this method.
            if (!obj.ContainsKey("name"))
                throw new ArgumentException("A ribbon combo box must have a name.", "dict");

            // If no width is supplied, it is set to -1. Height stays 0 unless it is supplied. Both
            // casts throw if the client sent a non-int number.
            Width = obj.ContainsKey("width") ? (int)obj["width"] : -1;

            if (obj.ContainsKey("height"))
                Height = (int)obj["height"];

            // items array of arrays [text, value]
            if (obj.ContainsKey("items"))
            {
                // This expects an object array whose elements are each a dictionary. Any other
                // shape throws an InvalidCastException during construction.
                GenerateItemsFromDictCollection(((Object[])obj["items"]).Cast<Dictionary<string, object>>());
            }
        }

        /// <summary>
        /// Generates the combo box items form a dictionary collection.
        /// </summary>
        /// <param name="itemDicts">Array with dictionaries representing combo box items.</param>
        private void GenerateItemsFromDictCollection(IEnumerable<Dictionary<string, object>> itemDicts)
        {
            foreach (var item in itemDicts)
            {
                if (!item.ContainsKey("value"))
                    throw new ArgumentException("A combo box item must have a value.", "itemDicts");

                var value = (string)item["value"];
                // When no text is given, the raw value doubles as the display text, and no
                // localization is applied to it.
                var text = item.ContainsKey("text") ? ((string)item["text"]).ToLocalizedString(StringResourceOrigin) : value;

                // Items are added straight to the list here, so no client update is sent while the
                // control is being built from settings.
                Items.Add(new ComboBoxItem(text, value));
            }
        }

        /// <summary>
        /// Called internally if the selection changes.
        /// </summary>
        /// <param name="value">Value of the combo box that was selected.</param>
        /// <remarks>
        /// This method raises the <see cref="Change"/> event.
        /// </remarks>
        protected virtual void OnValueChanged(string value)
        {
            Change?.Invoke(this, new TextHolder(value));

            // This is sent after the Change handlers have run, on every selection change,
            // including changes made through ChangeSelectedValue.
            m_commandSender.SendCommand(ServerCommand.ComponentActivationState, 0, 1);
        }

        /// <summary>
        /// Changes the selection to the supplied item value <paramref name="value"/>.
        /// </summary>
        /// <param name="value">Value of the item that will be activated.</param>
        /// <remarks>
        /// If no item has the supplied <paramref name="value"/>, the selection stays unchanged.
        /// </remarks>
        internal void ChangeSelectedValue(string value)
        {
            // check for existence of value
            var selectedItem = Items.FirstOrDefault(itm => itm.Value == value);
            if (selectedItem != null)
            {
                // This writes the field directly instead of going through SelectedItem, so no
                // SelectedItem state message is sent back to the client. Listeners are still
                // notified.
                m_selectedItem = selectedItem;

                OnValueChanged(value);
            }
            else
            {
                // An unknown value only produces console output. The selection and listeners are
                // left untouched.
                Console.WriteLine("RibbonComboBox.ChangeSelectedValue: Value \"{0}\" does not exist.", value);
            }
        }

        /// <summary>
        /// Sends a combo box state command to the client, changing the client state without reloading the entire ribbon.
        /// </summary>
        /// <param name="stateType">Type of the state that is being changed.</param>
        /// <param name="value">Value that the property value will be set to.</param>
        private void UpdateComboBoxState(ComboBoxStateType stateType, object value)
        {
            // The client locates the control by its own name together with the containing tab's
            // name, so both must match the client's ribbon.
            var stateCommandObject = new ComboBoxStateMessage<string, string, ComboBoxStateType, object>(Name, m_container.Name, stateType, value);

            m_commandSender.SendCommand(ServerCommand.RibbonComboBoxState, stateCommandObject);
        }

        /// <summary>
        /// Sends a combo box element command to the client, changing the client state without reloading the entire ribbon.
        /// </summary>
        /// <param name="commandType">Type of the command to execute.</param>
        /// <param name="commandValue">Optional value supplied with the command.</param>
        private void UpdateComboBoxState(ComboBoxCommand commandType, object commandValue = null)
        {
            var commandStateObject = new ComboBoxCommandMessage<string, string, ComboBoxCommand, object>(Name, m_container.Name, commandType, commandValue);

            m_commandSender.SendCommand(ServerCommand.RibbonComboBoxCommand, commandStateObject);
        }

        /// <summary>
        /// Adds an item <see cref="ComboBoxItem"/> to the dropdown and forwards this item to the client.
        /// </summary>
        /// <param name="item">Item to add.</param>
        internal void AddItem(ComboBoxItem item)
        {
            // The server list grows before the client is told, and duplicates are not checked.
            m_Items.Add(item);
            var exportItem = new ItemMessage<string, string, bool>(item.Text, item.Value, item.Hidden);
            UpdateComboBoxState(ComboBoxCommand.AddItem, exportItem);
        }

        /// <summary>
        /// Adds a collection of items to the dropdown and forwards these items to the client.
        /// </summary>
        /// <param name="items">Collection of items to add.</param>
        internal void AddItems(IEnumerable<ComboBoxItem> items)
        {
            // The sequence is enumerated twice, once for the list and once for the message. A
            // lazily generated sequence should be materialized before it is passed in.
            Items.AddRange(items);
            var exportItems = items.Select(itm => new ItemMessage<string, string, bool>(itm.Text, itm.Value, itm.Hidden));
            UpdateComboBoxState(ComboBoxCommand.AddItems, exportItems.ToArray());
        }

        /// <summary>
        /// Clears the dropdown area on the client.
        /// </summary>
        internal void Clear()
        {
            // Only the client's drop-down is cleared. The server-side items and the selection
            // remain unchanged.
            UpdateComboBoxState(ComboBoxCommand.Clear);
        }
    }
}
