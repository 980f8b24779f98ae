/*
 * Drives a ribbon tab that edits the formula and number format of the table cell at the editor's
 * input position, and switches formula calculation and reference style. The constructor subscribes
 * to the component's input position and input format events and wires the ribbon controls'
 * handlers. RefreshFromSelection reads the current table and cell into mTable and mCell, and the
 * Update_ methods copy component state into the controls. Edits stay in the ribbon until an accept
 * button or the Enter key writes them to the cell or input format. Cancel and position changes
 * restore the stored values. The reset paths select the number format combo's first item, the
 * blank entry added by PopulateComboBoxes.
 */
using System;
using System.Linq;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo;
using System.Windows.Forms;
using System.Collections.Generic;
using App.Overlays;
using Dialogs;
namespace App.Ribbon;

class FormulaRibbonTab : RibbonTab
{
  /// <summary>
  /// The table and cell at the input position, as read by the last RefreshFromSelection. mCell is
  /// null when there is no table or no cell, and each handler that reads or writes the cell checks
  /// it first.
  /// </summary>
  Table mTable;
  TableCell mCell;
  RibbonGroup2 _RibbonGroupFormulas;
  RibbonLabel _RibbonLabelCellFormula;
  RibbonTextBox _RibbonTextBoxCellFormula;
  RibbonButton _RibbonButtonFormulaAccept;
  RibbonButton _RibbonButtonCancelFormulaEditing;
  RibbonLabel _RibbonLabelFunctions;
  RibbonComboBox _RibbonComboBoxAddFunctions;
  RibbonButton _RibbonButtonAddFunction;
  RibbonGroup2 _RibbonGroupNumberFormat;
  RibbonLabel _RibbonLabelCellNumFmt;
  RibbonComboBox _RibbonComboBoxCellNumFmt;
  RibbonButton _RibbonButtonCellNumFmtAccept;
  RibbonLabel _RibbonLabelCellType;
  RibbonButton _RibbonButtonCellNumFmtText;
  RibbonButton _RibbonButtonCellNumFmtNumber;
  RibbonGroup2 _RibbonGroupFormulaSettings;
  RibbonButton _RibbonButtonEnableFormulaCalculation;
  RibbonButton _RibbonButtonGroupReferenceStyleR1C1;
  RibbonButton _RibbonButtonGroupReferenceStyleA1;
  public FormulaRibbonTab(Dictionary<string, object> clientInfo, EditorBridge tx, int? ribbonUpdateCounter) : base(clientInfo, tx, ribbonUpdateCounter)
  {
    // When the base class leaves m_tx null, the tab subscribes to nothing and InitControls is
    // skipped, so none of the ribbon controls get handlers.
    if (m_tx == null)
      return;
    // update UI controls when input position changes
    m_tx.InputPositionChanged += RibbonTabCell_InputPositionChanged;
    // format state UI controls are updated when standard and number flags change
    m_tx.InputFormat.StandardTextTypeChanged += Update_NumberFormatGroup_State;
    m_tx.InputFormat.NumberTextTypeChanged += Update_NumberFormatGroup_State;
    m_tx.InputFormat.NumberFormatChanged += InputFormat_NumberFormatChanged;
    // InitControls uses fields that are assigned only in GetControlInstances, so that method must
    // have filled them before this call.
    InitControls();
  }
  
  /// <summary>
  /// Gets the reference to the "Enable formula calculation" button. Use this to link up with Ribbon toolbar events.
  /// </summary>
  public RibbonButton FormulaCalculationButton
  {
    get
    {
      return _RibbonButtonEnableFormulaCalculation;
    }
  }
  
  void InitControls()
  {
    _RibbonComboBoxCellNumFmt.Change += RibbonComboBoxCellNumFmt_Change;
    _RibbonButtonCellNumFmtAccept.Clicked += RibbonButtonCellNumFmtAccept_Click;
    _RibbonButtonCellNumFmtNumber.Clicked += RibbonButtonCellNumFmtNumber_Click;
    _RibbonButtonCellNumFmtText.Clicked += RibbonButtonCellNumFmtText_Click;
    _RibbonButtonAddFunction.Clicked += RibbonButtonAddFunction_Click;
    _RibbonComboBoxAddFunctions.Change += RibbonComboBoxAddFunctions_Change;
    _RibbonTextBoxCellFormula.Changed += RibbonTextBoxCellFormula_Changed;
    _RibbonTextBoxCellFormula.Entered += RibbonTextBoxCellFormula_Entered;
    _RibbonTextBoxCellFormula.Left += RibbonTextBoxCellFormula_Left;
    _RibbonTextBoxCellFormula.KeyPressed += RibbonTextBoxCellFormula_KeyPressed;
    _RibbonButtonFormulaAccept.Clicked += RibbonButtonFormulaAccept_Click;
    _RibbonButtonCancelFormulaEditing.Clicked += RibbonButtonCancelFormulaEditing_Click;
    _RibbonButtonEnableFormulaCalculation.Clicked += button_EnableFormulaCalculation_Click;
    _RibbonButtonGroupReferenceStyleA1.Clicked += button_GroupReferenceStyleA1_Clicked;
    _RibbonButtonGroupReferenceStyleR1C1.Clicked += button_GroupReferenceStyleR1C1_Clicked;
  }
  
  /* UI methods */
  
  public void PopulateComboBoxes() 
  {
    // Each list starts with a blank item. In the function list it stands for no function, which
    // keeps Add Function disabled. In the number format list it is the item selected when the cell
    // has no number format or a pending choice is discarded.
    var functions = new List<ComboBoxItem>();
    var numberFormats = new List<ComboBoxItem>();
    
    functions.Add(new ComboBoxItem(""));
    numberFormats.Add(new ComboBoxItem(""));
    
    foreach (var function in ((ServerObteZo)m_tx).Tables.SupportedFormulaFunctions)
      functions.Add(new ComboBoxItem(function));
    
    foreach (var numberFormat in ((ServerObteZo)m_tx).Tables.SupportedNumberFormats)
      numberFormats.Add(new ComboBoxItem(numberFormat));
    
    _RibbonComboBoxAddFunctions.Items = functions;
    _RibbonComboBoxCellNumFmt.Items = numberFormats;
  }
  
  void RibbonComboBoxAddFunctions_Change(object sender, TextHolder e)
  {
    // Enables Add Function only when a real function is selected; the blank first entry gives
    // false.
    _RibbonButtonAddFunction.Enabled = (_RibbonComboBoxAddFunctions.SelectedItem.Value != "");
  }
  
  void RibbonComboBoxCellNumFmt_Change(object sender, TextHolder e)
  {
    // Accept is offered only when the chosen format differs from the current one. For example,
    // picking "0.00" while the input format is already "0.00" leaves it disabled.
    _RibbonButtonCellNumFmtAccept.Enabled = (e.Text != m_tx.InputFormat.NumberFormat);
  }
  
  void button_GroupReferenceStyleR1C1_Clicked(object sender, EventArgs e)
  {
    ((ServerObteZo)m_tx).FormulaReferenceStyle = FormulaReferenceStyle.R1C1;
    // Re-reading the toggles keeps the style buttons matching the component's setting. The formula
    // box is then reloaded from the cell, which also drops any unaccepted edit in it.
    Update_FormulaSettingsGroup_ReferenceStyle_State();
    if (mCell != null)
      _RibbonTextBoxCellFormula.Text = mCell.Formula;
  }
  
  void button_GroupReferenceStyleA1_Clicked(object sender, EventArgs e)
  {
    ((ServerObteZo)m_tx).FormulaReferenceStyle = FormulaReferenceStyle.A1;
    // Same sequence as the R1C1 handler, with A1 as the new style.
    Update_FormulaSettingsGroup_ReferenceStyle_State();
    if (mCell != null)
      _RibbonTextBoxCellFormula.Text = mCell.Formula;
  }
  
  void RibbonButtonAddFunction_Click(object sender, EventArgs e)
  {
    // insert the selected function and move the input caret into the parentheses ()
    string text = _RibbonComboBoxAddFunctions.SelectedItem.Value + "()";
    // Puts the caret just before the closing parenthesis. For "SUM" the text is "SUM()", length 5,
    // so pos is 4 and the selection length is 0.
    int pos = text.Length-1;
  
    _RibbonTextBoxCellFormula.SetTextSelection(text, pos, 0);
  }
  
  public void RefreshFromSelection(bool cellChanged=true)
  {
    // Both fields are replaced on each refresh, and a cell is only requested when a table was
    // found.
    mTable = ((ServerObteZo)m_tx).Tables.GetItem();
    mCell = (mTable != null) ? mTable.Cells.GetItem() : null;
  
    Update_FormulaGroup_State();
    // The parameterless overload refreshes the formula calculation and reference style toggles
    // rather than the number format controls.
    Update_NumberFormatGroup_State();
  
    // The flags and the number format combo are reloaded only when the caller reports a cell
    // change; position changes pass false.
    if (cellChanged)
      Update_NumberFormatGroup_Value();
  }
  
  void Update_FormulaGroup_State()
  {
    // The formula group is usable only with a cell and when the component allows table formatting.
    _RibbonGroupFormulas.Enabled = (mCell != null && m_tx.CanTableFormat);
  
    if (mCell != null)
    {
      // fetch the cells formula
      _RibbonTextBoxCellFormula.Text = mCell.Formula;
      // The box now equals the stored formula, so there is nothing to accept or cancel.
      _RibbonButtonFormulaAccept.Enabled = false;
      _RibbonButtonCancelFormulaEditing.Enabled = false;
    }
    else
    {
      _RibbonTextBoxCellFormula.Text = "";
      _RibbonButtonCancelFormulaEditing.Enabled = _RibbonButtonFormulaAccept.Enabled = false;
      // Add Function is turned off only here, when there is no cell. With a cell, its state is
      // left to the function combo's Change handler.
      _RibbonButtonAddFunction.Enabled = false;
    }
  }
  
  void Update_NumberFormatGroup_Value()
  {
    Update_NumberFormatGroup_FlagBasedButtonGroup();
    Update_NumberFormatGroup_NumberFormat();
  }
  
  void Update_NumberFormatGroup_NumberFormat()
  {
    if (m_tx.InputFormat.NumberFormat != null) 
    {
      try
      {
        // SingleOrDefault expects at most one item with this value. A format missing from the list
        // is added below as a hidden item, so the next lookup of that format finds it instead of
        // adding another.
        ComboBoxItem itm = _RibbonComboBoxCellNumFmt.Items.SingleOrDefault(
          item => item.Value == m_tx.InputFormat.NumberFormat);
      
        if (itm != null)
          _RibbonComboBoxCellNumFmt.SelectedItem = itm;
        else
        {
          ComboBoxItem newNumberFormat = new ComboBoxItem(m_tx.InputFormat.NumberFormat, m_tx.InputFormat.NumberFormat);
  
          newNumberFormat.Hidden = true;
  
          _RibbonComboBoxCellNumFmt.AddItem(newNumberFormat);
          _RibbonComboBoxCellNumFmt.SelectedItem = newNumberFormat;
        }
      }
      catch (System.ArgumentNullException e)
      {
        // An ArgumentNullException from SingleOrDefault means Items is still null, e.g. before
        // PopulateComboBoxes has run. It is only written to the console, and the selection is left
        // as it was.
        System.Console.WriteLine("Update_NumberFormatGroup_NumberFormat(): " + e.Message);
      }
    }
    else
      _RibbonComboBoxCellNumFmt.SelectedItem = _RibbonComboBoxCellNumFmt.Items.First();
  
    // The combo now mirrors the component's format, so there is nothing to accept.
    _RibbonButtonCellNumFmtAccept.Enabled = false;
  }
  
  void Update_NumberFormatGroup_FlagBasedButtonGroup()
  {
    bool? lIsNumber = m_tx.InputFormat.NumberTextType;
    bool? lIsText = m_tx.InputFormat.StandardTextType;
    
    // A null flag counts as off, the same as false.
    _RibbonButtonCellNumFmtNumber.IsToggled = lIsNumber != null && lIsNumber == true;
    _RibbonButtonCellNumFmtText.IsToggled = lIsText != null && lIsText == true;
  }
  
  void Update_NumberFormatGroup_State()
  {
    // Despite the name, this overload sets the calculation and reference style toggles from the
    // component.
    _RibbonButtonEnableFormulaCalculation.IsToggled = ((ServerObteZo)m_tx).IsFormulaCalculationEnabled;
    Update_FormulaSettingsGroup_ReferenceStyle_State();
  }
  
  void Update_FormulaSettingsGroup_ReferenceStyle_State()
  {
    _RibbonButtonGroupReferenceStyleR1C1.IsToggled = (((ServerObteZo)m_tx).FormulaReferenceStyle == FormulaReferenceStyle.R1C1);
    _RibbonButtonGroupReferenceStyleA1.IsToggled = (((ServerObteZo)m_tx).FormulaReferenceStyle == FormulaReferenceStyle.A1);
  }
  
  void UpdateCellFormula()
  {
    if (mCell != null)
    {
      try 
      {
        // Setting Formula can throw FormulaException. The buttons are disabled only after it
        // succeeds, so after a rejected formula Accept and Cancel stay enabled for a retry or
        // revert.
        mCell.Formula = _RibbonTextBoxCellFormula.Text;
        _RibbonButtonFormulaAccept.Enabled = _RibbonButtonCancelFormulaEditing.Enabled = false;
      }
      catch (FormulaException e)
      {
        // Shows the exception text with the info caption; the cell keeps its previous formula.
        DialogWindow.SendMessage(
          Resources.MSG_BOX_CAPTION_INFO, e.Message, m_commandSender);
      }
    }
  }
  
  /* events */
  
  protected virtual void OnFormulaTextFieldEntered() 
  {
    // The null-conditional call makes raising safe when nobody subscribed.
    FormulaTextFieldEntered?.Invoke(this, EventArgs.Empty);
  }
  
  protected virtual void OnFormulaTextFieldLeft()
  {
      FormulaTextFieldLeft?.Invoke(this, EventArgs.Empty);
  }
    /// <summary>
    /// Raised when the formula text box gains or loses focus, through the Entered and Left handlers
    /// wired in InitControls.
    /// </summary>
    public event EventHandler FormulaTextFieldEntered;
    public event EventHandler FormulaTextFieldLeft;
  
  void RibbonButtonFormulaAccept_Click(object sender, EventArgs e)
  {
    UpdateCellFormula();
  }
  
  void RibbonButtonCellNumFmtAccept_Click(object sender, EventArgs e)
  {
    try
    {
      // On a NumberFormatException the Accept button stays enabled and the message is shown, so
      // the user can pick another format.
      m_tx.InputFormat.NumberFormat = _RibbonComboBoxCellNumFmt.SelectedItem.Value;
      _RibbonButtonCellNumFmtAccept.Enabled = false;
    }
    catch (NumberFormatException exception)
    {
      DialogWindow.SendMessage(
        Resources.MSG_BOX_CAPTION_INFO, exception.Message, m_commandSender);
    }
  }
  
  void button_EnableFormulaCalculation_Click(object sender, EventArgs e)
  {
    // The button's own toggle is flipped first and its new value becomes the component setting, so
    // the two match after each click.
    _RibbonButtonEnableFormulaCalculation.IsToggled = !_RibbonButtonEnableFormulaCalculation.IsToggled;
    ((ServerObteZo)m_tx).IsFormulaCalculationEnabled = _RibbonButtonEnableFormulaCalculation.IsToggled;
  }
  
  void RibbonButtonCellNumFmtText_Click(object sender, EventArgs e)
  {
    // Only the component flag is set here; the Text and Number toggles follow once the component
    // raises StandardTextTypeChanged or NumberTextTypeChanged.
    m_tx.InputFormat.StandardTextType = true;
  }
  
  void RibbonButtonCellNumFmtNumber_Click(object sender, EventArgs e)
  {
    m_tx.InputFormat.NumberTextType = true;
  }
  
  void RibbonButtonCancelFormulaEditing_Click(object sender, EventArgs e)
  {
    // revert formula changes and restore the formula saved in the cell being tracked
    if (mCell != null)
    {
      // Restoring the stored formula makes the box equal to it again, hence both buttons off.
      _RibbonTextBoxCellFormula.Text = mCell.Formula;
      _RibbonButtonFormulaAccept.Enabled = _RibbonButtonCancelFormulaEditing.Enabled = false;
    }
  }
  
  void RibbonTextBoxCellFormula_Changed(object sender, EventArgs e)
  {
    if (mCell != null)
    {
      // Accept and Cancel move together and are on only while the box differs from the stored
      // formula. With "=A1+1" stored, typing "=A1+2" enables both, and typing back to "=A1+1"
      // disables both.
      _RibbonButtonFormulaAccept.Enabled = (_RibbonTextBoxCellFormula.Text != mCell.Formula);
      _RibbonButtonCancelFormulaEditing.Enabled = _RibbonButtonFormulaAccept.Enabled;
    }
    else
      _RibbonButtonCancelFormulaEditing.Enabled = _RibbonButtonFormulaAccept.Enabled = false;
  }
  
  void RibbonTextBoxCellFormula_Entered(object sender, EventArgs e) 
  {
    OnFormulaTextFieldEntered();
  }
  
  void RibbonTextBoxCellFormula_Left(object sender, EventArgs e) 
  {
    OnFormulaTextFieldLeft();
  }
  
  void RibbonTextBoxCellFormula_KeyPressed(object sender, GenericEventArgs<string> e)
  {
    // The key arrives as a name string; only "Enter" commits, the same as the Accept button.
    if (e.Value == "Enter")
      UpdateCellFormula();
  }
  
  /* events from the TX ObteZo component */
  
  /// <summary>
  /// Called when the component fires the InputPositionChanged event.
  /// Used to update the UI controls in the current tab.
  /// </summary>
  void RibbonTabCell_InputPositionChanged(object sender, EventArgs e) 
  {
    // Hidden tabs ignore position changes. OnVisibleChanged replays this handler when the tab is
    // shown, so the controls catch up then.
    if (!Visible)
      return;

    RefreshFromSelection(false);
    
    // An enabled Accept means a number format choice was pending for the previous position. It is
    // discarded by disabling Accept and selecting the blank first item, so it can't be applied at
    // the new position.
    if (_RibbonButtonCellNumFmtAccept.Enabled)
    {
      _RibbonButtonCellNumFmtAccept.Enabled = false;
      _RibbonComboBoxCellNumFmt.SelectedItem = _RibbonComboBoxCellNumFmt.Items.First();
    }
  }
  
  /// <summary>
  /// Called when the number format changes in the component.
  /// Used to update the number format group in the UI.
  /// </summary>
  void InputFormat_NumberFormatChanged(object sender, EventArgs e) 
  {
    Update_NumberFormatGroup_NumberFormat();
  }
  
  /// <summary>
  /// Called when the standard or number text type change.
  /// Used to update the number format group in the UI.
  /// </summary>
  void Update_NumberFormatGroup_State(object sender, EventArgs e) 
  {
    Update_NumberFormatGroup_FlagBasedButtonGroup();
  }
  
  /// <summary>
  /// Updates the UI controls in the current tab when the tab becomes visible.
  /// </summary>
  protected override void OnVisibleChanged() 
  {
    // Only the change to visible matters; hiding the tab needs no refresh.
    if (Visible) 
      RibbonTabCell_InputPositionChanged(this, EventArgs.Empty);
  }
  
  protected override void GetControlInstances()
  {
    // Each key must match the control name in the ribbon definition. The fields are taken from the
    // Labels, ComboBoxes, Sections and Galleries collections exactly as shown, and the handlers in
    // this class use them without null checks.
    _RibbonGroupFormulas           = Groups["ribbonGroupFormulas"];
    _RibbonLabelCellFormula        = _RibbonGroupFormulas.Labels["lblCellFormula"];
    _RibbonTextBoxCellFormula      = _RibbonGroupFormulas.ComboBoxes["txtCellFormula"];
    _RibbonButtonFormulaAccept     = _RibbonGroupFormulas.Sections["btnFormulaAccept"];
    _RibbonButtonCancelFormulaEditing = _RibbonGroupFormulas.Sections["btnCancelFormulaEditing"];
    _RibbonLabelFunctions          = _RibbonGroupFormulas.Labels["lblFunctions"];
    _RibbonComboBoxAddFunctions     = _RibbonGroupFormulas.Galleries["cbAddFunctions"];
    _RibbonButtonAddFunction        = _RibbonGroupFormulas.Sections["btnAddFunction"];
    
    _RibbonGroupNumberFormat       = Groups["ribbonGroupNumberFormat"];
    _RibbonLabelCellNumFmt         = _RibbonGroupNumberFormat.Labels["lblCellNumFmt"];
    _RibbonComboBoxCellNumFmt       = _RibbonGroupNumberFormat.Galleries["cbCellNumFmt"];
    _RibbonButtonCellNumFmtAccept   = _RibbonGroupNumberFormat.Sections["btnCellNumFmtAccept"];
    _RibbonLabelCellType           = _RibbonGroupNumberFormat.Labels["lblCellType"];
    _RibbonButtonCellNumFmtText     = _RibbonGroupNumberFormat.Sections["btnCellNumFmtText"];
    _RibbonButtonCellNumFmtNumber   = _RibbonGroupNumberFormat.Sections["btnCellNumFmtNumber"];
  
    _RibbonGroupFormulaSettings          = Groups["ribbonGroupFormulaSettings"];
    _RibbonButtonEnableFormulaCalculation = _RibbonGroupFormulaSettings.Sections["btnEnableFormulaCalculation"];
    _RibbonButtonGroupReferenceStyleR1C1 = _RibbonGroupFormulaSettings.Sections["btnGroupReferenceStyleR1C1"];
    _RibbonButtonGroupReferenceStyleA1 = _RibbonGroupFormulaSettings.Sections["btnGroupReferenceStyleA1"];
  }
  
}
