/*
 * Models one ribbon menu entry, built either from a dictionary of settings or from a name and
 * text, holding its text, images, check state, border flags and an optional submenu. Initialize
 * reads the dictionary keys, turns image settings into either a ready data URL or an image name
 * plus kind, and builds a nested RibbonMenu that gets this item as its parent. Setting IsChecked,
 * OverlayColor, or SmallImageDataUrl on a named item pushes a RibbonMenuItemState command through
 * the shared CommandSender. PrepareForSerializationInternal copies the state onto an expando for
 * the client, recursing into the submenu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.Script.Serialization;
using static NorvoZo.ImageProvider;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    [System.Diagnostics.DebuggerDisplay("Name = \"{Name}\", item type = {ItemType}")]
	internal class RibbonMenuItem : RibbonControl
    {
        #region Fields
        private bool isChecked;
        private Color? overlayColor;
        private string smallImageDataUrl;
        private RibbonMenuItemType itemType;
        private string text;
        private string header;
        private string clear;
        private string parameter;
        private bool isCheckable;
        private RibbonMenu menu;
        private RibbonMenuItem parent;
        private RibbonMenuItemBorder border;
        private string largeImageDataUrl;
        private string smallImageResourceName;
        private ImageKind imageKind;
        private string imageName;
        #endregion


        #region Ctors/General
        /// <summary>
        /// Parent and a Small default kind are set before Initialize, which may replace the kind
        /// when the dictionary names a small or large image.
        /// </summary>
        public RibbonMenuItem(Dictionary<string, object> itemTable, CommandSender commandSender, RibbonTab container, RibbonMenuItem parent = null)
            : base(itemTable, commandSender, container)
        {
			this.Parent = parent;
			this.ImageKind = ImageKind.Small;
			Initialize(itemTable);
        }

		/// <summary>
		/// Skips Initialize, so ItemType keeps its default value, IsCheckable stays false and no
		/// submenu or image is set up.
		/// </summary>
		public RibbonMenuItem(string name, string text, CommandSender commandSender, RibbonTab container, RibbonMenuItem parent= null)
            : base(name, commandSender, container)
        {
			this.Parent = parent;
			Text = text;
			this.ImageKind = ImageKind.Small;
        }
        #endregion
        public RibbonMenuItemType ItemType
        {
            get { return itemType; }
            set 
            {
                itemType = value;
				// Name is already assigned when Initialize sets ItemType, so this assignment also
				// sends a small-image state command during construction.
				if (itemType == RibbonMenuItemType.CheckMark)
				{
					SmallImageDataUrl = "Checkmark".ToImageDataURL(ImageKind.Small);
				}
            }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public string Header
        {
            get { return header; }
            set { header = value; }
        }
        public string Clear
        {
            get { return clear; }
            private set { clear = value;}
        }
        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }
        public bool IsCheckable
        {
            get { return isCheckable; }
            set { isCheckable = value; }
        }
        public bool IsChecked
        {
            get { return isChecked; }
            // The command is sent before the field is stored; on a nameless item SendStateChange
            // throws and the old value remains.
            set { SendStateChange(RibbonMenuItemStateType.IsChecked, value); isChecked = value; }
        }

        /// <summary>
        /// ScriptIgnore keeps Menu and Parent out of the serializer's reflection, so the item to
        /// menu to item cycle through Parent is not followed; the submenu is still emitted
        /// explicitly as expando.menu.
        /// </summary>
        [ScriptIgnore]
        public RibbonMenu Menu
        {
            get { return menu; }
            set { menu = value; }
        }

        [ScriptIgnore]
        public RibbonMenuItem Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public RibbonMenuItemBorder Border
        {
            get { return border; }
            set { border = value; }
        }

        public string SmallImageDataUrl
        {
            get { return smallImageDataUrl; }
            set 
			{ 
				smallImageDataUrl = value;
				// Nameless items keep the URL locally without notifying the client.
				if (!String.IsNullOrEmpty(Name))
					SendStateChange(RibbonMenuItemStateType.SmallImageDataURL, value); 
			}
        }

        public string LargeImageDataUrl
        {
            get { return largeImageDataUrl; }
            set { largeImageDataUrl = value; }
        }

        public string SmallImageResourceName
        {
            get { return smallImageResourceName; }
            set { smallImageResourceName = value; }
        }

		public ImageKind ImageKind
		{
			get { return imageKind; }
			set { imageKind = value; }
		}

		public string ImageName
		{
			get { return imageName; }
			set { imageName = value; }
		}

        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.MenuItem; }

        }

        public Color? OverlayColor
        {
            get { return overlayColor; }
            set
            {
				// Stored first, so the value is kept even when the item is nameless or the
				// recoloring below fails.
				overlayColor = value;			

				if (String.IsNullOrEmpty(Name))
				{
					Console.WriteLine("Cannot set OverlayColor of nameless menu item.");
					return;
				}

				// With no data URL yet, the image is rendered from ImageName using the current
				// ImageKind; the field is written directly so only the recolored URL is sent.
				if (String.IsNullOrEmpty(smallImageDataUrl) && !String.IsNullOrEmpty(ImageName))
				{
					smallImageDataUrl = ImageName.ToImageDataURL(ImageKind);
				}

                try
				{
					SmallImageDataUrl = UpdateColorRectangle(smallImageDataUrl, value);
                    overlayColor = value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Cannot set property RibbonMenuItem.OverlayColor of menu item \"{0}\": {1}", Name, ex.Message);
                }
            }
        }

        public ImageRequest ImageRequestInfo
        {
            get
            {
				// Callers must check ImageName first, as PrepareForSerializationInternal does.
				if (String.IsNullOrEmpty(ImageName))
                    throw new Exception("Unnamed image.");

				return new ImageRequest { ImageName = this.ImageName, ImageKind = (int)(this.ImageKind) };
            }
        }
        #region Events

		public event EventHandler<SourceEventArgs> Selected;

		protected virtual void RaiseSelected(object parameter = null)
		{
			if (Selected != null)
			{
				// The selection parameter and this item become the event's source data; the third
				// argument is passed as null.
				SourceEventArgs e = new SourceEventArgs(parameter, this, null);
				Selected(this, e);
			}
		}

		internal void NotifySelected(object parameter)
		{
			RaiseSelected(parameter);
		}
		#endregion


		#region General Methods

		private void Initialize(Dictionary<string, object> itemTable)
        {
			// Kind used for a largeImage entry; ListType_Number items switch it to LargeMenuItem.
			ImageKind globalImageInfo = ImageKind.Large;
            string resourceName = null;
			// A missing name becomes "mnuItm_" plus 8 random characters from the container, so
			// state commands always have a name.
			Name = itemTable.GetValue<string>("name") ?? "mnuItm_" + m_container.GetRandomString(8);

			if (itemTable.ContainsKey("itemType"))
				ItemType = (RibbonMenuItemType)Enum.Parse(typeof(RibbonMenuItemType), itemTable.GetValue<string>("itemType"), true);

			if (ItemType == RibbonMenuItemType.CheckMark)
            {
                // CheckMark items are always checkable, whatever isCheckable says.
                IsCheckable = true;
            }
            else if (ItemType == RibbonMenuItemType.ListType_Number)
            {
                globalImageInfo = ImageKind.LargeMenuItem;
            }
            else
            {
                IsCheckable = itemTable.GetValue<bool>("isCheckable");
            }

            // Both strings are localized against StringResourceOrigin; absent keys leave them
            // null.
            Text = itemTable.ContainsKey("text") ? ((string)itemTable["text"]).ToLocalizedString(StringResourceOrigin) : null;
			Header = itemTable.ContainsKey("header") ? ((string)itemTable["header"]).ToLocalizedString(StringResourceOrigin) : null;
			Clear = itemTable.GetValue<string>("clear");

			if (itemTable.ContainsKey("smallImageResourceName"))
                resourceName = (string)itemTable["smallImageResourceName"];

			// A small image resource name takes the place of the checkmark icon.
			if (!String.IsNullOrEmpty(resourceName) && ItemType == RibbonMenuItemType.CheckMark)
				smallImageDataUrl = null;

			#region With ImageProvider
			// smallImage takes precedence when both image keys are present; either one together
			// with a resource name is rejected.
			if (itemTable.ContainsKey("smallImage"))
            {
                if (!String.IsNullOrEmpty(resourceName))
                    throw new Exception("Small image and small image resource name must not be defined at the same time.");

                ImageName = (string)itemTable["smallImage"];
				this.ImageKind = ImageKind.Small;
            }
            else if (itemTable.ContainsKey("largeImage"))
            {

                if (!String.IsNullOrEmpty(resourceName))
                    throw new Exception("Large image and small image resource name must not be defined at the same time.");

				ImageName = (string)itemTable["largeImage"];
				this.ImageKind = globalImageInfo;
            }

			// A name containing a dot is rendered to a data URL now and ImageName is cleared, so
			// no imageInfo is serialized; e.g. smallImage "a.png" ends with SmallImageDataUrl set
			// and ImageName "". Dotless names stay in ImageName and go out as imageInfo.
			if (!string.IsNullOrEmpty(ImageName) && this.ImageName.Contains('.'))
			{
				switch (this.ImageKind)
				{
					case ImageKind.Small:
						SmallImageDataUrl = this.ImageName.ToImageDataURL(this.ImageKind);						
						break;
					case ImageKind.Large:
					case ImageKind.LargeMenuItem:
						LargeImageDataUrl = this.ImageName.ToImageDataURL(this.ImageKind);
						break;
				}
				ImageName = "";
			}
			#endregion

			SmallImageResourceName = resourceName;
			// The field is written directly so construction does not send an IsChecked command.
			isChecked = itemTable.GetValue<bool>("isChecked");
			Parameter = itemTable.GetValue<string>("parameter");
			// Items are enabled unless isEnabled is present and false.
			m_bEnabled = itemTable.ContainsKey("isEnabled") ? (bool)itemTable["isEnabled"] : true;
			Border = FromImageStackAlignment(itemTable.GetValue<string>("border"));
			// The submenu receives this item as its parent and shares the sender and container.
			Menu = itemTable.ContainsKey("menu") ? new RibbonMenu((Dictionary<string, object>)itemTable["menu"], m_commandSender, m_container, this) : null;
		}

		protected override void PrepareForSerializationInternal(dynamic expando, RibbonControl.SerializationDepth fetchType = RibbonControl.SerializationDepth.Deep)
        {

            // A resource name excludes both data URLs; the combination fails at serialization
            // time, not when set.
            if (!string.IsNullOrEmpty(SmallImageResourceName) && ( !string.IsNullOrEmpty(SmallImageDataUrl) || !string.IsNullOrEmpty(LargeImageDataUrl) ))
            {
                throw new Exception("RibbonMenuItem.PrepareForSerializationInternal(): SmallImageResourceName image resource name must not be defined at the same time as LargeImageDataURL or SmallImageDataURL.");
            }

			expando.text = Text;
            expando.header = Header;
			expando.smallImageDataURL = SmallImageDataUrl;
			expando.largeImageDataURL = LargeImageDataUrl;
			expando.smallImageResourceName = SmallImageResourceName;
			if (!String.IsNullOrEmpty(ImageName))
				expando.imageInfo = this.ImageRequestInfo;
			expando.menu = Menu != null ? Menu.PrepareForSerialization(fetchType) : null;
			expando.isCheckable = IsCheckable;
			expando.isChecked = IsChecked;
			// Only a set overlay color is sent, wrapped as a SimpleColor under the name
			// colorBarColor.
			expando.colorBarColor = OverlayColor.HasValue ? new SimpleColor(OverlayColor.Value) : null;
			expando.border = Border;
			expando.parameter = Parameter;
			expando.itemType = ItemType;
            // The clear key is left off the output entirely when unset.
            if (Clear != null)
            {
                expando.clear = Clear;
            }
        }

        /// <summary>
        /// Splits the border string on spaces and ORs each token's flag, so "a b" yields flag a
        /// combined with flag b; null or empty input yields 0, no flags.
        /// </summary>
        private static RibbonMenuItemBorder FromImageStackAlignment(string itemTable)
        {
            RibbonMenuItemBorder result = 0;

             if (String.IsNullOrEmpty(itemTable))
                return result;

            foreach (string itm in itemTable.Split(' '))
                result |= itm.ToEnumValue<RibbonMenuItemBorder>();

            return result;
        }

        private void SendStateChange(RibbonMenuItemStateType stateType, object value)
        {
            if (String.IsNullOrEmpty(Name))
				throw new InvalidOperationException("Cannot send menu item state of unnamed menu items.");

            // A container without a name is reported with an empty menu name.
            var expando = new { name = Name, menu = m_container.Name != null ? m_container.Name : "", type = stateType, value = value};
            m_commandSender.SendCommand(ServerCommand.RibbonMenuItemState, expando);
		}
		#endregion

	}
}
