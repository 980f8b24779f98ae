/*
 * Bridges a server-side text document to a web client for three jobs: printing to PDF, editing
 * conditional form-field instructions, and running the comments sidebar. Printing builds PDF
 * bytes, either straight from the live document or from a copy that carries an auto-print script,
 * and sends them to the client as one command. The conditional-instructions dialog is kept as a
 * single instance in a field; its Closed handler turns the dialog's dictionaries into Condition
 * and Instruction objects and adds them to the form-field collection. Sidebar events arrive as
 * JSON, are matched to comments by hash code, and end by resending the sidebar state through
 * RefreshCommentsState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using NorvoZo;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Json;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Adapters;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Web.Server.Process.Sidebars;
using App.Proofing;
using App.Ribbon;
using ClientDialogs;
using Dialogs;
using DialogViewers;
using Frames;
using FormFieldType = NorvoZo.Web.Server.Process.Client.Dialogs.FormFieldType;
using MenuItem = NorvoZo.Web.Server.Process.MenuItem;

namespace App.Overlays {
    internal partial class EditorBridge : NorvoZo.Web.Server.Process.CommandSender, System.IDisposable, System.ComponentModel.INotifyPropertyChanged {
        #region Fields

        /// <summary>
        /// Non-null only while the dialog is open: ShowConditionsDialog returns early while it is
        /// set, and OnConditionsDialogClosed clears it.
        /// </summary>
        private ManageConditionalInstructionsDialog2 conditionsDialog; // conditional instruction settings dlg
        /// <summary>
        /// Gates RefreshCommentsState; while false, no comment list or comment count is sent to the
        /// client.
        /// </summary>
        private bool commentsOpen;
        private bool fieldNavOpen;
        private FieldLookup fieldNavState;

        private readonly object initLock = new object();
        private Size viewSize = new Size(-1, -1);
        private bool fadeInSent;
        private bool isActive;
        private EventHandler clipboardModeHandler;

        private ClipboardMode2 clipboardMode;

        private const int BufferSize = 1024;
        private Thread pasteWorker;
        private static readonly System.Random randomSource = new System.Random();

        private readonly LoadSettings loadSettings = new LoadSettings();
        private System.Timers.Timer debounceTimer;
        private ClipboardState clipboardState;
        private DateTime lastActivity;
        private const int DelayShort = 200;
        private const int DelayLong = 700;

        private readonly object pendingLock = new object();
        private volatile bool cancelPending;

        private readonly object stateLock = new object();

        // ribbon properties
        private static readonly string alphabet = typeof (EditorBridge).Namespace + ".Ribbon";
        private readonly Dictionary<string, RibbonTab> ribbonTabs = new Dictionary<string, RibbonTab>();

        private ChartRibbonTab chartFormattingTab;
        private FrameRibbonTab frameFormattingTab;
        private ReviewRibbonTab reviewTab;
        private PermissionsTab permissionsTab;
        private FormFieldRibbonTab formFieldsTab;
        private FormulaRibbonTab formulaTab;
        private ViewRibbonTab viewTab;
        private FormattingRibbonTab homeTab;
        private InsertRibbonTab insertTab;
        private PageSetupTab pageLayoutTab;
        private TableRibbonTab tableLayoutTab;
        private MailMergeRibbonTab mailMergeTab;
        private FootnoteTocRibbonTab referencesTab;
        private readonly List<RibbonTab> ribbonTabList;
        private static string activeRibbonTab;
        private const string RibbonNamespace = "NorvoZo.Web.Server.Process.Ribbon";

        private readonly Dictionary<string, OverlayControl> overlayControls = new Dictionary<string, OverlayControl>();

        private ComboBoxOverlay comboBoxControl;
        private DatePickerControl datePickerOverlay;

        private SelectionFormField selectionField;
        private DateFormField dateField;

        private TextViewGeneratorAdapter textViewAdapter;

        private CultureInfo culture;
        private CultureInfo currentUICulture;

        private bool connectionLost;
        private List<MenuItem> menuItems;
        private bool contextMenuEnabled;

        private DialogResourceSender dialogResourceSender;
        private DialogWindow activeDialog;
        private bool isLayoutValid;

        private PermissionsAddUserDialog2 addUserDialog;
        private EventHandler<DocumentLinkEventArgs> documentLinkHandler;
        private EventHandler imageAckHandlers;
        private EventHandler<ItemHolder> commandQueueingHandlers;
        private bool hasReadOnlyDataRelations;
        private NorvoZo.Web.Server.ApplicationMode applicationMode;
        private bool isLoading;
        private EventHandler focusHandler;
        private EventHandler blurHandler;
        private EventHandler editModeHandlers;
        private EventHandler keyUpHandler;
        private EventHandler mouseDownHandler;
        private EventHandler highlightMergeFieldsHandlers;
        private EventHandler highlightMergeBlocksHandlers;
        private EventHandler applicationModeChangedHandler;
        private EventHandler resizeHandler;
        private EventHandler redoExecutedHandler;

        private readonly string[] allowedActions = new string[] {
                "DE", "EN", "ES", "FR", "IT", "NL", "PL", "RU", "TR"
            };

        private readonly object dataLock = new object();
        private bool highlightMergeFields;
        private bool highlightMergeBlocks;

        private readonly DataSourceManager dataSourceManager = new DataSourceManager();
        private DataSet dataSet;
        private bool gridLinesEnabled;
        private bool fieldsEditable;
        private DataTableInfo dataTableInfo;
        private EditMode editMode = EditMode.ReadOnly;

        private static readonly Color activeColor = Color.FromArgb(240, 240, 240);
        private static readonly Color bodyCellColor = Color.White;

        private byte[] documentBytes;
        private List<byte[]> imageBuffers;
        private int currentRecord;
        private readonly DocumentExportSettings documentState = new DocumentExportSettings();

        private SpellCheckDialog2 selectionState;
        private ThesaurusDialog2 cursorState;
        private bool isGenerating;

        private TextViewGenerator textViewGenerator;
        private RulerBarViewGenerator horizontalRuler;
        private RulerBarViewGenerator verticalRuler;
        private StatusBarViewGenerator statusBarGenerator;
        private RulerBarFormulaMode rulerFormulaMode = RulerBarFormulaMode.DesignMode;

        private readonly List<DataContainer> eventQueue = new List<DataContainer>();
        private SideBars.SideBarState sideBarState;

        private FormField activeFormField;
        private SpellChecker activeDocument = new SpellChecker();
        private TextComponentViewer viewport;
        private ImageViewer horRulerViewer;
        private ImageViewer bookmarksPanel;
        private ImageViewer navigationPanel;
        private TrackChangesViewer trackChangesViewer;

        private static double defaultZoom = 0;
        private const int DefaultDpi = 96;
        private const double DefaultRowHeight = 15.0;

        internal static readonly string[] assemblyFolderKeys = new string[] {
                "ADPMMYR_DE", "ADPMMYR_TR", "CLU_MenuLabelNew", "CLU_MenuLabelLink", "CLU_MenuEditLink", "CLU_MenuLabelDelete",
                "Clu_MenuText", "CLU_MenuItemCopyUrl", "CLU_TableRowsheet", "CLU_TableColumn", "CLU_Prefix", "CLU_FromCell",
                "CLU_ToCell", "CLU_FixedLengthText", "CLU_VariableMaximum", "CLU_Specific", "CLU_List", "CLU_Formula",
                "CLU_FromDatabase", "CLU_TableMenuLabelInsertRow", "CLU_TableMenuLabelDeleteRow", "CLU_OfcColorChooserMoreColors",
                "CLU_OfcColorChooserDocumentColors", "Clu_OfcFormulaEditor_NoName", "CommentsSidebar_MenuItemDelete",
                "CommentsSidebar_MenuItemEdit", "CommentsSidebar_MenuItemReply", "CommentsSidebar_Tooltip",
                "CommentSidebar_ItemTemplate", "CommentSidebar_MenuTemplate", "CommentSidebar_ReplyTemplate",
                "Comments_OlderThanOneMinute", "Comments_Now", "Comments_AgoMinute", "Comments_AgoMinutes", "Comments_AgoHours",
                "Comments_AgoHour", "Comments_Yesterday", "Comments_AgoDays", "Comments_DirectionRtl", "Comments_DirectionLtr"
            };

        private bool isSidebarVisible;
        private bool isDisposed;
        private EventHandler<GenericEventArgs<SideBarType>> sideBarClosedHandlers;
        private EventHandler zoomedHandlers;
        private PropertyChangedEventHandler propertyChangedHandler;

        #endregion

        /// <summary>
        /// Resets the document state and then sets the view to ReadAndSelect, so the text can be
        /// selected but not edited.
        /// </summary>
        private void SetPrintEditMode() {
            this.ResetDocumentState();
            this.textViewGenerator.EditMode = EditMode.ReadAndSelect;
        }
        /// <summary>
        /// The wait dialog wraps the PDF build and the PrintToPDF command; the client receives the
        /// finished PDF bytes as the command payload.
        /// </summary>
        private void PrintToPdf(bool withPrintScript) {
            this.ShowWaitDialog();
            var document = this.BuildPrintDocument(withPrintScript);

            base.SendCommand(NorvoZo.Web.Server.ServerCommand.PrintToPDF, document);
            this.HideWaitDialog();
        }
        /// <summary>
        /// Without the script, the live document is saved straight to PDF. With it, the document
        /// goes through a temporary copy that is changed and saved instead, so the live document is
        /// left unchanged.
        /// </summary>
        private byte[] BuildPrintDocument(bool withPrintScript) {
            byte[] data;

            if (withPrintScript) {
                // The internal Unicode format is the carrier between the live document and the
                // temporary instance: it is saved here and loaded into the copy a few lines below.
                this.ObteZo.Save(out data, NorvoZo.BinaryStreamType.InternalUnicodeFormat);

                using (var tx = new ServerObteZo()) {
                    tx.Create();
                    // The copy uses the same formatting printer as the view, so the copy is
                    // formatted against that printer and not a default one.
                    tx.FormattingPrinter = this.textViewGenerator.FormattingPrinter;
                    tx.Load(data, NorvoZo.BinaryStreamType.InternalUnicodeFormat);

                    // Clears the text fields in every text part of the copy only; the fields in
                    // the live document remain.
                    foreach (var part in tx.TextParts)
                        ((IFormattedText) part).GetTextFields(TextFieldType.All).Clear(true);

                    // Acrobat JavaScript that runs when the PDF is opened in a viewer. It opens
                    // the print dialog (bUI true, bSilent false), shrinks pages to fit the paper,
                    // and then closes the document.
                    var script = "this.print({ bUI: true, bSilent: false, bShrinkToFit: true }); this.closeDoc();";
                    var settings = new NorvoZo.SaveSettings {DocumentLevelJavaScriptActions = new[] {script}};

                    // The using block disposes the temporary instance once the PDF bytes are in
                    // data.
                    tx.Save(out data, NorvoZo.BinaryStreamType.AdobePDF, settings);
                }
            } else
                this.ObteZo.Save(out data, NorvoZo.BinaryStreamType.AdobePDF);

            return data;
        }

        /// <summary>
        /// Single-instance guard: a second call while the dialog is open does nothing. The
        /// form-field query is lazy, so it is evaluated only when the dialog enumerates it.
        /// </summary>
        private void ShowConditionsDialog() {
            if (this.conditionsDialog != null)
                return;

            var formFields = from fld in this.textViewGenerator.GetFormFields() select new FormFieldInfo(fld);
            this.conditionsDialog = new ManageConditionalInstructionsDialog2(this, this.textViewGenerator.FormFields.GetConditionalInstructions(), formFields);
            // Subscribes before Show, so a Closed event raised at any point afterwards reaches the
            // handler.
            this.conditionsDialog.Closed += this.OnConditionsDialogClosed;
            this.conditionsDialog.Show();
        }
        private void OnConditionsDialogClosed(object sender, System.EventArgs e) {
            // Guards against a repeated Closed event after the field has already been cleared.
            if (this.conditionsDialog == null)
                return;

            // Unsubscribes and clears the field before the result is checked, so a cancelled
            // dialog can also be opened again.
            this.conditionsDialog.Closed -= this.OnConditionsDialogClosed;
            var dialog = this.conditionsDialog;
            this.conditionsDialog = null;

            if (!dialog.DialogResult)
                return;

            try {
                // Deletions are applied first. The name list below is read afterwards, so a name
                // that was deleted here counts as free again.
                foreach (string deletedName in dialog.DeletedNames)
                    this.textViewGenerator.FormFields.ConditionalInstructions.Remove(deletedName);

                // For example, existing {"A","C"}, deleted {"A"} and dialog instructions {"A","B"}
                // give existingNames {"C"}, so both "A" and "B" are added. An instruction whose
                // name still exists is skipped, not replaced.
                var existingNames = (from instr in this.textViewGenerator.FormFields.GetConditionalInstructions() select instr.Name).ToArray();

                foreach (Dictionary<string, object> instructionData in dialog.Instructions) {
                    var name = (string) instructionData["name"];

                    if (existingNames.Contains(name))
                        continue;

                    // Each instruction dictionary holds "conditions" and "instructions" arrays of
                    // dictionaries. A wrong element type throws InvalidCastException, which the
                    // catch below reports.
                    var conditionItems = ((object[]) instructionData["conditions"]).Cast<Dictionary<string, object>>().ToArray();
                    var instructionItems = ((object[]) instructionData["instructions"]).Cast<Dictionary<string, object>>().ToArray();

                    var conditions = (from t in conditionItems select this.ParseCondition(t)).ToArray();
                    var instructions = (from v in instructionItems select ParseInstruction(v)).ToArray();
                    // Both parse steps run before the Add, so an instruction whose conditions or
                    // instructions fail to parse is never added. Instructions added earlier in the
                    // loop stay in the collection.
                    var conditionalInstruction = new NorvoZo.ConditionalInstruction(name, conditions, instructions);

                    this.textViewGenerator.FormFields.ConditionalInstructions.Add(conditionalInstruction);
                }
            } catch (Exception ex) {
                this.ShowMessageBox("ID_CONDITIONALINSTRUCTIONS_CAPTION".ToLocalizedTXString(),
                       "COND_INSTR_APPLY_CHANGES_ERR".ToLocalizedString(ResourceOrigin.Local) + "\r\n\r\n" + ex.Message);
            }
        }
        /// <summary>
        /// Finds the form field by the hash code the client sent and reads the logical connective,
        /// comparison operator and value-type strings as enums. The value type picks which parser
        /// builds the Condition.
        /// </summary>
        private Condition ParseCondition(Dictionary<string, object> data) {
            var hashCode = (int) data["fieldHashCode"];
            var formField = this.textViewGenerator.GetFormFields().GetItem(hashCode);

            // An unknown hash code is reported as a plain Exception, which the dialog-closed
            // handler catches and shows.
            if (formField == null)
                throw new System.Exception(string.Format("Form field with hash code '{0}' not found.", hashCode));

            var valueType = ((string) data["valueType"]).ToEnumValue<Condition.ComparisonValueTypes>(true);
            var logicalConnective = ((string) data["logOp"]).ToEnumValue<Condition.LogicalConnectives>(true);
            var comparisonOperator = ((string) data["compOp"]).ToEnumValue<Condition.ComparisonOperators>(true);
            var value = (string) data["value"];
            Condition condition;

            switch (valueType) {
            case Condition.ComparisonValueTypes.Bool:
                condition = this.ParseCheckCondition(value, formField, logicalConnective);
                break;
            case Condition.ComparisonValueTypes.String:
            case Condition.ComparisonValueTypes.RegularExpression:
                condition = this.ParseTextCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            case Condition.ComparisonValueTypes.SelectionContains:
                condition = this.ParseSelectionCondition(formField, logicalConnective, comparisonOperator);
                break;
            case Condition.ComparisonValueTypes.Date:
                condition = this.ParseDateCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            // Day and Year both go through the same integer parser; only the parsed number and the
            // operator are passed on.
            case Condition.ComparisonValueTypes.Day:
                condition = this.ParseIntegerCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            case Condition.ComparisonValueTypes.Month:
                condition = this.ParseMonthCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            // IsEmpty ignores the value string and picks the parser by the field's type instead.
            case Condition.ComparisonValueTypes.IsEmpty:
                condition = this.ParseDefaultCondition(formField, logicalConnective, comparisonOperator);
                break;
            // Same text path as String, but with the IgnoreCase flag passed through.
            case Condition.ComparisonValueTypes.StringIgnoreCase:
                condition = this.ParseTextCondition(value, formField, logicalConnective, comparisonOperator, Condition.TextComparisonFlags.IgnoreCase);
                break;
            case Condition.ComparisonValueTypes.WeekDay:
                condition = this.ParseDayOfWeekCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            case Condition.ComparisonValueTypes.Year:
                condition = this.ParseIntegerCondition(value, formField, logicalConnective, comparisonOperator);
                break;
            // Any value type not listed here cannot be built into a Condition.
            default:
                throw new ArgumentException();
            }

            return condition;
        }
        /// <summary>
        /// A null or empty value produces a null date. The IsEmpty path uses this to compare
        /// against "no date".
        /// </summary>
        private Condition ParseDateCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            DateTime? date = null;

            if (!string.IsNullOrEmpty(value)) {
                DateTime parsed;

                // TryParse uses the current culture, so the same text can parse differently under
                // different cultures. Text that does not parse throws instead of falling back to
                // null.
                if (!DateTime.TryParse(value, out parsed))
                    throw new ArgumentException();

                date = parsed;
            }

            var dateField = formField as DateFormField;
            // A date condition needs a DateFormField; any other field type is rejected after the
            // value has been parsed.
            if (!(formField is DateFormField)) {
                throw new ArgumentException();
            }

            return new Condition(dateField, comparisonOperator, date) {LogicalConnective = logicalConnective};
        }
        private Condition ParseCheckCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective) {
            var checkField = formField as CheckFormField;
            if (!(formField is CheckFormField)) {
                throw new ArgumentException();
            }

            // bool.Parse accepts "True" or "false" in any case, with surrounding white space, and
            // throws FormatException on other text.
            return new Condition(checkField, bool.Parse(value)) {LogicalConnective = logicalConnective};
        }
        /// <summary>
        /// Builds a condition for text and selection fields; the flags default to Default unless
        /// the StringIgnoreCase path passes IgnoreCase.
        /// </summary>
        private Condition ParseTextCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator,
                            Condition.TextComparisonFlags flags = Condition.TextComparisonFlags.Default) {
            switch (formField.GetFieldType()) {
            case FormFieldType.TextFormField:
                var textField = formField as TextFormField;

                // An empty value uses the constructor without flags, so IgnoreCase is not passed
                // when there is no text to compare.
                if (string.IsNullOrEmpty(value))
                    return new Condition(textField, comparisonOperator, value) {LogicalConnective = logicalConnective};

                return new Condition(textField, comparisonOperator, value, flags) {LogicalConnective = logicalConnective};
            case FormFieldType.SelectionFormField:
                var selectionField = formField as SelectionFormField;

                if (string.IsNullOrEmpty(value))
                    return new Condition(selectionField, comparisonOperator, value) {LogicalConnective = logicalConnective};

                return new Condition(selectionField, comparisonOperator, value, flags) {LogicalConnective = logicalConnective};
            default:
                // Check and date fields cannot take a text comparison.
                throw new ArgumentException();
            }
        }
        /// <summary>
        /// Selection-contains conditions carry no value of their own: null is passed with the
        /// ContainsSelection flag, and the value string from the client is not read.
        /// </summary>
        private Condition ParseSelectionCondition(FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            if (formField.GetFieldType() != FormFieldType.SelectionFormField)
                throw new ArgumentException();

            return new Condition(formField as SelectionFormField, comparisonOperator, null, Condition.ItemComparisonFlags.ContainsSelection) {LogicalConnective = logicalConnective};
        }
        /// <summary>
        /// Each field type gets its matching parser with a null value; a field type not listed here
        /// throws.
        /// </summary>
        private Condition ParseDefaultCondition(FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            Condition condition;

            switch (formField.GetFieldType()) {
            case FormFieldType.TextFormField:
            case FormFieldType.SelectionFormField:
                condition = this.ParseTextCondition(null, formField, logicalConnective, comparisonOperator);
                break;
            case FormFieldType.CheckFormField:

                condition = this.ParseCheckCondition(null, formField, logicalConnective);
                break;
            case FormFieldType.DateFormField:
                condition = this.ParseDateCondition(null, formField, logicalConnective, comparisonOperator);
                break;
            default:
                throw new ArgumentException();
            }

            return condition;
        }
        /// <summary>
        /// int.Parse uses the current culture and throws FormatException for non-numeric text, such
        /// as an empty value. The field must still be a date field.
        /// </summary>
        private Condition ParseIntegerCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            var number = int.Parse(value);
            var dateField = formField as DateFormField;

            if (!(formField is DateFormField))
                throw new ArgumentException();

            return new Condition(dateField, comparisonOperator, number) {LogicalConnective = logicalConnective};
        }
        private Condition ParseMonthCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            // The month arrives as a name string and becomes a Condition.Month value.
            var month = value.ToEnumValue<Condition.Month>(true);
            var dateField = formField as DateFormField;

            if (!(formField is DateFormField))
                throw new ArgumentException();

            return new Condition(dateField, comparisonOperator, month) {LogicalConnective = logicalConnective};
        }
        private Condition ParseDayOfWeekCondition(string value, FormField formField, Condition.LogicalConnectives logicalConnective, Condition.ComparisonOperators comparisonOperator) {
            // The weekday arrives as a name string, such as "Monday", and becomes a
            // System.DayOfWeek value.
            var dayOfWeek = value.ToEnumValue<DayOfWeek>(true);
            var dateField = formField as DateFormField;

            if (!(formField is DateFormField))
                throw new ArgumentException();

            return new Condition(dateField, comparisonOperator, dayOfWeek) {LogicalConnective = logicalConnective};
        }

        /// <summary>
        /// Reads the target field the same way as ParseCondition, then builds the instruction from
        /// the type and value fields that ConditionData exposes. An else value is used only when
        /// IsElseInstructionEnabled is set.
        /// </summary>
        private Instruction ParseInstruction(Dictionary<string, object> data) {
            Instruction instruction = null;
            var hashCode = (int) data["fieldHashCode"];
            var formField = this.textViewGenerator.GetFormFields().GetItem(hashCode);

            if (formField == null)
                throw new System.Exception(string.Format("Form field with hash code '{0}' not found.", hashCode));

            var conditionData = new ConditionData(data);

            switch (conditionData.instructionType) {
            case Instruction.InstructionTypes.SetFormFieldProperties:
            case Instruction.InstructionTypes.SetFormFieldOptions:
                // Property and option instructions carry a boolean as text. The else value is
                // parsed only when the else branch is enabled, so a missing else value is harmless
                // otherwise.
                var flag = bool.Parse(conditionData.stringValue);

                if (!conditionData.IsElseInstructionEnabled) {
                    instruction = new Instruction(formField, conditionData.instructionType, flag);
                } else {
                    var elseFlag = bool.Parse(conditionData.stringElseValue);
                    instruction = new Instruction(formField, conditionData.instructionType, flag, elseFlag);
                }

                break;
            case Instruction.InstructionTypes.SetFormFieldItems:
                // Item lists arrive as object arrays; each element must be a string, or the cast
                // throws.
                var items = ((object[]) conditionData.value).Cast<string>().ToArray();

                if (!conditionData.IsElseInstructionEnabled) {
                    instruction = new Instruction(formField, conditionData.instructionType, items);
                } else {
                    var elseItems = ((object[]) conditionData.elseValue).Cast<string>().ToArray();
                    instruction = new Instruction(formField, conditionData.instructionType, items, elseItems);
                }

                break;
            case Instruction.InstructionTypes.SetFormFieldValue:
                instruction = this.ParseFieldInstruction(formField, conditionData.IsElseInstructionEnabled, conditionData.stringValue, conditionData.stringElseValue);
                break;
            }

            // An instruction type without a case above leaves instruction null and is rejected
            // here.
            if (instruction == null)
                throw new ArgumentException();

            // The shared ConditionData is copied onto the built instruction, after its
            // type-specific construction.
            conditionData.CopyTo(instruction);

            return instruction;
        }
        /// <summary>
        /// The value type follows the field: check fields take booleans, date fields take nullable
        /// dates, and every other field type takes the raw strings.
        /// </summary>
        private Instruction ParseFieldInstruction(FormField formField, bool hasElseValue, string value, string elseValue) {
            switch (formField.GetFieldType()) {
            case FormFieldType.CheckFormField:
                var flag = bool.Parse(value);

                if (!hasElseValue) {
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, flag);
                } else {
                    var elseFlag = bool.Parse(elseValue);
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, flag, elseFlag);
                }
            case FormFieldType.DateFormField:
                // A null value stays null and is not parsed. DateTime.Parse uses the current
                // culture and throws on text it cannot read.
                var date = value == null ? new DateTime?() : DateTime.Parse(value);

                if (!hasElseValue) {
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, date);
                } else {
                    var elseDate = elseValue == null ? new DateTime?() : DateTime.Parse(elseValue);
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, date, elseDate);
                }
            // Text and selection fields, and any other type, keep the strings exactly as the
            // client sent them, including null.
            default:
                if (!hasElseValue)
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, value);
                else
                    return new Instruction(formField, Instruction.InstructionTypes.SetFormFieldValue, value, elseValue);
            }
        }

        /// <summary>
        /// Hides the sidebar only when it is showing comments, but raises the Comments closed event
        /// in either case.
        /// </summary>
        private void ShowCommentsSidebar() {
            if (this.sideBarState.Type == SideBarType.Comments)
                this.sideBarState.IsVisible = false;

            this.RaiseSideBarClosed(SideBarType.Comments);
        }
        private void RefreshCommentsSidebarState() {
            this.RefreshCommentsState();
        }
        /// <summary>
        /// Each known event type deserializes the JSON into its own argument type and hands it to
        /// its handler. Unknown types are written to the console and otherwise ignored.
        /// </summary>
        private void HandleCommentsSidebarEvent(CommentsSidebarEventType eventType, string json) {
            switch (eventType) {
            case CommentsSidebarEventType.ReplySent:
                var replyArgs = JsonConvert.Deserialize<CommentReplySentEventArgs>(json);
                this.HandleReplySent(replyArgs);
                break;
            case CommentsSidebarEventType.CommentDeleted:
                var deletedArgs = JsonConvert.Deserialize<CommentEventArgs>(json);
                this.HandleCommentDeleted(deletedArgs);
                break;
            case CommentsSidebarEventType.EditComment:
                var editArgs = JsonConvert.Deserialize<CommentEventArgs>(json);
                this.HandleEditComment(editArgs);
                break;
            case CommentsSidebarEventType.CommentClicked:
                var clickedArgs = JsonConvert.Deserialize<CommentEventArgs>(json);
                this.HandleCommentClicked(clickedArgs);
                break;
            default:
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand(): Unknown event type {0}.", eventType));
                break;
            }
        }
        /// <summary>
        /// Comments are identified by GetHashCode, the same value RefreshCommentsState sends as the
        /// active hash code. The reply is created as a CommentedText that points at the found
        /// comment.
        /// </summary>
        private void HandleReplySent(CommentReplySentEventArgs args) {
            var comment = this.textViewGenerator.GetComments().FirstOrDefault(c => c.GetHashCode() == args.repliedCommentHashcode);

            if (comment == null) {
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand_ReplySent(): Could not find comment with hashcode {0}.", args.repliedCommentHashcode));
                return;
            }

            var reply = new CommentedText(args.reply, comment);
            var result = this.textViewGenerator.Comments.Add(reply);

            // When the add does not report Added, the reason is logged and the sidebar is not
            // refreshed.
            if (result != CommentCollection.AddResult.Added) {
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand_ReplySent(): Could not add reply for unknown reasons. ({0}).", result));
                return;
            }

            this.RefreshCommentsState();
        }
        /// <summary>
        /// Removes the comment that matches the hash code and resends the sidebar list; an unknown
        /// hash code is logged and changes nothing.
        /// </summary>
        private void HandleCommentDeleted(CommentEventArgs args) {
            var comment = this.textViewGenerator.GetComments().FirstOrDefault(c => c.GetHashCode() == args.hashcode);

            if (comment == null) {
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand_CommentDeleted(): Could not find comment with hashcode {0}.", args.hashcode));
                return;
            }

            this.textViewGenerator.Comments.Remove(comment);
            this.RefreshCommentsState();
        }
        private void HandleEditComment(CommentEventArgs args) {
            var comment = this.textViewGenerator.GetComments().FirstOrDefault(c => c.GetHashCode() == args.hashcode);

            if (comment == null) {
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand_EditComment(): Could not find comment with hashcode {0}.", args.hashcode));
                return;
            }

            // Activation moves to the client and the status is refreshed before EditComment starts
            // editing.
            this.ViewActivation = NorvoZo.ServerVisualisation.ActivationState.Client;

            RefreshStatus();
            comment.EditComment();
        }
        private void HandleCommentClicked(CommentEventArgs args) {
            var comment = this.textViewGenerator.GetComments().FirstOrDefault(c => c.GetHashCode() == args.hashcode);

            if (comment == null) {
                System.Console.WriteLine(string.Format("TXWrapper.ProcessCommentsSidebarEventCommand_CommentClicked(): Could not find comment with hashcode {0}.", args.hashcode));
                return;
            }

            // The sidebar state is resent only when the clicked comment is already the current
            // item. Either way, the view is then activated and scrolled to the comment.
            var current = this.textViewGenerator.Comments.GetItem();
            if (current != null && current.GetHashCode() == comment.GetHashCode())
                this.SendCommentsSidebarState(comment);

            this.ViewActivation = NorvoZo.ServerVisualisation.ActivationState.Client;

            RefreshStatus();
            comment.ScrollTo();
        }

        /// <summary>
        /// Sends the sidebar only top-level comments, those with no RepliedComment, but the count
        /// command counts every active comment, replies included. For example, two comments and one
        /// reply give a two-item list and a count of 3.
        /// </summary>
        internal void RefreshCommentsState() {
            int? activeHashCode = null;

            if (!this.commentsOpen)
                return;

            // The query is lazy: serialization runs when the state command enumerates it, not
            // here.
            var comments = from c in this.textViewGenerator.GetActiveComments() where c.RepliedComment == null select c.Serialize();
            var current = this.textViewGenerator.Comments.GetItem();

            // The hash code is sent only when the current comment is active; otherwise the client
            // gets null.
            if (current != null && current.Active)
                activeHashCode = current.GetHashCode();

            base.SendSideBarStateCommand(SideBarType.Comments, 1, new SidebarStateData<System.Collections.Generic.IEnumerable<object>, int?>(comments, activeHashCode));
            base.SendCommand(NorvoZo.Web.Server.ServerCommand.CommentsCount, this.textViewGenerator.GetActiveComments().Count());
        }
        /// <summary>
        /// After the list is refreshed, the current comment, if there is one, is sent again.
        /// </summary>
        private void OnCommentsChanged(object sender, object e) {
            this.RefreshCommentsState();
            var current = this.textViewGenerator.Comments.GetItem();
            if (current != null)
                this.SendCommentsSidebarState(current);
        }
        /// <summary>
        /// Only the list and the count are refreshed; the current comment is not sent again here.
        /// </summary>
        private void OnCommentAdded(object sender, NorvoZo.CommentEventArgs e) {
            this.RefreshCommentsState();
        }
        /// <summary>
        /// Sends the comment only while it reports itself active; inactive activations send
        /// nothing.
        /// </summary>
        private void OnCommentActivated(object sender, NorvoZo.CommentEventArgs e) {
            if (!e.CommentedText.Active)
                return;

            this.SendCommentsSidebarState(e.CommentedText);
        }
        /// <summary>
        /// Sends null as the sidebar's current comment, subject to the same Active check as the
        /// activation handler.
        /// </summary>
        private void OnCommentDeactivated(object sender, NorvoZo.CommentEventArgs e) {
            if (!e.CommentedText.Active)
                return;

            this.SendCommentsSidebarState(null);
        }
    }
}
