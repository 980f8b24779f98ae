using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;

namespace NorvoZo.WPF
{
	/// <summary>
	/// What the ribbon tabs and mini toolbars share: finding the sidebars they name, connecting
	/// them to the control, the item texts and tooltips from the resources, and swapping items.
	/// </summary>
	internal static class RibbonTabHelper
	{
		/// <summary>
		/// Finds an element of a type by its name in the window that holds the ribbon; null when
		/// there is none.
		/// </summary>
		internal static object FindItemOutsideRibbon(FrameworkElement ribbonItem, string name, Type type)
		{
			FrameworkElement root = Window.GetWindow(ribbonItem);
			if (root == null)
			{
				root = ribbonItem;
				while (root.Parent is FrameworkElement)
					root = (FrameworkElement)root.Parent;
			}
			object found = root.FindName(name);
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}

		/// <summary>
		/// Connects a sidebar to the control with the name; null disconnects it.
		/// </summary>
		internal static void UpdateSidebarConnection(Sidebar sidebar, string obteZoName)
		{
			if (sidebar != null)
				sidebar.ObteZo = obteZoName;
		}

		/// <summary>
		/// Sets where and how large the sidebar's dialog window opens; without a size the window
		/// sizes to its content unless resizable.
		/// </summary>
		internal static void UpdateSidebarDialogBounds(Sidebar sidebar, Point? location, Size? size, bool resizable)
		{
			if (sidebar == null)
				return;
			sidebar.DialogLocation = location;
			sidebar.DialogSize = size ?? (resizable ? new Size(300, 400) : (Size?)null);
		}

		/// <summary>
		/// A sidebar was pinned or unpinned: the pin items of the split button show which of the
		/// vertical and horizontal sidebars is pinned. sidebars: the changed one, the vertical,
		/// the horizontal; items: the header, the split button, the vertical and horizontal items.
		/// </summary>
		internal static void OnIsPinnedChangedHandler(Sidebar[] sidebars, FrameworkElement[] items)
		{
			RibbonMenuItem vertical = items.Length > 2 ? items[2] as RibbonMenuItem : null;
			RibbonMenuItem horizontal = items.Length > 3 ? items[3] as RibbonMenuItem : null;
			if (vertical != null)
				vertical.IsChecked = sidebars[1] != null && sidebars[1].IsPinned;
			if (horizontal != null)
				horizontal.IsChecked = sidebars[2] != null && sidebars[2].IsPinned;
		}

		/// <summary>
		/// Puts newItem in the place of oldItem (in its items or panel) and keeps it in the
		/// dictionary under oldItem's name.
		/// </summary>
		internal static void ReplaceItem(FrameworkElement oldItem, Dictionary<string, FrameworkElement> dictionary, FrameworkElement newItem)
		{
			if (oldItem == null || newItem == null || oldItem == newItem)
				return;
			DependencyObject parent = oldItem.Parent ?? VisualTreeHelper.GetParent(oldItem);
			IList children = parent is ItemsControl ? (IList)((ItemsControl)parent).Items : parent is Panel ? ((Panel)parent).Children : null;
			if (children != null)
			{
				int index = children.IndexOf(oldItem);
				children.Remove(oldItem);
				if (newItem.Parent is ItemsControl)
					((ItemsControl)newItem.Parent).Items.Remove(newItem);
				children.Insert(Math.Max(0, index), newItem);
			}
			dictionary[oldItem.Name] = newItem;
		}

		/// <summary>
		/// The label, key tip and tooltip of an item from the resources, by its name.
		/// </summary>
		internal static void SetItemTexts(FrameworkElement item)
		{
			if (item == null || string.IsNullOrEmpty(item.Name))
				return;
			CultureInfo culture = CultureInfo.CurrentUICulture;
			string label = ResourceLoader.GetMetadata(item.Name, ResourceKind.Text, culture);
			string title = ResourceLoader.GetMetadata(item.Name, ResourceKind.ToolTipTitle, culture);
			string description = ResourceLoader.GetMetadata(item.Name, ResourceKind.ToolTipDescription, culture);
			string keyTip = ResourceLoader.GetMetadata(item.Name, ResourceKind.KeyTip, culture);
			if (item is RibbonMenuItem)
				((RibbonMenuItem)item).Header = label;
			if (item is RibbonGroup)
				((RibbonGroup)item).Header = label;
			if (item is RibbonButton) { ((RibbonButton)item).Label = label; ((RibbonButton)item).ToolTipTitle = title; ((RibbonButton)item).ToolTipDescription = description; ((RibbonButton)item).KeyTip = keyTip; }
			if (item is RibbonToggleButton) { ((RibbonToggleButton)item).Label = label; ((RibbonToggleButton)item).ToolTipTitle = title; ((RibbonToggleButton)item).ToolTipDescription = description; ((RibbonToggleButton)item).KeyTip = keyTip; }
			if (item is RibbonMenuButton) { ((RibbonMenuButton)item).Label = label; ((RibbonMenuButton)item).ToolTipTitle = title; ((RibbonMenuButton)item).ToolTipDescription = description; ((RibbonMenuButton)item).KeyTip = keyTip; }
			if (item is RibbonCheckBox) { ((RibbonCheckBox)item).Label = label; ((RibbonCheckBox)item).ToolTipTitle = title; ((RibbonCheckBox)item).ToolTipDescription = description; }
			if (item is RibbonComboBox) ((RibbonComboBox)item).Label = label;
		}

		/// <summary>
		/// The texts of every named item in the tab's groups.
		/// </summary>
		internal static void SetRibbonGroupsItemsText(FrameworkElement tab)
		{
			foreach (object child in LogicalTreeHelper.GetChildren(tab))
			{
				FrameworkElement element = child as FrameworkElement;
				if (element != null)
				{
					SetItemTexts(element);
					SetRibbonGroupsItemsText(element);
				}
			}
		}

		/// <summary>
		/// Each line width item shows its width (the Tag, in twips) in points.
		/// </summary>
		internal static void SetLineWidthDropDown_ItemsDesign(ItemsControl menu)
		{
			foreach (object o in menu.Items)
			{
				RibbonMenuItem item = o as RibbonMenuItem;
				int width;
				if (item != null && int.TryParse(item.Tag as string, out width))
					item.Header = (width / 20.0).ToString("0.##", CultureInfo.CurrentUICulture) + " pt";
			}
		}

		/// <summary>
		/// The tooltips of the named items of a mini toolbar, from the resources.
		/// </summary>
		internal static void SetMiniToolbarToolTips(Panel grid)
		{
			foreach (object child in LogicalTreeHelper.GetChildren(grid))
			{
				FrameworkElement element = child as FrameworkElement;
				if (element == null)
					continue;
				if (!string.IsNullOrEmpty(element.Name))
				{
					string title = ResourceLoader.GetMetadata(element.Name, ResourceKind.ToolTipTitle, CultureInfo.CurrentUICulture);
					if (!string.IsNullOrEmpty(title))
						element.ToolTip = title;
				}
				if (element is Panel)
					SetMiniToolbarToolTips((Panel)element);
				else if (element is ContentControl && ((ContentControl)element).Content is Panel)
					SetMiniToolbarToolTips((Panel)((ContentControl)element).Content);
			}
		}

		/// <summary>
		/// Selects the gallery item of the color; a null color selects none.
		/// </summary>
		internal static void UpdateSelectedColor(MiniToolbar toolbar, RibbonGallery gallery, Color? color)
		{
			if (gallery == null)
				return;
			object selected = null;
			foreach (object category in gallery.Items)
				if (category is ItemsControl)
					foreach (object o in ((ItemsControl)category).Items)
					{
						Color? c = ColorOf(o);
						if (color.HasValue && c.HasValue && c.Value.R == color.Value.R && c.Value.G == color.Value.G && c.Value.B == color.Value.B)
							selected = o;
					}
			gallery.SelectedItem = selected;
		}

		private static Color? ColorOf(object item)
		{
			RibbonGalleryItem galleryItem = item as RibbonGalleryItem;
			object value = galleryItem != null ? galleryItem.Content ?? galleryItem.Tag : item;
			if (value is Color)
				return (Color)value;
			if (value is SolidColorBrush)
				return ((SolidColorBrush)value).Color;
			try
			{
				return value is string ? (Color?)System.Windows.Media.ColorConverter.ConvertFromString((string)value) : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}
