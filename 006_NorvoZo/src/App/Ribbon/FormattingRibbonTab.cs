/*
 * Connects the controls of a formatting ribbon tab to an editor wrapper held in m_txWrapper.
 * GetControlInstances finds each button, menu and combo box by name in the ribbon groups. The
 * handlers then work in two directions. User actions write to m_txWrapper.InputFormatting, the
 * clipboard or the selection, and change events coming back from the wrapper push the new values
 * into toggle states and overlay colors. Most drop-down menus recompute their check marks or
 * enabled items each time they open, from the current format, so the menus keep no state of their
 * own between openings. UpdateAll must run once the tab exists, to fill the font lists, subscribe
 * the handlers and sync every group.
 */
using App.Overlays;
using Frames;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Ribbon;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using NorvoZo.Web.Server.Process;
using NorvoZo;
using NorvoZo.ServerVisualisation;
using System.ComponentModel;
using System.Web;

namespace App.Ribbon
{
	class FormattingRibbonTab : RibbonTab
	{
		/// <summary>
		/// Control references are assigned only in GetControlInstances, by name lookup. Every
		/// handler and update method below reads them, so until that lookup has run they hold null.
		/// </summary>
		private RibbonGroup2 grpClipboard;
		private RibbonButton btnClientPaste;
		private RibbonButton btnServerPaste;
		private RibbonMenu mnuServerPaste;
		private RibbonMenuItem mnuItemServerPasteFormattedText;
		private RibbonMenuItem mnuItemServerPasteUnformattedText;
		private RibbonMenuItem mnuItemServerPasteImage;
		private RibbonMenuItem mnuItemServerPasteTextFrame;
		private RibbonMenuItem mnuItemServerPasteChart;
		private RibbonMenuItem mnuItemServerPasteBarcode;
		private RibbonMenuItem mnuItemServerPasteDrawing;
		private RibbonButton btnCopy;
		private RibbonButton btnCut;
		private RibbonGroup2 grpFont;
		private RibbonComboBox cbFontFamily;
		private RibbonComboBox cbFontSize;
		private RibbonButton btnIncreaseFontSize;
		private RibbonButton btnDecreaseFontSize;
		private RibbonButton btnClearFormatting;
		private RibbonButton btnBold;
		private RibbonButton btnItalic;
		private RibbonButton btnChangeUnderlineStyle;
		private RibbonMenu mnuUnderlineStyles;
		private RibbonMenuItem mnuItemUnderlineStyleSingle;
		private RibbonMenuItem mnuItemUnderlineStyleDoubled;
		private RibbonMenuItem mnuItemUnderlineStyleSingleWordsOnly;
		private RibbonMenuItem mnuItemUnderlineStyleDoubledWordsOnly;
		private RibbonButton btnStrikethrough;
		private RibbonButton btnSubscript;
		private RibbonButton btnSuperscript;
		private RibbonButton btnChangeCase;
		private RibbonMenu mnuChangeCase;
		private RibbonButton btnTextHighlightColor;
		private RibbonMenu mnuHighlightColor;
		private RibbonMenuItem mnuItemFontHighlightColorAuto;
		private RibbonMenuItem mnuItemFontHighlightColorPalette;
		private RibbonMenuItem mnuItemFontHighlightColorDialog;
		private RibbonButton btnTextColor;
		private RibbonMenu mnuFontForeColor;
		private RibbonMenuItem mnuItemFontForeColorAuto;
		private RibbonMenuItem mnuItemFontForeColorPalette;
		private RibbonMenuItem mnuItemFontForeColorDialog;
		private RibbonGroup2 grpParagraph;
		private RibbonButton btnBulletList;
		private RibbonMenu mnuBulletList;
		private RibbonMenuItem mnuItemBulletListCircle;
		private RibbonMenuItem mnuItemBulletListDash;
		private RibbonMenuItem mnuItemBulletListAsterisk;
		private RibbonMenuItem mnuItemBulletListDiamond;
		private RibbonMenuItem mnuItemBulletListArrow;
		private RibbonMenuItem mnuItemBulletListFormat;
		private RibbonButton btnNumberedList;
		private RibbonMenu mnuNumberedList;
		private RibbonMenuItem mnuItemNumberedList_123;
		private RibbonMenuItem mnuItemNumberedList_abc;
		private RibbonMenuItem mnuItemNumberedList_ABC;
		private RibbonMenuItem mnuItemNumberedList_III;
		private RibbonMenuItem mnuItemNumberedList_iii;
		private RibbonMenuItem mnuItemNumberedListFormat;
		private RibbonButton btnStructuredList;
		private RibbonMenu mnuStructuredList;
		private RibbonMenuItem mnuItemStructuredList_123;
		private RibbonMenuItem mnuItemStructuredList_abc;
		private RibbonMenuItem mnuItemStructuredList_ABC;
		private RibbonMenuItem mnuItemStructuredList_III;
		private RibbonMenuItem mnuItemStructuredList_iii;
		private RibbonMenuItem mnuItemStructuredListFormat;
		private RibbonButton btnIndentDecrease;
		private RibbonButton btnIndentIncrease;
		private SmallControlGroup2 grpTextDirection;
		private RibbonButton btnTextDirLTR;
		private RibbonButton btnTextDirRTL;
		private RibbonButton btnTabs;
		private RibbonButton btnControlChars;
		private SmallControlGroup2 grpParagraphAlignment;
		private RibbonButton btnAlignLeft;
		private RibbonButton btnAlignCenter;
		private RibbonButton btnAlignRight;
		private RibbonButton btnAlignJustify;
		private RibbonButton btnLineSpacing;
		private RibbonMenu mnuLineSpacing;
		private RibbonButton btnBorders;
		private RibbonMenu mnuBorders;
		private RibbonMenuItem mnuItemBordersLeft;
		private RibbonMenuItem mnuItemBordersTop;
		private RibbonMenuItem mnuItemBordersRight;
		private RibbonMenuItem mnuItemBordersBottom;
		private RibbonMenuItem mnuItemBordersOutside;
		private RibbonMenuItem mnuItemBordersAll;
		private RibbonMenuItem mnuItemBordersInsideHor;
		private RibbonMenuItem mnuItemBordersInsideVert;
		private RibbonButton btnBackColor;
		private RibbonMenu mnuBackColor;
		private RibbonMenuItem mnuItemBackColorAuto;
		private RibbonMenuItem mnuItemBackColorPalette;
		private RibbonMenuItem mnuItemBackColorDialog;
		private RibbonButton btnFrameLineColor;
		private RibbonMenu mnuFrameLineColor;
		private RibbonMenuItem mnuItemFrameLineColorAuto;
		private RibbonMenuItem mnuItemFrameLineColorPalette;
		private RibbonMenuItem mnuItemFrameLineColorDialog;
		private RibbonButton btnFrameLineWidth;
		private RibbonMenu mnuFrameLineWidth;
		private RibbonMenuItem mnuItemFrameLineWidth_025;
		private RibbonMenuItem mnuItemFrameLineWidth_050;
		private RibbonMenuItem mnuItemFrameLineWidth_075;
		private RibbonMenuItem mnuItemFrameLineWidth_100;
		private RibbonMenuItem mnuItemFrameLineWidth_150;
		private RibbonMenuItem mnuItemFrameLineWidth_225;
		private RibbonMenuItem mnuItemFrameLineWidth_300;
		private RibbonMenuItem mnuItemFrameLineWidth_450;
		private RibbonMenuItem mnuItemFrameLineWidth_600;
		private RibbonGroup2 grpStyles;
		private RibbonButton btnStyles;
		private RibbonMenu mnuStyles;
		private RibbonMenuItem mnuItemManageStyles;
		private RibbonGroup2 grpEdit;
		private RibbonButton btnUndo;
		private RibbonButton btnRedo;
		private RibbonButton btnFind;
		private RibbonButton btnReplace;
		private RibbonButton btnSelectAll;
		private RibbonButton btnSelectObject;

		/// <summary>
		/// Written to the frame line color by the Auto item, and compared against the current color
		/// when the menu opens to decide whether Auto is checked.
		/// </summary>
		readonly Color frameLineColorAuto = SystemColors.WindowText; // auto for frame color
		/// <summary>
		/// Written to the frame fill color by the Auto item of the back color menu.
		/// </summary>
		readonly Color frameFillColorAuto = Color.Transparent; // auto for frame color

		/// <summary>
		/// System.Drawing.Color equality also compares the color's name and kind, so a plain ARGB
		/// color with the same value as this system color does not count as equal to it, and Auto
		/// then shows unchecked.
		/// </summary>
		readonly Color textColorDefault = SystemColors.WindowText; // default for font fore color
		/// <summary>
		/// Used both to reset the highlight color and to decide whether the highlight Auto item is
		/// checked.
		/// </summary>
		readonly Color textBackColorAuto = Color.Transparent; // auto for font highlight color

		/// <summary>
		/// The tab is built from jsonData by the base constructor. The body then reads
		/// mnuFrameLineWidth, so that field must already be assigned when the body runs.
		/// </summary>
		public FormattingRibbonTab(Dictionary<string, object> jsonData, EditorBridge TxWrapper, int? key) : base(jsonData, TxWrapper, key)
		{
			// Item images depend only on each item's fixed Parameter, so they are generated once
			// here and not on every opening.
			InitializeLineWidthImages();
		}

		#region Method

		
		/// <summary>
		/// Sets up the whole tab after construction. Handlers are added with += and never removed
		/// in this class, so each further call of UpdateAll adds another subscription and each
		/// event then runs its handler once more.
		/// </summary>
		public void UpdateAll()
		{
			// The font lists must be filled before RefreshGroups runs, because the font selection
			// step looks up matching items in these lists.
			InitializeFontLists();
			AttachEventHandlers();
			RefreshGroups();

			// In ReadAndSelect mode the group enabled states are not recomputed here. They change
			// later, when an EditMode property change reaches OnTextViewPropertyChanged.
			if(this.m_tx.EditMode != EditMode.ReadAndSelect)
			{
				UpdateEditModeState();
			}
		}

		/// <summary>
		/// Pulls the current wrapper state into the clipboard, edit, font and paragraph controls,
		/// without subscribing anything.
		/// </summary>
		public void RefreshGroups()
		{
			UpdateClipboardButtons();
			UpdateEditButtons();
			UpdateFontButtons();
			UpdateParagraphButtons();
		}

		/// <summary>
		/// Rebuilds both combo lists and then reselects the current family and size. The order
		/// matters because the selection is looked up among the freshly built items.
		/// </summary>
		public void RefreshFontControls()
		{
			InitializeFontLists();
			UpdateSelectedFontFamily();
			UpdateSelectedFontSize();
		}

		#endregion

		#region eventhandler

		/// <summary>
		/// Event handler for the client paste button Click event
		/// </summary>
		/// <param name="sender">
		/// Sender of the event
		/// </param>
		/// <param name="e">
		/// Event arguments
		/// </param>
		private void OnClientPasteClicked(object sender, System.EventArgs e)
		{
			// toggle the clipboard mode
			this.m_txWrapper.CurrentClipboardMode = this.m_txWrapper.CurrentClipboardMode == ClipboardMode2.Client ? 
				ClipboardMode2.Server : ClipboardMode2.Client;
		}
		
		/// <summary>
		/// Event handler for "Cut" button
		/// </summary>
		/// <param name="sender">
		/// Sender of the event
		/// </param>
		/// <param name="e">
		/// Event arguments
		/// </param>
		private void OnCutClicked(object sender, System.EventArgs e)
		{
			// Cutting changes what can be copied or pasted, so the button states are read again
			// right after the call returns.
			this.m_txWrapper.CutSelection();
			this.UpdateClipboardButtons();
		}

		/// <summary>
		/// Event handler for "Copy" button
		/// </summary>
		/// <param name="sender">
		/// Sender of the event
		/// </param>
		/// <param name="e">
		/// Event arguments
		/// </param>
		private void OnCopyClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.CopySelection();
			this.UpdateClipboardButtons();
		}

		private void OnServerPasteItemSelected(object sender, SourceEventArgs e)
		{
			// The menu message names a ClipboardFormatButton value. That value is mapped to a
			// concrete ClipboardFormat using the formats the clipboard offers right now.
			ClipboardFormat clipboardFormat = GetClipboardFormat(e.Message.ToEnumValue<ClipboardFormatButton>());
			// The paste can change what the clipboard and the selection allow, so the buttons are
			// refreshed after it.
			this.m_txWrapper.PasteFormat(clipboardFormat);
			UpdateClipboardButtons();
		}
		#region Helpers

		private ClipboardFormat GetClipboardFormat(ClipboardFormatButton format)
		{
			// The mapping receives the full list of offered formats, because one button can stand
			// for several formats, as image does for PNG or Image.
			ClipboardFormat[] allowedFormats = m_txWrapper.ClipboardFormats;
			return format.ToClipboardFormat(allowedFormats);
		}
		#endregion
		/// <summary>
		/// Runs each time the server paste menu opens, so the enabled items always reflect the
		/// clipboard at that moment. Example: if the clipboard offers only HTMLFormat, formatted
		/// text is enabled while unformatted text, image and the object items are disabled.
		/// </summary>
		private void OnServerPasteMenuOpening(object sender, System.EventArgs e)
		{
			ClipboardFormat[] formats = this.m_txWrapper.ClipboardFormats;

			this.mnuItemServerPasteChart.Enabled = formats.Contains(ClipboardFormat.Chart);
			this.mnuItemServerPasteBarcode.Enabled = formats.Contains(ClipboardFormat.Barcode);
			this.mnuItemServerPasteDrawing.Enabled = formats.Contains(ClipboardFormat.Drawing);
			this.mnuItemServerPasteImage.Enabled = 
				formats.Contains(ClipboardFormat.PNG) || formats.Contains(ClipboardFormat.Image);
			this.mnuItemServerPasteTextFrame.Enabled = formats.Contains(ClipboardFormat.TextFrame);
			this.mnuItemServerPasteFormattedText.Enabled = 
				formats.Contains(ClipboardFormat.TextFormat) || 
					formats.Contains(ClipboardFormat.NativeRTF) || 
					formats.Contains(ClipboardFormat.HTMLFormat) || 
					formats.Contains(ClipboardFormat.XTFormat);
			// Unformatted text depends on XTFormat alone, whereas formatted text accepts any of
			// four text formats.
			this.mnuItemServerPasteUnformattedText.Enabled = formats.Contains(ClipboardFormat.XTFormat);
		}

		private void OnClipboardModeChanged(object sender, System.EventArgs e)
		{
			this.UpdateClientPasteButton();
		}

		private void UpdateClientPasteButton()
		{
			// The toggle shows whether client clipboard mode is active. OnClientPasteClicked
			// switches the mode, and the ClipboardModeChanged event brings the button back in line
			// through this method.
			this.btnClientPaste.IsToggled = 
				this.m_txWrapper.CurrentClipboardMode == ClipboardMode2.Client;
		}

		/// <summary>
		/// Reads all clipboard-related capability flags from the wrapper. OnEditorPropertyChanged
		/// applies the same rules for single-property updates, so the two must stay consistent.
		/// </summary>
		private void UpdateClipboardButtons()
		{
			this.UpdateClientPasteButton();
			
			this.btnServerPaste.Enabled = this.m_txWrapper.CanPaste;
			
			this.btnCopy.Enabled = this.m_txWrapper.CanCopy;

			// Cut both copies and deletes, so it needs copy rights and edit rights together.
			this.btnCut.Enabled = this.m_txWrapper.CanCopy && this.m_txWrapper.CanEdit;
		}

		private void OnUndoClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.UndoEdit2();
		}

		private void OnRedoClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.RedoEdit2();
		}

		private void OnSelectObjectClicked(object sender, System.EventArgs e)
		{
			// Only flips the wrapper flag. The button follows through SelectObjectsChanged and
			// OnSelectObjectsChanged, not here.
			this.m_txWrapper.SelectObjects = !this.m_txWrapper.SelectObjects;
		}

		private void OnSelectObjectsChanged(object sender, System.EventArgs e)
		{
			this.btnSelectObject.IsToggled = this.m_txWrapper.SelectObjects;
		}

		private void OnSelectAllClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.SelectAllText();
			// After the selection changes, the view is set to the Focus activation state.
			m_txWrapper.ViewActivation = ActivationState.Focus;
		}

		private void OnReplaceClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.ShowReplaceDialog();
		}

		private void OnFindClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.ShowFindDialog();
		}

		private void OnTabsClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.ShowTabDialog();
		}

		private void OnIndentIncreaseClicked(object sender, System.EventArgs e)
		{
			// Works on the current selection through the wrapper. The indent buttons have no
			// toggle state to refresh.
			this.m_txWrapper.CurrentSelection.IncreaseIndent();
		}

		private void OnIndentDecreaseClicked(object sender, System.EventArgs e)
		{
			this.m_txWrapper.CurrentSelection.DecreaseIndent();
		}

		/// <summary>
		/// Shared by the Format items of the bulleted, numbered and structured list menus. All
		/// three open the same list format dialog.
		/// </summary>
		private void OnListFormatSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.ShowListFormatDialog();
		}

		/// <summary>
		/// Clicking a checked item turns the structured list off, and clicking an unchecked one
		/// turns it on with that item's number format. The message is the NumberFormat value's
		/// name. Items with an empty message, or events without item info, are ignored.
		/// </summary>
		private void OnStructuredListItemSelected(object sender, SourceEventArgs e)
		{
			if(String.IsNullOrEmpty(e.Message) || e.Info == null)
			{
				return;
			}
			
			// uncheck
			if(e.Info.IsChecked)
			{
				e.Info.IsChecked = false;
				this.m_txWrapper.InputFormatting.StructuredList = false;
				// Resetting the format to the enum default along with the flag leaves no stale
				// format behind for the next time the list is switched on.
				this.m_txWrapper.InputFormatting.StructuredListFormat = default(NumberFormat);
			}
			// check
			else
			{
				// The clicked item's check mark is not set here. UpdateStructuredListMenu sets it
				// from the format the next time the menu opens.
				this.m_txWrapper.InputFormatting.StructuredList = true;
				this.m_txWrapper.InputFormatting.StructuredListFormat = e.Message.ToEnumValue<NumberFormat>();
			}
		}

		private void OnStructuredListOpening(object sender, EventArgs e)
		{
			this.UpdateStructuredListMenu();
		}

		/// <summary>
		/// Marks at most one item, the first whose Parameter names the current format. Example:
		/// with StructuredList on and format abc, only the abc item ends up checked. With
		/// StructuredList not true, every item is cleared.
		/// </summary>
		private void UpdateStructuredListMenu()
		{
			// reset all radio buttons
			foreach(RibbonMenuItem itm in this.mnuStructuredList.ItemsByName.Values)
			{
				itm.IsChecked = false;
			}

			// structuredlist not activated, none checked
			if(this.m_txWrapper.InputFormatting.StructuredList != true)
			{
				return;
			}

			NumberFormat format = this.m_txWrapper.InputFormatting.StructuredListFormat;

			foreach(RibbonMenuItem itm in this.mnuStructuredList.ItemsByName.Values)
			{
				// Items without a Parameter, such as entries that only open a dialog, cannot match
				// a format and stay unchecked.
				if(!String.IsNullOrEmpty(itm.Parameter))
				{
					// get checked
					itm.IsChecked = itm.Parameter.ToEnumValue<NumberFormat>() == format;
					if(itm.IsChecked)
					{
						return; // no need to continue loop
					}
				}
			}
		}

		/// <summary>
		/// Same toggle rules as the structured list. A checked item switches numbering off and
		/// resets the format, and an unchecked one switches it on with the NumberFormat named in
		/// the message.
		/// </summary>
		private void OnNumberedListItemSelected(object sender, SourceEventArgs e)
		{
			if (String.IsNullOrEmpty(e.Message) || e.Info == null)
			{
				return;
			}

			// uncheck
			if (e.Info.IsChecked)
			{
				e.Info.IsChecked = false;
				this.m_txWrapper.InputFormatting.NumberedList = false;
				this.m_txWrapper.InputFormatting.NumberedListFormat = default(NumberFormat);
			}
			// check
			else
			{
				this.m_txWrapper.InputFormatting.NumberedList = true;
				this.m_txWrapper.InputFormatting.NumberedListFormat = e.Message.ToEnumValue<NumberFormat>();
			}
		}

		private void OnNumberedListOpening(object sender, EventArgs e)
		{
			this.UpdateNumberedListMenu();
		}

		/// <summary>
		/// Clears every check and then marks the first item whose Parameter equals the current
		/// numbered list format. Nothing is marked unless NumberedList is true.
		/// </summary>
		private void UpdateNumberedListMenu()
		{
			// reset all radio buttons
			foreach (RibbonMenuItem itm in this.mnuNumberedList.ItemsByName.Values)
			{
				itm.IsChecked = false;
			}

			// numberedlist not activated, none checked
			if (this.m_txWrapper.InputFormatting.NumberedList != true)
			{
				return;
			}

			NumberFormat format = this.m_txWrapper.InputFormatting.NumberedListFormat;

			foreach (RibbonMenuItem itm in this.mnuNumberedList.ItemsByName.Values)
			{
				if (!String.IsNullOrEmpty(itm.Parameter))
				{
					// get checked
					itm.IsChecked = itm.Parameter.ToEnumValue<NumberFormat>() == format;
					if (itm.IsChecked)
					{
						return; // no need to continue loop
					}
				}
			}
		}

		/// <summary>
		/// A checked item switches bullets off and leaves the bullet character as it is. An
		/// unchecked item sets the bullet from its message and switches bullets on.
		/// </summary>
		private void OnBulletListItemSelected(object sender, SourceEventArgs e)
		{
			if (String.IsNullOrEmpty(e.Message) || e.Info == null)
			{
				return;
			}

			// uncheck
			if (e.Info.IsChecked)
			{
				e.Info.IsChecked = false;
				this.m_txWrapper.InputFormatting.BulletedList = false;
			}
			// check
			else
			{
				// Only the first character of the message is used as the bullet character. It is
				// set only when it differs, so choosing the current bullet again does not resend it.
				char cmd = e.Message[0];
				if(cmd != this.m_txWrapper.InputFormatting.BulletCharacter)
					this.m_txWrapper.InputFormatting.BulletCharacter = cmd;
				// The bullet character is set before the list is switched on, so the list is
				// enabled with the chosen character.
				this.m_txWrapper.InputFormatting.BulletedList = true;
			}
		}

		private void OnBulletListOpening(object sender, EventArgs e)
		{
			this.UpdateBulletListMenu();
		}

		/// <summary>
		/// Bullet items are matched by the first character of their Parameter, the same rule the
		/// selection handler uses, so the item picked last shows checked on the next opening.
		/// </summary>
		private void UpdateBulletListMenu()
		{
			foreach(RibbonMenuItem itm in this.mnuBulletList.ItemsByName.Values)
			{
				itm.IsChecked = false;
			}

			// CURRENTLY N/A -> no bullet char definied/no bulleted list
			if(this.m_txWrapper.InputFormatting.BulletCharacter == null || 
				this.m_txWrapper.InputFormatting.BulletedList != true)
			{
				return;
			}

			foreach(RibbonMenuItem itm in this.mnuBulletList.ItemsByName.Values)
			{
				if(!String.IsNullOrEmpty(itm.Parameter))
				{
					// The comparison uses only Parameter[0], so two items whose Parameters start
					// with the same character would both match, and the loop stops at whichever
					// comes first.
					itm.IsChecked = itm.Parameter[0] == this.m_txWrapper.InputFormatting.BulletCharacter;
					if(itm.IsChecked)
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Handles single-property updates from the wrapper by name. Property names not listed here
		/// are ignored, so a new button bound to another property needs its own case.
		/// </summary>
		private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ControlChars":
					this.btnControlChars.IsToggled = this.m_txWrapper.ControlChars;
					break;
				case "CanRedo":
					this.btnRedo.Enabled = this.m_txWrapper.CanRedo;
					break;
				case "CanUndo":
					this.btnUndo.Enabled = this.m_txWrapper.CanUndo;
					break;
				case "CanCopy":
					// Same rule as UpdateClipboardButtons: cut also requires CanEdit. CanEdit
					// changes do not reach this switch, so cut is only re-evaluated when CanCopy
					// changes.
					this.btnCut.Enabled = this.m_txWrapper.CanCopy && this.m_txWrapper.CanEdit;
					this.btnCopy.Enabled = this.m_txWrapper.CanCopy;
					break;
				case "CanPaste":
					this.btnServerPaste.Enabled = this.m_txWrapper.CanPaste;
					break;
			}
		}

		private void OnTextViewPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the EditMode property of the text view matters to this tab. All other property
			// names are ignored.
			if (e.PropertyName == "EditMode")
				this.OnEditModeChanged();
		}

		

		private void OnEditModeChanged()
		{
			this.UpdateEditModeState();
		}

		/// <summary>
		/// Enables or disables the font, paragraph and styles groups and the Replace button. If
		/// AllowFormatting is set, formatting is enabled in any mode except UsePassword. If it is
		/// not set, formatting is enabled only in ReadAndSelect. Example: AllowFormatting true with
		/// UsePassword gives false, and AllowFormatting false with ReadAndSelect gives true.
		/// </summary>
		public void UpdateEditModeState()
		{
			bool formatting;
			if(m_txWrapper.DocumentPermissions.AllowFormatting)
			{
				formatting = (m_txWrapper.EditMode != EditMode.UsePassword);
			}
			else
			{
				formatting = m_txWrapper.EditMode == EditMode.ReadAndSelect;
			}

			bool formattingStyles;
			// The styles group follows the same two rules, using the separate
			// AllowFormattingStyles permission.
			if(m_txWrapper.DocumentPermissions.AllowFormattingStyles)
			{
				formattingStyles = (m_txWrapper.EditMode != EditMode.UsePassword);
			}
			else
			{
				formattingStyles = m_txWrapper.EditMode == EditMode.ReadAndSelect;
			}
			// The chained assignment gives the font group, the paragraph group and Replace the
			// same value.
			this.grpFont.Enabled = this.btnReplace.Enabled = this.grpParagraph.Enabled = formatting;
			this.grpStyles.Enabled = formattingStyles;

		}

		private void OnControlCharsClicked(object sender, EventArgs e)
		{
			// Only the wrapper flag is flipped here. The button is updated when the ControlChars
			// property change arrives in OnEditorPropertyChanged.
			this.m_txWrapper.ControlChars = !this.m_txWrapper.ControlChars;
		}

		/// <summary>
		/// Subscribed to all four alignment change events, so the four buttons are always redrawn
		/// together and act as one radio group.
		/// </summary>
		private void OnAlignmentChanged(object sender, EventArgs e)
		{
			this.UpdateAlignmentButtons();
		}

		private void OnAlignRightClicked(object sender, EventArgs e)
		{
			// Only the flag for the clicked alignment is set to true. The other buttons are
			// cleared when their change events arrive and UpdateAlignmentButtons reads all four
			// flags again.
			this.m_txWrapper.InputFormatting.RightAligned = true;
		}

		private void OnAlignLeftClicked(object sender, EventArgs e)
		{
			this.m_txWrapper.InputFormatting.LeftAligned = true;
		}

		private void OnAlignJustifyClicked(object sender, EventArgs e)
		{
			this.m_txWrapper.InputFormatting.Justified = true;
		}

		private void OnAlignCenterClicked(object sender, EventArgs e)
		{
			this.m_txWrapper.InputFormatting.Centered = true;
		}

		private void OnLineSpacingChanged(object sender, EventArgs e)
		{
			this.UpdateLineSpacingMenu();
		}

		private void OnLineSpacingSelected(object sender, SourceEventArgs e)
		{
			// The message must be a whole number that fits in a short, otherwise Convert.ToInt16
			// throws. The menu's check marks follow through LineSpacingChanged.
			this.m_txWrapper.InputFormatting.LineSpacing = Convert.ToInt16(e.Message);
		}

		private void OnLeftToRightChanged(object sender, EventArgs e)
		{
			// Both direction buttons are recomputed from LeftToRight together.
			this.UpdateTextDirectionButtons();
		}

		#region Direction
		private void OnTextDirRTLClicked(object sender, System.EventArgs e)
		{
			// The RTL button routes through SetRightToLeft, which also mirrors the alignment.
			this.SetRightToLeft(true);
		}

		private void OnTextDirLTRClicked(object sender, System.EventArgs e)
		{
			this.SetRightToLeft(false);
		}
		#endregion

		private void OnBordersItemSelected(object sender, SourceEventArgs e)
		{
			// A checked item means the user is removing that border, so each case writes the
			// negated checked state. Without item info the border is treated as unchecked and
			// turned on. Example: clicking a checked top item sets TopFrameLine to false.
			InputFormat format = m_txWrapper.InputFormatting;
			bool uncheck = e.Info != null ? e.Info.IsChecked : false;

			switch (e.Message)
			{
				case "left":
					format.LeftFrameLine = !uncheck;
					break;
				case "top":
					format.TopFrameLine = !uncheck;
					break;
				case "right":
					format.RightFrameLine = !uncheck;
					break;
				case "bottom":
					format.BottomFrameLine = !uncheck;
					break;
				case "outside":
					format.BoxFrame = !uncheck;
					break;
				case "all":
					format.AllFrameLines = !uncheck;
					break;
				case "insideHor": // yes, "insideHor", NOT "insideHorizontal"
					format.InnerHorizontalFrameLines = !uncheck;
					break;
				case "insideVert": // yes, "insideVert", NOT "insideVertical"
					format.InnerVerticalFrameLines = !uncheck;
					break;
				// Unknown messages change nothing.
				default:
					break;
			}

			return;
		}

		private void OnBordersOpening(object sender, System.EventArgs e)
		{
			// Copies the border flags into the check marks on every opening, because
			// OnBordersItemSelected does not update them itself.
			InputFormat format = m_txWrapper.InputFormatting;
			this.mnuItemBordersLeft.IsChecked = format.LeftFrameLine;
			this.mnuItemBordersTop.IsChecked = format.TopFrameLine;
			// The == true comparisons leave an item unchecked unless its value is exactly true.
			this.mnuItemBordersRight.IsChecked = format.RightFrameLine == true;
			this.mnuItemBordersBottom.IsChecked = format.BottomFrameLine;

			this.mnuItemBordersOutside.IsChecked = format.BoxFrame;
			this.mnuItemBordersAll.IsChecked = format.AllFrameLines;
			this.mnuItemBordersInsideHor.IsChecked = format.InnerHorizontalFrameLines == true;
			this.mnuItemBordersInsideVert.IsChecked = format.InnerVerticalFrameLines == true;
		}

		private void InitializeLineWidthImages()
		{
			// Each item's Parameter is a line width in points, parsed with the invariant culture
			// so a period is always the decimal separator. Items without a Parameter and items of
			// width zero get no generated image.
			foreach (RibbonMenuItem itm in this.mnuFrameLineWidth.ItemsByName.Values)
			{
				if (!String.IsNullOrEmpty(itm.Parameter))
				{
					// borderstyles for all lines
					double frameLineWidth = double.Parse(itm.Parameter, CultureInfo.InvariantCulture);

					if(frameLineWidth != 0)
					{
						// Builds a data-URL image drawing a line of that width, used as the item's
						// small icon.
						itm.SmallImageDataUrl = frameLineWidth.ToLineWidthImageDataURL();
					}
				}
			}
		}

		private void OnBackColorDialogSelected(object sender, SourceEventArgs e)
		{
			// The fill color dialog applies the chosen color through the wrapper. The button
			// follows through FrameFillColorChanged.
			this.m_txWrapper.ShowDialog(TXDialogType.FrameFillColorDialog, 0);
		}

		private void OnBackColorOpening(object sender, System.EventArgs e)
		{
			// Auto is checked only when the fill is exactly Color.Transparent, the same value
			// frameFillColorAuto writes.
			this.mnuItemBackColorAuto.IsChecked = (m_txWrapper.InputFormatting.FrameFillColor == Color.Transparent);
		}

		private void OnBackColorPaletteSelected(object sender, SourceEventArgs e)
		{
			// The event source must be a string-to-object dictionary describing the picked color,
			// otherwise the cast throws. The color is converted before the sender is checked.
			var alist = new SimpleColor((Dictionary<string, object>)e.Source);
			var coll = alist.ToSystemDrawingColor();

			// The color is applied only when the event comes from a menu item. Other senders are
			// ignored.
			if(sender is RibbonMenuItem)
			{
				this.m_txWrapper.InputFormatting.FrameFillColor = coll;
			}
		}

		private void OnBackColorAutoSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.InputFormatting.FrameFillColor = frameFillColorAuto;
		}

		private void OnFrameFillColorChanged(object sender, System.EventArgs e)
		{
			this.UpdateBackColorButton();
		}
		private void UpdateBackColorButton()
		{
			// The button's overlay shows the current fill color. It is called both from the change
			// event and from the initial refresh.
			this.btnBackColor.OverlayColor = m_txWrapper.InputFormatting.FrameFillColor;
		}

		private void OnFrameLineColorChanged(object sender, System.EventArgs e)
		{
			this.UpdateFrameLineColorButton();
		}

		private void OnFrameLineColorDialogSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.ShowDialog(TXDialogType.FrameLineColorDialog, 0);
		}

		private void OnFrameLineColorAutoSelected(object sender, SourceEventArgs e)
		{
			// Resets the line color to the value that OnFrameLineColorOpening treats as Auto.
			this.m_txWrapper.InputFormatting.FrameLineColor = frameLineColorAuto;
		}

		/// <summary>
		/// Works like the fill palette handler but writes the frame line color. It requires the
		/// same dictionary-shaped event source.
		/// </summary>
		private void OnFrameLineColorPaletteSelected(object sender, SourceEventArgs e)
		{
			var alist = new SimpleColor((Dictionary<string, object>)e.Source);
			var coll = alist.ToSystemDrawingColor();

			if(sender is RibbonMenuItem)
			{
				this.m_txWrapper.InputFormatting.FrameLineColor = coll;
			}
		}

		private void OnFrameLineColorOpening(object sender, System.EventArgs e)
		{
			this.mnuItemFrameLineColorAuto.IsChecked = (m_txWrapper.InputFormatting.FrameLineColor == frameLineColorAuto);
		}
		private void UpdateFrameLineColorButton()
		{
			this.btnFrameLineColor.OverlayColor = m_txWrapper.InputFormatting.FrameLineColor;
		}

		/// <summary>
		/// Checks the item whose width, converted to twips and rounded, equals the current
		/// FrameLineWidth. Unlike InitializeLineWidthImages there is no empty-Parameter guard, so
		/// every item in this menu must carry a numeric Parameter or parsing throws.
		/// </summary>
		private void OnFrameLineWidthOpening(object sender, EventArgs e)
		{
			foreach (RibbonMenuItem itm in this.mnuFrameLineWidth.ItemsByName.Values)
			{
				double frameLineWidth = EditorBridge.PointsToTwips(double.Parse(itm.Parameter, CultureInfo.InvariantCulture));
				itm.IsChecked = m_txWrapper.InputFormatting.FrameLineWidth == (int)Math.Round(frameLineWidth);
			}
		}

		// From each item the value is read
		private void OnFrameLineWidthSelected(object sender, SourceEventArgs e)
		{
			// Converts the selected width in points to twips and rounds it to an integer, the same
			// computation the opening handler uses, so the picked item matches on the next
			// opening. Example: at 20 twips per point, 0.75 gives 15.
			double scaledFrameLineWidth = EditorBridge.PointsToTwips(double.Parse(e.Message, CultureInfo.InvariantCulture));
			m_txWrapper.InputFormatting.FrameLineWidth = (int)Math.Round(scaledFrameLineWidth);
		}

		private void OnManageStylesSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.ShowDialog(TXDialogType.FormattingStylesDialog, 0);
		}

		private void OnStylesOpening(object sender, EventArgs e)
		{
			// Gives each rebuilt item a unique name: mnuItemStyle0, mnuItemStyle1 and so on. The
			// counter advances inside the Select lambda, which runs exactly once per name because
			// ToList enumerates the sequence once.
			int tag = 0;
			// The item that was last in the menu is kept aside before clearing and re-added at the
			// end, so it survives every rebuild. Last throws if the menu is empty.
			RibbonMenuItem itm = mnuStyles.ItemsByName.Values.Last();

			mnuStyles.ClearItems();

			var currentStyle = m_txWrapper.InputFormatting.StyleName;

			// One check-mark item per style name, with the name as both text and Parameter.
			// Example: names Normal and Heading, with current style Heading, give an unchecked
			// Normal item and a checked Heading item.
			var menuItems = m_txWrapper.InputFormatting.StyleNames.Select(name =>  new RibbonMenuItem("mnuItemStyle" + tag++, name, m_commandSender, this, null) 
				{ 
					Parameter = name, 
					ItemType = RibbonMenuItemType.CheckMark, 
					IsChecked = name == currentStyle
				}).ToList();
			menuItems.Add(itm); // add Manage Styles...
			
			mnuStyles.AddItems(menuItems);
		}

		private void OnStyleSelected(object sender, SourceEventArgs e)
		{
			// An empty message is ignored, so items that carry no style name do not clear the
			// style.
			if(!String.IsNullOrEmpty(e.Message))
			{
				m_txWrapper.InputFormatting.StyleName = e.Message;
			}
		}

		#region Defaults

		/// <summary>
		/// Sizes come before families. UpdateSelectedFontSize and UpdateSelectedFontFamily later
		/// look up items in both lists.
		/// </summary>
		private void InitializeFontLists()
		{
			this.InitializeFontSizes();
			this.InitializeFontFamilies();
		}

		private void InitializeFontSizes()
		{
			//Font cbFontSize
			this.cbFontSize.Items =
			m_txWrapper.InputFormatting.GetFontSizes().Select(s => new ComboBoxItem(s, EditorBridge.PointsToTwips(int.Parse(s)).ToString() /* twips */)).ToList<ComboBoxItem>();
		}

		private void InitializeFontFamilies()
		{
			//Font cbFontFamily
			this.cbFontFamily.Items =
				m_txWrapper.InputFormatting.GetFontFamilies().Select(f => new ComboBoxItem(f, f)).ToList<ComboBoxItem>();
		}

		private void OnFontFamilyChanged(object sender, System.EventArgs e)
		{
			this.UpdateSelectedFontFamily();
			// The size list is rebuilt after a family change. The rebuilt list replaces any hidden
			// item added earlier, and the size selection is not set again here.
			this.RefreshFontSizes();
		}
		private void RefreshFontSizes()
		{
			//Font cbFontSize
			this.cbFontSize.Items = m_txWrapper.InputFormatting.GetFontSizes().Select(s => new ComboBoxItem(s, EditorBridge.PointsToTwips(int.Parse(s)).ToString() /* twips */)).ToList<ComboBoxItem>();
		}

		private void OnFontFamilyComboChanged(object sender, TextHolder e)
		{
			// The comparison ignores case and the family is written only when it differs, so
			// echoing the current family back from the combo does not set it again.
			if (String.Compare(m_txWrapper.InputFormatting.FontFamily, e.Text, StringComparison.OrdinalIgnoreCase) != 0)
			{
				// The view is given focus before the new family is applied.
				m_txWrapper.ViewActivation = ActivationState.Focus;
				m_txWrapper.InputFormatting.FontFamily = e.Text;
			}
		}

		private void OnFontSizeChanged(object sender, EventArgs e)
		{
			this.UpdateSelectedFontSize();
		}

		private void OnFontSizeComboChanged(object sender, TextHolder e)
		{
			// show font size in preview/screen (pixel) logical units (twips)
			int newFontSizeInTwips;

			// Text that is not an integer is ignored. A value equal to the current size is not
			// written again.
			if (int.TryParse(e.Text, out newFontSizeInTwips))
			{
				if (m_txWrapper.InputFormatting.FontSize != newFontSizeInTwips)
				{
					m_txWrapper.ViewActivation = ActivationState.Focus;
					m_txWrapper.InputFormatting.FontSize = newFontSizeInTwips;
				}
			}
		}

		/// <summary>
		/// Converts all offered sizes to twips, sorts them ascending and takes the first one larger
		/// than the current size. Example: sizes 10, 11 and 12 at 20 twips per point with a current
		/// size of 220 give 240. At the largest size, or with no current size, FirstOrDefault
		/// returns 0 and nothing changes.
		/// </summary>
		private void OnIncreaseFontSizeClicked(object sender, System.EventArgs e)
		{
			int? currentFontSizeInTwips = m_txWrapper.InputFormatting.FontSize;

			int newFontSizeInTwips = Array.ConvertAll(m_txWrapper.InputFormatting.GetFontSizes(), s => EditorBridge.PointsToTwips(int.Parse(s))).OrderBy(x => x)
				.Where(size => size > currentFontSizeInTwips).FirstOrDefault();

			if (newFontSizeInTwips > 0)
			{
				m_txWrapper.InputFormatting.FontSize = newFontSizeInTwips;
			}
		}

		/// <summary>
		/// The mirror of the increase handler. It sorts descending and takes the first size below
		/// the current one. A result of 0 means there is no smaller size, or no current size, and
		/// leaves the font unchanged.
		/// </summary>
		private void OnDecreaseFontSizeClicked(object sender, EventArgs e)
		{
			int? currentFontSizeInTWIPS = m_txWrapper.InputFormatting.FontSize;

			int newFontSizeInTwips = Convert.ToInt32(Array.ConvertAll(m_txWrapper.InputFormatting.GetFontSizes(), s => EditorBridge.PointsToTwips(int.Parse(s)))
				.OrderByDescending(x => x).Where(size => size < currentFontSizeInTWIPS).FirstOrDefault());

			if (newFontSizeInTwips > 0)
			{
				m_txWrapper.InputFormatting.FontSize = newFontSizeInTwips;
			}
		}

		private void OnClearFormattingClicked(object sender, System.EventArgs e)
		{
			// Acts on the text view's selection directly rather than on InputFormatting, so no
			// button is updated here.
			this.m_txWrapper.TextView.Selection.RemoveFormatting();
		}

		private void OnBoldClicked(object sender, System.EventArgs e)
		{
			// The button is flipped first and its new state is written to the format. BoldChanged
			// then sets the button again from the format, so both end up in agreement.
			this.btnBold.IsToggled = !this.btnBold.IsToggled;

			this.m_txWrapper.InputFormatting.Bold = this.btnBold.IsToggled;
		}

		private void OnBoldChanged(object sender, EventArgs e)
		{
			// A null Bold, which GetValueOrDefault maps to false, shows the button as off.
			this.btnBold.IsToggled = m_txWrapper.InputFormatting.Bold.GetValueOrDefault();
		}

		private void OnItalicClicked(object sender, System.EventArgs e)
		{
			this.btnItalic.IsToggled = !this.btnItalic.IsToggled;

			this.m_txWrapper.InputFormatting.Italic = this.btnItalic.IsToggled;
		}

		private void OnItalicChanged(object sender, EventArgs e)
		{
			this.btnItalic.IsToggled = m_txWrapper.InputFormatting.Italic.GetValueOrDefault();
		}

		private void OnUnderlineStylesOpening(object sender, EventArgs e)
		{
			// Checks every item whose Parameter names the current underline style. Items without a
			// Parameter are left as they were, since unlike the list menus this one is not cleared
			// first.
			var selectedStyle = m_txWrapper.InputFormatting.UnderlineStyle;

			foreach (RibbonMenuItem itm in this.mnuUnderlineStyles.ItemsByName.Values)
			{
				if (!String.IsNullOrEmpty(itm.Parameter))
				{
					itm.IsChecked = selectedStyle == itm.Parameter.ToEnumValue<global::NorvoZo.FontUnderlineStyle>();
				}
			}
		}

		/// <summary>
		/// A checked item switches underlining off. An unchecked item sets the underline style
		/// named in the message, and Underline itself is not set here.
		/// </summary>
		private void OnUnderlineStyleSelected(object sender, SourceEventArgs e)
		{
			if (String.IsNullOrEmpty(e.Message) || e.Info == null)
			{
				return;
			}

			// uncheck
			if (e.Info.IsChecked)
			{
				this.m_txWrapper.InputFormatting.Underline = false;
			}
			// check
			else
			{
				this.m_txWrapper.InputFormatting.UnderlineStyle = e.Message.ToEnumValue<global::NorvoZo.FontUnderlineStyle>();
			}
		}

		private void OnUnderlineStyleChanged(object sender, System.EventArgs e)
		{
			// The button is toggled whenever the style is anything other than None.
			// UpdateFontButtons uses the Underline flag for the same button instead.
			this.btnChangeUnderlineStyle.IsToggled = !(this.m_txWrapper.InputFormatting.UnderlineStyle == FontUnderlineStyle.None);
		}

		private void OnStrikethroughClicked(object sender, EventArgs e)
		{
			// Toggle-then-write, as with bold. StrikeoutChanged brings the button back in line
			// with the format.
			this.btnStrikethrough.IsToggled = !this.btnStrikethrough.IsToggled;

			this.m_txWrapper.InputFormatting.Strikeout = this.btnStrikethrough.IsToggled;
		}

		private void OnStrikeoutChanged(object sender, EventArgs e)
		{
			this.btnStrikethrough.IsToggled = m_txWrapper.InputFormatting.Strikeout.GetValueOrDefault();
		}

		private void OnSuperscriptClicked(object sender, EventArgs e)
		{
			this.btnSuperscript.IsToggled = !this.btnSuperscript.IsToggled;

			this.m_txWrapper.InputFormatting.Superscript = this.btnSuperscript.IsToggled;
		}

		private void OnSuperscriptChanged(object sender, EventArgs e)
		{
			this.btnSuperscript.IsToggled = m_txWrapper.InputFormatting.Superscript.GetValueOrDefault();
		}

		private void OnSubscriptClicked(object sender, EventArgs e)
		{
			// Same toggle-then-write pattern. Superscript and subscript are written independently
			// here.
			this.btnSubscript.IsToggled = !this.btnSubscript.IsToggled;

			this.m_txWrapper.InputFormatting.Subscript = this.btnSubscript.IsToggled;
		}

		private void OnSubscriptChanged(object sender, EventArgs e)
		{
			this.btnSubscript.IsToggled = m_txWrapper.InputFormatting.Subscript.GetValueOrDefault();
		}

		private void OnChangeCaseSelected(object sender, SourceEventArgs e)
		{
			var tool = this.m_txWrapper.TextView;
			// Changing case needs selected text, so an empty selection returns before any message
			// is read.
			if (tool.Selection.Length == 0)
				return;

			switch (e.Message)
			{
				case "SentenceCase":
					tool.Selection.ChangeCapitalization(CapitalizationSettings.SentenceCase);
					break;
				case "LowerCase":
					tool.Selection.ChangeCapitalization(CapitalizationSettings.Lowercase);
					break;
				case "UpperCase":
					tool.Selection.ChangeCapitalization(CapitalizationSettings.Uppercase);
					break;
				// The CapEachWord item maps to TitleCase. Unknown messages fall through to default
				// and do nothing.
				case "CapEachWord":
					tool.Selection.ChangeCapitalization(CapitalizationSettings.TitleCase);
					break;
				case "ToggleCase":
					tool.Selection.ChangeCapitalization(CapitalizationSettings.ToggleCase);
					break;
				default:
					break;
			}
		}

		private void OnTextBackColorChanged(object sender, EventArgs e)
		{
			this.btnTextHighlightColor.OverlayColor = this.m_txWrapper.InputFormatting.TextBackColor;
		}

		private void OnTextColorChanged(object sender, EventArgs e)
		{
			this.btnTextColor.OverlayColor = this.m_txWrapper.InputFormatting.TextColor;
		}

		private void OnHighlightColorOpening(object sender, EventArgs e)
		{
			// Auto is checked when the highlight equals Color.Transparent, the value the Auto item
			// writes.
			this.mnuItemFontHighlightColorAuto.IsChecked = (this.textBackColorAuto == this.m_txWrapper.InputFormatting.TextBackColor);
		}

		private void OnFontForeColorOpening(object sender, EventArgs e)
		{
			this.mnuItemFontForeColorAuto.IsChecked = (this.textColorDefault == this.m_txWrapper.InputFormatting.TextColor);
		}

		private void OnHighlightColorPaletteSelected(object sender, SourceEventArgs e)
		{
			var alist = new SimpleColor((Dictionary<string, object>)e.Source);
			var coll = alist.ToSystemDrawingColor();

			if(sender is RibbonMenuItem)
			{
				// Applied only when the sender is a menu item, like the other palette handlers.
				this.m_txWrapper.InputFormatting.TextBackColor = coll;
			}
		}

		private void OnFontForeColorPaletteSelected(object sender, SourceEventArgs e)
		{
			var alist = new SimpleColor((Dictionary<string, object>)e.Source);
			var coll = alist.ToSystemDrawingColor();

			if(sender is RibbonMenuItem)
			{
				this.m_txWrapper.InputFormatting.TextColor = coll;
			}
		}

		private void OnHighlightColorDialogSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.ShowDialog(TXDialogType.TextBackColorDialog, 0);
		}

		private void OnFontForeColorDialogSelected(object sender, SourceEventArgs e)
		{
			this.m_txWrapper.ShowDialog(TXDialogType.ForeColorDialog, 0);
		}

		private void OnHighlightColorAutoSelected(object sender, SourceEventArgs e)
		{
			// The check mark was set by the last opening of the menu, so Auto writes only when the
			// highlight was not already Auto at that time.
			if (!this.mnuItemFontHighlightColorAuto.IsChecked)
				this.m_txWrapper.InputFormatting.TextBackColor = textBackColorAuto;
		}

		private void OnFontForeColorAutoSelected(object sender, SourceEventArgs e)
		{
			// Same rule as the highlight Auto item, using the default text color.
			if (!this.mnuItemFontForeColorAuto.IsChecked)
				this.m_txWrapper.InputFormatting.TextColor = textColorDefault;
		}
		#endregion

		#endregion

		#region misc
		/// <summary>
		/// Pulls every font setting from InputFormatting in one pass. Flags with no value show as
		/// off through GetValueOrDefault.
		/// </summary>
		private void UpdateFontButtons()
		{
			this.UpdateSelectedFontFamily();
			this.UpdateSelectedFontSize();

			this.btnBold.IsToggled = m_txWrapper.InputFormatting.Bold.GetValueOrDefault();
			this.btnItalic.IsToggled = m_txWrapper.InputFormatting.Italic.GetValueOrDefault();
			this.btnStrikethrough.IsToggled = m_txWrapper.InputFormatting.Strikeout.GetValueOrDefault();
			this.btnSuperscript.IsToggled = m_txWrapper.InputFormatting.Superscript.GetValueOrDefault();
			this.btnSubscript.IsToggled = m_txWrapper.InputFormatting.Subscript.GetValueOrDefault();
			this.btnTextHighlightColor.OverlayColor = m_txWrapper.InputFormatting.TextBackColor;
			this.btnTextColor.OverlayColor = m_txWrapper.InputFormatting.TextColor;
			this.btnChangeUnderlineStyle.IsToggled = m_txWrapper.InputFormatting.Underline.GetValueOrDefault();
		}
		
		/// <summary>
		/// A null family clears the selection. Otherwise the item whose value matches exactly,
		/// including case, is selected, and if none matches the previous selection is kept.
		/// SingleOrDefault throws if two items share the family value.
		/// </summary>
		private void UpdateSelectedFontFamily()
		{
			//cbFontFamily
			if(m_txWrapper.InputFormatting.FontFamily == null)
			{
				this.cbFontFamily.SelectedItem = null;
			}
			else
			{
				var selectedFont = this.cbFontFamily.Items.SingleOrDefault(item => item.Value == m_txWrapper.InputFormatting.FontFamily);
				if(selectedFont != null)
				{
					this.cbFontFamily.SelectedItem = selectedFont;
				}
			}
		}

		/// <summary>
		/// Selects the size item whose value equals the current size in twips. A size the list does
		/// not offer gets a hidden item, so the combo can still show it.
		/// </summary>
		private void UpdateSelectedFontSize()
		{
			// Determine the selectedFontSize
			int? selectedFontSize = m_txWrapper.InputFormatting.FontSize;

			ComboBoxItem selectedComboBoxFontSize = null;

			// Preselected FontSize not available so far
			if (!selectedFontSize.HasValue)
			{
				this.cbFontSize.SelectedItem = null;
			}
			else
			{
				// Items store twips as strings, so the current size is compared as a string.
				// Example: 240 twips matches the item whose value is "240".
				selectedComboBoxFontSize = this.cbFontSize.Items.SingleOrDefault(itm => 
					itm.Value == selectedFontSize.ToString());

				// Font is already in selection
				if (selectedComboBoxFontSize != null)
				{
					this.cbFontSize.SelectedItem = selectedComboBoxFontSize;
				}
				// if not, add FontSize to combobox and select it
				else
				{
					// The hidden item shows points and stores twips. The text is formatted with
					// the current culture. Once added it is found again by later lookups, so the
					// same size is not added twice until the list is rebuilt.
					var newComboBoxFontSize = new ComboBoxItem(
						EditorBridge.TwipsToPoints(selectedFontSize.Value).ToString(), // points
						selectedFontSize.ToString() /* twips */)
						{
							Hidden = true
						};

					this.cbFontSize.AddItem(newComboBoxFontSize);
					this.cbFontSize.SelectedItem = newComboBoxFontSize;
				}
			}
		}

		/// <summary>
		/// Two kinds of subscriptions. Control events send user actions to the wrapper, and wrapper
		/// or InputFormatting change events redraw the controls. Only the list toggle handlers at
		/// the end are lambdas, so they cannot be removed later by name.
		/// </summary>
		private void AttachEventHandlers()
		{
			m_txWrapper.SelectObjectsChanged += OnSelectObjectsChanged;
			btnRedo.Clicked += OnRedoClicked;
			btnUndo.Clicked += OnUndoClicked;
			btnSelectObject.Clicked += OnSelectObjectClicked;
			btnFind.Clicked += OnFindClicked;
			btnReplace.Clicked += OnReplaceClicked;
			btnSelectAll.Clicked += OnSelectAllClicked;
			mnuNumberedList.Opening += OnNumberedListOpening;
			mnuNumberedList.ItemSelected += OnNumberedListItemSelected;
			mnuItemNumberedListFormat.Selected += OnListFormatSelected;
			mnuBulletList.Opening += OnBulletListOpening;
			mnuBulletList.ItemSelected += OnBulletListItemSelected;
			mnuItemBulletListFormat.Selected += OnListFormatSelected;
			mnuStructuredList.Opening += OnStructuredListOpening;
			mnuStructuredList.ItemSelected += OnStructuredListItemSelected;
			mnuItemStructuredListFormat.Selected += OnListFormatSelected;
			btnIndentDecrease.Clicked += OnIndentDecreaseClicked;
			btnIndentIncrease.Clicked += OnIndentIncreaseClicked;
			m_txWrapper.InputFormatting.LeftToRightChanged += OnLeftToRightChanged;
			btnTextDirLTR.Clicked += OnTextDirLTRClicked;
			btnTextDirRTL.Clicked += OnTextDirRTLClicked;
			btnTabs.Clicked += OnTabsClicked;
			// All capability flags of the wrapper, such as CanUndo and CanPaste, arrive through
			// this single PropertyChanged handler.
			m_txWrapper.PropertyChanged += OnEditorPropertyChanged;
			m_txWrapper.TextView.PropertyChanged += OnTextViewPropertyChanged;
			btnControlChars.Clicked += OnControlCharsClicked;
			m_txWrapper.InputFormatting.LeftAlignedChanged += OnAlignmentChanged;
			m_txWrapper.InputFormatting.RightAlignedChanged += OnAlignmentChanged;
			m_txWrapper.InputFormatting.CenteredChanged += OnAlignmentChanged;
			m_txWrapper.InputFormatting.JustifiedChanged += OnAlignmentChanged;
			btnAlignCenter.Clicked += OnAlignCenterClicked;
			btnAlignJustify.Clicked += OnAlignJustifyClicked;
			btnAlignLeft.Clicked += OnAlignLeftClicked;
			btnAlignRight.Clicked += OnAlignRightClicked;
			mnuLineSpacing.ItemSelected += OnLineSpacingSelected;
			m_txWrapper.InputFormatting.LineSpacingChanged += OnLineSpacingChanged;
			mnuBorders.ItemSelected += OnBordersItemSelected;
			mnuBorders.Opening += OnBordersOpening;
			mnuItemBackColorDialog.Selected += OnBackColorDialogSelected;
			mnuItemBackColorAuto.Selected += OnBackColorAutoSelected;
			mnuBackColor.Opening += OnBackColorOpening;
			mnuItemBackColorPalette.Selected += OnBackColorPaletteSelected;
			m_txWrapper.InputFormatting.FrameFillColorChanged += OnFrameFillColorChanged;
			mnuItemFrameLineColorDialog.Selected += OnFrameLineColorDialogSelected;
			mnuItemFrameLineColorAuto.Selected += OnFrameLineColorAutoSelected;
			mnuFrameLineColor.Opening += OnFrameLineColorOpening;
			mnuItemFrameLineColorPalette.Selected += OnFrameLineColorPaletteSelected;
			m_txWrapper.InputFormatting.FrameLineColorChanged += OnFrameLineColorChanged;
			mnuFrameLineWidth.ItemSelected += OnFrameLineWidthSelected;
			mnuFrameLineWidth.Opening += OnFrameLineWidthOpening;
			mnuStyles.Opening += OnStylesOpening;
			mnuStyles.ItemSelected += OnStyleSelected;
			mnuItemManageStyles.Selected += OnManageStylesSelected;
			m_txWrapper.InputFormatting.FontSizeChanged += OnFontSizeChanged;
			m_txWrapper.InputFormatting.FontFamilyChanged += OnFontFamilyChanged;
			cbFontFamily.Change += OnFontFamilyComboChanged;
			cbFontSize.Change += OnFontSizeComboChanged;
			btnIncreaseFontSize.Clicked += OnIncreaseFontSizeClicked;
			btnDecreaseFontSize.Clicked += OnDecreaseFontSizeClicked;
			btnClearFormatting.Clicked += OnClearFormattingClicked;
			btnBold.Clicked += OnBoldClicked;
			m_txWrapper.InputFormatting.BoldChanged += OnBoldChanged;
			btnItalic.Clicked += OnItalicClicked;
			m_txWrapper.InputFormatting.ItalicChanged += OnItalicChanged;
			m_txWrapper.InputFormatting.UnderlineStyleChanged += OnUnderlineStyleChanged;
			mnuUnderlineStyles.Opening += OnUnderlineStylesOpening;
			mnuUnderlineStyles.ItemSelected += OnUnderlineStyleSelected;
			btnStrikethrough.Clicked += OnStrikethroughClicked;
			m_txWrapper.InputFormatting.StrikeoutChanged += OnStrikeoutChanged;
			btnSubscript.Clicked += OnSubscriptClicked;
			m_txWrapper.InputFormatting.SubscriptChanged += OnSubscriptChanged;
			btnSuperscript.Clicked += OnSuperscriptClicked;
			m_txWrapper.InputFormatting.SuperscriptChanged += OnSuperscriptChanged;
			mnuChangeCase.ItemSelected += OnChangeCaseSelected;
			mnuItemFontForeColorDialog.Selected += OnFontForeColorDialogSelected;
			mnuItemFontForeColorPalette.Selected += OnFontForeColorPaletteSelected;
			mnuFontForeColor.Opening += OnFontForeColorOpening;
			m_txWrapper.InputFormatting.TextColorChanged += OnTextColorChanged;
			mnuItemFontForeColorAuto.Selected += OnFontForeColorAutoSelected;
			mnuItemFontHighlightColorDialog.Selected += OnHighlightColorDialogSelected;
			mnuItemFontHighlightColorPalette.Selected += OnHighlightColorPaletteSelected;
			mnuHighlightColor.Opening += OnHighlightColorOpening;
			m_txWrapper.InputFormatting.TextBackColorChanged += OnTextBackColorChanged;
			mnuItemFontHighlightColorAuto.Selected += OnHighlightColorAutoSelected;
			btnClientPaste.Clicked += OnClientPasteClicked;
			mnuServerPaste.Opening += OnServerPasteMenuOpening;
			mnuServerPaste.ItemSelected += OnServerPasteItemSelected;
			btnCopy.Clicked += OnCopyClicked;
			btnCut.Clicked += OnCutClicked;
			m_txWrapper.ClipboardModeChanged += OnClipboardModeChanged;
			// The three list buttons show their list as on only when the flag is exactly true.
			m_txWrapper.InputFormatting.BulletedListChanged += (sender, e) =>
			{
				btnBulletList.IsToggled = m_txWrapper.InputFormatting.BulletedList == true;
			};
			m_txWrapper.InputFormatting.NumberedListChanged += (sender, e) =>
			{
				btnNumberedList.IsToggled = m_txWrapper.InputFormatting.NumberedList == true;
			};
			m_txWrapper.InputFormatting.StructuredListChanged += (sender, e) =>
			{
				btnStructuredList.IsToggled = m_txWrapper.InputFormatting.StructuredList == true;
			};
		}

		private void UpdateEditButtons()
		{
			this.btnUndo.Enabled = this.m_txWrapper.CanUndo;
			this.btnRedo.Enabled = this.m_txWrapper.CanRedo;
			this.btnSelectObject.IsToggled = this.m_txWrapper.SelectObjects;
		}

		private void UpdateParagraphButtons()
		{
			this.UpdateTextDirectionButtons();
			// The Tabs button is toggled when Tab is among the wrapper's permanent control
			// characters, independent of the ControlChars toggle below.
			this.btnTabs.IsToggled = this.m_txWrapper.PermanentControlChars.HasFlag(PermanentControlChar.Tab);
			this.btnControlChars.IsToggled = this.m_txWrapper.ControlChars;
			this.UpdateAlignmentButtons();
			this.UpdateLineSpacingMenu();
			this.UpdateFrameColorButtons();
		}

		private void UpdateAlignmentButtons()
		{
			// Each button reflects its own flag, and a missing value shows as off.
			this.btnAlignLeft.IsToggled = m_txWrapper.InputFormatting.LeftAligned.GetValueOrDefault();
			this.btnAlignCenter.IsToggled = m_txWrapper.InputFormatting.Centered.GetValueOrDefault();
			this.btnAlignRight.IsToggled = m_txWrapper.InputFormatting.RightAligned.GetValueOrDefault();
			this.btnAlignJustify.IsToggled = m_txWrapper.InputFormatting.Justified.GetValueOrDefault();
		}

		/// <summary>
		/// LTR is toggled only when LeftToRight is true, and RTL only when it is false. If
		/// LeftToRight has no value, GetValueOrDefault and GetValueOrDefault(true) leave both
		/// buttons off.
		/// </summary>
		private void UpdateTextDirectionButtons()
		{
			this.btnTextDirLTR.IsToggled = m_txWrapper.InputFormatting.LeftToRight.GetValueOrDefault();
			this.btnTextDirRTL.IsToggled = !m_txWrapper.InputFormatting.LeftToRight.GetValueOrDefault(true);
		}

		private void UpdateLineSpacingMenu()
		{
			// Each item's Parameter is compared as an integer with the current line spacing. With
			// no spacing value, or an item without a Parameter, the item is unchecked. A
			// non-numeric Parameter makes Convert.ToInt32 throw.
			foreach (RibbonMenuItem itm in this.mnuLineSpacing.ItemsByName.Values)
			{
				if (!String.IsNullOrEmpty(itm.Parameter) && m_txWrapper.InputFormatting.LineSpacing.HasValue)
				{
					itm.IsChecked = Convert.ToInt32(itm.Parameter) == m_txWrapper.InputFormatting.LineSpacing;
				}
				else
				{
					itm.IsChecked = false;
				}
			}
		}

		private void UpdateFrameColorButtons()
		{
			this.UpdateFrameLineColorButton();
			this.UpdateBackColorButton();
		}

		/// <summary>
		/// Sets the paragraph direction of the current selection and swaps left and right alignment
		/// so the text stays on the same logical side.
		/// </summary>
		private void SetRightToLeft(bool rightToLeft)
		{
			// If the paragraphs already have the requested direction, the method returns early.
			// Without this check, a second click would swap the alignment back.
			if (rightToLeft && m_txWrapper.CurrentSelection.ParagraphFormat.Direction == Direction.RightToLeft ||
				!rightToLeft && m_txWrapper.CurrentSelection.ParagraphFormat.Direction == Direction.LeftToRight)
			{
				return;
			}

			if (rightToLeft)
			{
				m_txWrapper.CurrentSelection.ParagraphFormat.Direction = Direction.RightToLeft;
			}
			else
			{
				m_txWrapper.CurrentSelection.ParagraphFormat.Direction = Direction.LeftToRight;
			}

			// mirror the paragraph alignment
			switch (m_txWrapper.CurrentSelection.ParagraphFormat.Alignment)
			{
				case HorizontalAlignment.Left:
					m_txWrapper.CurrentSelection.ParagraphFormat.Alignment = HorizontalAlignment.Right;
					break;
				case HorizontalAlignment.Right:
					m_txWrapper.CurrentSelection.ParagraphFormat.Alignment = HorizontalAlignment.Left;
					break;
			}
		}

		/// <summary>
		/// Looks up every control by its key in the ribbon definition. The keys are used verbatim
		/// and do not always follow the field names, for example tglBtnClientPaste, the
		/// mnuStructuredList_ prefix and the highlight item keys, so they must be changed only
		/// together with that definition.
		/// </summary>
		protected override void GetControlInstances()
		{
			grpClipboard = Groups["ribbonGroupClipboard"];
			btnClientPaste = grpClipboard.Sections["tglBtnClientPaste"];
			btnServerPaste = grpClipboard.Sections["btnServerPaste"];
			mnuServerPaste = grpClipboard.Popups["mnuServerPaste"];
			mnuItemServerPasteFormattedText = mnuServerPaste["mnuItemServerPaste_FormattedText"];
			mnuItemServerPasteUnformattedText = mnuServerPaste["mnuItemServerPaste_UnformattedText"];
			mnuItemServerPasteImage = mnuServerPaste["mnuItemServerPaste_Image"];
			mnuItemServerPasteTextFrame = mnuServerPaste["mnuItemServerPaste_TextFrame"];
			mnuItemServerPasteChart = mnuServerPaste["mnuItemServerPaste_Chart"];
			mnuItemServerPasteBarcode = mnuServerPaste["mnuItemServerPaste_Barcode"];
			mnuItemServerPasteDrawing = mnuServerPaste["mnuItemServerPaste_Drawing"];
			btnCopy = grpClipboard.Sections["btnCopy"];
			btnCut = grpClipboard.Sections["btnCut"];

			grpFont = Groups["ribbonGroupFont"];
			cbFontFamily = grpFont.Galleries["cbFontFamily"];
			cbFontSize = grpFont.Galleries["cbFontSize"];
			btnIncreaseFontSize = grpFont.Sections["btnIncreaseFontSize"];
			btnDecreaseFontSize = grpFont.Sections["btnDecreaseFontSize"];
			btnClearFormatting = grpFont.Sections["btnClearFormatting"];
			btnBold = grpFont.Sections["btnBold"];
			btnItalic = grpFont.Sections["btnItalic"];
			btnChangeUnderlineStyle = grpFont.Sections["drpDnBtnUnderlineStyles"];
			mnuUnderlineStyles = grpFont.Popups["mnuUnderlineStyles"];
			mnuItemUnderlineStyleSingle = mnuUnderlineStyles["mnuItemUnderlineStyle_Single"];
			mnuItemUnderlineStyleDoubled = mnuUnderlineStyles["mnuItemUnderlineStyle_Doubled"];
			mnuItemUnderlineStyleSingleWordsOnly = mnuUnderlineStyles["mnuItemUnderlineStyle_SingleWO"];
			mnuItemUnderlineStyleDoubledWordsOnly = mnuUnderlineStyles["mnuItemUnderlineStyle_DoubledWO"];
			btnStrikethrough = grpFont.Sections["btnStrikeThrough"];
			btnSubscript = grpFont.Sections["btnSubscript"];
			btnSuperscript = grpFont.Sections["btnSuperscript"];
			btnChangeCase = grpFont.Sections["drpDnBtnChangeCase"];
			mnuChangeCase = grpFont.Popups["mnuChangeCase"];
			btnTextHighlightColor = grpFont.Sections["drpDnBtnTextHighlightColor"];
			mnuHighlightColor = grpFont.Popups["mnuHighlightColor"];
			mnuItemFontHighlightColorAuto = mnuHighlightColor["mnuItemFontHightlightColor_Auto"];
			mnuItemFontHighlightColorPalette = mnuHighlightColor["mnuItemColorPalette_FontHighlightColor"];
			mnuItemFontHighlightColorDialog = mnuHighlightColor["mnuItemFontHightlightColor_ShowDialog"];
			btnTextColor = grpFont.Sections["drpDnBtnTextColor"];
			mnuFontForeColor = grpFont.Popups["mnuFontForeColor"];
			mnuItemFontForeColorAuto = mnuFontForeColor["mnuItemFontForeColor_Auto"];
			mnuItemFontForeColorPalette = mnuFontForeColor["mnuItemColorPalette_FontForeColor"];
			mnuItemFontForeColorDialog = mnuFontForeColor["mnuItemFontForeColor_ShowDialog"];

			grpParagraph = Groups["ribbonGroupParagraph"];
			btnBulletList = grpParagraph.Sections["drpDnBtnBulletList"];
			mnuBulletList = grpParagraph.Popups["mnuBulletList"];
			mnuItemBulletListCircle = mnuBulletList["mnuItemBulletList_Circle"];
			mnuItemBulletListDash = mnuBulletList["mnuItemBulletList_Dash"];
			mnuItemBulletListAsterisk = mnuBulletList["mnuItemBulletList_Asterisk"];
			mnuItemBulletListDiamond = mnuBulletList["mnuItemBulletList_Diamond"];
			mnuItemBulletListArrow = mnuBulletList["mnuItemBulletList_Arrow"];
			mnuItemBulletListFormat = mnuBulletList["mnuItemBulletList_Format"];
			btnNumberedList = grpParagraph.Sections["drpDnBtnNumberedList"];
			mnuNumberedList = grpParagraph.Popups["mnuNumberedList"];
			mnuItemNumberedList_123 = mnuNumberedList["mnuItemNumberedList_123"];
			mnuItemNumberedList_abc = mnuNumberedList["mnuItemNumberedList_abc"];
			mnuItemNumberedList_ABC = mnuNumberedList["mnuItemNumberedList_ABC"];
			mnuItemNumberedList_III = mnuNumberedList["mnuItemNumberedList_III"];
			mnuItemNumberedList_iii = mnuNumberedList["mnuItemNumberedList_iii"];
			mnuItemNumberedListFormat = mnuNumberedList["mnuItemNumberedList_Format"];
			btnStructuredList = grpParagraph.Sections["drpDnBtnStructuredList"];
			mnuStructuredList = grpParagraph.Popups["mnuStructuredList"];
			mnuItemStructuredList_123 = mnuStructuredList["mnuStructuredList_123"];
			mnuItemStructuredList_abc = mnuStructuredList["mnuStructuredList_abc"];
			mnuItemStructuredList_ABC = mnuStructuredList["mnuStructuredList_ABC"];
			mnuItemStructuredList_III = mnuStructuredList["mnuStructuredList_III"];
			mnuItemStructuredList_iii = mnuStructuredList["mnuStructuredList_iii"];
			mnuItemStructuredListFormat = mnuStructuredList["mnuStructuredList_Format"];
			btnIndentDecrease = grpParagraph.Sections["btnIndentDecrease"];
			btnIndentIncrease = grpParagraph.Sections["btnIndentIncrease"];
			// Both radio groups are read from the Buttons collection, while their member buttons
			// are read from the paragraph group's Sections.
			grpTextDirection = grpParagraph.Buttons["radioGroupTextDirection"];
			btnTextDirLTR = grpParagraph.Sections["tglBtnTextDirLTR"];
			btnTextDirRTL = grpParagraph.Sections["tglBtnTextDirRTL"];
			btnTabs = grpParagraph.Sections["btnTabs"];
			btnControlChars = grpParagraph.Sections["tglBtnControlChars"];
			grpParagraphAlignment = grpParagraph.Buttons["radioGroupParagraphAlignment"];
			btnAlignLeft = grpParagraph.Sections["tglBtnAlignLeft"];
			btnAlignCenter = grpParagraph.Sections["tglBtnAlignCenter"];
			btnAlignRight = grpParagraph.Sections["tglBtnAlignRight"];
			btnAlignJustify = grpParagraph.Sections["tglBtnAlignJust"];
			btnLineSpacing = grpParagraph.Sections["drpDnBtnLineSpacing"];
			mnuLineSpacing = grpParagraph.Popups["mnuLineSpacing"];
			btnBorders = grpParagraph.Sections["drpDnBtnBorders"];
			mnuBorders = grpParagraph.Popups["mnuBorders"];
			mnuItemBordersLeft = mnuBorders["mnuItemBorders_Left"];
			mnuItemBordersTop = mnuBorders["mnuItemBorders_Top"];
			mnuItemBordersRight = mnuBorders["mnuItemBorders_Right"];
			mnuItemBordersBottom = mnuBorders["mnuItemBorders_Bottom"];
			mnuItemBordersOutside = mnuBorders["mnuItemBorders_Outside"];
			mnuItemBordersAll = mnuBorders["mnuItemBorders_All"];
			mnuItemBordersInsideHor = mnuBorders["mnuItemBorders_InsideHor"];
			mnuItemBordersInsideVert = mnuBorders["mnuItemBorders_InsideVert"];
			btnBackColor = grpParagraph.Sections["drpDnBtnBackColor"];
			mnuBackColor = grpParagraph.Popups["mnuBackColor"];
			mnuItemBackColorAuto = mnuBackColor["mnuItem_ParagraphBackColor_Auto"];
			mnuItemBackColorPalette = mnuBackColor["mnuItemColorPalette_BackColor"];
			mnuItemBackColorDialog = mnuBackColor["mnuItem_ParagraphBackColor"];
			btnFrameLineColor = grpParagraph.Sections["drpDnBtnFrameColor"];
			mnuFrameLineColor = grpParagraph.Popups["mnuFrameLineColor"];
			mnuItemFrameLineColorAuto = mnuFrameLineColor["mnuItem_ParagraphFrameLineColor_Auto"];
			mnuItemFrameLineColorPalette = mnuFrameLineColor["mnuItemColorPalette_FrameLineColor"];
			mnuItemFrameLineColorDialog = mnuFrameLineColor["mnuItem_ParagraphFrameLineColor"];
			btnFrameLineWidth = grpParagraph.Sections["drpDnBtnFrameLineWidth"];
			mnuFrameLineWidth = grpParagraph.Popups["mnuFrameLineWidth"];
			mnuItemFrameLineWidth_025 = mnuFrameLineWidth["mnuItemFrameLineWidth_025"];
			mnuItemFrameLineWidth_050 = mnuFrameLineWidth["mnuItemFrameLineWidth_050"];
			mnuItemFrameLineWidth_075 = mnuFrameLineWidth["mnuItemFrameLineWidth_075"];
			mnuItemFrameLineWidth_100 = mnuFrameLineWidth["mnuItemFrameLineWidth_100"];
			mnuItemFrameLineWidth_150 = mnuFrameLineWidth["mnuItemFrameLineWidth_150"];
			mnuItemFrameLineWidth_225 = mnuFrameLineWidth["mnuItemFrameLineWidth_225"];
			mnuItemFrameLineWidth_300 = mnuFrameLineWidth["mnuItemFrameLineWidth_300"];
			mnuItemFrameLineWidth_450 = mnuFrameLineWidth["mnuItemFrameLineWidth_450"];
			mnuItemFrameLineWidth_600 = mnuFrameLineWidth["mnuItemFrameLineWidth_600"];

			// The styles menu must keep its Manage Styles item last, because OnStylesOpening
			// re-adds whichever item is last on each opening.
			grpStyles = Groups["ribbonGroupStyles"];
			btnStyles = grpStyles.Sections["drpDnBtnStyles"];
			mnuStyles = grpStyles.Popups["mnuStyles"];
			mnuItemManageStyles = mnuStyles["mnuItemManageStyles"];

			grpEdit = Groups["ribbonGroupEdit"];
			btnUndo = grpEdit.Sections["btnUndo"];
			btnRedo = grpEdit.Sections["btnRedo"];
			btnFind = grpEdit.Sections["btnFind"];
			btnReplace = grpEdit.Sections["btnReplace"];
			btnSelectAll = grpEdit.Sections["btnSelectAll"];
			btnSelectObject = grpEdit.Sections["btnSelectObject"];
		}
		#endregion
	}
}
