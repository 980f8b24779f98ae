/*
 * Holds a ribbon list of child controls with a fixed width and height read from the definition
 * dictionary. The children sit in an observable collection whose change notifications are
 * forwarded as CollectionChanged event commands through the command sender, so adding, replacing
 * or clearing items also notifies the receiving side. Bulk adds detach the handler and send one
 * combined command instead of one per item. Serialization writes the size and every child at the
 * requested depth.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    internal class RibbonListView : RibbonControl
    {
        private int width;
        private int height;

        #region constructors / finalizer

        public RibbonListView(Dictionary<string, object> dict, CommandSender commandSender, RibbonTab container)
            : base(dict, commandSender, container)
        {
            // Parsing runs before the handler is attached, and the collection is still empty here,
            // so construction sends no command.
            ParseDictionary(dict);
            items.CollectionChanged += Children_CollectionChanged;
        }

        #endregion

        #region properties

        readonly ObservableCollection<RibbonControl> items
            = new ObservableCollection<RibbonControl>();

        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Setting an index raises a Replace notification, forwarded with the new control, the
        /// replaced one and that index; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RibbonControl this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        #endregion

        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.ListView; }
        }

        private void ParseDictionary(Dictionary<string, object> dict)
        {
            // Width and height must be present and hold boxed int values, or the lookup throws
            // KeyNotFoundException and the unbox throws InvalidCastException (a boxed long fails,
            // for example).
            if (!dict.ContainsKey("name"))
                throw new System.ArgumentException("A scrollable ribbon control list must have a name.", "dict");
            width = (int)dict["width"];
            height = (int)dict["height"];
            if (dict.ContainsKey("items"))
                throw new System.NotImplementedException("RibbonListView.ParseDictionary(): items are not implemented yet.");
        }

        /// <summary>
        /// event handler for local <see cref="Children" /> <see cref="Collection{T}">collection</see> changes
        /// </summary>
        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Passes the notification's starting index through unchanged; adding to a list of
            // three items yields index 3.
            SendCollectionChangedCommand(e.Action, e.NewItems, e.OldItems, e.NewStartingIndex);
        }

        /// <summary>
        /// sends <see cref="ServerCommand.RibbonControlEvent" /> command
        /// </summary>
        private void SendCollectionChangedCommand(System.Collections.Specialized.NotifyCollectionChangedAction action,
            System.Collections.IList newItems, System.Collections.IList oldItems = null, int? startingIndex = null)
        {
            // New items are serialized deep and old items shallow; the source carries the fixed
            // type label, this control's name and the container's name, or null without a
            // container.
            var command = new ControlEvent<string, EventSource<string, string, string>,
                CollectionChangeData<string, int?, IEnumerable<Dictionary<string, object>>, IEnumerable<Dictionary<string, object>>>>(
                "CollectionChanged",
                new EventSource<string, string, string>(
                    "RibbonListView",
                    this.Name,
                    (m_container != null ? m_container.Name : null)),
                new CollectionChangeData<string, int?, IEnumerable<Dictionary<string, object>>, IEnumerable<Dictionary<string, object>>>(
                    action.ToString(),
                    startingIndex,
                    newItems.PrepareForSerialization(SerializationDepth.Deep),
                    oldItems != null ? oldItems.PrepareForSerialization(SerializationDepth.Shallow) : null));

            m_commandSender.SendCommand(ServerCommand.RibbonControlEvent, command);
        }

        #region collection interface

        public void AddChild(RibbonControl control)
        {
            items.Add(control);
        }

        public void AddChildren(IEnumerable<RibbonControl> collection)
        {
            // Detaching the handler avoids one command per item, so the batch goes out as a single
            // Add command without a starting index.
            items.CollectionChanged -= Children_CollectionChanged;
            foreach (var control in collection)
                items.Add(control);
            items.CollectionChanged += Children_CollectionChanged;
            SendCollectionChangedCommand(System.Collections.Specialized.NotifyCollectionChangedAction.Add, collection.ToList());
        }

        public bool RemoveChild(RibbonControl control)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            // ObservableCollection.Clear raises a Reset notification, which the handler forwards
            // like any other change.
            items.Clear();
        }

        /// <summary>
        /// Returns a copy; changing the array neither alters the list nor sends commands.
        /// </summary>
        public RibbonControl[] ChildArray
        {
            get { return items.ToArray(); }
        }

        #endregion

        /// <summary>
        /// Also a copy, so adding to this list does not add children.
        /// </summary>
        public override List<RibbonControl> Children
        {
            get { return items.ToList(); }
        }

        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.width = width;
            expando.height = height;
            expando.items = items.Select(i => i.PrepareForSerialization(fetchType)).ToArray();
        }
    }
}
