/*
 * Links a ribbon tab's form-field property controls to the form field the tab holds as current,
 * filling the controls when a field is shown and writing user changes back to that field. The
 * property setters hook event handlers onto the controls the tab supplies, then ShowDateField,
 * ShowTextField or ShowSelectionField load the controls from a field. Handlers then push edits
 * back: drop-down items are added, renamed, removed and reordered, the empty width is converted
 * through TwipsConverter, a date format is picked and a field's value is cleared. Edit start and
 * end share state through the capture fields, and all controls, with TitleLabel before
 * DescriptionLabel, must be assigned before any Show method runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using NorvoZo;
using NorvoZo.WPF;

namespace App.Automation
{
	internal class FormFieldsRibbonManager
	{
		private RibbonFormFieldsTab finstTab;
		private RibbonGroup grpProperties;
		private RibbonButton btnAddDropDownItem;
		private RibbonButton btnRemoveDropDownItem;
		private TextBox nudEmptyWidth;
		private Label lblEmptyWidth;
		private Label lblEmptyWidthMeasuringUnit;
		private EditableListBox edListDropDownItems;
		private RibbonButton btnMoveDropDownItemUp;
		private RibbonButton btnMoveDropDownItemDown;
		private RibbonButton btnClearFormField;
		/// <summary>
		/// Selection field captured by ShowSelectionField from its previousField argument;
		/// canCommit uses it once for a mouse-click commit and then clears it.
		/// </summary>
		private SelectionFormField ckfSelectionField;
		/// <summary>
		/// Date field the gallery writes to; it stays null while ShowDateField fills the gallery,
		/// so that filling writes no format.
		/// </summary>
		private DateFormField ckfDate;
		private RibbonGalleryCategory galleryDateFormatsCategory;
		private RibbonGallery galleryDateFormats;
		/// <summary>
		/// Sentinel gallery entry for "no explicit format", matched by reference in
		/// galleryDateFormats_SelectionChanged.
		/// </summary>
		private FormFieldsRibbonManager.DateFormatItem defaultDateFormatName;
		/// <summary>
		/// Set by every list selection change and reset after each mouse-up, so a click that only
		/// selected an item does not also add a new one.
		/// </summary>
		private bool supressAddNewItem;
		/// <summary>
		/// Item text and trigger recorded when an edit starts, used by canCommit to restore the
		/// text or decide whether the item is kept.
		/// </summary>
		private string captureOldItemValue = "";
		private EditableListBox.EventTrigger captureEventTrigger = EditableListBox.EventTrigger.Other;
		/// <summary>
		/// Unit, decimal places and multiplier for converting the width text box to and from twips;
		/// ValueBox sets them from the region and RefreshLabelContent from the tab.
		/// </summary>
		private MeasuringUnit captMeasuringUnit = MeasuringUnit.Millimeter;
		private int decimalPlaces = 1;
		private double multiplier = 1.0;

		internal FormFieldsRibbonManager(RibbonFormFieldsTab tab)
		{
			this.finstTab = tab;
		}

		internal RibbonGroup Group
		{
			get
			{
				return this.grpProperties;
			}
			set
			{
				this.grpProperties = value;
			}
		}

		internal RibbonButton AddButton
		{
			get
			{
				return this.btnAddDropDownItem;
			}
			// Detaches the handler from the previous button before attaching it to the new one, so
			// reassigning the property never leaves two buttons wired or one wired twice; the
			// other control setters follow the same pattern.
			set
			{
				if (this.btnAddDropDownItem != null)
				{
					this.btnAddDropDownItem.Click -= new RoutedEventHandler(this.btnAddDropDownItem_Click);
				}
				this.btnAddDropDownItem = value;
				if (this.btnAddDropDownItem != null)
				{
					this.btnAddDropDownItem.Click += new RoutedEventHandler(this.btnAddDropDownItem_Click);
				}
			}
		}

		internal RibbonButton DeleteButton
		{
			get
			{
				return this.btnRemoveDropDownItem;
			}
			set
			{
				if (this.btnRemoveDropDownItem != null)
				{
					this.btnRemoveDropDownItem.Click -= new RoutedEventHandler(this.btnRemoveDropDownItem_Click);
				}
				this.btnRemoveDropDownItem = value;
				if (this.btnRemoveDropDownItem != null)
				{
					this.btnRemoveDropDownItem.Click += new RoutedEventHandler(this.btnRemoveDropDownItem_Click);
				}
			}
		}

		internal TextBox ValueBox
		{
			get
			{
				return this.nudEmptyWidth;
			}
			set
			{
				if (this.nudEmptyWidth != null)
				{
					this.nudEmptyWidth.KeyDown -= new KeyEventHandler(this.nudEmptyWidth_KeyDown);
					this.nudEmptyWidth.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.nudEmptyWidth_LostKeyboardFocus);
				}
				this.nudEmptyWidth = value;
				if (this.nudEmptyWidth != null)
				{
					// Region defaults: metric gives millimetres, 1 decimal place and multiplier 1;
					// otherwise inches, 3 decimal places and multiplier 100.
					this.captMeasuringUnit = (RegionInfo.CurrentRegion.IsMetric ? MeasuringUnit.Millimeter : MeasuringUnit.Inch);
					this.decimalPlaces = (RegionInfo.CurrentRegion.IsMetric ? 1 : 3);
					this.multiplier = (double)((RegionInfo.CurrentRegion.IsMetric ? 1 : 100));
					this.nudEmptyWidth.KeyDown += new KeyEventHandler(this.nudEmptyWidth_KeyDown);
					this.nudEmptyWidth.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.nudEmptyWidth_LostKeyboardFocus);
				}
			}
		}

		internal Label TitleLabel
		{
			get
			{
				return this.lblEmptyWidth;
			}
			set
			{
				this.lblEmptyWidth = value;
			}
		}

		internal Label DescriptionLabel
		{
			get
			{
				return this.lblEmptyWidthMeasuringUnit;
			}
			set
			{
				this.lblEmptyWidthMeasuringUnit = value;
				if (this.lblEmptyWidthMeasuringUnit != null)
				{
					// Builds the resource key from TitleLabel's name, so TitleLabel must be set
					// first and its name must contain an underscore; for example a name
					// "lbl_Width" gives "LABEL_Width", then "LABEL_WidthMetric" or
					// "LABEL_WidthNonMetric".
					string value2 = "LABEL" + this.lblEmptyWidth.Name.Substring(this.lblEmptyWidth.Name.IndexOf("_"));
					this.lblEmptyWidthMeasuringUnit.Content = (RegionInfo.CurrentRegion.IsMetric ? this.finstTab.resources.GetString(value2 + "Metric") : this.finstTab.resources.GetString(value2 + "NonMetric"));
				}
			}
		}

		internal EditableListBox ItemList
		{
			get
			{
				return this.edListDropDownItems;
			}
			set
			{
				if (this.edListDropDownItems != null)
				{
					this.edListDropDownItems.PreviewKeyDown -= new KeyEventHandler(this.edListDropDownItems_KeyDown);
					this.edListDropDownItems.SelectionChanged -= new SelectionChangedEventHandler(this.lstDropDownItems_SelectionChanged);
					this.edListDropDownItems.EditItemTextBoxActivated -= new EditableListBox.EditItemHandler(this.OnEditItemActivated);
					this.edListDropDownItems.EditItemTextBoxDeactivated -= new EditableListBox.EditItemHandler(this.OnEditItemDeactivated);
				}
				this.edListDropDownItems = value;
				if (this.edListDropDownItems != null)
				{
					this.edListDropDownItems.KeyDown += new KeyEventHandler(this.edListDropDownItems_KeyDown);
					this.edListDropDownItems.SelectionChanged += new SelectionChangedEventHandler(this.lstDropDownItems_SelectionChanged);
					this.edListDropDownItems.EditItemTextBoxActivated += new EditableListBox.EditItemHandler(this.OnEditItemActivated);
					this.edListDropDownItems.EditItemTextBoxDeactivated += new EditableListBox.EditItemHandler(this.OnEditItemDeactivated);
					this.edListDropDownItems.MouseLeftButtonUp += new MouseButtonEventHandler(this.edListDropDownItems_MouseLeftButtonUp);
				}
			}
		}

		internal RibbonButton MoveUpButton
		{
			get
			{
				return this.btnMoveDropDownItemUp;
			}
			set
			{
				if (this.btnMoveDropDownItemUp != null)
				{
					this.btnMoveDropDownItemUp.Click -= new RoutedEventHandler(this.btnMoveDropDownItemUp_Click);
				}
				this.btnMoveDropDownItemUp = value;
				if (this.btnMoveDropDownItemUp != null)
				{
					this.btnMoveDropDownItemUp.Click += new RoutedEventHandler(this.btnMoveDropDownItemUp_Click);
				}
			}
		}

		internal RibbonButton MoveDownButton
		{
			get
			{
				return this.btnMoveDropDownItemDown;
			}
			set
			{
				if (this.btnMoveDropDownItemDown != null)
				{
					this.btnMoveDropDownItemDown.Click -= new RoutedEventHandler(this.btnMoveDropDownItemDown_Click);
				}
				this.btnMoveDropDownItemDown = value;
				if (this.btnMoveDropDownItemDown != null)
				{
					this.btnMoveDropDownItemDown.Click += new RoutedEventHandler(this.btnMoveDropDownItemDown_Click);
				}
			}
		}

		internal RibbonButton ClearButton
		{
			get
			{
				return this.btnClearFormField;
			}
			set
			{
				if (this.btnClearFormField != null)
				{
					this.btnClearFormField.Click -= new RoutedEventHandler(this.btnClearFormField_Click);
				}
				this.btnClearFormField = value;
				if (this.btnClearFormField != null)
				{
					this.btnClearFormField.Click += new RoutedEventHandler(this.btnClearFormField_Click);
				}
			}
		}

		internal RibbonGalleryCategory DateFormatCategory
		{
			get
			{
				return this.galleryDateFormatsCategory;
			}
			set
			{
				this.galleryDateFormatsCategory = value;
			}
		}

		internal RibbonGallery DateFormatGallery
		{
			get
			{
				return this.galleryDateFormats;
			}
			set
			{
				if (this.galleryDateFormats != null)
				{
					this.galleryDateFormats.SelectionChanged -= new RoutedPropertyChangedEventHandler<object>(this.galleryDateFormats_SelectionChanged);
				}
				this.galleryDateFormats = value;
				if (this.galleryDateFormats != null)
				{
					// The sentinel's text is the localized default-format label, shown in the
					// gallery through DateFormatItem.ToString.
					this.defaultDateFormatName = new FormFieldsRibbonManager.DateFormatItem(this.finstTab.resources.GetString("LABEL_DefaultDateFormat"));
					this.galleryDateFormats.SelectionChanged += new RoutedPropertyChangedEventHandler<object>(this.galleryDateFormats_SelectionChanged);
				}
			}
		}

		/// <summary>
		/// Writes the chosen format to the shown date field: the sentinel stores an empty format
		/// and any other entry stores its string.
		/// </summary>
		private void galleryDateFormats_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (this.ckfDate != null)
			{
				this.ckfDate.DateFormat = ((this.galleryDateFormats.SelectedItem == this.defaultDateFormatName) ? "" : this.galleryDateFormats.SelectedItem.ToString());
			}
		}

		/// <summary>
		/// Posting Focus at ContextIdle runs it after the ribbon has finished handling the click,
		/// so keyboard focus ends up back in the list holding the new item.
		/// </summary>
		private void btnAddDropDownItem_Click(object sender, RoutedEventArgs e)
		{
			this.edListDropDownItems.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate()
			{
				this.edListDropDownItems.Focus();
			}));
			this.btnAddDropDownItem_Click();
		}

		private void btnRemoveDropDownItem_Click(object sender, RoutedEventArgs e)
		{
			this.btnRemoveDropDownItem_Click();
		}

		/// <summary>
		/// Leaving the width box, or pressing Return in it, commits the typed width through
		/// nudEmptyWidth_ValueChanged with no offset.
		/// </summary>
		private void nudEmptyWidth_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			this.nudEmptyWidth_ValueChanged(0.0);
		}

		private void nudEmptyWidth_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.finstTab.documentViewer != null && (e.Key == Key.Return || e.Key == Key.Return))
			{
				this.nudEmptyWidth_ValueChanged(0.0);
			}
		}

		/// <summary>
		/// F2 on a single selected item starts editing it; Ctrl+Shift+N adds an item while the list
		/// is enabled, Ctrl+D removes while the delete button is enabled, and Delete without Ctrl
		/// removes the selection.
		/// </summary>
		private void edListDropDownItems_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && this.edListDropDownItems.SelectedItems.Count == 1)
			{
				(this.edListDropDownItems.SelectedItems[0] as EditableListItem).BeginEdit(EditableListBox.EventTrigger.F2Key);
				return;
			}
			if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
			{
				if (this.edListDropDownItems.IsEnabled && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && e.Key == Key.N)
				{
					this.btnAddDropDownItem_Click();
					return;
				}
				if (this.DeleteButton.IsEnabled && e.Key == Key.D)
				{
					this.btnRemoveDropDownItem_Click();
					return;
				}
			}
			else if (e.Key == Key.Delete)
			{
				this.btnRemoveDropDownItem_Click();
			}
		}

		/// <summary>
		/// Every ribbon button is disabled while an item's text box is open, so no move, remove or
		/// clear can change the list during an edit.
		/// </summary>
		internal void OnEditItemActivated(object sender, EditableListBox.EditItemEventArgs e)
		{
			this.captureEventTrigger = e.Trigger;
			this.captureOldItemValue = e.Item.ItemText;
			this.updateScrollAndButtons(false);
		}

		/// <summary>
		/// When canCommit refuses, a returned item is kept and reselected; with no item the edited
		/// entry, such as a new blank one, is dropped and the last remaining item is selected. A
		/// true result (Enter on an edit started with trigger Other) leaves the new item it started
		/// in edit mode.
		/// </summary>
		internal void OnEditItemDeactivated(object sender, EditableListBox.EditItemEventArgs e)
		{
			EditableListItem item;
			if (!this.canCommit(e, out item))
			{
				if (item != null)
				{
					this.edListDropDownItems.SelectedItem = item;
					this.edListDropDownItems.ScrollIntoView(item);
				}
				else
				{
					this.edListDropDownItems.Items.Remove(e.Item);
					if (this.edListDropDownItems.Items.Count > 0)
					{
						item = (this.edListDropDownItems.Items[this.edListDropDownItems.Items.Count - 1] as EditableListItem);
						this.edListDropDownItems.SelectedItem = item;
						this.edListDropDownItems.ScrollIntoView(item);
					}
				}
				this.updateScrollAndButtons(true);
			}
		}

		/// <summary>
		/// A mouse-up whose source is the list's ScrollViewer means the empty area was clicked;
		/// that adds a new item unless the press had just changed the selection.
		/// </summary>
		private void edListDropDownItems_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!this.supressAddNewItem && e.OriginalSource is ScrollViewer)
			{
				foreach (object obj in this.ItemList.Items)
				{
					((EditableListItem)obj).WasClicked = false;
				}
				this.btnAddDropDownItem_Click();
			}
			this.supressAddNewItem = false;
		}

		/// <summary>
		/// Marks this selection change so the following mouse-up does not add an item, and
		/// refreshes button states for the new selection.
		/// </summary>
		private void lstDropDownItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			foreach (object obj in e.RemovedItems)
			{
				((EditableListItem)obj).WasClicked = false;
			}
			this.updateScrollAndButtons(true);
			this.supressAddNewItem = true;
		}

		private void btnMoveDropDownItemUp_Click(object sender, RoutedEventArgs e)
		{
			this.btnMoveDropDownItemUpDown_Click(-1);
		}

		private void btnMoveDropDownItemDown_Click(object sender, RoutedEventArgs e)
		{
			this.btnMoveDropDownItemUpDown_Click(1);
		}

		/// <summary>
		/// Clears the value of the current field by type: a selection field gets index -1, a text
		/// field an empty string and a date field a null date.
		/// </summary>
		private void btnClearFormField_Click(object sender, RoutedEventArgs e)
		{
			if (this.finstTab.documentViewer != null)
			{
				FormField formField = this.finstTab.currentFormField;
				SelectionFormField selectionFormField = formField as SelectionFormField;
				if (selectionFormField != null)
				{
					selectionFormField.SelectedIndex = -1;
					return;
				}
				TextFormField textFormField = formField as TextFormField;
				if (textFormField != null)
				{
					textFormField.Text = "";
					return;
				}
				DateFormField dateFormField = formField as DateFormField;
				if (dateFormField != null)
				{
					dateFormField.Date = null;
				}
			}
		}

		/// <summary>
		/// Takes unit, precision and multiplier from the tab; state 0 picks the label by region, 1
		/// metric, 2 non-metric, 3 the centimetre text, and any other state leaves the label as it
		/// is.
		/// </summary>
		internal void RefreshLabelContent()
		{
			if (this.lblEmptyWidthMeasuringUnit != null)
			{
				this.captMeasuringUnit = this.finstTab.measuringUnit;
				this.decimalPlaces = this.finstTab.decimalPlaces;
				this.multiplier = this.finstTab.multiplier;
				string value = "LABEL" + this.lblEmptyWidth.Name.Substring(this.lblEmptyWidth.Name.IndexOf("_"));
				switch (this.finstTab.measuringUnitState)
				{
				case 0:
					this.lblEmptyWidthMeasuringUnit.Content = (RegionInfo.CurrentRegion.IsMetric ? this.finstTab.resources.GetString(value + "Metric") : this.finstTab.resources.GetString(value + "NonMetric"));
					return;
				case 1:
					this.lblEmptyWidthMeasuringUnit.Content = this.finstTab.resources.GetString(value + "Metric");
					return;
				case 2:
					this.lblEmptyWidthMeasuringUnit.Content = this.finstTab.resources.GetString(value + "NonMetric");
					return;
				case 3:
					this.lblEmptyWidthMeasuringUnit.Content = this.finstTab.resources.GetString(value + "MetricCentimeter");
					return;
				default:
					return;
				}
			}
		}

		/// <summary>
		/// The group is shown only when there is a field, a viewer exists, and the viewer is not
		/// both in ReadOnly edit mode and read-only by document permissions; the Show methods all
		/// use this same test.
		/// </summary>
		internal void ShowDateField(DateFormField field)
		{
			this.ckfSelectionField = null;
			this.ckfDate = null;
			if (field != null && this.finstTab.documentViewer != null && !(this.finstTab.documentViewer.EditMode == EditMode.ReadOnly && this.finstTab.documentViewer.DocumentPermissions.ReadOnly))
			{
				this.grpProperties.Visibility = Visibility.Visible;
				// Passing NaN supplies no new width, so keepTextBoxInSync only fills the text box
				// from the field's stored EmptyWidth.
				this.keepTextBoxInSync(field, double.NaN);
				// The gallery lists the sentinel first and then the field's supported formats; an
				// empty DateFormat selects the sentinel.
				List<object> list = new List<object>();
				list.Add(this.defaultDateFormatName);
				list.AddRange(field.SupportedDateFormats);
				this.galleryDateFormatsCategory.ItemsSource = list;
				if (string.IsNullOrEmpty(field.DateFormat))
				{
					this.galleryDateFormats.SelectedItem = this.defaultDateFormatName;
				}
				else
				{
					this.galleryDateFormats.SelectedItem = field.DateFormat;
				}
			}
			else
			{
				this.grpProperties.Visibility = Visibility.Collapsed;
			}
			// Assigned only after the gallery selection is set, so the SelectionChanged raised
			// while loading does not write back to the field.
			this.ckfDate = field;
		}

		internal void ShowTextField(TextFormField field)
		{
			this.ckfSelectionField = null;
			this.ckfDate = null;
			if (field != null && this.finstTab.documentViewer != null && !(this.finstTab.documentViewer.EditMode == EditMode.ReadOnly && this.finstTab.documentViewer.DocumentPermissions.ReadOnly))
			{
				this.grpProperties.Visibility = Visibility.Visible;
				this.keepTextBoxInSync(field, double.NaN);
				return;
			}
			this.grpProperties.Visibility = Visibility.Collapsed;
		}

		internal void ShowSelectionField(SelectionFormField field, int selectedIndex, TextField previousField)
		{
			// Records the previously shown field so an edit still open when the user clicks away
			// commits to that field rather than the newly current one.
			this.ckfSelectionField = (previousField as SelectionFormField);
			this.ckfDate = null;
			if (field != null && this.finstTab.documentViewer != null && !(this.finstTab.documentViewer.EditMode == EditMode.ReadOnly && this.finstTab.documentViewer.DocumentPermissions.ReadOnly))
			{
				this.grpProperties.Visibility = Visibility.Visible;
				this.keepTextBoxInSync(field, double.NaN);
				// The list is rebuilt from the field's items, skipping null or empty strings, so
				// list indexes can differ from the field's array when it holds blanks.
				this.edListDropDownItems.Items.Clear();
				if (field.Items != null)
				{
					foreach (string text in field.Items)
					{
						if (!string.IsNullOrEmpty(text))
						{
							this.edListDropDownItems.Items.Add(new EditableListItem(text, this.edListDropDownItems));
						}
					}
					// With no selected index, the item whose text equals the field's Text is
					// selected; otherwise the given index is selected if the list is not empty.
					if (selectedIndex == -1)
					{
						if (!string.IsNullOrEmpty(field.Text))
						{
							foreach (EditableListItem item in this.edListDropDownItems.Items)
							{
								if (item.ItemText == field.Text)
								{
									this.edListDropDownItems.SelectedItem = item;
									this.edListDropDownItems.ScrollIntoView(item);
									break;
								}
							}
						}
					}
					else if (this.edListDropDownItems.Items.Count > 0)
					{
						this.edListDropDownItems.SelectedIndex = selectedIndex;
						this.edListDropDownItems.ScrollIntoView(this.edListDropDownItems.SelectedItem);
					}
				}
				this.btnRemoveDropDownItem.IsEnabled = (this.edListDropDownItems.SelectedItems.Count > 0);
				return;
			}
			this.grpProperties.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Appends a blank item at the end and opens it for editing with trigger Code; canCommit
		/// later drops it if it is left blank or duplicated.
		/// </summary>
		private void btnAddDropDownItem_Click()
		{
			if (this.finstTab.documentViewer != null)
			{
				this.edListDropDownItems.Focus();
				EditableListItem item = new EditableListItem("", this.edListDropDownItems);
				this.edListDropDownItems.Items.Insert(this.edListDropDownItems.Items.Count, item);
				this.edListDropDownItems.ScrollIntoView(item);
				item.BeginEdit(EditableListBox.EventTrigger.Code);
			}
		}

		/// <summary>
		/// Copies the text of each unselected item, in order, into a new array that replaces the
		/// field's items, then reloads the list.
		/// </summary>
		private void btnRemoveDropDownItem_Click()
		{
			if (this.finstTab.documentViewer != null && this.edListDropDownItems.SelectedItems.Count > 0)
			{
				string[] array = new string[this.edListDropDownItems.Items.Count - this.edListDropDownItems.SelectedItems.Count];
				int num = 0;
				for (int i = 0; i < this.edListDropDownItems.Items.Count; i++)
				{
					bool flag = true;
					for (int j = 0; j < this.edListDropDownItems.SelectedItems.Count; j++)
					{
						if (this.edListDropDownItems.SelectedItems[j] == this.edListDropDownItems.Items[i])
						{
							flag = false;
							break;
						}
					}
					if (flag)
					{
						array[num] = (this.edListDropDownItems.Items[i] as EditableListItem).ItemText;
						num++;
					}
				}
				SelectionFormField selectionFormField = this.finstTab.currentFormField as SelectionFormField;
				selectionFormField.Items = array;
				if (this.finstTab.documentViewer.IsFormFieldValidationEnabled)
				{
					this.finstTab.documentViewer.InternalApp.FormFieldValidator.Validate(selectionFormField);
				}
				// The new selection is the old SelectedIndex clamped to the shortened list; for
				// example removing C from A, B, C gives min(2, 1) = 1, selecting B, and an empty
				// result passes -1.
				int selectedIndex = -1;
				if (array.Length != 0)
				{
					selectedIndex = Math.Min(this.edListDropDownItems.SelectedIndex, array.Length - 1);
				}
				this.ShowSelectionField(selectionFormField, selectedIndex, null);
			}
		}

		/// <summary>
		/// Parses the box text with the current culture and converts it to twips times the
		/// multiplier; text that is empty or fails to parse passes -1, which keepTextBoxInSync
		/// ignores before rewriting the box from the stored width.
		/// </summary>
		private void nudEmptyWidth_ValueChanged(double offset)
		{
			if (this.finstTab.documentViewer != null)
			{
				FormField formField = this.finstTab.currentFormField;
				if (formField != null)
				{
					decimal num = decimal.MinusOne;
					double value;
					if (!string.IsNullOrEmpty(this.nudEmptyWidth.Text) && decimal.TryParse(this.nudEmptyWidth.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out num))
					{
						value = TwipsConverter.DotNet2Tw((double)num + offset, this.captMeasuringUnit) * this.multiplier;
					}
					else
					{
						value = -1.0;
					}
					this.keepTextBoxInSync(formField, value);
				}
			}
		}

		/// <summary>
		/// Only a positive width that differs from the field's current EmptyWidth is stored; for
		/// selection and text fields it is capped at the tab's maxEmptyWidth, where 0 means no cap,
		/// and date fields are not capped.
		/// </summary>
		private void keepTextBoxInSync(FormField field, double width)
		{
			int num = (int)width;
			if (field is SelectionFormField)
			{
				SelectionFormField selectionFormField = field as SelectionFormField;
				if (num > 0 && selectionFormField.EmptyWidth != num)
				{
					int @int = this.finstTab.maxEmptyWidth();
					if (@int != 0)
					{
						selectionFormField.EmptyWidth = Math.Min(num, @int);
					}
					else
					{
						selectionFormField.EmptyWidth = num;
					}
				}
				num = selectionFormField.EmptyWidth;
			}
			else
			{
				TextFormField textFormField = field as TextFormField;
				if (textFormField != null)
				{
					if (num > 0 && textFormField.EmptyWidth != num)
					{
						int @int = this.finstTab.maxEmptyWidth();
						if (@int != 0)
						{
							textFormField.EmptyWidth = Math.Min(num, @int);
						}
						else
						{
							textFormField.EmptyWidth = num;
						}
					}
					num = textFormField.EmptyWidth;
				}
				else
				{
					DateFormField dateFormField = field as DateFormField;
					if (dateFormField != null)
					{
						if (num > 0 && dateFormField.EmptyWidth != num)
						{
							dateFormField.EmptyWidth = num;
						}
						num = dateFormField.EmptyWidth;
					}
				}
			}
			// The field's width is converted back and divided by the same multiplier, then
			// formatted with the fixed decimal places, for example "F1" in metric and "F3"
			// otherwise.
			this.nudEmptyWidth.Text = (TwipsConverter.Tw2DotNet(num, this.captMeasuringUnit, this.decimalPlaces) / this.multiplier).ToString("F" + this.decimalPlaces.ToString());
		}

		/// <summary>
		/// Decides whether a finished edit is committed to the field; the out item tells
		/// OnEditItemDeactivated which entry to keep selected, and null means the edited entry is
		/// removed.
		/// </summary>
		private bool canCommit(EditableListBox.EditItemEventArgs e, out EditableListItem item)
		{
			item = null;
			if (this.finstTab.documentViewer != null && this.edListDropDownItems.Visibility == Visibility.Visible)
			{
				// Escape keeps an existing item opened with F2 or double-click unchanged; any
				// other item, such as a new blank one, is discarded.
				if (e.Trigger == EditableListBox.EventTrigger.EscapeKey)
				{
					if (this.captureEventTrigger == EditableListBox.EventTrigger.F2Key || this.captureEventTrigger == EditableListBox.EventTrigger.MouseDoubleClick)
					{
						item = e.Item;
						this.ckfSelectionField = null;
					}
					return false;
				}
				// A mouse-click commit goes to the field captured in ShowSelectionField when there
				// is one; either way the capture is used only once.
				SelectionFormField selectionFormField = (e.Trigger == EditableListBox.EventTrigger.MouseClick && this.ckfSelectionField != null) ? this.ckfSelectionField : (this.finstTab.currentFormField as SelectionFormField);
				this.ckfSelectionField = null;
				if (selectionFormField != null)
				{
					if (string.IsNullOrEmpty(e.Item.ItemText))
					{
						// A blank text is rejected: for an edit of an existing item the old text
						// is restored and the item kept, while a new item is removed without a
						// message.
						if (this.captureEventTrigger == EditableListBox.EventTrigger.F2Key || this.captureEventTrigger == EditableListBox.EventTrigger.MouseDoubleClick)
						{
							MessageBox.Show(this.finstTab.resources.GetString("MSG_LISTITEMCANNOTBEBLANK_TEXT"), this.finstTab.resources.GetString("MSG_LISTITEMCANNOTBEBLANK_CAPTION"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
							e.Item.ItemText = this.captureOldItemValue;
							item = e.Item;
							return false;
						}
						return false;
					}
					else
					{
						// Counts entries equal to the edited text, itself included; any count
						// other than 1 means a duplicate, for example A, B, A edited to A gives 2,
						// and the old text is restored, with the item kept only if that old text
						// is non-empty.
						string[] array = new string[this.edListDropDownItems.Items.Count];
						int num = 0;
						for (int i = 0; i < array.Length; i++)
						{
							string text = (this.edListDropDownItems.Items[i] as EditableListItem).ItemText;
							array[i] = text;
							if (text == e.Item.ItemText)
							{
								num++;
							}
						}
						if (num != 1)
						{
							MessageBox.Show(this.finstTab.resources.GetString("MSG_LISTITEMALREADYEXISTS_TEXT"), this.finstTab.resources.GetString("MSG_LISTITEMALREADYEXISTS_CAPTION"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
							e.Item.ItemText = this.captureOldItemValue;
							if (!string.IsNullOrEmpty(e.Item.ItemText))
							{
								item = e.Item;
							}
							return false;
						}
						else
						{
							selectionFormField.Items = array;
							if (this.finstTab.documentViewer.IsFormFieldValidationEnabled)
							{
								this.finstTab.documentViewer.InternalApp.FormFieldValidator.Validate(selectionFormField);
							}
							// Enter on an edit whose recorded trigger was Other starts another new
							// item at once and returns true; every other commit falls through and
							// keeps the edited item selected.
							if (this.captureEventTrigger == EditableListBox.EventTrigger.Other && e.Trigger == EditableListBox.EventTrigger.EnterKey)
							{
								this.btnAddDropDownItem_Click();
								return true;
							}
						}
					}
				}
			}
			item = e.Item;
			return false;
		}

		/// <summary>
		/// Swaps the selected item with its neighbour at offset -1 or +1; for example A, B, C with
		/// B selected and offset -1 gives B, A, C with index 0 selected. It relies on the move
		/// buttons being disabled at the list ends.
		/// </summary>
		private void btnMoveDropDownItemUpDown_Click(int offset)
		{
			if (this.finstTab.documentViewer != null && this.edListDropDownItems.SelectedItems.Count == 1)
			{
				string[] items = new string[this.edListDropDownItems.Items.Count];
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = (this.edListDropDownItems.Items[i] as EditableListItem).ItemText;
				}
				int selectedIndex = this.edListDropDownItems.SelectedIndex;
				items[selectedIndex + offset] = (this.edListDropDownItems.Items[selectedIndex] as EditableListItem).ItemText;
				items[selectedIndex] = (this.edListDropDownItems.Items[selectedIndex + offset] as EditableListItem).ItemText;
				SelectionFormField selectionFormField = this.finstTab.currentFormField as SelectionFormField;
				selectionFormField.Items = items;
				if (this.finstTab.documentViewer.IsFormFieldValidationEnabled)
				{
					this.finstTab.documentViewer.InternalApp.FormFieldValidator.Validate(selectionFormField);
				}
				// The list is rebuilt from the field's stored items rather than the local array,
				// so it shows what the field actually kept.
				this.edListDropDownItems.Items.Clear();
				foreach (string text in selectionFormField.Items)
				{
					if (!string.IsNullOrEmpty(text))
					{
						this.edListDropDownItems.Items.Add(new EditableListItem(text, this.edListDropDownItems));
					}
				}
				this.btnRemoveDropDownItem.IsEnabled = true;
				this.edListDropDownItems.SelectedIndex = selectedIndex + offset;
				this.edListDropDownItems.ScrollIntoView(this.edListDropDownItems.SelectedItem);
			}
		}

		/// <summary>
		/// With enable true, move up needs one selected item not first and move down one not last;
		/// for example 3 items with index 2 selected enables up and disables down. With false every
		/// button is disabled.
		/// </summary>
		private void updateScrollAndButtons(bool enable)
		{
			if (enable)
			{
				this.btnMoveDropDownItemUp.IsEnabled = (this.edListDropDownItems.SelectedItems.Count == 1 && this.edListDropDownItems.SelectedIndex > 0);
				this.btnMoveDropDownItemDown.IsEnabled = (this.edListDropDownItems.SelectedItems.Count == 1 && this.edListDropDownItems.SelectedIndex < this.edListDropDownItems.Items.Count - 1);
				this.btnClearFormField.IsEnabled = true;
				this.btnAddDropDownItem.IsEnabled = true;
				this.btnRemoveDropDownItem.IsEnabled = (this.edListDropDownItems.SelectedItems.Count > 0);
				return;
			}
			this.btnMoveDropDownItemDown.IsEnabled = false;
			this.btnMoveDropDownItemUp.IsEnabled = false;
			this.btnRemoveDropDownItem.IsEnabled = false;
			this.btnAddDropDownItem.IsEnabled = false;
			this.btnClearFormField.IsEnabled = false;
		}

		/// <summary>
		/// Gallery entry that displays its text through ToString; as a separate type it is never
		/// confused with a real format string.
		/// </summary>
		internal class DateFormatItem
		{
			private string name;

			internal DateFormatItem(string name)
			{
				this.name = name;
			}

			public override string ToString()
			{
				return this.name;
			}
		}
	}
}
