using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using NorvoZo.Internals;
using NorvoZo.Windows.Forms;

namespace NorvoZo
{
    // What the control's own code uses and no file of it holds: its constructors, the core it
    // drives, the window procedure that hands the engine's notifications to their handlers, and
    // the properties, methods and events its code reads or raises.
    public partial class ObteZo
    {
        private ObteZoCore _core;
        private InputHandler _inputHandler;
        private ViewHandler _viewHandler;
        private StateHandler _stateHandler;
        private EditMode _editMode = EditMode.Edit;
        private EditMode oldEditMode = EditMode.Edit;
        private bool canEdit = true;
        private readonly ResourceManager resources = new ResourceManager(typeof(ObteZo));
        private DocumentState DocumentState;

        private MiniToolbar m_TextMiniToolbar;
        private MiniToolbar m_ObjectMiniToolbar;
        private MiniToolbar m_ClosingMiniToolbar;
        private Point? TextContextMenuLocation;

        // The windows the spell check notifications are passed on to, and whether the active
        // drawing was redrawn (ObteZo.EngineCallbacks.cs).
        private Control m_cursor;
        private Control m_form;
        private Control SpellCheckProof;
        private Control SpellCheckProofDialog;
        private bool fRedraw;

        private ScrollBars scrollBars = ScrollBars.Both;
        private bool acceptsTab = true;
        private Cursor fieldCursor = Cursors.Hand;

        // The handler lists of the events NorvoZo.ObteZo.cs declares with their own accessors.
        private HypertextLinkEventHandler hypertextLinkClicked;
        private DocumentLinkEventHandler documentLinkClicked;
        private SubTextPartEventHandler subTextPartCreated;
        private SubTextPartEventHandler subTextPartDeleted;
        private SubTextPartEventHandler subTextPartClicked;
        private SubTextPartEventHandler subTextPartDoubleClicked;
        private SubTextPartEventHandler subTextPartEntered;
        private SubTextPartEventHandler subTextPartLeft;
        private EditableRegionEventHandler editableRegionEntered;
        private EditableRegionEventHandler editableRegionLeft;
        private EditableRegionEventHandler editableRegionCreated;
        private EditableRegionEventHandler editableRegionDeleted;
        private CannotTrackChangeEventHandler cannotTrackChange;
        private TrackedChangeEventHandler trackedChangeChanged;
        private TrackedChangeEventHandler trackedChangeCreated;
        private TrackedChangeEventHandler trackedChangeDeleted;
        private TrackedChangeEventHandler trackedChangeStateChanged;
        private FrameEventHandler frameClicked;
        private FrameEventHandler frameDoubleClicked;
        private FrameEventHandler frameMoved;
        private FrameEventHandler frameSized;
        private FrameEventHandler frameRightClicked;
        private FrameEventHandler frameSelected;
        private FrameEventHandler frameDeselected;
        private FrameEventHandler frameLayoutChanged;

        /// <summary>
        /// Creates a control. The licence is validated as the LicenseProvider attribute declares;
        /// without a valid licence LicenseManager throws a LicenseException and no control is made.
        /// </summary>
        public ObteZo()
        {
            LicenseManager.Validate(typeof(ObteZo), this);
            Initialize(new ObteZoCore());
        }

        /// <summary>
        /// Creates a control on the core, behind the licence check of the public constructor.
        /// </summary>
        internal ObteZo(ObteZoCore core)
        {
            Initialize(core);
        }

        private void Initialize(ObteZoCore core)
        {
            _core = core;
            _inputHandler = new InputHandler(core);
            _viewHandler = new ViewHandler(core);
            _stateHandler = core.StateHandler;
            DocumentState = new DocumentState(core);

            // The engine calls these back for the fonts, spelling and hyphenation of the text.
            core.AdaptFontCallback = AdaptFontEventHandler;
            core.SpellCheckTextCallback = SpellCheckTextEventHandler;
            core.HyphenateWordCallback = HyphenateWordEventHandler;

            SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        #region Window

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _core.FormsWindow = Handle;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            _core.FormsWindow = IntPtr.Zero;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Hands the engine's notifications, the input its child windows pass on and its spell
        /// check notifications to their handlers.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case NativeMethods.WM_ENGINENOTIFY:
                    HandleNotification(ref m);
                    break;
                case NativeMethods.WM_CHILDNOTIFY:
                    HandleChildNotifications(ref m);
                    break;
                case LibManaged.WM_USER_OBTEZO:
                    HandleSpellCheckEvents(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _core.SetFocused(true);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            _core.SetFocused(false);
        }

        /// <summary>
        /// The outermost ObteZo this control sits in (itself when it sits in none).
        /// </summary>
        private Control RootParent
        {
            get
            {
                Control root = this;
                for (Control parent = Parent; parent != null; parent = parent.Parent)
                    if (parent is ObteZo)
                        root = parent;
                return root;
            }
        }

        #endregion

        #region Licence (IObteZo)

        Assembly IObteZo.GetEntryAssembly()
        {
            return Assembly.GetEntryAssembly();
        }

        ControlProduct IObteZo.GetControlType()
        {
            return ControlProduct.WinForms;
        }

        string IObteZo.GetVersionKey()
        {
            return Licensing.LicenseCodes.WinFormsCode;
        }

        int IObteZo.GetIsInDesignMode()
        {
            return DesignMode ? 2 : 0;
        }

        #endregion

        #region Document

        /// <summary>
        /// The core this control drives.
        /// </summary>
        internal ObteZoCore ayk
        {
            get { return _core; }
        }

        public Selection Selection
        {
            get { return _core.Selection; }
            set { _core.Selection = value; }
        }

        public InputPosition InputPosition
        {
            get { return _core.InputPosition; }
            set { _core.InputPosition = value; }
        }

        // The objects of the main text (IFormattedText), as the core holds them.
        public ParagraphCollection Paragraphs { get { return _core.ParagraphCollection; } }
        public LineCollection Lines { get { return _core.Lines; } }
        public TextCharCollection TextChars { get { return _core.TextChars; } }
        public TableCollection Tables { get { return _core.Tables; } }
        public ImageCollection Images { get { return _core.Images; } }
        public FrameCollection Frames { get { return _core.Frames; } }
        public NorvoZo.DataVisualization.BarcodeCollection Barcodes { get { return _core.Barcodes; } }
        public TextFieldCollection TextFields { get { return _core.TextFields; } }
        public ApplicationFieldCollection ApplicationFields { get { return _core.ApplicationFields; } }
        public FormFieldCollection FormFields { get { return _core.FormFields; } }
        public HypertextLinkCollection HypertextLinks { get { return _core.HypertextLinks; } }
        public DocumentLinkCollection DocumentLinks { get { return _core.DocumentLinks; } }
        public DocumentTargetCollection DocumentTargets { get { return _core.DocumentTargets; } }
        public SubTextPartCollection SubTextParts { get { return _core.SubTextParts; } }
        public CommentCollection Comments { get { return _core.Comments; } }
        public TrackedChangeCollection TrackedChanges { get { return _core.TrackedChanges; } }
        public EditableRegionCollection EditableRegions { get { return _core.EditableRegions; } }
        public TableOfContentsCollection TablesOfContents { get { return _core.TablesOfContents; } }
        public MisspelledWordCollection MisspelledWords { get { return _core.MisspelledWords; } }
        public TextField[] GetTextFields(TextFieldType textFieldType) { return _core.GetTextFields(textFieldType); }
        public int Find(string text, int start, FindOptions options) { return _core.Find(text, start, options); }

        public override string Text
        {
            get { return _core.Text; }
            set { _core.Text = value; }
        }

        /// <summary>
        /// Deletes the whole text and everything in it; the engine reports ContentsReset.
        /// </summary>
        public void ResetContents()
        {
            _core.ResetContents();
        }

        public ViewMode ViewMode
        {
            get { return _core.ViewMode; }
            set
            {
                SetViewModeEx(BackColor, value);
                _core.ViewMode = value;
                Invalidate();
            }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                // A transparent color needs the styles SetViewModeEx sets first.
                if (_core != null)
                    SetViewModeEx(value, ViewMode);
                base.BackColor = value;
            }
        }

        public EditMode EditMode
        {
            get { return _editMode; }
            set
            {
                if (_editMode == value)
                    return;
                _editMode = value;
                UpdateEditableState();
                OnEditModeChanged();
            }
        }

        /// <summary>
        /// Whether the text at the input position can be edited: always in Edit mode, in
        /// ReadOnly mode only inside an editable region, never in ReadAndSelect mode.
        /// </summary>
        public bool CanEdit
        {
            get { return canEdit; }
        }

        private void UpdateEditableState()
        {
            bool editable = _editMode == EditMode.Edit
                || (_editMode == EditMode.ReadOnly && _core.EditableRegions.GetItem() != null);
            _core.CanEdit = editable;

            if (editable != canEdit)
            {
                canEdit = editable;
                OnCanEditChanged();
            }
        }

        public ScrollBars ScrollBars
        {
            get { return scrollBars; }
            set { scrollBars = value; }
        }

        public bool AcceptsTab
        {
            get { return acceptsTab; }
            set
            {
                if (acceptsTab == value)
                    return;
                acceptsTab = value;
                OnAcceptsTabChanged(EventArgs.Empty);
            }
        }

        public bool AllowDrag { get; set; }

        public bool AllowUndo { get; set; }

        public bool ControlChars { get; set; }

        public bool DocumentTargetMarkers { get; set; }

        /// <summary>
        /// The mouse cursor over a text field.
        /// </summary>
        public Cursor FieldCursor
        {
            get { return fieldCursor; }
            set { fieldCursor = value; }
        }

        #endregion

        #region Context tools and drawings

        /// <summary>
        /// Whether the tools of the active text part (a header or footer, a frame) are shown and
        /// active, for a ribbon bound to the control.
        /// </summary>
        internal bool ContextToolsVisible { get; private set; }

        internal bool ContextToolsActive { get; private set; }

        private void ShowContextTools()
        {
            ContextToolsVisible = true;
        }

        private void ActivateContextTools()
        {
            ContextToolsActive = ContextToolsVisible;
        }

        private void HideContextTools()
        {
            ContextToolsVisible = ContextToolsActive = false;
        }

        /// <summary>
        /// The engine reports that the control's window got or lost the focus.
        /// </summary>
        private void ProcessFocus()
        {
            _core.SetFocused(Focused);
            OnFocusChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The engine asks the control to draw its view again.
        /// </summary>
        private void ProcessUpdate()
        {
            Invalidate();
        }

        /// <summary>
        /// Shows the drawing's own control over the text for editing. Repaints after that count as
        /// a change of the drawing (see HideActiveCursor).
        /// </summary>
        private void ActivateDrawing(NorvoZo.DataVisualization.DrawingProxy drawing)
        {
            ShowCursor(drawing.Component);

            Control control = drawing.Component as Control;
            if (control != null)
                control.Invalidated += RepaintEventHandler;
        }

        private void DeactivateDrawing(NorvoZo.DataVisualization.DrawingProxy drawing, NorvoZo.DataVisualization.DrawingFrame frame)
        {
            Control control = drawing.Component as Control;
            if (control != null)
                control.Invalidated -= RepaintEventHandler;

            HideActiveCursor(drawing, frame);
        }

        #endregion

        #region Events the notifications raise

        [LocalizedDescription("EVENT_CHANGED")]
        [Category("Behavior")]
        public event EventHandler Changed;

        protected virtual void OnChanged(EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        [LocalizedDescription("EVENT_INPUTPOSITIONCHANGED")]
        [Category("Behavior")]
        public event EventHandler InputPositionChanged;

        protected virtual void OnInputPositionChanged(EventArgs e)
        {
            if (InputPositionChanged != null)
                InputPositionChanged(this, e);
        }

        [LocalizedDescription("EVENT_INPUTPARAGRAPHCHANGED")]
        [Category("Behavior")]
        public event EventHandler InputParagraphChanged;

        protected virtual void OnInputParagraphChanged(EventArgs e)
        {
            if (InputParagraphChanged != null)
                InputParagraphChanged(this, e);
        }

        [LocalizedDescription("EVENT_HSCROLL")]
        [Category("Behavior")]
        public event EventHandler HScroll;

        protected virtual void OnHScroll(EventArgs e)
        {
            if (HScroll != null)
                HScroll(this, e);
        }

        [LocalizedDescription("EVENT_VSCROLL")]
        [Category("Behavior")]
        public event EventHandler VScroll;

        protected virtual void OnVScroll(EventArgs e)
        {
            if (VScroll != null)
                VScroll(this, e);
        }

        [LocalizedDescription("EVENT_ZOOMED")]
        [Category("Behavior")]
        public event EventHandler Zoomed;

        protected virtual void OnZoomed(EventArgs e)
        {
            if (Zoomed != null)
                Zoomed(this, e);
        }

        [LocalizedDescription("EVENT_CHARFORMATCHANGED")]
        [Category("Behavior")]
        public event EventHandler CharFormatChanged;

        protected virtual void OnCharFormatChanged(EventArgs e)
        {
            if (CharFormatChanged != null)
                CharFormatChanged(this, e);
        }

        [LocalizedDescription("EVENT_PARAGRAPHFORMATCHANGED")]
        [Category("Behavior")]
        public event EventHandler ParagraphFormatChanged;

        protected virtual void OnParagraphFormatChanged(EventArgs e)
        {
            if (ParagraphFormatChanged != null)
                ParagraphFormatChanged(this, e);
        }

        [LocalizedDescription("EVENT_PAGEFORMATCHANGED")]
        [Category("Behavior")]
        public event EventHandler PageFormatChanged;

        protected virtual void OnPageFormatChanged(EventArgs e)
        {
            if (PageFormatChanged != null)
                PageFormatChanged(this, e);
        }

        [LocalizedDescription("EVENT_INPUTFORMATTINGSTYLECHANGED")]
        [Category("Behavior")]
        public event EventHandler InputFormattingStyleChanged;

        protected virtual void OnInputFormattingStyleChanged(EventArgs e)
        {
            if (InputFormattingStyleChanged != null)
                InputFormattingStyleChanged(this, e);
        }

        [LocalizedDescription("EVENT_FORMATTINGSTYLELISTCHANGED")]
        [Category("Behavior")]
        public event EventHandler FormattingStyleListChanged;

        protected virtual void OnFormattingStyleListChanged(EventArgs e)
        {
            if (FormattingStyleListChanged != null)
                FormattingStyleListChanged(this, e);
        }

        [LocalizedDescription("EVENT_HEXPANDED")]
        [Category("Behavior")]
        public event EventHandler HExpanded;

        protected virtual void OnHExpanded(EventArgs e)
        {
            if (HExpanded != null)
                HExpanded(this, e);
        }

        [LocalizedDescription("EVENT_VEXPANDED")]
        [Category("Behavior")]
        public event EventHandler VExpanded;

        protected virtual void OnVExpanded(EventArgs e)
        {
            if (VExpanded != null)
                VExpanded(this, e);
        }

        [LocalizedDescription("EVENT_HEADERFOOTERACTIVATED")]
        [Category("Behavior")]
        public event HeaderFooterEventHandler HeaderFooterActivated;

        protected virtual void OnHeaderFooterActivated(HeaderFooterEventArgs e)
        {
            if (HeaderFooterActivated != null)
                HeaderFooterActivated(this, e);
        }

        [LocalizedDescription("EVENT_HEADERFOOTERDEACTIVATED")]
        [Category("Behavior")]
        public event HeaderFooterEventHandler HeaderFooterDeactivated;

        protected virtual void OnHeaderFooterDeactivated(HeaderFooterEventArgs e)
        {
            if (HeaderFooterDeactivated != null)
                HeaderFooterDeactivated(this, e);
        }

        [LocalizedDescription("EVENT_TABLECREATED")]
        [LocalizedCategory("CAT_TABLE")]
        public event TableEventHandler TableCreated;

        protected virtual void OnTableCreated(TableEventArgs e)
        {
            if (TableCreated != null)
                TableCreated(this, e);
        }

        [LocalizedDescription("EVENT_TABLEDELETED")]
        [LocalizedCategory("CAT_TABLE")]
        public event TableEventHandler TableDeleted;

        protected virtual void OnTableDeleted(TableEventArgs e)
        {
            if (TableDeleted != null)
                TableDeleted(this, e);
        }

        #endregion
    }

    /// <summary>
    /// What the control keeps of its document: a document loaded or reset starts with nothing to
    /// undo.
    /// </summary>
    internal sealed class DocumentState
    {
        private readonly ObteZoCore core;

        internal DocumentState(ObteZoCore core)
        {
            this.core = core;
        }

        internal void Reset()
        {
            core.ClearUndo();
        }
    }
}

namespace NorvoZo.Tools
{
    using NorvoZo.Internals;

    /// <summary>
    /// Keeps the last engine notification a control received, for diagnostics.
    /// </summary>
    internal static class MessageTracker
    {
        internal static WM LastMessage { get; private set; }

        internal static void Track(WM message)
        {
            LastMessage = message;
        }
    }
}
