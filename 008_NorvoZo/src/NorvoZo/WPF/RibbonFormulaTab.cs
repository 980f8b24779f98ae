namespace NorvoZo.WPF
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Resources;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Controls.Ribbon;
	using System.Windows.Input;
	using System.Windows.Media;
	using App.Automation;

	/// <summary>
	/// Represents a formula tab in the ribbon control.
	/// </summary>
	public partial class RibbonFormulaTab : RibbonTab
	{
		private enum NoSmallImageItems { }

        #region Public Type Definitions

        /// <summary>
        /// Identifies the ribbon tabs formulas.
        /// </summary>
        public enum RibbonItem
        {
            /// <summary>
            /// Identifies the formula group.
            /// </summary>
            TXITEM_FormulaGroup,
            /// <summary>
            /// Identifies the formula item.
            /// </summary>
			TXITEM_Formula,
			/// <summary>
			/// Identifies the formula text box item.
			/// </summary>
			TXITEM_FormulaTextBox,
			/// <summary>
			/// Identifies the accept formula item.
			/// </summary>
			TXITEM_AcceptFormula,
			/// <summary>
			/// Identifies the cancel formula editing item.
			/// </summary>
			TXITEM_CancelFormulaEditing,
			/// <summary>
			/// Identifies the formula editing group.
			/// </summary>
			TXITEM_FormulaEditing,
			/// <summary>
			/// Identifies the formula functions item.
			/// </summary>
			TXITEM_Functions,
			/// <summary>
			/// Identifies the supported functions item.
			/// </summary>
			TXITEM_SupportedFunctions,
			/// <summary>
			/// Identifies the add function item.
			/// </summary>
			TXITEM_AddFunction,
			/// <summary>
			/// Identifies the select cell references item.
			/// </summary>
			TXITEM_SelectCellReferences,
			/// <summary>
			/// Identifies the number format group.
			/// </summary>
			TXITEM_NumberFormatGroup,
			/// <summary>
			/// Identifies the number format item.
			/// </summary>
			TXITEM_TableCellNumberFormat,
			/// <summary>
			/// Identifies the number format combo box item.
			/// </summary>
			TXITEM_TableCellNumberFormatComboBox,
			/// <summary>
			/// Identifies the accept number format item.
			/// </summary>
			TXITEM_TableCellAcceptNumberFormat,
			/// <summary>
			/// Identifies the text type item.
			/// </summary>
			TXITEM_TableCellTextType,
			/// <summary>
			/// Identifies the text type text item.
			/// </summary>
			TXITEM_TableCellTextTypeText,
			/// <summary>
			/// Identifies the text type number item.
			/// </summary>
			TXITEM_TableCellTextTypeNumber,
			/// <summary>
			/// Identifies the formula settings group.
			/// </summary>
			TXITEM_FormulaSettingsGroup,
			/// <summary>
			/// Identifies the enable formula calculation item.
			/// </summary>
			TXITEM_EnableFormulaCalculation,
			/// <summary>
			/// Identifies the enable R1C1 style item.
			/// </summary>
			TXITEM_EnableR1C1Style,
			/// <summary>
			/// Identifies the enable A1 style item.
			/// </summary>
			TXITEM_EnableA1Style,
			/// <summary>
			/// Identifies the show formula references item.
			/// </summary>
			TXITEM_ShowFormulaReferences,
			/// <summary>
			/// Identifies the show all references item.
			/// </summary>
			TXITEM_ShowAllReferences
        }
        #endregion

        #region Internal Type Definitions

        [Obfuscation(Exclude = true)]
			internal enum InternalRibbonItem
			{
				TXITEM_FormulaGroup,
				TXITEM_Formula,
				TXITEM_FormulaTextBox,
				TXITEM_AcceptFormula,
				TXITEM_CancelFormulaEditing,
				TXITEM_FormulaEditing,
				TXITEM_Functions,
				TXITEM_SupportedFunctions,
				TXITEM_AddFunction,
				TXITEM_FormulaGroupSeparator,
				TXITEM_SelectCellReferences,
				TXITEM_NumberFormatGroup,
				TXITEM_TableCellNumberFormat,
				TXITEM_TableCellNumberFormatComboBox,
				TXITEM_TableCellAcceptNumberFormat,
				TXITEM_TableCellTextType,
				TXITEM_TableCellTextTypeText,
				TXITEM_TableCellTextTypeNumber,
				TXITEM_FormulaSettingsGroup,
				TXITEM_EnableFormulaCalculation,
				TXITEM_EnableR1C1Style,
				TXITEM_EnableA1Style
			}
			#endregion

			#region Private Fields
			/// <summary>
			/// Assume 96 DPI until Loaded reads the real value from the presentation source.
			/// </summary>
			private Point dpi = new Point(96, 96);
			private ResourceManager resourceManager = new ResourceManager(typeof(ObteZoCore));
			private string listBoxSelectedItem;
			private FormulaEditHelper formulaController;
			private DependencyPropertyDescriptor numberFormatComboBoxTextDescriptor = DependencyPropertyDescriptor.FromProperty(RibbonComboBox.TextProperty, typeof(RibbonComboBox));
			private DependencyPropertyDescriptor ribbonTabFormulaDescriptor = DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(System.Windows.Controls.Ribbon.Ribbon));
			#endregion

			#region Constructors and Destructors
			/// <summary>
			/// Initializes a new instance of the RibbonFormulaTab class.
			/// </summary>
			public RibbonFormulaTab()
			{
				this.InitializeComponent();

				// The controller is created after InitializeComponent because it is given this tab
				// and its controls.
				this.formulaController = new FormulaEditHelper(this);

				this.Loaded += new RoutedEventHandler(RibbonFormulaTab_Loaded);

				// Text on an editable RibbonComboBox has no change event of its own, so the
				// dependency-property descriptor reports changes.
				numberFormatComboBoxTextDescriptor.AddValueChanged(numberFormatComboBox, new EventHandler(numberFormatComboBox_TextChanged));

				this.KeyTip = this.resourceManager.GetString("KEYTIP_FormulaTab");
				this.Header = this.resourceManager.GetString("HEADER_RibbonFormulaTab");

				RibbonTabHelper.SetRibbonGroupsItemsText(this);
			}
			#endregion

			#region Private Methods
			private void RibbonFormulaTab_Loaded(object sender, EventArgs e)
			{
				// No presentation source exists before the tab is connected to a window, so the
				// layout is left unchanged then.
				PresentationSource ps = System.Windows.PresentationSource.FromVisual(this);
				if (ps != null)
				{
					// get new dpi
					this.dpi = ps.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));

					// do api specific dpi configuration
					this.apiLayout(this.dpi.X);

					// get ideal MinWidth
					this.formulaLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					this.functionsLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					// Both labels get the larger width plus 3 so the boxes in the two stacked rows
					// line up. Widths of 52 and 60 give 63 for each.
					double minWidth = Math.Max(this.formulaLabel.DesiredSize.Width, this.functionsLabel.DesiredSize.Width) + 3;

					this.formulaLabel.MinWidth = minWidth;
					this.functionsLabel.MinWidth = minWidth;

					this.numberFormatLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					this.textTypeLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					minWidth = Math.Max(this.numberFormatLabel.DesiredSize.Width, this.textTypeLabel.DesiredSize.Width) + 3;

					this.numberFormatLabel.MinWidth = minWidth;
					this.textTypeLabel.MinWidth = minWidth;
				}
			} // RibbonFormulaTab_Loaded

			private ObteZo obteZo = null;

			/// <summary>
			/// Gets or sets the attached obtezo.
			/// </summary>
			internal ObteZo Document
			{
				get { return this.obteZo; }
				set
				{
					// Assigning the same control again does nothing; a different one is first
					// detached so the old control's handlers are removed before the field changes.
					if (this.obteZo != value)
					{
						//release current
						if (this.obteZo != null)
						{
							this.obteZo_Detach();
						}

						this.obteZo = value;

						// attach
						if (this.obteZo != null)
						{
							this.obteZo_Attach();
						}
					}
				}
			}

			/// <summary>
			/// Method called to setup stuff 
			/// </summary>
			private void obteZo_Attach()
			{
				// attach eventhandlers
				obteZo.PropertyChanged += new PropertyChangedEventHandler(obteZo_PropertyChanged);
				functionsCategory.ItemsSource = obteZo.Tables.SupportedFormulaFunctions;

				// set default the sum function
				this.supportedFunctionsGallery.SelectedItem = "SUM";

				// set list supported number formats
				numberFormatCategory.ItemsSource = obteZo.Tables.SupportedNumberFormats;

				// get the number format of the cell if it has been changed
				this.numberFormatComboBox.Text = obteZo.InputFormat.NumberFormat ?? "";
				obteZo.InputFormat.NumberFormatChanged += new EventHandler(InputFormat_NumberFormatChanged);

				// check if input is standard text
				this.textTypeTextToggle.IsChecked = obteZo.InputFormat.StandardTextType == true ? true : false;
				obteZo.InputFormat.StandardTextTypeChanged += InputFormat_StandardTextTypeChanged;

				// check if input is number text
				this.textTypeNumberToggle.IsChecked = obteZo.InputFormat.NumberTextType == true ? true : false;
				obteZo.InputFormat.NumberTextTypeChanged += InputFormat_NumberTextTypeChanged;

                // The ruler names are resolved once here; a ruler changed later is not seen until
                // the next attach.
                this.currentRulerBar = !string.IsNullOrEmpty(this.obteZo.RulerBar) ? this.obteZo.FindName(this.obteZo.RulerBar) as RulerBar : null;
                this.currentVerticalRulerBar = !string.IsNullOrEmpty(this.obteZo.VerticalRulerBar) ? this.obteZo.FindName(this.obteZo.VerticalRulerBar) as RulerBar : null;

                // The assignment inside the condition enables the toggle only when at least one
                // ruler bar is visible. With no visible ruler, both reference toggles are also
                // unchecked.
                if (!(this.showFormulaReferencesToggle.IsEnabled = (this.currentRulerBar != null && this.currentRulerBar.Visibility == Visibility.Visible) ||
                    (this.currentVerticalRulerBar != null && this.currentVerticalRulerBar.Visibility == Visibility.Visible)))
                    this.showFormulaReferencesToggle.IsChecked = this.showAllReferencesToggle.IsChecked = false;

				// attach to ribbon events
				ribbonTabFormulaDescriptor.AddValueChanged(this.Ribbon, new EventHandler(Ribbon_SelectionChanged));

				// attach to obteZo events
				obteZo.InputPositionChanged += new EventHandler(OnDocumentInputPositionChanged);

				// enable or disable this formula ribbon tab
				this.UpdateEnabledState(true);
			} // obteZo_Attach

			private void obteZo_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Only CanEdit changes affect which groups are enabled.
				if (e.PropertyName == "CanEdit")
					this.UpdateEnabledState(true);
			} // obteZo_PropertyChanged

			/// <summary>
			/// Method called to cleanup stuff
			/// </summary>
			private void obteZo_Detach()
			{
				// detach from obteZo events
				obteZo.PropertyChanged -= new PropertyChangedEventHandler(obteZo_PropertyChanged);
				functionsCategory.ItemsSource = null;

				numberFormatCategory.ItemsSource = null;

				// A new delegate over the same target and method compares equal, so this removes
				// the handler added on attach.
				ribbonTabFormulaDescriptor.RemoveValueChanged(this.Ribbon, new EventHandler(Ribbon_SelectionChanged));
				obteZo.InputPositionChanged -= new EventHandler(OnDocumentInputPositionChanged);
				obteZo.InputFormat.NumberFormatChanged -= new EventHandler(InputFormat_NumberFormatChanged);

				obteZo.InputFormat.StandardTextTypeChanged -= InputFormat_StandardTextTypeChanged;
				obteZo.InputFormat.NumberTextTypeChanged -= InputFormat_NumberTextTypeChanged;
			} // obteZo_Deatch

            private RulerBar currentRulerBar = null,
                currentVerticalRulerBar = null;
            private RulerBarFormulaMode currentRulerBarFormulaMode,
                currentVerticalRulerBarFormulaMode;

			private void Ribbon_SelectionChanged(object sender, EventArgs e)
			{
				// check ifthis formula tab is active
				if (this.Ribbon.SelectedItem == this && this.obteZo != null)
				{
					this.UpdateEnabledState(true);

                    bool enabled = (this.currentRulerBar != null && this.currentRulerBar.Visibility == Visibility.Visible) ||
                        (this.currentVerticalRulerBar != null && this.currentVerticalRulerBar.Visibility == Visibility.Visible);

                    this.showFormulaReferencesToggle.IsEnabled = this.showAllReferencesToggle.IsEnabled = enabled;

                    // A checked "formula references" toggle selects that mode; any other state
                    // shows all references.
                    RulerBarFormulaMode mode = showFormulaReferencesToggle.IsChecked.Value == true ? RulerBarFormulaMode.FormulaReferences : RulerBarFormulaMode.AllReferences;

                    // activate formula mode
                    if (this.currentRulerBar != null)
                    {
                        // Save the ruler's own mode before switching, so it can be restored when
                        // another tab is selected.
                        this.currentRulerBarFormulaMode = this.currentRulerBar.FormulaMode;
                        this.currentRulerBar.FormulaMode = mode;
                    }

                    if (this.currentVerticalRulerBar != null)
                    {
                        this.currentVerticalRulerBarFormulaMode = this.currentVerticalRulerBar.FormulaMode;
                        this.currentVerticalRulerBar.FormulaMode = mode;
                    }
				}
				else
				{
					// Runs for every selection change away from this tab, restoring the saved
					// modes each time.
					if (this.obteZo != null)
					{
                        // restore formula mode
                        if (this.currentRulerBar != null) 
                            this.currentRulerBar.FormulaMode = this.currentRulerBarFormulaMode;

                        if (this.currentVerticalRulerBar != null) 
                            this.currentVerticalRulerBar.FormulaMode = this.currentVerticalRulerBarFormulaMode;  
					}
				}
			} // Ribbon_SelectionChanged

			private void formulaTextBox_TextChanged(object sender, TextChangedEventArgs e)
			{
				// Outside edit mode the text is compared with the cell's stored formula; in edit
				// mode it is compared with the controller's formula text.
				if (!(formulaController.IsEditMode) && this.obteZo != null)
				{
					Table currentTable = this.obteZo.Tables.GetItem();

					if (currentTable != null)
					{
						// get tableCell object
						TableCell currentCell = currentTable.Cells.GetItem();

						if (currentCell != null)
						{
							this.acceptFormulaButton.IsEnabled = 
								this.cancelFormulaButton.IsEnabled = (this.formulaTextBox.Text != currentCell.Formula);
						}
					}
				}
				else
				{
					if (formulaController.IsEditMode)
					{
						this.acceptFormulaButton.IsEnabled = 
							this.cancelFormulaButton.IsEnabled = (this.formulaTextBox.Text != formulaController.FormulaText);
					}
				}
			} // formulaTextBox_TextChanged

			private void formulaTextBox_KeyDown(object sender, KeyEventArgs e)
			{
				if (e.Key == Key.Enter)
				{
					accept_Click();
					e.Handled = true;
				}
				else
				{
					if (e.Key == Key.Escape)
					{
						// Escape is not marked handled, so the key continues to route after the
						// text is reset.
						this.cancelFormulaButton_Click(null, EventArgs.Empty);
					}
				}
			} // formulaTextBox_KeyDown

			private void formulaTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
				// keep the focus once
				(sender as IInputElement).PreviewLostKeyboardFocus -= formulaTextBox_PreviewLostKeyboardFocus;
				// Marking the event handled cancels this one focus change and leaves the caret in
				// the formula box.
				Keyboard.Focus(sender as IInputElement);
				e.Handled = true;
			} // formulaTextBox_PreviewLostKeyboardFocus

			private void acceptFormulaButton_Click(object sender, EventArgs e)
			{
				accept_Click();
			} // acceptFormulaButton_Click

			private void cancelFormulaButton_Click(object sender, EventArgs e)
			{
				// Editing is cancelled before the text is reset, so the box shows the stored
				// formula and not the edited text.
				if (formulaController.IsEditMode)
				{
					formulaController.CancelFormulaEditing();
				}

				if (this.obteZo != null)
				{
					Table currentTable = this.obteZo.Tables.GetItem();

					if (currentTable != null)
					{
						// get tableCell object
						TableCell currentCell = currentTable.Cells.GetItem();

						if (currentCell != null)
						{
							this.formulaTextBox.Text = currentCell.Formula;
							this.acceptFormulaButton.IsEnabled = this.cancelFormulaButton.IsEnabled = false;
						}
					}
				}
			} // cancelFormulaButton_Click

			private void formulaEditingButton_Click(object sender, RoutedEventArgs e)
			{
				if (this.obteZo != null)
				{
					// The formula box is refreshed only when the dialog returns OK.
					if (this.obteZo.TableFormatDialog(2) == DialogResult.OK)
					{
						Table currentTable = this.obteZo.Tables.GetItem();

						if (currentTable != null)
						{
							// get tableCell object
							TableCell currentCell = currentTable.Cells.GetItem();

							if (currentCell != null)
							{
								this.formulaTextBox.Text = currentCell.Formula;
							}
						}
					}
				}
			} // formulaEditingButton_Click

			private void insertFunctionButton_Click(object sender, RoutedEventArgs e)
			{
				if (this.supportedFunctionsComboBox.SelectionBoxItem != null)
				{
					// add functionName
					string FunctionName = this.supportedFunctionsComboBox.SelectionBoxItem.ToString() + "()";

					// save current position
					int newPosition = this.formulaTextBox.SelectionStart;

					this.formulaTextBox.SelectedText = FunctionName;
					this.formulaTextBox.SelectionLength = 0;

					// set cursor
					this.formulaTextBox.SelectionStart = newPosition + FunctionName.Length - 1;

					// registrate LostKeyBoard Eventhandler
					this.formulaTextBox.PreviewLostKeyboardFocus -= formulaTextBox_PreviewLostKeyboardFocus;
					this.formulaTextBox.PreviewLostKeyboardFocus += formulaTextBox_PreviewLostKeyboardFocus;

					// focus textBox to provide easier input
					Keyboard.Focus(this.formulaTextBox);
				}
			} // insertFunctionButton_Click

			private void selectCellReferencesToggle_Click(object sender, RoutedEventArgs e)
			{
				if (this.selectCellReferencesToggle.IsChecked == true)
				{
					if (this.obteZo != null)
					{
						Table currentTable = this.obteZo.Tables.GetItem();

						if (currentTable != null)
						{
							// get tableCell object
							TableCell currentCell = currentTable.Cells.GetItem();

							if (currentCell != null)
							{
								// auto select textbox
								Keyboard.Focus(this.formulaTextBox);
								// start formula editing
								this.formulaController.FormulaInit(this.obteZo, currentTable, currentCell, this.currentRulerBar, this.currentVerticalRulerBar);
								// Returning keeps the toggle checked while references are picked.
								return;
							}
						}
					}

					// uncheck formula editing button
					this.selectCellReferencesToggle.IsChecked = false;
					return;
				}

				this.formulaController.CancelFormulaEditing();
			} // selectCellReferencesToggle_Click

			private void numberFormatComboBox_TextChanged(object sender, EventArgs e)
			{
				// The accept button is enabled only while the typed text differs from the current
				// number format.
				if (this.obteZo == null)
					return;
				this.acceptNumberFormatButton.IsEnabled = (sender as RibbonComboBox).Text != this.obteZo.InputFormat.NumberFormat;
			} // numberFormatComboBox_TextChanged

			private void numberFormatComboBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
				// A typed format that is not in the list clears the gallery selection, so a stale
				// item does not overwrite the text.
				if (!this.numberFormatCategory.Items.Contains(this.numberFormatComboBox.Text))
				{
					this.numberFormatGallery.SelectedItem = null;
				}

				// Cleared on focus and filled on focus loss, this field holds the text the user
				// left in the box.
				this.listBoxSelectedItem = null;
			} // numberFormatComboBox_GotKeyboardFocus

			private void numberFormatComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
			{
				this.listBoxSelectedItem = numberFormatComboBox.Text;
			} // numberFormatComboBox_LostKeyboardFocus

			private void numberFormatComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
			{
				if (e.Key == Key.Escape || e.Key == Key.Return)
				{
					try
					{
						if (this.obteZo != null)
						{
							if (this.obteZo.Tables.GetItem() != null)
							{
								if (e.Key == Key.Return)
								{
									// Return applies the text and remembers it; an invalid format
									// throws NumberFormatException, which is caught below.
									this.obteZo.InputFormat.NumberFormat = this.listBoxSelectedItem = this.numberFormatComboBox.Text;
								}
								else
								{
									// Escape drops the edit: it remembers the current format, or
									// empty when it is null, and disables accept.
									this.listBoxSelectedItem = this.obteZo.InputFormat.NumberFormat ?? "";
									this.acceptNumberFormatButton.IsEnabled = false;
								}
							}
						}
					}
					catch (NumberFormatException exc)
					{
						MessageBox.Show(exc.Message, this.Header.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
						// Focus goes back to the combo box so the invalid format can be corrected.
						Keyboard.Focus(this.numberFormatComboBox);
					}
					catch (Exception exc)
					{
						throw exc;
					}
				}
			} // numberFormatComboBox_PreviewKeyDown

			private void acceptNumberFormatButton_Click(object sender, RoutedEventArgs e)
			{
				try
				{
					if (this.obteZo != null)
					{
						if (this.obteZo.Tables.GetItem() != null)
						{
							this.obteZo.InputFormat.NumberFormat = this.listBoxSelectedItem = this.numberFormatComboBox.Text;
							this.acceptNumberFormatButton.IsEnabled = false;
						}
					}
				}
				catch (NumberFormatException exc)
				{
					MessageBox.Show(exc.Message, this.Header.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					Keyboard.Focus(this.numberFormatComboBox);
				}
				catch (Exception exc)
				{
					throw exc;
				}
			} // acceptNumberFormatButton_Click

			private void textTypeToggle_Click(object sender, RoutedEventArgs e)
			{
				if (this.obteZo != null && this.obteZo.Tables.GetItem() != null)
				{
					// Both text-type toggles share this handler; OriginalSource tells which one
					// was clicked. The two are kept mutually exclusive.
					if (e.OriginalSource == this.textTypeTextToggle)
					{
						this.textTypeTextToggle.IsChecked = true;
						this.textTypeNumberToggle.IsChecked = false;

						this.obteZo.InputFormat.StandardTextType = true;
					}
					else
					{
						this.textTypeNumberToggle.IsChecked = true;
						this.textTypeTextToggle.IsChecked = false;

						this.obteZo.InputFormat.NumberTextType = true;
					}
				}
			} // textTypeToggle_Click

			internal void OnDocumentInputPositionChanged(object sender, EventArgs e)
			{
				// A new input position makes the remembered number-format text out of date.
				this.listBoxSelectedItem = null;
				this.UpdateEnabledState(true);
			} // OnDocumentInputPositionChanged

			private void InputFormat_NumberFormatChanged(object sender, EventArgs e)
			{
				this.numberFormatComboBox.Text = this.obteZo.InputFormat.NumberFormat ?? "";
				this.acceptNumberFormatButton.IsEnabled = this.numberFormatComboBox.Text != this.obteZo.InputFormat.NumberFormat;
			} // InputFormat_NumberFormatchanged

			private void InputFormat_StandardTextTypeChanged(object sender, EventArgs e)
			{
				// check if input is standard text
				this.textTypeTextToggle.IsChecked = this.obteZo.InputFormat.StandardTextType == true ? true : false;
			} // InputFormat_StandardTextTypeChanged


			private void InputFormat_NumberTextTypeChanged(object sender, EventArgs e)
			{
				// check if input is number text
				this.textTypeNumberToggle.IsChecked = this.obteZo.InputFormat.NumberTextType == true ? true : false;
			} // InputFormat_NumberTextTypeChanged

			private void apiLayout(double px)
			{
				// px is the horizontal device DPI from Loaded, used to size the small images.
				ResourceProvider.SmallImgResizing(this.Items, Enum.GetValues(typeof(NoSmallImageItems)), px);
			} // apiLayout

			internal void UpdateEnabledState(bool updateFormulaText)
			{
				// Is it a table or a selected cell
				Table currentTable = null;
				bool enable = false;

				if (obteZo != null)
				{
					enable = obteZo.CanEdit;
					currentTable = obteZo.Tables.GetItem();
					// A table that cannot be formatted is treated as no table at all.
					currentTable = obteZo.CanTableFormat ? currentTable : null;
					enable = (enable && currentTable != null);

					// update the formula settings
					FormatNumberFormat();

					// Leaving the table ends reference picking; the return skips the group updates
					// in this call.
					if (currentTable == null && formulaController.IsEditMode)
					{
                        // auto cancel old enabled edit formula mode because no new formula can be found
						this.formulaController.CancelFormulaEditing();
						return;
					}
				}

                bool flag;

				if (!formulaController.IsEditMode && enable == true)
				{
					// enable groups
					this.formulaEditingButton.IsEnabled = flag = this.formulaSettingsGroup.IsEnabled = (this.obteZo == null || obteZo.CanTableFormat);
                    this.numberFormatGroup.IsEnabled = flag;
                    this.formulaGroup.IsEnabled = flag;

					if (updateFormulaText)
						this.currentTable_TableChanged(currentTable);
				}
				else
				{
					// enable/disable main group
					this.numberFormatGroup.IsEnabled = false;
					// While references are picked, settings and number formats are locked, but the
					// formula group stays enabled so the edit can be accepted or cancelled.
					this.formulaSettingsGroup.IsEnabled = !formulaController.IsEditMode ? enable : false;

					if (!formulaController.IsEditMode)
					{
                        this.formulaGroup.IsEnabled = this.formulaEditingButton.IsEnabled = enable;
					}
					else
					{
						this.formulaGroup.IsEnabled = true;
						this.formulaEditingButton.IsEnabled = false;
					}
				}
			} // UpdateEnabledState

			private void accept_Click()
			{
				// Any cell-reference selection is ended before the text is written, so the cell is
				// never set while the controller is still editing.
				if (this.selectCellReferencesToggle.IsChecked == true)
				{
					this.selectCellReferencesToggle.IsChecked = false;

					// cancel editing
					formulaController.CancelFormulaEditing();
				}

				// accept data
				try
				{
					if (this.obteZo != null)
					{
						// get current table
						Table currentTable = this.obteZo.Tables.GetItem();

						if (currentTable != null)
						{
							// get tableCell object
							TableCell currentCell = currentTable.Cells.GetItem();

							if (currentCell != null)
							{
								// This setter can throw FormulaException, which is handled below;
								// the buttons and focus are changed only when it succeeds.
								currentCell.Formula = this.formulaTextBox.Text;
								this.acceptFormulaButton.IsEnabled = false;
                                this.cancelFormulaButton.IsEnabled = false;
								Keyboard.Focus(this.obteZo);
							}
						}
					}
				}
				catch (FormulaException exc)
				{
					MessageBox.Show(exc.Message, this.Header.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					// Re-arm the one-time focus keeper so the message box does not take the focus
					// away from the formula box for good.
					this.formulaTextBox.PreviewLostKeyboardFocus -= formulaTextBox_PreviewLostKeyboardFocus;
					this.formulaTextBox.PreviewLostKeyboardFocus += formulaTextBox_PreviewLostKeyboardFocus;

					// set data to fix position and focus on textBox to provide easier input
					Keyboard.Focus(this.formulaTextBox);
					// CharacterIndex appears to be one-based, so one is taken off and the result
					// is clamped at 0. Index 5 puts the caret at 4, and index 0 puts it at 0.
					this.formulaTextBox.SelectionStart = Math.Max(exc.CharacterIndex - 1, 0);

					// check if there is a selected char
					if (this.formulaTextBox.SelectionStart < this.formulaTextBox.Text.Length)
					{
						this.formulaTextBox.SelectionLength = 1;
					}
					else
					{
						this.formulaTextBox.SelectionLength = 0;
					}
				}
				catch (Exception exc)
				{
					throw exc;
				}
			} // accept_Click

			/// <summary>
			/// Loads the current cell's formula into the box and enables the formula group only
			/// when a cell is found.
			/// </summary>
			private void currentTable_TableChanged(Table currentTable)
			{
				// With no control attached, the formula group is simply enabled.
				if (currentTable != null || this.obteZo == null)
				{
					if (currentTable != null)
					{
						// get tableCell object
						TableCell currentCell = null;

						// The assignment enables the group exactly when a cell is found; without a
						// cell the box is emptied.
						if (this.formulaGroup.IsEnabled = (currentCell = currentTable.Cells.GetItem()) != null)
						{
							// set the current cell text in ribbon textbox
							if (this.formulaTextBox.Text != currentCell.Formula)
							{
								this.formulaTextBox.Text = currentCell.Formula;
							}
						}
						else
						{
							this.formulaTextBox.Text = "";
						}
					}
					else
					{
						this.formulaGroup.IsEnabled = true;
					}
				}
			} // currentTable_TableChanged

			private void FormatNumberFormat()
			{
				// check if formula calculation is enabled
				this.enableFormulaCalculationToggle.IsChecked = this.obteZo.IsFormulaCalculationEnabled;

				// check the active reference style in the Properties menu
				this.enableR1C1StyleToggle.IsChecked = this.obteZo.FormulaReferenceStyle == FormulaReferenceStyle.R1C1;

				// check the active reference style in the Properties menu
				this.enableA1StyleToggle.IsChecked = this.obteZo.FormulaReferenceStyle == FormulaReferenceStyle.A1;
			} // FormatNumberFormat()

			private void enableFormulaCalculationToggle_Click(object sender, RoutedEventArgs e)
			{
				if (this.obteZo != null)
				{
					this.obteZo.IsFormulaCalculationEnabled = this.enableFormulaCalculationToggle.IsChecked.Value;
				}
			} // enableFormulaCalculationToggle_Click


			private void enableR1C1StyleToggle_Click(object sender, RoutedEventArgs e)
			{
				if (this.obteZo != null)
				{
					// save the active reference style in the Properties menu
					this.obteZo.FormulaReferenceStyle = FormulaReferenceStyle.R1C1;

					// update formula text
					Table currentTable = this.obteZo.Tables.GetItem();

					if (currentTable != null)
					{
						// get tableCell object
						TableCell currentCell = currentTable.Cells.GetItem();

						if (currentCell != null)
						{
							// The formula text is reloaded because the cell reports its formula in
							// the newly chosen reference style.
							this.formulaTextBox.Text = currentCell.Formula;
						}
					}

					(sender as RibbonToggleButton).IsChecked = true;
					this.enableA1StyleToggle.IsChecked = !(sender as RibbonToggleButton).IsChecked;
				}
			} // enableR1C1StyleToggle_Click


			private void enableA1StyleToggle_Click(object sender, RoutedEventArgs e)
			{
				if (this.obteZo != null)
				{
					// save the active reference style in the Properties menu
					this.obteZo.FormulaReferenceStyle = FormulaReferenceStyle.A1;

					// update formula text
					Table currentTable = this.obteZo.Tables.GetItem();

					if (currentTable != null)
					{
						// get tableCell object
						TableCell currentCell = currentTable.Cells.GetItem();

						if (currentCell != null)
						{
							this.formulaTextBox.Text = currentCell.Formula;
						}
					}
					(sender as RibbonToggleButton).IsChecked = true;
					this.enableR1C1StyleToggle.IsChecked = !(sender as RibbonToggleButton).IsChecked;
				}
			} // enableA1StyleToggle_Click

			/// <summary>
			/// Shows the formula references on the ruler bars.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void showFormulaReferencesToggle_Click(object sender, RoutedEventArgs e)
			{
                if (this.obteZo != null)
                {
                    if (this.currentRulerBar != null) 
                        this.currentRulerBar.FormulaMode = RulerBarFormulaMode.FormulaReferences;

                    if (this.currentVerticalRulerBar != null) 
                        this.currentVerticalRulerBar.FormulaMode = RulerBarFormulaMode.FormulaReferences;

					(sender as RibbonToggleButton).IsChecked = true;
					this.showAllReferencesToggle.IsChecked = false;
				}
			} // showFormulaReferencesToggle_Click

			/// <summary>
			/// Shows all references on the ruler bars.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void showAllReferencesToggle_Click(object sender, RoutedEventArgs e)
			{
                if (this.obteZo != null)
                {
                    if (this.currentRulerBar != null) 
                        this.currentRulerBar.FormulaMode = RulerBarFormulaMode.AllReferences;

                    if (this.currentVerticalRulerBar != null) 
                        this.currentVerticalRulerBar.FormulaMode = RulerBarFormulaMode.AllReferences;

					(sender as RibbonToggleButton).IsChecked = true;
					this.showFormulaReferencesToggle.IsChecked = false;
				}
			} // showAllReferencesToggle_Click
		#endregion
	} // RibbonFormulaTab
} // namespace NorvoZo.WPF
