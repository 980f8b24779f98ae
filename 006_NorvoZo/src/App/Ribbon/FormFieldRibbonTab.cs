/*
 * Drives the ribbon tab that inserts, inspects and edits form fields and controls form validation
 * highlighting. GetControlInstances looks up every ribbon control by name; Initialize then seeds
 * the validation toggle, registers the property groups for edit-state handling and wires all
 * events. Editor events (field entered or left, text part activated, contents reset, document
 * loaded) all pass through ClearFormField and then ShowFormFieldProps. Together these keep
 * m_formField as the single current field and show only the property group for its type. Ribbon
 * control events write values back into m_formField, while settings and validation events refresh
 * the controls and the highlighting of conditionally assigned fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;
using App.Overlays;
using Frames;
using NorvoZo.ServerVisualisation;

namespace App.Ribbon
{
    /// <summary>
    /// Holds a reference to every control on the tab. These fields are assigned only in
    /// GetControlInstances, so Initialize and every handler depend on that having run first.
    /// </summary>
    internal class FormFieldRibbonTab : RibbonTab
    {
        /// <summary>
        /// The field currently shown, or null when none is resolved, or when the document is
        /// read-only in edit mode 2. Every property handler casts it to its concrete type and does
        /// nothing when the cast fails.
        /// </summary>
        private FormField m_formField;
        /// <summary>
        /// Hash code of the last field dropped by ClearFormField; null until a field has first been
        /// cleared. The Show*Props methods compare it with the new field's hash and skip refilling
        /// the type-specific controls when they are equal, so leaving and re-entering the same
        /// field leaves those controls as they were.
        /// </summary>
        private int? m_lastFieldHash;
        /// <summary>
        /// Black at alpha 60 of 255. Applied to conditionally assigned fields whose value is valid,
        /// and to all of them when invalid-value highlighting is off.
        /// </summary>
        private static readonly Color ValidHighlightColor = Color.FromArgb(60, 0, 0, 0);
        /// <summary>
        /// Yellow at the same alpha, used only while highlighting is on and the field has no valid
        /// value.
        /// </summary>
        private static readonly Color InvalidHighlightColor = Color.FromArgb(60, Color.Yellow);
        /// <summary>
        /// Captured once in Initialize so the highlight toggle can restore it after switching the
        /// display color to transparent.
        /// </summary>
        private Color m_formFieldColor; //< Field highlighting color

        /// <summary>
        /// Width given to new fields outside table cells, and the upper bound for new fields inside
        /// frames.
        /// </summary>
        private const int DefaultFieldWidth = 1701;
        /// <summary>
        /// Subtracted from a cell or frame width so that a new field fits inside it; for example, a
        /// cell 2000 wide yields a field 1886 wide.
        /// </summary>
        private const int FieldMargin = 114;
        /// <summary>
        /// Occurs when the user cancelled a selection.
        /// </summary>
        public event EventHandler SelectionCanceled;

        //Form fields tab --------------------------------
        //Insert form fields group
        private RibbonGroup2 m_grpInsertFormFields;
        /// <summary>
        /// Each insert button creates one kind of field and adds it through FormFields.Add on the
        /// generator.
        /// </summary>
        private RibbonButton m_btnInsertTextFormField;
        private RibbonButton m_btnInsertCheckBoxField;
        private RibbonButton m_btnInsertComboBoxField;
        private RibbonButton m_btnInsertDropDownListField;
        private RibbonButton m_btnInsertDateFormField;

        //Edit form fields group parent
        private RibbonGroup2 m_grpEditFormFields;
        /// <summary>
        /// Enabled only while a field is cached: ShowFormFieldProps enables it, ClearFormField
        /// disables it, and UpdateValidationControls additionally requires CanEdit.
        /// </summary>
        private RibbonButton m_btnDeleteFormField;
        private RibbonButton m_btnRemoveFormFieldsContent;
        /// <summary>
        /// Its toggled state is flipped by its own click handler, not by the control.
        /// </summary>
        private RibbonButton m_tglBtnHighlightFormFields;
        private RibbonButton m_btnPreviousFormField;
        private RibbonButton m_btnNextFormField;

        //Form validation group parent
        private RibbonGroup2 m_grpFormValidation;
        /// <summary>
        /// Mirrors the wrapper's FormFieldValidationEnabled. Clicks only write the wrapper
        /// property, and the toggle follows through OnWrapperPropertyChanged.
        /// </summary>
        private RibbonButton m_tglBtnEnableFormValidation;
        private RibbonButton m_tglBtnHighlightInvalidValues;
        private RibbonButton m_btnPreviousInvalidValueFormField;
        private RibbonButton m_btnNextInvalidValueFormField;
        /// <summary>
        /// Enabled exactly when the validation toggle is on, as set in Initialize and
        /// SyncFormValidationState.
        /// </summary>
        private RibbonButton m_btnManageConditionalInstructions;

        //Form field props group
        private RibbonGroup2 m_grpFormFieldProps;

        /// <summary>
        /// Common to all field types: ShowFormFieldProps fills the name and ID boxes, and their
        /// Changed handlers write Name and ID back to the field.
        /// </summary>
        private RibbonImage m_imgFormFieldName;
        private RibbonLabel m_lblFormFieldName;
        private RibbonTextBox m_txtFormFieldName;
        private RibbonImage m_imgFormFieldID;
        private RibbonLabel m_lblFormFieldID;
        private RibbonTextBox m_txtFormFieldID;
        /// <summary>
        /// After a clear followed by a show, at most one of the type-specific groups below is
        /// visible, chosen by the field's concrete type.
        /// </summary>
        private RibbonGroup2 m_grpTextFormFieldProps;

        /// <summary>
        /// The width box shows the field's empty width converted by TwipsToMillimeters; edits are
        /// converted back with MillimetersToTwips.
        /// </summary>
        private RibbonImage m_imgTextFormFieldEmptyWidth;
        private RibbonLabel m_lblTextFormFieldEmptyWidth;
        private RibbonTextBox m_txtTextFormFieldEmptyWidth;
        private RibbonLabel m_lblTextFormFieldEmptyWidthUnit;
        private RibbonButton m_btnTextFormFieldRemoveContent;

        private RibbonGroup2 m_grpCheckBoxProps;
        private RibbonLabel m_lblCheckedSymbolLabel;
        /// <summary>
        /// The button text shows the current checked character; choosing a symbol in the menu sets
        /// both the button text and the field.
        /// </summary>
        private RibbonButton m_drpDnBtnCheckedSymbol;
        private RibbonMenu m_mnuCheckedSymbols;
        private RibbonLabel m_lblUncheckedSymbolLabel;
        private RibbonButton m_drpDnBtnUncheckedSymbol;
        private RibbonMenu m_mnuUncheckedSymbols;

        /// <summary>
        /// Serves selection fields with Editable true, while the drop-down list group serves
        /// Editable false. Their controls mirror each other and share several handlers.
        /// </summary>
        private RibbonGroup2 m_grpComboBoxProps;
        private RibbonImage m_imgComboBoxFieldEmptyWidth;
        private RibbonLabel m_lblComboBoxFieldEmptyWidth;
        private RibbonTextBox m_txtComboBoxFieldEmptyWidth;
        private RibbonLabel m_lblComboBoxFieldEmptyWidthUnit;
        private RibbonButton m_btnNewComboBoxListItem;
        private RibbonButton m_btnComboBoxFieldRemoveContent;
        private RibbonButton m_btnDeleteComboBoxListItem;
        /// <summary>
        /// Holds the field's items. Every edit, delete and move rewrites the field's whole Items
        /// array from this list through UpdateFieldItems.
        /// </summary>
        private RibbonStringListBox2 m_lbComboBoxListItems;
        private RibbonButton m_btnComboBoxListItemMoveUp;
        private RibbonButton m_btnComboBoxListItemMoveDown;

        private RibbonGroup2 m_grpDropDownListProps;

        private RibbonImage m_imgDropDownListFieldEmptyWidth;
        private RibbonLabel m_lblDropDownListFieldEmptyWidth;
        private RibbonTextBox m_txtDropDownListFieldEmptyWidth;
        private RibbonLabel m_lblDropDownListFieldEmptyWidthUnit;
        private RibbonButton m_btnNewDropDownListItem;
        private RibbonButton m_btnDropDownListFieldRemoveContent;
        private RibbonButton m_btnDeleteDropDownListItem;
        private RibbonStringListBox2 m_lbDropDownListItems;
        private RibbonButton m_btnDropDownListItemMoveUp;
        private RibbonButton m_btnDropDownListItemMoveDown;

        private RibbonGroup2 m_grpDateFormFieldProps;

        private RibbonLabel m_lblDateFormFieldEmptyWidth;
        private RibbonTextBox m_txtDateFormFieldEmptyWidth;
        private RibbonLabel m_lblDateFormFieldEmptyWidthUnit;
        private RibbonButton m_btnDateFormFieldRemoveContent;
        private RibbonLabel m_lblDateFormat;
        /// <summary>
        /// Its first entry is a localized default with a null value, followed by one entry per
        /// format the field supports.
        /// </summary>
        private RibbonComboBox m_cbDateFormat;
        //------------------------------------------------

        public FormFieldRibbonTab(Dictionary<string, object> restoredViewState, EditorBridge file, int? width) : base(restoredViewState, file, width){}

        /// <summary>
        /// Dereferences controls and m_tx, so it can only run after GetControlInstances has
        /// assigned the control fields. The chained assignment sets the toggle's IsToggled first,
        /// and that value then feeds Enabled.
        /// </summary>
        public void Initialize() //< Do basic initialisation, things that don't depend on control references
        {
            //Cache initial highlighting color
            m_formFieldColor = m_tx.DisplayColors.FormFieldColor;
            m_btnManageConditionalInstructions.Enabled = m_tglBtnEnableFormValidation.IsToggled = m_tx.IsFormFieldValidationEnabled; //Conditional instructions are only available while form validation is enabled
            AddCanEditDependentControls(); //Add child controls into dependent sets so that they are enabled/disabled alongside their parents
            AttachEventHandlers(); //Wire up event handlers for this class
        }

        /// <summary>
        /// Raised by CancelSelection after a selection field's list selection has been reset; the
        /// null-conditional call skips raising when there are no subscribers.
        /// </summary>
        protected virtual void OnSelectionCanceled()
        {
            SelectionCanceled?.Invoke(this, EventArgs.Empty);
        }

		/// <summary>
		/// Handles the editor's field-entered event. ClearFormField records the previous field's
		/// hash before m_formField is replaced, which is what lets the Show*Props methods skip
		/// refilling when the same field is entered again.
		/// </summary>
		private void OnTextFieldEntered(object sender, TextFieldEventArgs e)
		{
			ClearFormField(); //Clear state first as required by all branches
			// The as cast yields null when the entered text field is not a FormField, and
			// ShowFormFieldProps then shows nothing.
			m_formField = e.TextField as FormField; //Cache current form field
			ShowFormFieldProps();
        }

        /// <summary>
        /// Called only from ShowFormFieldProps after a type check, so the cast does not yield null
        /// here. Group visibility is set every time, while the width box is refilled only for a
        /// field other than the last cleared one.
        /// </summary>
        private void ShowTextFormFieldProps()
        {
            var field = m_formField as TextFormField;
            m_grpTextFormFieldProps.Visible = true; //Show form field group

            // Refills only when no field has been cleared yet or the hash differs. For example,
            // leaving field A and re-entering A skips the refill, while entering B refills the
            // controls.
            if (m_lastFieldHash == null || m_lastFieldHash.Value != m_formField.GetHashCode())
            {
                m_txtTextFormFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth); //Show field's EmptyWidth using control units
            }
        }

        /// <summary>
        /// Picks the combo box group for editable fields and the drop-down list group otherwise,
        /// enables that group's remove-content button, and fills its list and width under the same
        /// hash guard as text fields.
        /// </summary>
        private void ShowSelectionFormFieldProps()
        {
            var field = m_formField as SelectionFormField;
            // Drops null and empty entries, and a null Items becomes an empty array so SetItems
            // always gets a sequence; for example, Items a, "", null, b shows a and b.
            var itms = field.Items?.Where(itm => !string.IsNullOrEmpty(itm)) ?? new string[0];

            if (field.Editable)
            {
                // ListItems_Focused and the new-item button disable this again while the list is
                // being edited.
                m_btnComboBoxFieldRemoveContent.Enabled = true; //Enable remove content button
                m_grpComboBoxProps.Visible = true; //Show child group

                if (m_lastFieldHash == null || m_lastFieldHash.Value != m_formField.GetHashCode())
                {
                    m_lbComboBoxListItems.SetItems(itms);
                    m_txtComboBoxFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth); //Show field's EmptyWidth using control units
                }
            }
            else //Show dropdown list props
            {
                m_btnDropDownListFieldRemoveContent.Enabled = true; //Enable remove content button
                m_grpDropDownListProps.Visible = true; //Show child group

                if (m_lastFieldHash == null || m_lastFieldHash.Value != m_formField.GetHashCode())
                {
                    m_lbDropDownListItems.SetItems(itms);
                    m_txtDropDownListFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth); //Show field's EmptyWidth using control units
                }
            }
        }

		/// <summary>
		/// Shows each symbol character as a one-character string on its drop-down button.
		/// </summary>
		private void ShowCheckFormFieldProps()
		{
			var field = m_formField as CheckFormField;
			m_grpCheckBoxProps.Visible = true; //Show form field group

			if (m_lastFieldHash == null || m_lastFieldHash.Value != m_formField.GetHashCode())
			{
				m_drpDnBtnCheckedSymbol.ButtonText = field.CheckedCharacter.ToString(); //Show checked char
				m_drpDnBtnUncheckedSymbol.ButtonText = field.UncheckedCharacter.ToString(); //Show unchecked char
			}
		}

		/// <summary>
		/// Delegates to FillDateFormFieldProps, which also rebuilds the format list, so skipping it
		/// for the same field also keeps the list and its selection unchanged.
		/// </summary>
		private void ShowDateFormFieldProps()
        {
            var field = m_formField as DateFormField;
            m_grpDateFormFieldProps.Visible = true; //Show child group

            if (m_lastFieldHash == null || m_lastFieldHash.Value != m_formField.GetHashCode())
            {
                this.FillDateFormFieldProps(field);
            }
        }
		/// <summary>
		/// Also subscribed to TextFieldDeleted, so deleting the current field clears the tab the
		/// same way as leaving it.
		/// </summary>
		private void OnTextFieldLeft(object sender, TextFieldEventArgs e)
		{
			ClearFormField(); //Clear state
        }

        /// <summary>
        /// Base handling runs first; then the cached field is dropped, its hash is recorded and all
        /// property groups are hidden.
        /// </summary>
        protected override void TX_ContentsReset(object sender, EventArgs e)
        {
            base.TX_ContentsReset(sender, e);
            ClearFormField(); //Clear state
        }

        /// <summary>
        /// Same clearing after a document load, after the base handler has run.
        /// </summary>
        protected override void TX_DocumentLoaded(object sender, EventArgs e)
        {
            base.TX_DocumentLoaded(sender, e);
            ClearFormField(); //Clear state
        }

		/// <summary>
		/// Reacts only to CanEdit; other property names are ignored.
		/// </summary>
		private void OnObteZoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if (e.PropertyName == "CanEdit")
            {
                UpdateCanEditState();
            }
            
        }

		/// <summary>
		/// Updates the common name and ID first, then dispatches on the concrete type of the
		/// changed field, where the first matching cast handles it and returns. The controls are
		/// filled from the event's field, not from m_formField, and each Update method returns
		/// early when its group is hidden. Unlike the Show methods, these updates ignore
		/// m_lastFieldHash.
		/// </summary>
		private void OnFormFieldSettingsChanged(object sender, FormFieldEventArgs e)
		{
			this.UpdateFormFieldProps(e.FormField);

			TextFormField txtfield = e.FormField as TextFormField;
			if (txtfield != null)
			{
				this.UpdateTextFormFieldProps(txtfield);
				return;
			}

			CheckFormField checkField = e.FormField as CheckFormField;
			if (checkField != null)
			{
				this.UpdateCheckFormFieldProps(checkField);
				return;
			}

			SelectionFormField selectionField = e.FormField as SelectionFormField;
			if (selectionField != null)
			{
				this.UpdateSelectionFormFieldProps(selectionField);
				return;
			}

			DateFormField dateField = e.FormField as DateFormField;
			if (dateField != null)
			{
				this.UpdateDateFormFieldProps(dateField);
				return;
			}
		}

		/// <summary>
		/// Compares before assigning so a control already showing the value is not set again. This
		/// avoids a write-back through the name or ID Changed handler if assigning raises Changed.
		/// </summary>
		private void UpdateFormFieldProps(FormField formField)
        {
			if (!m_grpFormFieldProps.Visible) //If form field group is not visible
			{
				return;
			}

			if (m_txtFormFieldID.Number != formField.ID)
			{
				m_txtFormFieldID.Number = formField.ID;
			}

			if (m_txtFormFieldName.Text != formField.Name)
			{
				m_txtFormFieldName.Text = formField.Name;
			}
		}

		/// <summary>
		/// Refreshes the width box only while the text group is showing.
		/// </summary>
		private void UpdateTextFormFieldProps(TextFormField field)
		{
            if (!m_grpTextFormFieldProps.Visible) //If child group is not visible
            {
                return;
            }
			m_txtTextFormFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth);
		}

        private void UpdateCheckFormFieldProps(CheckFormField field)
		{
            if (!m_grpCheckBoxProps.Visible) //If child group is not visible
            {
                return;
            }
			m_drpDnBtnCheckedSymbol.ButtonText = field.CheckedCharacter.ToString(); //Show checked char
			m_drpDnBtnUncheckedSymbol.ButtonText = field.UncheckedCharacter.ToString(); //Show unchecked char
		}

		/// <summary>
		/// Filters items the same way as ShowSelectionFormFieldProps, then routes by Editable to
		/// the combo box or the drop-down list update. Each of those is guarded by its own group's
		/// visibility.
		/// </summary>
		private void UpdateSelectionFormFieldProps(SelectionFormField field)
        {
            var itms = field.Items?.Where(itm => !string.IsNullOrEmpty(itm)) ?? new string[0];

            if (field.Editable)
            {
                this.UpdateComboBoxProps(field, itms);
                return;
            }

            this.UpdateDropDownListProps(field, itms);
        }

		/// <summary>
		/// Runs only while the combo box group is already shown; it then replaces the list items
		/// and the width with values from the given field.
		/// </summary>
		private void UpdateComboBoxProps(SelectionFormField field, IEnumerable<string> items)
		{
			if (!m_grpComboBoxProps.Visible) //If child group is not visible
			{
				return;
			}
			m_lbComboBoxListItems.SetItems(items);
			m_grpComboBoxProps.Visible = true; //Show child group
			m_txtComboBoxFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth);
		}

		/// <summary>
		/// Drop-down list counterpart of UpdateComboBoxProps, with the same visibility guard.
		/// </summary>
		private void UpdateDropDownListProps(SelectionFormField field, IEnumerable<string> items)
        {
            if (!m_grpDropDownListProps.Visible) //If child group is not visible
            {
                return;
            }
            m_lbDropDownListItems.SetItems(items);
            m_grpDropDownListProps.Visible = true; //Show child group
            m_txtDropDownListFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth);
        }

		/// <summary>
		/// Refills the width and rebuilds the format list only while the date group is showing.
		/// </summary>
		private void UpdateDateFormFieldProps(DateFormField field)
		{
			if (!m_grpDateFormFieldProps.Visible) //If child group is not visible
			{
				return;
			}
			this.FillDateFormFieldProps(field);
		}

		/// <summary>
		/// Reacts only to the wrapper's validation flag. This is the only path by which the toggle
		/// follows a click, because TglBtnEnableFormValidation_Clicked writes only the wrapper
		/// property.
		/// </summary>
		private void OnWrapperPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsFormFieldValidationEnabled")
			{
				SyncFormValidationState();
			}
		}

		/// <summary>
		/// Copies the wrapper flag onto the toggle and enables conditional-instruction management
		/// to match. When validation is off, it turns invalid-value highlighting off before
		/// UpdateValidationControls rewires highlighting. Resetting that toggle means re-enabling
		/// validation later does not bring the highlights back until the user turns them on again.
		/// </summary>
		private void SyncFormValidationState()
		{
			m_tglBtnEnableFormValidation.IsToggled = m_txWrapper.FormFieldValidationEnabled;
			m_btnManageConditionalInstructions.Enabled = m_tglBtnEnableFormValidation.IsToggled;
			if (!m_tglBtnEnableFormValidation.IsToggled)
			{
				m_tglBtnHighlightInvalidValues.IsToggled = false;
			}
            this.UpdateValidationControls(m_tglBtnEnableFormValidation.IsToggled);
		}

		/// <summary>
		/// Reads the validation flag from TextViewGenerator rather than from the wrapper, then
		/// re-evaluates the delete button and the validation controls against the new CanEdit.
		/// </summary>
		private void UpdateCanEditState()
		{
            this.UpdateValidationControls(m_txWrapper.TextViewGenerator.IsFormFieldValidationEnabled);
		}

		/// <summary>Shows the props of the form field at the input position again.</summary>
		internal void Refresh() => OnTextPartActivated(this, EventArgs.Empty);

		/// <summary>
		/// Handles activation of the main text or a footnote section, and also backs Refresh. The
		/// current field is looked up again through FormFields.GetItem unless the document is in
		/// edit mode 2 and read-only, in which case no field props appear. Validation controls are
		/// re-evaluated only while the wrapper's validation flag is set.
		/// </summary>
		private void OnTextPartActivated(object sender, EventArgs e)
		{
			ClearFormField(); //Clear field references
			if (m_txWrapper.EditMode == (EditMode)2 && m_txWrapper.DocumentPermissions.ReadOnly)
			{
				m_formField = null;
			}
			else
			{//Retrieve form field once for this, it's the largest performance killer
				m_formField = ((ServerObteZo)m_tx).FormFields.GetItem();
			}
			ShowFormFieldProps(); //Show form field props

			if (m_txWrapper.FormFieldValidationEnabled)
			{
				this.UpdateValidationControls(m_tglBtnEnableFormValidation.IsToggled);
			}
		}

		/// <summary>
		/// The width comes from GetNewFieldWidth, so the new field fits the current table cell or
		/// frame.
		/// </summary>
		private void BtnInsertTextFormField_Clicked(object sender, EventArgs e)
        {
            var newField = new TextFormField(this.GetNewFieldWidth());
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Add(newField);
        }

        /// <summary>
        /// Editable false makes this a drop-down list field; the combo box insert below does not
        /// set Editable.
        /// </summary>
        private void BtnInsertDropDownListField_Clicked(object sender, EventArgs e)
        {
            var newField = new SelectionFormField(this.GetNewFieldWidth()) { Editable = false };
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Add(newField);
        }

        /// <summary>
        /// Unlike the drop-down list insert, Editable is not set here.
        /// </summary>
        private void BtnInsertComboBoxField_Clicked(object sender, EventArgs e)
        {
            var newField = new SelectionFormField(this.GetNewFieldWidth()); //ComboBox Field
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Add(newField);
        }

        /// <summary>
        /// Check box fields get no computed width. The new field starts with the two box characters
        /// shown, and the symbol menus can change them later.
        /// </summary>
        private void BtnInsertCheckBoxField_Clicked(object sender, EventArgs e)
        {
            var newField = new CheckFormField(true) { CheckedCharacter = '☒', UncheckedCharacter = '☐' };
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Add(newField);
        }

        /// <summary>
        /// Starts with the current local date and time.
        /// </summary>
        private void BtnInsertDateFormField_Clicked(object sender, EventArgs e)
        {
            var newField = new DateFormField(this.GetNewFieldWidth()) { Date = DateTime.Now };
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Add(newField);
        }

        /// <summary>
        /// Removes the cached current field; when no field is cached, the click does nothing.
        /// </summary>
        private void BtnDeleteFormField_Clicked(object sender, EventArgs e)
        {
            if (m_formField == null)
            {
                return;
            }
            ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.Remove(m_formField);
        }

        /// <summary>
        /// Clears the content of every form field in every text part, not only the current one.
        /// </summary>
        private void BtnRemoveFormFieldsContent_Clicked(object sender, EventArgs e)
        {
            foreach (IFormattedText part in ((ServerObteZo)m_txWrapper.TextViewGenerator).TextParts)
            {
                foreach (FormField field in part.FormFields)
                {
                    field.RemoveContent();
                }
            }
        }

        /// <summary>
        /// Flips the toggle itself, then either restores the color cached in Initialize or makes
        /// field highlighting transparent.
        /// </summary>
        private void TglBtnHighlightFormFields_Clicked(object sender, EventArgs e)
        {
            m_tglBtnHighlightFormFields.IsToggled = !m_tglBtnHighlightFormFields.IsToggled;
            m_txWrapper.TextViewGenerator.DisplayColors.FormFieldColor = m_tglBtnHighlightFormFields.IsToggled ? m_formFieldColor : Color.Transparent;
        }

        /// <summary>
        /// Scrolls to the previous field if one exists; a null result is ignored, as it is for the
        /// next-field button.
        /// </summary>
        private void BtnPreviousFormField_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.TextViewGenerator.GetPreviousFormField()?.ScrollTo();
        }

        private void BtnNextFormField_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.TextViewGenerator.GetNextFormField()?.ScrollTo();
        }

        /// <summary>
        /// The menu item's message carries the symbol, and empty messages are ignored. The button
        /// text changes even when no check box field is cached. Only the first character is stored
        /// in the field; for example, a message "AB" stores 'A'.
        /// </summary>
        private void MnuCheckedSymbols_ItemSelected(object sender, SourceEventArgs e)
        {
            if (String.IsNullOrEmpty(e.Message))
            {
                return;
            }
            m_drpDnBtnCheckedSymbol.ButtonText = e.Message; //Update control to show value of field
            var field = m_formField as CheckFormField;
            if (field == null)
            {
                return;
            }
            field.CheckedCharacter = e.Message[0]; //Set the value of the selected field
        }

        /// <summary>
        /// Mirrors the checked-symbol handler for the unchecked character.
        /// </summary>
        private void MnuUncheckedSymbols_ItemSelected(object sender, SourceEventArgs e)
        {
            if (String.IsNullOrEmpty(e.Message))
            {
                return;
            }
            m_drpDnBtnUncheckedSymbol.ButtonText = e.Message;
            var field = m_formField as CheckFormField;
            if (field == null)
            {
                return;
            }
            field.UncheckedCharacter = e.Message[0];
        }

        /// <summary>
        /// Shared by both list boxes, with the sender identifying which one. An item whose text was
        /// cleared is removed from the list before the field's Items are rewritten, so an edit that
        /// empties an item also removes it from the field.
        /// </summary>
        private void ListItems_ItemTextChanged(object sender, ItemIndexEventArgs e)
        {
            var lb = sender as RibbonStringListBox2; //Retrieve concrete list box
            if (String.IsNullOrEmpty(e.Descriptor.Text)) //If the item text was cleared
            {//Remove the empty item
                lb.RemoveItemAt(e.Index);
            }
            this.UpdateFieldItems(lb); //Update items in field
        }

        /// <summary>
        /// While a list has focus, both remove-content buttons are disabled and the field's
        /// drop-down arrow is hidden. ShowSelectionFormFieldProps enables the button again the next
        /// time a selection field is shown.
        /// </summary>
        private void ListItems_Focused(object sender, EventArgs e)
        {
            m_btnComboBoxFieldRemoveContent.Enabled = m_btnDropDownListFieldRemoveContent.Enabled = false;
            HideDropDownArrow();
        }

        /// <summary>
        /// Shared by the combo box and drop-down list width boxes. The sender supplies the value in
        /// millimeters, which MillimetersToTwips converts for the field.
        /// </summary>
        private void TxtSelectionFieldEmptyWidth_Changed(object sender, EventArgs e)
        {
            var txtbox = sender as RibbonTextBox;
            var field = m_formField as SelectionFormField;
            if (field == null)
            {
                return;
            }
            field.EmptyWidth = EditorBridge.MillimetersToTwips(txtbox.Number);
        }

        /// <summary>
        /// Adds an empty editable item without touching the field. The field's Items change only
        /// once the item text is edited, through ListItems_ItemTextChanged.
        /// </summary>
        private void BtnNewComboBoxListItem_Clicked(object sender, EventArgs e)
        {
            m_btnComboBoxFieldRemoveContent.Enabled = false; //Disable remove content button
            HideDropDownArrow(); //Hide dropdown arrow
            m_lbComboBoxListItems.AddItem("", false).SetEditable(); //Add an empty item and make it editable
        }

        private void BtnNewDropDownListItem_Clicked(object sender, EventArgs e)
        {
            m_btnDropDownListFieldRemoveContent.Enabled = false; //Disable remove content button
            HideDropDownArrow(); //Hide dropdown arrow
            m_lbDropDownListItems.AddItem("", false).SetEditable(); //Add an empty item and make it editable
        }

        /// <summary>
        /// SelectedIndex -1 means no selection. Delete needs a selection, moving up needs index 1
        /// or more, and moving down needs a selection that is not last. For example, with 3 items
        /// and index 2, delete and up are enabled and down is not.
        /// </summary>
        private void LbComboBoxListItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = m_lbComboBoxListItems.SelectedIndex;

            m_btnDeleteComboBoxListItem.Enabled = index > -1;
            m_btnComboBoxListItemMoveUp.Enabled = index > 0;
            m_btnComboBoxListItemMoveDown.Enabled = index > -1 && index < m_lbComboBoxListItems.Items.Length - 1;
        }

        /// <summary>
        /// Same enabling rules as the combo box list, applied to the drop-down list.
        /// </summary>
        private void LbDropDownListItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = m_lbDropDownListItems.SelectedIndex;

            m_btnDeleteDropDownListItem.Enabled = index > -1;
            m_btnDropDownListItemMoveUp.Enabled = index > 0;
            m_btnDropDownListItemMoveDown.Enabled = index > -1 && index < m_lbDropDownListItems.Items.Length - 1;
        }

        /// <summary>
        /// After removal, the field's Items are rewritten from the remaining list entries.
        /// </summary>
        private void BtnDeleteComboBoxListItem_Clicked(object sender, EventArgs e)//Delete selected combobox list item
        {
            m_lbComboBoxListItems.RemoveSelectedItem();
            this.UpdateFieldItems(m_lbComboBoxListItems); //Update items in field
        }

        private void BtnDeleteDropDownListItem_Clicked(object sender, EventArgs e)//Delete selected dropdown list item
        {
            m_lbDropDownListItems.RemoveSelectedItem();
            this.UpdateFieldItems(m_lbDropDownListItems);
        }

        /// <summary>
        /// The four move handlers differ only in which list box they pass to the shared move
        /// helpers.
        /// </summary>
        private void BtnComboBoxListItemMoveUp_Clicked(object sender, EventArgs e)
        {
            this.MoveSelectedItemUp(m_lbComboBoxListItems); //Move combobox list item up
        }

        private void BtnComboBoxListItemMoveDown_Clicked(object sender, EventArgs e)
        {
            this.MoveSelectedItemDown(m_lbComboBoxListItems); //Move combobox list item down
        }

        private void BtnDropDownListItemMoveUp_Clicked(object sender, EventArgs e)
        {
            this.MoveSelectedItemUp(m_lbDropDownListItems); //Move dropdown list item up
        }

        private void BtnDropDownListItemMoveDown_Clicked(object sender, EventArgs e)
        {
            this.MoveSelectedItemDown(m_lbDropDownListItems); //Move dropdown list item down
        }

        /// <summary>
        /// Clears the list selection and raises SelectionCanceled; the field itself is not changed
        /// here.
        /// </summary>
        private void BtnComboBoxFieldRemoveContent_Clicked(object sender, EventArgs e)
        {
            this.CancelSelection(m_lbComboBoxListItems);
        }

        private void BtnDropDownListFieldRemoveContent_Clicked(object sender, EventArgs e)
        {
            this.CancelSelection(m_lbDropDownListItems);
        }

        /// <summary>
        /// Reads the text box directly rather than the sender, and converts millimeters back with
        /// MillimetersToTwips.
        /// </summary>
        private void TxtTextFormFieldEmptyWidth_Changed(object sender, EventArgs e)
        {
            var field = m_formField as TextFormField;
            if (field == null)
            {
                return;
            }
            field.EmptyWidth = EditorBridge.MillimetersToTwips(m_txtTextFormFieldEmptyWidth.Number); //Set text form field empty width
        }
        
		/// <summary>
		/// Empties the text field's text; when no text field is cached, nothing happens.
		/// </summary>
		private void BtnTextFormFieldRemoveContent_Clicked(object sender, EventArgs e)
		{
			var field = m_formField as TextFormField;
			if (field == null)
			{
				return;
			}
			field.Text = "";
		}

		/// <summary>
		/// Same write-back as the text field width, applied to date fields.
		/// </summary>
		private void TxtDateFormFieldEmptyWidth_Changed(object sender, EventArgs e)
		{
			var field = m_formField as DateFormField;
			if (field == null)
			{
				return;
			}
			field.EmptyWidth = EditorBridge.MillimetersToTwips(m_txtDateFormFieldEmptyWidth.Number); //Set date form field empty width
		}

		/// <summary>
		/// A null text stores an empty string, which FillDateFormFieldProps treats as no format
		/// selected.
		/// </summary>
		private void CbDateFormat_Change(object sender, TextHolder e)
		{
			var field = m_formField as DateFormField;
			if (field == null)
			{
				return;
			}
			field.DateFormat = e.Text ?? ""; //Set date format
		}

		/// <summary>
		/// Setting Date to null clears the date value but keeps the field.
		/// </summary>
		private void BtnDateFormFieldRemoveContent_Clicked(object sender, EventArgs e)
        {
            var field = m_formField as DateFormField;
            if (field == null)
            {
                return;
            }
            field.Date = null;
        }

		/// <summary>
		/// The number box may hold a fraction, which Math.Round resolves to the nearest even
		/// integer on ties: 2.5 becomes 2 and 3.5 becomes 4. An exception from the setter is
		/// written to the console log instead of propagating.
		/// </summary>
		private void TxtFormFieldID_Changed(object sender, EventArgs eventArgs)
		{
			if (m_formField == null)
			{
				return;
			}
			var newID = (int)Math.Round(m_txtFormFieldID.Number); //Sync to NorvoZo.TextField.ID type
			try
			{
				m_formField.ID = newID; //Set form field ID
			}
			catch (Exception e)
			{
				EditorBridge.SendConsoleLog(string.Format("{0} when setting FormField.ID to \"{1}\": {2}", e.GetType().Name, newID, e.Message), ConsoleMessageLevel.Error, m_commandSender);
			}
		}

		/// <summary>
		/// Asks the wrapper for the opposite of the current toggle state; the toggle itself changes
		/// only through OnWrapperPropertyChanged.
		/// </summary>
		private void TglBtnEnableFormValidation_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.FormFieldValidationEnabled = !m_tglBtnEnableFormValidation.IsToggled; //Toggle form validation
        }

        /// <summary>
        /// Flips the toggle, then reapplies highlighting using the generator's validation flag.
        /// </summary>
        private void TglBtnHighlightInvalidValues_Clicked(object sender, EventArgs e)
        {
            m_tglBtnHighlightInvalidValues.IsToggled = !m_tglBtnHighlightInvalidValues.IsToggled;
            this.UpdateConditionalHighlighting(m_txWrapper.TextViewGenerator.IsFormFieldValidationEnabled);
        }

        private void BtnPreviousInvalidValueFormField_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.TextViewGenerator.GetPreviousInvalidFormField()?.ScrollTo();
        }

        private void BtnNextInvalidValueFormField_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.TextViewGenerator.GetNextInvalidFormField()?.ScrollTo();
        }

        private void BtnManageConditionalInstructions_Clicked(object sender, EventArgs e)
        {
            m_txWrapper.ShowHtmlDialog(HTMLDialogType.ManageConditionalInstructionsDialog);
        }

        //Form Field Props
        //Textbox
        private void TxtFormFieldName_Changed(object sender, EventArgs eventArgs)
        {
			// Name changes go straight to the field. A rejected name is logged to the console with
			// the exception type and the attempted name, and the handler returns normally.
			if (m_formField == null)
			{
				return;
			}
			var newName = m_txtFormFieldName.Text;
            try
            {
                m_formField.Name = newName; //Rename form field
            }
            catch(Exception e)
            {
                EditorBridge.SendConsoleLog(e.GetType().Name + " when setting FormField.Name to \"" + newName + "\": " + e.Message, ConsoleMessageLevel.Error, m_commandSender);
            }
        }

        /// <summary>
        /// Registers the insert group and all property groups in the base class list
        /// m_canEditDependentControls; the edit and validation groups are not included.
        /// </summary>
        private void AddCanEditDependentControls()//Add child groups into dependent sets
        {
            m_canEditDependentControls.AddRange(new RibbonGroup2[] { m_grpInsertFormFields, m_grpFormFieldProps, m_grpCheckBoxProps, m_grpTextFormFieldProps, m_grpComboBoxProps, m_grpDropDownListProps, m_grpDateFormFieldProps });
        }

        /// <summary>
        /// Called once from Initialize. Calling it again would subscribe every handler a second
        /// time, because C# events keep duplicate subscriptions.
        /// </summary>
        private void AttachEventHandlers()//Attach event handlers
        {
            m_txWrapper.TextViewGenerator.TextFieldEntered += this.OnTextFieldEntered;
            m_txWrapper.TextViewGenerator.TextFieldLeft += this.OnTextFieldLeft;
            ((ServerObteZo)m_txWrapper.TextViewGenerator).TextFieldDeleted += this.OnTextFieldLeft;
            m_txWrapper.TextViewGenerator.PropertyChanged += this.OnObteZoPropertyChanged;
            m_txWrapper.TextViewGenerator.FormFieldSettingsChanged += this.OnFormFieldSettingsChanged;
            m_txWrapper.PropertyChanged += this.OnWrapperPropertyChanged;

            // Both activation events share one handler, which resolves the current field again.
            m_txWrapper.TextViewGenerator.FootnoteSectionActivated += this.OnTextPartActivated;
            m_txWrapper.TextViewGenerator.MainTextActivated += this.OnTextPartActivated;

            m_btnDeleteFormField.Clicked += BtnDeleteFormField_Clicked;
            m_btnRemoveFormFieldsContent.Clicked += BtnRemoveFormFieldsContent_Clicked;
            m_tglBtnHighlightFormFields.Clicked += TglBtnHighlightFormFields_Clicked;
            m_btnPreviousFormField.Clicked += BtnPreviousFormField_Clicked;
            m_btnNextFormField.Clicked += BtnNextFormField_Clicked;

			m_btnInsertCheckBoxField.Clicked += this.BtnInsertCheckBoxField_Clicked;
			m_btnInsertComboBoxField.Clicked += this.BtnInsertComboBoxField_Clicked;
			m_btnInsertDropDownListField.Clicked += this.BtnInsertDropDownListField_Clicked;
			m_btnInsertTextFormField.Clicked += this.BtnInsertTextFormField_Clicked;
			m_btnInsertDateFormField.Clicked += this.BtnInsertDateFormField_Clicked;

			m_tglBtnEnableFormValidation.Clicked += TglBtnEnableFormValidation_Clicked;
            m_tglBtnHighlightInvalidValues.Clicked += TglBtnHighlightInvalidValues_Clicked;
            m_btnPreviousInvalidValueFormField.Clicked += BtnPreviousInvalidValueFormField_Clicked;
            m_btnNextInvalidValueFormField.Clicked += BtnNextInvalidValueFormField_Clicked;
            m_btnManageConditionalInstructions.Clicked += BtnManageConditionalInstructions_Clicked;

            m_txtFormFieldName.Changed += TxtFormFieldName_Changed;

            m_txtFormFieldID.Changed += TxtFormFieldID_Changed;

            m_mnuCheckedSymbols.ItemSelected += this.MnuCheckedSymbols_ItemSelected;
            m_mnuUncheckedSymbols.ItemSelected += this.MnuUncheckedSymbols_ItemSelected;

            // Both selection width boxes share one handler, which reads the value from its sender.
            m_txtComboBoxFieldEmptyWidth.Changed += TxtSelectionFieldEmptyWidth_Changed;
            m_txtDropDownListFieldEmptyWidth.Changed += TxtSelectionFieldEmptyWidth_Changed;

            // Both list boxes share the text-changed and focus handlers but have separate
            // selection handlers.
            m_lbComboBoxListItems.ItemTextChanged += this.ListItems_ItemTextChanged;
            m_lbComboBoxListItems.Focused += ListItems_Focused;
            m_lbComboBoxListItems.SelectedIndexChanged += LbComboBoxListItems_SelectedIndexChanged;

            m_lbDropDownListItems.ItemTextChanged += this.ListItems_ItemTextChanged;
            m_lbDropDownListItems.Focused += ListItems_Focused;
            m_lbDropDownListItems.SelectedIndexChanged += LbDropDownListItems_SelectedIndexChanged;

            m_btnNewComboBoxListItem.Clicked += BtnNewComboBoxListItem_Clicked;
            m_btnNewDropDownListItem.Clicked += BtnNewDropDownListItem_Clicked;

            m_btnDeleteComboBoxListItem.Clicked += BtnDeleteComboBoxListItem_Clicked;
            m_btnDeleteDropDownListItem.Clicked += BtnDeleteDropDownListItem_Clicked;
            m_btnComboBoxListItemMoveUp.Clicked += BtnComboBoxListItemMoveUp_Clicked;
            m_btnComboBoxListItemMoveDown.Clicked += BtnComboBoxListItemMoveDown_Clicked;
            m_btnDropDownListItemMoveUp.Clicked += BtnDropDownListItemMoveUp_Clicked;
            m_btnDropDownListItemMoveDown.Clicked += BtnDropDownListItemMoveDown_Clicked;

            m_btnComboBoxFieldRemoveContent.Clicked += BtnComboBoxFieldRemoveContent_Clicked;
            m_btnDropDownListFieldRemoveContent.Clicked += BtnDropDownListFieldRemoveContent_Clicked;

            m_txtTextFormFieldEmptyWidth.Changed += TxtTextFormFieldEmptyWidth_Changed;
            m_btnTextFormFieldRemoveContent.Clicked += BtnTextFormFieldRemoveContent_Clicked;

            m_txtDateFormFieldEmptyWidth.Changed += TxtDateFormFieldEmptyWidth_Changed;
            m_cbDateFormat.Change += this.CbDateFormat_Change;

            m_btnDateFormFieldRemoveContent.Clicked += BtnDateFormFieldRemoveContent_Clicked;
        }

		/// <summary>
		/// The chained assignment sets the combo box and date groups to false and stores false in
		/// hidden. Hidden is then assigned to the common, drop-down list, text and check box
		/// groups, so all six groups end up hidden.
		/// </summary>
		private void HideFieldGroups()
		{//Hide all field groups
			var chk = m_grpCheckBoxProps;
			var txt = m_grpTextFormFieldProps;
			var sel = m_grpDropDownListProps;
			var txtprops = m_grpFormFieldProps;
			bool hidden;
			m_grpComboBoxProps.Visible = hidden = m_grpDateFormFieldProps.Visible = false;
			txtprops.Visible = sel.Visible = txt.Visible = chk.Visible = hidden;
		}

		/// <summary>
		/// Inside a table cell the width is the cell width minus FieldMargin, with no upper bound;
		/// for example, 3000 gives 2886. A table without a current cell falls through to the frame
		/// check. In a text frame the width is the smaller of DefaultFieldWidth and the frame width
		/// minus the margin, so a frame 1500 wide gives 1386 and one 4000 wide gives 1701.
		/// Elsewhere the width is DefaultFieldWidth.
		/// </summary>
		private int GetNewFieldWidth()//Width for new field, factoring in contained tables' width and frame width
		{
			var table = ((ServerObteZo)m_txWrapper.TextViewGenerator).Tables.GetItem();
			if (table != null)
            {
                var cell = table.Cells.GetItem();
                if (cell != null)
                {
                    return cell.Width - FieldMargin;
                }
			}

			var frame = ((ServerObteZo)m_txWrapper.TextViewGenerator).TextParts.GetItem() as TextFrame;
			if (frame != null)
			{
				return Math.Min(DefaultFieldWidth, frame.Size.Width - FieldMargin); //Width is the lesser of the default width and the frame width minus the margin
			}
			return DefaultFieldWidth;
		}

		/// <summary>
		/// Only selection fields have the arrow; for any other cached field, or none, this does
		/// nothing.
		/// </summary>
		private void HideDropDownArrow()
        {
            var field = m_formField as SelectionFormField;
            if (field != null)
            {
                field.IsDropDownArrowVisible = false;
            }
        }

        /// <summary>
        /// Replaces Items with the list box texts in list order. No filtering happens here, unlike
        /// the filtering done when items are shown.
        /// </summary>
        private void UpdateFieldItems(RibbonStringListBox2 listBox) //< Update field's list contents from current items in the list box
        {
            var field = m_formField as SelectionFormField;
            if (field != null)
            {
                field.Items = listBox.Items.Select(itm => itm.Text).ToArray(); //Update field item list
            }
        }

        /// <summary>
        /// Returns early with no selection (-1) or on the first item (0). Otherwise the item is
        /// removed and reinserted one place higher, the selection follows it, and the field's Items
        /// are rewritten. For example, items a, b, c with b selected become b, a, c with index 0
        /// selected.
        /// </summary>
        private void MoveSelectedItemUp(RibbonStringListBox2 listBox) //< Move selected list item up
        {
            var index = listBox.SelectedIndex;
            if (index < 1)
            {
                return;
            }
            // Read before removal, because removing the item shifts later items into this index.
            var itmmoving = listBox.Items[index];
            listBox.RemoveSelectedItem(); //Remove the selected item
            listBox.InsertItem(index - 1, itmmoving); //Re-insert item at new position
            listBox.SelectedIndex = index - 1;
            this.UpdateFieldItems(listBox);
        }

        /// <summary>
        /// Returns early with no selection or on the last item. Reinserting at index + 1 after
        /// removal places the item after its former successor; for example, a, b, c with b selected
        /// become a, c, b with index 2 selected.
        /// </summary>
        private void MoveSelectedItemDown(RibbonStringListBox2 listBox) //< Move selected list item down
        {
            var index = listBox.SelectedIndex;
            if (index == -1 || index >= listBox.Items.Length - 1)
            {
                return;
            }
            var itmmoving = listBox.Items[index];
            listBox.RemoveSelectedItem();
            listBox.InsertItem(index + 1, itmmoving);
            listBox.SelectedIndex = index + 1;
            this.UpdateFieldItems(listBox);
        }
		/// <summary>
		/// Every entry path calls this before resolving a new field. The hash is captured before
		/// the reference is dropped; when no field is cached, m_lastFieldHash keeps its earlier
		/// value.
		/// </summary>
		private void ClearFormField() //< Clear any currently resolved form field, hiding its props
		{
            HideFieldGroups(); //Hide field groups first
            if (m_formField != null)
            {//Remember the field so the controls are not refreshed for the same field again
                m_lastFieldHash = m_formField.GetHashCode();
            }
			m_formField = null;
			m_btnDeleteFormField.Enabled = false; //Disable delete form field button
		}

        /// <summary>
        /// Does nothing unless the cached field is a selection field; the field's items stay as
        /// they are.
        /// </summary>
        private void CancelSelection(RibbonStringListBox2 listBox) //< Clears the list box selection and raises SelectionCanceled for selection form fields
        {
            if (!(m_formField is SelectionFormField))
            {
                return;
            }
            listBox.SelectedIndex = -1;
            this.OnSelectionCanceled();
        }

        /// <summary>
        /// Returns without changes when there is no generator. The delete button needs CanEdit and
        /// a cached field, and invalid-value navigation needs edit mode 2 with validation on.
        /// Highlighting is then recomputed.
        /// </summary>
        private void UpdateValidationControls(bool validationEnabled) //< Sets state of the group's controls, taking into account whether or not form validation is enabled
        {
            var tx = m_txWrapper.TextViewGenerator;
            if (tx == null)
            {
                return;
            }
            m_btnDeleteFormField.Enabled = tx.CanEdit && m_formField != null; //Tentatively set delete form field control state
            m_tglBtnHighlightInvalidValues.Enabled = validationEnabled; //Tentatively set highlight invalid fields control state
            // The & operator on two bools evaluates both sides and yields their logical AND.
            m_btnNextInvalidValueFormField.Enabled = m_btnPreviousInvalidValueFormField.Enabled = tx.EditMode == (EditMode)2 & validationEnabled; //Tentatively set next and previous invalid field control state

            this.UpdateConditionalHighlighting(validationEnabled); //Update conditional field highlighting
        }

        /// <summary>
        /// Collects each field targeted by an instruction of type 2 in any conditional instruction
        /// and styles it valid or invalid according to HasValidValue, or valid for all when
        /// highlighting is off. Change handlers are removed and then re-added only when
        /// highlighting is on, so each handler is subscribed at most once.
        /// </summary>
        private void UpdateConditionalHighlighting(bool validationEnabled) //< Re-highlights conditional instructional form fields or removes conditional instructional highlighting as needed
        {
            var tx = m_txWrapper.TextViewGenerator;
            if (tx == null)
            {
                return;
            }

            var conditions = ((ServerObteZo)tx).FormFields.ConditionalInstructions;

            // The & binds tighter than &&, so this reads as toggled && (editMode == 2 & validationEnabled).
            // Highlighting needs all three: the toggle on, edit mode 2, and validation enabled.
            var hlight = m_tglBtnHighlightInvalidValues.IsToggled && tx.EditMode == (EditMode)2 & validationEnabled; //Cache highlight condition

            // Distinct keeps a field targeted by several instructions from being styled more than
            // once.
            foreach (var field in conditions.OfType<ConditionalInstruction>().SelectMany(ci => ci.Instructions).Where(ci => ci.InstructionType == (Instruction.InstructionTypes)2).Select(ci => ci.FormField).Distinct()) //Enumerate distinct form fields
            {
                if (hlight) //If highlighting is requested
                {
                    if (conditions.HasValidValue(field)) //If conditional field has valid value
                    {
                        field.HighlightColor = ValidHighlightColor;
                        field.HighlightMode = (HighlightMode)1;
                    }
                    else//Mark in yellow letting the user know that the value needs to be valid when form validation is active and there is no valid value
                    {
                        field.HighlightColor = InvalidHighlightColor;
                        field.HighlightMode = (HighlightMode)3;
                    }
                }
                else //Reset to color normally used by condition instructional fields
                {
                    field.HighlightColor = ValidHighlightColor;
                    field.HighlightMode = (HighlightMode)1;
                }
            }

            //No-op if already unwired
            tx.FormFieldCheckChanged -= this.OnFormFieldCheckChanged;
            tx.FormFieldDateChanged -= this.OnFormFieldDateChanged;
            tx.FormFieldTextChanged -= this.OnFormFieldTextChanged;
            tx.FormFieldSelectionChanged -= this.OnFormFieldSelectionChanged;
            
            // Subscribing only here ties rehighlighting on value changes to the same condition as
            // the pass above.
            if (hlight) //If validation and editing fields is enabled
            {
                tx.FormFieldCheckChanged += this.OnFormFieldCheckChanged;
                tx.FormFieldDateChanged += this.OnFormFieldDateChanged;
                tx.FormFieldTextChanged += this.OnFormFieldTextChanged;
                tx.FormFieldSelectionChanged += this.OnFormFieldSelectionChanged;
            }
        }

        /// <summary>
        /// The four change handlers differ only in their argument type; each passes the changed
        /// field to HighlightConditionalFields.
        /// </summary>
        private void OnFormFieldSelectionChanged(object sender, SelectionFormFieldEventArgs e)
        {
            this.HighlightConditionalFields((FormField)e.SelectionFormField);
        }

        private void OnFormFieldTextChanged(object sender, TextFormFieldEventArgs e)
        {
            this.HighlightConditionalFields((FormField)e.TextFormField);
        }

        private void OnFormFieldDateChanged(object sender, DateFormFieldEventArgs e)
        {
            this.HighlightConditionalFields((FormField)e.DateFormField);
        }

        private void OnFormFieldCheckChanged(object sender, CheckFormFieldEventArgs e)
        {
            this.HighlightConditionalFields((FormField)e.CheckFormField);
        }

        /// <summary>
        /// Unlike UpdateConditionalHighlighting, this looks only at the conditions that GetItems
        /// returns for the changed field and does not check the toggle. It is reached only through
        /// the change handlers, which are subscribed only while highlighting is on.
        /// </summary>
        private void HighlightConditionalFields(FormField formField) //< Sets the highlight of the form fields that the conditions of @formField assign values to, depending on whether their values are valid
        {
			var conditions = ((ServerObteZo)m_txWrapper.TextViewGenerator).FormFields.ConditionalInstructions;
			foreach (var field in conditions.GetItems(formField).SelectMany(ci => ci.Instructions).Where(ci => ci.InstructionType == (Instruction.InstructionTypes)2).Select(ci => ci.FormField).Distinct()) //Enumerate distinct form fields
			{
				if (conditions.HasValidValue(field)) //If conditional field has valid value
				{
					field.HighlightColor = ValidHighlightColor;
					field.HighlightMode = (HighlightMode)1;
				}
				else//Mark in yellow letting the user know that the value needs to be valid when form validation is active and there is no valid value
				{
					field.HighlightColor = InvalidHighlightColor;
					field.HighlightMode = (HighlightMode)3;
				}
			}
		}

		/// <summary>
		/// Rebuilds the format list on every call. An empty DateFormat leaves the selection
		/// unassigned, while a format with no matching entry assigns null.
		/// </summary>
		private void FillDateFormFieldProps(DateFormField field) //< Fills the date field props from @field
		{
            m_txtDateFormFieldEmptyWidth.Number = EditorBridge.TwipsToMillimeters(field.EmptyWidth); //Transform to control units
            m_cbDateFormat.Clear(); //Clear list items
            m_cbDateFormat.AddItem(new ComboBoxItem("LABEL_DefaultDateFormat".ToLocalizedTXString(), null)); //Add default date
            var itms = field.SupportedDateFormats.Select(f2 => new ComboBoxItem(f2)).ToArray(); //Add date formats
            m_cbDateFormat.AddItems(itms);
            if (!String.IsNullOrEmpty(field.DateFormat)) //Select date format
            {
                // Matches on item Value; the default entry is not in itms, so it is never selected
                // here.
                m_cbDateFormat.SelectedItem = itms.FirstOrDefault(itm => itm.Value == field.DateFormat);
            }
		}

		/// <summary>
		/// The type checks test CheckFormField first, then TextFormField, SelectionFormField and
		/// DateFormField, and run only the first match. A field matching none still gets the common
		/// group. Name, ID and the delete button are set every time, without the hash guard.
		/// </summary>
		private void ShowFormFieldProps() //< Shows the props of the currently resolved form field, depending on its type
		{
			if (m_formField == null)
			{
				return;
			}
            if (m_formField is CheckFormField)
            {
                ShowCheckFormFieldProps();
            }
            else if (m_formField is TextFormField)
            {
                ShowTextFormFieldProps();
            }
            else if (m_formField is SelectionFormField)
            {
                ShowSelectionFormFieldProps();
            }
            else if(m_formField is DateFormField)
            {
                ShowDateFormFieldProps();
            }
			m_grpFormFieldProps.Visible = true; //Show form field group
			m_txtFormFieldName.Text = m_formField.Name; //Show form field name
			m_txtFormFieldID.Number = m_formField.ID; //Show form field ID
            m_btnDeleteFormField.Enabled = true; //Enable delete form field button
        }

		/// <summary>
		/// Looks up each control by its string key in the base Groups collection and in the group's
		/// typed collections. Text boxes come from ComboBoxes, list boxes from ToggleButtons and
		/// the date format box from Galleries.
		/// </summary>
		protected override void GetControlInstances()
		{
			m_grpInsertFormFields = Groups["ribbonGroupInsertFormFields"]; //Insert form fields
			m_btnInsertTextFormField = m_grpInsertFormFields.Sections["btnInsertTextFormField"];
			m_btnInsertCheckBoxField = m_grpInsertFormFields.Sections["btnInsertCheckBoxField"];
			m_btnInsertComboBoxField = m_grpInsertFormFields.Sections["btnInsertComboBoxField"];
			m_btnInsertDropDownListField = m_grpInsertFormFields.Sections["btnInsertDropDownListField"];
			m_btnInsertDateFormField = m_grpInsertFormFields.Sections["btnInsertDateFormField"];

			m_grpEditFormFields = Groups["ribbonGroupEditFormFields"]; //Edit form fields
			m_btnDeleteFormField = m_grpEditFormFields.Sections["btnDeleteFormField"];
			m_btnRemoveFormFieldsContent = m_grpEditFormFields.Sections["btnRemoveFormFieldsContent"];
			m_tglBtnHighlightFormFields = m_grpEditFormFields.Sections["tglBtnHighlightFormFields"];
			m_btnPreviousFormField = m_grpEditFormFields.Sections["btnPreviousFormField"];
			m_btnNextFormField = m_grpEditFormFields.Sections["btnNextFormField"];
            
			m_grpFormValidation = Groups["ribbonGroupFormValidation"]; //Form validation
			m_tglBtnEnableFormValidation = m_grpFormValidation.Sections["tglBtnEnableFormValidation"];
			m_tglBtnHighlightInvalidValues = m_grpFormValidation.Sections["tglBtnHighlightInvalidValues"];
			m_btnPreviousInvalidValueFormField = m_grpFormValidation.Sections["btnPreviousInvalidValueFormField"];
			m_btnNextInvalidValueFormField = m_grpFormValidation.Sections["btnNextInvalidValueFormField"];
			m_btnManageConditionalInstructions = m_grpFormValidation.Sections["btnManageConditionalInstructions"];

            m_grpFormFieldProps = Groups["ribbonGroupFormFieldProps"]; //Form field props
			m_imgFormFieldName = m_grpFormFieldProps.Images["imgFormFieldName"];
			m_lblFormFieldName = m_grpFormFieldProps.Labels["lblFormFieldName"];
			m_txtFormFieldName = m_grpFormFieldProps.ComboBoxes["txtFormFieldName"];
			m_imgFormFieldID = m_grpFormFieldProps.Images["imgFormFieldID"];
			m_lblFormFieldID = m_grpFormFieldProps.Labels["lblFormFieldID"];
			m_txtFormFieldID = m_grpFormFieldProps.ComboBoxes["txtFormFieldID"];

			m_grpTextFormFieldProps = Groups["ribbonGroupTextFormFieldProps"]; //Text form field props
			m_imgTextFormFieldEmptyWidth = m_grpTextFormFieldProps.Images["imgTextFormFieldEmptyWidth"];
			m_lblTextFormFieldEmptyWidth = m_grpTextFormFieldProps.Labels["lblTextFormFieldEmptyWidth"];
			m_txtTextFormFieldEmptyWidth = m_grpTextFormFieldProps.ComboBoxes["txtTextFormFieldEmptyWidth"];
			m_lblTextFormFieldEmptyWidthUnit = m_grpTextFormFieldProps.Labels["lblTextFormFieldEmptyWidthUnit"];
			m_btnTextFormFieldRemoveContent = m_grpTextFormFieldProps.Sections["btnTextFormFieldRemoveContent"];

			m_grpCheckBoxProps = Groups["ribbonGroupCheckBoxProps"]; // CheckBox props
			m_lblCheckedSymbolLabel = m_grpCheckBoxProps.Labels["lblCheckedSymbolLabel"];
			m_drpDnBtnCheckedSymbol = m_grpCheckBoxProps.Sections["drpDnBtnCheckedSymbol"];
			m_mnuCheckedSymbols = m_grpCheckBoxProps.Popups["mnuCheckedSymbols"];
			m_lblUncheckedSymbolLabel = m_grpCheckBoxProps.Labels["lblUncheckedSymbolLabel"];
			m_drpDnBtnUncheckedSymbol = m_grpCheckBoxProps.Sections["drpDnBtnUncheckedSymbol"];
			m_mnuUncheckedSymbols = m_grpCheckBoxProps.Popups["mnuUncheckedSymbols"];

			// The combo box and drop-down list groups use matching key names, differing only in
			// their prefix.
			m_grpComboBoxProps = Groups["ribbonGroupComboBoxProps"]; //ComboBox props
			m_imgComboBoxFieldEmptyWidth = m_grpComboBoxProps.Images["imgComboBoxFieldEmptyWidth"];
			m_lblComboBoxFieldEmptyWidth = m_grpComboBoxProps.Labels["lblComboBoxFieldEmptyWidth"];
			m_txtComboBoxFieldEmptyWidth = m_grpComboBoxProps.ComboBoxes["txtComboBoxFieldEmptyWidth"];
			m_lblComboBoxFieldEmptyWidthUnit = m_grpComboBoxProps.Labels["lblComboBoxFieldEmptyWidthUnit"];
			m_btnNewComboBoxListItem = m_grpComboBoxProps.Sections["btnNewComboBoxListItem"];
			m_btnComboBoxFieldRemoveContent = m_grpComboBoxProps.Sections["btnComboBoxFieldRemoveContent"];
			m_btnDeleteComboBoxListItem = m_grpComboBoxProps.Sections["btnDeleteComboBoxListItem"];
			m_lbComboBoxListItems = m_grpComboBoxProps.ToggleButtons["lbComboBoxListItems"];
			m_btnComboBoxListItemMoveUp = m_grpComboBoxProps.Sections["btnComboBoxListItemMoveUp"];
			m_btnComboBoxListItemMoveDown = m_grpComboBoxProps.Sections["btnComboBoxListItemMoveDown"];

			m_grpDropDownListProps = Groups["ribbonGroupDropDownListProps"]; //DropDownMenu props
			m_imgDropDownListFieldEmptyWidth = m_grpDropDownListProps.Images["imgDropDownListFieldEmptyWidth"];
			m_lblDropDownListFieldEmptyWidth = m_grpDropDownListProps.Labels["lblDropDownListFieldEmptyWidth"];
			m_txtDropDownListFieldEmptyWidth = m_grpDropDownListProps.ComboBoxes["txtDropDownListFieldEmptyWidth"];
			m_lblDropDownListFieldEmptyWidthUnit = m_grpDropDownListProps.Labels["lblDropDownListFieldEmptyWidthUnit"];
			m_btnNewDropDownListItem = m_grpDropDownListProps.Sections["btnNewDropDownListItem"];
			m_btnDropDownListFieldRemoveContent = m_grpDropDownListProps.Sections["btnDropDownListFieldRemoveContent"];
			m_btnDeleteDropDownListItem = m_grpDropDownListProps.Sections["btnDeleteDropDownListItem"];
			m_lbDropDownListItems = m_grpDropDownListProps.ToggleButtons["lbDropDownListItems"];
			m_btnDropDownListItemMoveUp = m_grpDropDownListProps.Sections["btnDropDownListItemMoveUp"];
			m_btnDropDownListItemMoveDown = m_grpDropDownListProps.Sections["btnDropDownListItemMoveDown"];

			m_grpDateFormFieldProps = Groups["ribbonGroupDateFormFieldProps"]; //DateForm field props
			m_lblDateFormFieldEmptyWidth = m_grpDateFormFieldProps.Labels["lblDateFormFieldEmptyWidth"];
			m_txtDateFormFieldEmptyWidth = m_grpDateFormFieldProps.ComboBoxes["txtDateFormFieldEmptyWidth"];
			m_lblDateFormFieldEmptyWidthUnit = m_grpDateFormFieldProps.Labels["lblDateFormFieldEmptyWidthUnit"];
			m_btnDateFormFieldRemoveContent = m_grpDateFormFieldProps.Sections["btnDateFormFieldRemoveContent"];
			m_lblDateFormat = m_grpDateFormFieldProps.Labels["lblDateFormat"];
			m_cbDateFormat = m_grpDateFormFieldProps.Galleries["cbDateFormat"];
		}
    }
}
