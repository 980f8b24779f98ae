using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// Defines a ribbon menu control on a ribbon tab in the ribbon.
    /// </summary>
    [DebuggerDisplay("Name = \"{Name}\"")]
    internal class RibbonMenu : RibbonControl
    {
        /// <summary>
        /// Gets or sets whether the menu size is automatically determined by the number of items or the textual content.
        /// </summary>
        public RibbonMenuSizeCalculation SizeCalculation { get; set; }

        private bool limitItemHeight = false;
        private bool useScrollWorkaround = false;

        private RibbonMenuItemSize itemSize = RibbonMenuItemSize.Small;

        private RibbonMenuItem itemTemplate = null;
        private double? maxHeight = null;

        private ObservableCollection<RibbonMenuItem> items = new ObservableCollection<RibbonMenuItem>();

        /// <summary>
        /// Initializes a new RibbonMenu instance.
        /// </summary>
        /// <param name="properties">An instance of a dictionary containing the ribbon control properties</param>
        /// <param name="commandSender">An instance of a CommandSender that can be used to send commands to the processing service.</param>
        /// <param name="container">An instance of the RibbonTab that contains this RibbonControl.</param>
        /// <param name="itemTemplate">Optional. The menu item that is passed to each menu item created from the control properties.</param>
        public RibbonMenu(Dictionary<string, object> properties, CommandSender commandSender, RibbonTab container, RibbonMenuItem itemTemplate = null)
            : base(properties, commandSender, container)
        {
            this.ItemTemplate = itemTemplate;
            // This call replaces the items collection, so the CollectionChanged handler is
            // attached afterwards. Attaching it first would leave it on a discarded collection.
            // Items read from the properties also raise no change notification to the client.
            SetCustomProperties(properties);

            items.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Initializes a new RibbonMenu instance.
        /// </summary>
        /// <param name="name">Name of the ribbon menu.</param>
        /// <param name="itemSize">Size of the menu items.</param>
        /// <param name="commandSender">An instance of a CommandSender that can be used to send commands to the processing service.</param>
        /// <param name="container">An instance of the RibbonTab that contains this RibbonControl.</param>
        /// <param name="itemTemplate">Optional. The menu item that is passed to each menu item created from the control properties.</param>
        /// <exception cref="ArgumentNullException">The container reference can not be null.</exception>
        /// <exception cref="ArgumentException">The name is missing.</exception>
        public RibbonMenu(string name, RibbonMenuItemSize itemSize, CommandSender commandSender, RibbonTab container, RibbonMenuItem itemTemplate = null)
            : base(name, commandSender, container)
        {
            // The base constructor has already run with these arguments by the time these checks
            // happen.
            if (container == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Ribbon menus must have names.");
            }
            this.ItemTemplate = itemTemplate;
            this.ItemSize = itemSize;

            items.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Gets all named menu items in the <see cref="RibbonMenu" /> by their names.
        /// </summary>
        public Dictionary<string, RibbonMenuItem> ItemsByName
        {
            get
            {
                // Only top-level items are included; items in submenus are not. ToDictionary
                // throws if two top-level items share a name. Items with a null or empty name are
                // left out.
                return items.Where(i => !string.IsNullOrEmpty(i.Name)).ToDictionary(i => i.Name, i => i);
            }
        }

        /// <summary>
        /// Iterates over all RibbonMenuItems in this RibbonMenu and its submenus.
        /// </summary>
        public IEnumerable<RibbonMenuItem> Items
        {
            get
            {
                // The walk is depth-first and recursive: each item comes before the items of its
                // submenu, at any depth.
                foreach (RibbonMenuItem item in items)
                {
                    yield return item;
                    if (item.Menu != null)
                    {
                        foreach (RibbonMenuItem subItem in item.Menu.Items)
                        {
                            yield return subItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="RibbonMenuItemSize" /> used for each item in the <see cref="RibbonMenu" />.
        /// </summary>
        public RibbonMenuItemSize ItemSize
        {
            get
            {

                return itemSize;
            }

            set
            {

                itemSize = value;
            }
        }


        /// <summary>
        /// Gets or sets whether the maximum height should be used to limit
        /// the menus height.
        /// </summary>
        public bool LimitHeight
        {
            get
            {

                return limitItemHeight;
            }

            set
            {

                limitItemHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the menu scroll workaround is active.
        /// </summary>
        public bool UseScrollWorkaround
        {
            get
            {

                return useScrollWorkaround;
            }

            set
            {

                useScrollWorkaround = value;
            }
        }

        /// <summary>
        /// Gets or sets the RibbonMenuItem that is passed to each menu item created from the control properties.
        /// </summary>
        public RibbonMenuItem ItemTemplate
        {
            get
            {
                return itemTemplate;
            }

            set
            {
                itemTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum height of the RibbonMenu as a double value in pixel.
        /// </summary>
        public double? MaxHeight
        {
            get
            {
                return maxHeight;
            }

            set
            {
                maxHeight = value;
            }
        }

        #region ControlType
        /// <summary>
        /// Gets the type of the RibbonControl as seen by the client (the DOC.UX library).
        /// </summary>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.Menu; }
        }
        #endregion

        #region Events

        /// <summary>
        /// An EventHandler that is called whenever the user selects a menu item in the client menu.
        /// </summary>
        public event EventHandler<SourceEventArgs> ItemSelected;

        /// <summary>
        /// An EventHandler that triggers as the menu opens on the client.
        /// </summary>
        public event EventHandler Opening;

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change to the collection, including single adds, removals and clears, is
            // forwarded to the client right away.
            SendCollectionChangedEvent(e.Action, e.NewItems, e.OldItems, e.NewStartingIndex);
        }

        /// <summary>
        /// Added items are serialized Deep so the client can build them, including their submenus.
        /// Removed items are serialized with FullProperties only. oldItems and startIndex are
        /// omitted by the batch add.
        /// </summary>
        private void SendCollectionChangedEvent(NotifyCollectionChangedAction action, System.Collections.IList newItems, System.Collections.IList oldItems = null, int? startIndex = null)
        {
            // prepare parameters to prepare for serialization
            var parameters = new
            {
                method = "CollectionChanged",
                parameters = new
                {
                    controlType = "RibbonMenu",
                    name = this.Name,
                    tabName = this.m_container?.Name,
                    itemSize = this.ItemSize,
                },
                parameters2 = new
                {
                    action = action.ToString(),
                    index = startIndex,
                    newItems = newItems.PrepareForSerialization(RibbonControl.SerializationDepth.Deep),
                    oldItems = oldItems?.PrepareForSerialization(RibbonControl.SerializationDepth.FullProperties)

                }
            };

            m_commandSender.SendCommand(ServerCommand.RibbonControlEvent, parameters);
        }

        /// <summary>
        /// Adds a RibbonMenuItem to the RibbonMenu.
        /// </summary>
        /// <param name="item">The item to be added to the menu.</param>
        /// <remarks>
        /// Adding items to the <see cref="RibbonMenu">RibbonMenu</see> outside of the containing <see cref="RibbonTab">RibbonTab</see>'s <see cref="RibbonTab.Initialize">Initialize</see>-method will trigger a new UI rendering to correctly display to the user.
        /// Once a <see cref="RibbonMenu">RibbonMenu</see> is created on the client it is not possible to change its size afterwards.
        /// </remarks>
        public void AddItem(RibbonMenuItem item)
        {
            items.Add(item);
        }


        /// <summary>
        /// Adds a range of RibbonMenuItems to this RibbonMenu.
        /// </summary>
        /// <param name="items">The range of menu items.</param>
        /// <remarks>
        /// Adding items to the <see cref="RibbonMenu">RibbonMenu</see> outside of the containing <see cref="RibbonTab">RibbonTab</see>'s <see cref="RibbonTab.Initialize">Initialize</see>-method will trigger a new UI rendering to correctly display to the user.
        /// Once a <see cref="RibbonMenu">RibbonMenu</see> is created on the client it is not possible to change its size afterwards.
        /// </remarks>
        public void AddItems(IEnumerable<RibbonMenuItem> items)
        {
            // The handler is detached so the batch goes to the client as one Add message instead
            // of one message per item. The parameter hides the field, which is why the field is
            // written as this.items.
            this.items.CollectionChanged -= Items_CollectionChanged;
            foreach (var item in items)
            {
                this.items.Add(item);
            }
            this.items.CollectionChanged += Items_CollectionChanged;
            // The argument is enumerated a second time here, after the adds. The start index is
            // left null, so the client gets no position for this batch.
            SendCollectionChangedEvent(NotifyCollectionChangedAction.Add, items.ToList());
        }

        /// <summary>
        /// Removes an item from this RibbonMenu.
        /// </summary>
        /// <param name="item">The item to be removed.</param>
        public bool RemoveItem(RibbonMenuItem item)
        {
            return items.Remove(item);
        }

        /// <summary>
        /// Removes the range of items from this RibbonMenu.
        /// </summary>
        /// <param name="items">The range of menu items.</param>
        public void RemoveItems(IEnumerable<RibbonMenuItem> items)
        {
            foreach(var item in items)
            {
                RemoveItem(item);
            }
        }

        internal void ClearItems()
        {
            // Clearing raises a Reset action through the handler, so the client is told as well.
            items.Clear();
        }

        /// <summary>
        /// Gets the <see cref="RibbonMenuItem" /> object with the specified name containing this <see cref="RibbonMenu" /> object.
        /// </summary>
        public RibbonMenuItem this[string itemName]
        {
            // Only top-level names resolve here. A name that is not present throws
            // KeyNotFoundException.
            get { return ItemsByName[itemName]; }
        }
        #endregion

        #region serialization

        /// <summary>
        /// Serializes this RibbonMenu for transfer to the UI client.
        /// </summary>
        /// <param name="expando">The object the result properties will be written to.</param>
        /// <param name="fetchType">The type of control serialization that should be prepared.</param>
        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.itemSize = itemSize;

            // The client receives only a flag, true when SizeCalculation is Auto and false for any
            // other value.
            expando.autoSize = this.SizeCalculation == RibbonMenuSizeCalculation.Auto;

            expando.limitHeight = limitItemHeight;
            expando.useScrollWorkaround = useScrollWorkaround;
            // maxHeight is written only when set. Otherwise the serialized object has no maxHeight
            // member at all, rather than a null one.
            if (maxHeight != null)
            {
                expando.maxHeight = maxHeight;
            }

            // Each item is serialized at the same depth as the menu.
            expando.items = items.Select(itm => itm.PrepareForSerialization(fetchType)).ToArray();
        }

        private void SetCustomProperties(Dictionary<string, object> controlProperties)
        {
            if (controlProperties.ContainsKey("sizeCalculation"))
            {
                // Parsing ignores case. A value that matches no RibbonMenuSizeCalculation member
                // throws ArgumentException. A value that is not a string throws
                // InvalidCastException.
                this.SizeCalculation = (RibbonMenuSizeCalculation)Enum.Parse(typeof(RibbonMenuSizeCalculation), (string)controlProperties["sizeCalculation"], true);
            }

            this.LimitHeight = controlProperties.GetValue<bool>("limitHeight");

            if (controlProperties.ContainsKey("itemSize"))
            {
                this.itemSize = ((string)controlProperties["itemSize"]).ToEnumValue<RibbonMenuItemSize>(false);
            }

            if (controlProperties.ContainsKey("maxHeight"))
            {
                maxHeight = controlProperties.GetValue<double>("maxHeight");
            }

            useScrollWorkaround = controlProperties.GetValue<bool>("useScrollWorkaround");

            if (controlProperties.ContainsKey("items"))
            {
                // The items property must be an object array whose elements are dictionaries;
                // anything else throws InvalidCastException.
                var itemsRaw = ((object[])controlProperties["items"]).Cast<Dictionary<string, object>>();
                // Every item built from the properties gets the same template. It is taken from
                // the field, which the constructor sets before calling this method.
                items = new ObservableCollection<RibbonMenuItem>(itemsRaw.Select(c => new RibbonMenuItem(c, m_commandSender, m_container, itemTemplate)));
            }
            else
            {
                // Without an items key the menu starts empty, with a fresh collection.
                items = new ObservableCollection<RibbonMenuItem>();
            }
        }
        #endregion serialization

        #region event handling

        public void HandleMenuEvent(RibbonMenuEventType type, RibbonMenuEventInfo info)
        {
            switch(type)
            {
                case RibbonMenuEventType.ItemSelect:
                    ProcessItemSelection(info);
                    break;
                case RibbonMenuEventType.Opening:
                    OnOpening();
                    break;
                // Any other event type is ignored.
                default:
                    break;
            }
        }

        [Obfuscation(Exclude = true)]
        public class RibbonMenuEventInfo
        {
            public string tabName { get; set; }
            public string menuName { get; set; }
            public string menuItemName { get; set; }
            public string parameter { get; set; }
            public object tag { get; set; }
        }

        private void ProcessItemSelection(RibbonMenuEventInfo inf)
        {
            RibbonMenuItem item = null;
            if (!string.IsNullOrEmpty(inf.menuItemName))
            {
                // The search includes submenu items. When names repeat, the first item in
                // depth-first order wins.
                item = this.Items.FirstOrDefault(itm => itm.Name == inf.menuItemName);
                if (item == null)
                {
                    // A selection that names an item not found in this menu is dropped, and no
                    // event is raised. A selection without an item name still raises ItemSelected,
                    // with a null item.
                    return;
                }
              
            }


            // The menu's ItemSelected handlers run before the item's own notification.
            OnItemSelected(inf.tag, inf.parameter, item);
            if (item != null)
            {
                item.NotifySelected(inf.tag);
            }
        }

        /// <summary>
        /// Called on the server when the <see cref="ItemSelected"/> event is raised.
        /// </summary>
        /// <param name="tag">The tag of the menu item that was selected.</param>
        /// <param name="parameter">The parameter of the menu item being selected.</param>
        /// <param name="item">The menu item that was selected.</param>
        /// <remarks>
        /// When deriving, this is the preferred method of extending the <see cref="RibbonMenu">RibbonMenu</see> class instead of handling the <see cref="ItemSelected"/> event.
        /// </remarks>
        protected virtual void OnItemSelected(object tag, string parameter, RibbonMenuItem item)
            {
                if (this.ItemSelected != null)
                {
                    // Arguments are built only when at least one handler is attached.
                    var ea = new SourceEventArgs(tag, item, parameter);
                    this.ItemSelected(this, ea);
                }
            }


        /// <summary>
        /// Called on the server if the <see cref="Opening" /> event is raised.
        /// </summary>
        protected virtual void OnOpening()
        {
            if (this.Opening != null)
            {
                this.Opening(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
