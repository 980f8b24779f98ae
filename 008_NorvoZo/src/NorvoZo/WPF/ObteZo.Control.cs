using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using App.Automation;
using NorvoZo.DataVisualization;

namespace NorvoZo.WPF
{
	/// <summary>
	/// The control's core: its construction behind the licence, the engine window it drives, the
	/// template parts, its properties over the document and the events HandleEvent raises.
	/// </summary>
	public partial class ObteZo
	{
		#region Fields

		private License m_license;
		private ObteZoCore window;
		private IntPtr pObteZo;
		private LicenseInfo modeProvider;
		private EventNotifier eventNotifier;
		private HelperLibraries textContextMenu;
		private ResourceManager objectContextMenu;
		private ObteZoDocument documentElement;
		private ScrollViewer viewportElement;
		private readonly ViewportInputForwarder m_userInput = new ViewportInputForwarder();
		private EditMode _editMode = EditMode.Edit;
		private TextPart _activeTextPart = TextPart.Body;
		private ContextMenu openContextMenu;
		private MiniToolbar openMiniToolbar;
		private bool miniToolbarMouseCaptured;
		private MiniToolbar textMiniToolbar;
		private MiniToolbar objectMiniToolbar;
		internal Proofing.TXSpellChecker m_txSpellChecker;
		private string m_spellChecker;
		private DocumentPermissionsInfo m_documentPermissions = new DocumentPermissionsInfo();
		private readonly HostableHelper m_hostableHelper = new HostableHelper();

		private TextFieldEventHandler textFieldChangedHandler, textFieldEnteredHandler, textFieldLeftHandler, textFieldDeletedHandler;
		private FormFieldEventHandler formFieldSettingsChangedHandler;
		private CheckFormFieldEventHandler formFieldCheckChangedHandler;
		private DateFormFieldEventHandler formFieldDateChangedHandler;
		private SelectionFormFieldEventHandler formFieldSelectionChangedHandler;
		private TextFormFieldEventHandler formFieldTextChangedHandler;
		private HypertextLinkEventHandler hypertextLinkClickedHandler;
		private DocumentLinkEventHandler documentLinkClickedHandler;
		private DocumentTargetEventHandler documentTargetCreatedHandler, documentTargetDeletedHandler;
		private TableOfContentsEventHandler tableOfContentsCreatedHandler, tableOfContentsDeletedHandler, tableOfContentsEnteredHandler, tableOfContentsLeftHandler;
		private CommentEventHandler commentCreatedHandler, commentDeletedHandler, commentedTextEnteredHandler, commentedTextLeftHandler, commentChangedHandler, commentStateChangedHandler;
		private SubTextPartEventHandler subTextPartCreatedHandler;
		private DrawingEventHandler drawingDeactivated;
		private SignatureFieldEventHandler signatureFieldClicked, signatureFieldCreated, signatureFieldDeleted, signatureFieldSelected, signatureFieldDeselected;
		private HeaderFooterEventHandler headerFooterActivated, headerFooterDeactivated;
		private TableEventHandler tableCreated, tableDeleted, tableFormatChanged;
		private AdaptFontEventHandler adaptFont;
		private SpellCheckTextEventHandler spellCheckText;
		private HyphenateWordEventHandler hyphenateWord;
		private XmlErrorEventHandler xmlNotWellFormed, xmlInvalid;
		private TextContextMenuEventHandler textContextMenuOpening;
		private MiniToolbarInitializedEventHandler textMiniToolbarInitialized, objectMiniToolbarInitialized;
		private MiniToolbarOpeningEventHandler miniToolbarOpening;

		#endregion

		#region Construction

		static ObteZo()
		{
			// The default template: a border around a scroll viewer that shows the document.
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "TXPART_Border");
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer), "TXPART_ScrollViewer");
			scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ObteZoDocument), "TXPART_Document"));
			border.AppendChild(scrollViewer);
			TemplateProperty.OverrideMetadata(typeof(ObteZo), new FrameworkPropertyMetadata(new ControlTemplate(typeof(ObteZo)) { VisualTree = border }));
			FocusableProperty.OverrideMetadata(typeof(ObteZo), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Creates the control; its licence is validated through the LicenseManager.
		/// </summary>
		public ObteZo()
		{
			m_license = LicenseManager.Validate(typeof(ObteZo), this);
			Initialize();
		}

		private void Initialize()
		{
			window = new ObteZoCore();
			// The engine's notifications come to ProcessNativeMessage, as the native kernel sends
			// them to the control's window.
			pObteZo = window.Create(ProcessNativeMessage);
			modeProvider = new LicenseInfo(this, m_license);
			eventNotifier = new EventNotifier();
			textContextMenu = new HelperLibraries("for WPF");
			objectContextMenu = new ResourceManager(typeof(ObteZoCore));
			textMiniToolbar = new TextMiniToolbar(this);
			objectMiniToolbar = new ObjectMiniToolbar(this);
			OnTextMiniToolbarInitalized(new MiniToolbarInitializedEventArgs(this, true));
			OnObjectMiniToolbarInitalized(new MiniToolbarInitializedEventArgs(this, false));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			viewportElement = GetTemplateChild("TXPART_ScrollViewer") as ScrollViewer;
			documentElement = GetTemplateChild("TXPART_Document") as ObteZoDocument;
			if (documentElement != null)
			{
				documentElement.Attach(this, window);
				// Keys, characters and mouse clicks on the document go to the engine's window.
				m_userInput.Attach(pObteZo, documentElement, this);
				m_userInput.CaptureTab = AcceptsTab;
			}
		}

		#endregion

		#region Engine window and notification steps

		internal ObteZoCore Core { get { return window; } }
		internal ObteZoCore ajw { get { return window; } }
		internal ObteZoCore NorvoZoInternal { get { return window; } }
		internal ObteZoDocument ajv { get { return documentElement; } }
		internal ObteZoDocument TextDocument { get { return documentElement; } }
		internal ObteZoDocument _internalControl { get { return documentElement; } }
		internal IntPtr Handle { get { return pObteZo; } }
		internal ObteZoCore iapi { get { return window; } }
		internal HostableHelper HostableHelper { get { return m_hostableHelper; } }

		/// <summary>
		/// The id of the engine view this control shows.
		/// </summary>
		internal int ViewId { get { return pObteZo.ToInt32(); } }

		private void PrepareEventMessage(EventMessage message)
		{
			// Notifications of a text part other than the active one make that part active.
			if (message.LParam != 0 && Enum.IsDefined(typeof(TextPart), message.LParam))
				_activeTextPart = (TextPart)message.LParam;
		}

		private void BeforeHandleEvent(EventMessage message)
		{
		}

		private void AfterHandleEvent(EventMessage message)
		{
			// The document is drawn again after each notification that changes what it shows.
			if (documentElement != null)
				documentElement.InvalidateVisual();
		}

		/// <summary>
		/// Brings the caret into view horizontally.
		/// </summary>
		private void DoHorizontalScroll()
		{
			if (viewportElement != null && documentElement != null)
			{
				Rect caret = documentElement.CaretRect;
				if (caret.Left < viewportElement.HorizontalOffset || caret.Right > viewportElement.HorizontalOffset + viewportElement.ViewportWidth)
					viewportElement.ScrollToHorizontalOffset(Math.Max(0, caret.Left - viewportElement.ViewportWidth / 2));
			}
		}

		/// <summary>
		/// Brings the caret into view vertically.
		/// </summary>
		private void DoVerticalScroll()
		{
			if (viewportElement != null && documentElement != null)
			{
				Rect caret = documentElement.CaretRect;
				if (caret.Top < viewportElement.VerticalOffset || caret.Bottom > viewportElement.VerticalOffset + viewportElement.ViewportHeight)
					viewportElement.ScrollToVerticalOffset(Math.Max(0, caret.Top - viewportElement.ViewportHeight / 2));
			}
		}

		private void SetFocusToArrowhead()
		{
			Focusable = true;
		}

		private void KillFocusFromArrowhead()
		{
			Focusable = false;
		}

		/// <summary>
		/// The input position moved into another table cell: the formats shown follow.
		/// </summary>
		private void HandleCurrentCellChanged()
		{
			OnInputPositionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// A mini toolbar item was clicked: the open toolbar closes.
		/// </summary>
		private void MiniToolbarClick()
		{
			if (openMiniToolbar != null)
				openMiniToolbar.IsOpen = false;
		}

		/// <summary>
		/// Clears the hyperlink marks the read-only mode shows under the mouse.
		/// </summary>
		internal void UnMarkHyperTextLinks()
		{
			if (documentElement != null)
				documentElement.InvalidateVisual();
		}

		#endregion

		#region Licence (IObteZo)

		Assembly NorvoZo.IObteZo.GetEntryAssembly()
		{
			return Assembly.GetEntryAssembly() ?? typeof(ObteZo).Assembly;
		}

		ControlProduct NorvoZo.IObteZo.GetControlType()
		{
			return ControlProduct.Wpf;
		}

		string NorvoZo.IObteZo.GetVersionKey()
		{
			return Licensing.LicenseCodes.ServerCode;
		}

		int NorvoZo.IObteZo.GetIsInDesignMode()
		{
			return DesignerProperties.GetIsInDesignMode(this) ? 2 : 0;
		}

		/// <summary>
		/// The product level the licence gives.
		/// </summary>
		public VersionInfo GetVersionInfo()
		{
			return new VersionInfo(modeProvider.GetLicenseLevel());
		}

		#endregion

		#region Ribbon

		/// <summary>
		/// The ribbon whose tabs act on this control: each tab of the control's own kinds gets the
		/// control, the tabs of a former ribbon lose it.
		/// </summary>
		public static readonly DependencyProperty RibbonBarProperty = DependencyProperty.Register("RibbonBar", typeof(System.Windows.Controls.Ribbon.Ribbon), typeof(ObteZo),
			new FrameworkPropertyMetadata(null, (d, e) =>
			{
				ConnectRibbon(e.OldValue as System.Windows.Controls.Ribbon.Ribbon, null);
				ConnectRibbon(e.NewValue as System.Windows.Controls.Ribbon.Ribbon, (ObteZo)d);
			}));

		public System.Windows.Controls.Ribbon.Ribbon RibbonBar
		{
			get { return (System.Windows.Controls.Ribbon.Ribbon)GetValue(RibbonBarProperty); }
			set { SetValue(RibbonBarProperty, value); }
		}

		private static void ConnectRibbon(System.Windows.Controls.Ribbon.Ribbon ribbon, ObteZo obteZo)
		{
			if (ribbon == null)
				return;
			foreach (object tab in ribbon.Items)
			{
				if (tab is RibbonFormattingTab) ((RibbonFormattingTab)tab).BoundObteZo = obteZo;
				else if (tab is RibbonProofingTab) ((RibbonProofingTab)tab).ActiveObteZo = obteZo;
				else if (tab is RibbonReferencesTab) ((RibbonReferencesTab)tab).ObteZo = obteZo;
				else if (tab is RibbonPermissionsTab) ((RibbonPermissionsTab)tab).DocumentControl = obteZo;
				else if (tab is RibbonReportingTab) ((RibbonReportingTab)tab).ActiveObteZo = obteZo;
				else if (tab is RibbonFormulaTab) ((RibbonFormulaTab)tab).Document = obteZo;
				else if (tab is RibbonViewTab) ((RibbonViewTab)tab).AttachedObteZo = obteZo;
				else if (tab is RibbonTableLayoutTab) ((RibbonTableLayoutTab)tab).ConnectedObteZo = obteZo;
			}
		}

		#endregion

		#region Viewport (IViewport)

		Rect IViewport.GetViewportRect()
		{
			if (viewportElement == null)
				return new Rect(RenderSize);
			Point origin = viewportElement.TranslatePoint(new Point(), this);
			return new Rect(origin, new Size(viewportElement.ViewportWidth, viewportElement.ViewportHeight));
		}

		#endregion

		#region Document

		public Selection Selection
		{
			get { return window.Selection; }
			set { window.Select(value.Start, value.Length); }
		}

		public string Text
		{
			get { return window.Text; }
			set { window.Text = value; }
		}

		public InputFormat InputFormat { get { return window.InputFormat; } }
		public InputPosition InputPosition
		{
			get { return new InputPosition(window); }
			set { window.Select(value.TextPosition, 0); }
		}

		public TextPartCollection TextParts { get { return new TextPartCollection(window); } }
		public TableCollection Tables { get { return window.Tables; } }
		public TrackedChangeCollection TrackedChanges { get { return window.TrackedChanges; } }
		public CommentCollection Comments { get { return window.Comments; } }
		public FootnoteCollection Footnotes { get { return window.Footnotes; } }
		public TableOfContentsCollection TablesOfContents { get { return window.TablesOfContents; } }
		public EditableRegionCollection EditableRegions { get { return window.EditableRegions; } }
		public SubTextPartCollection SubTextParts { get { return window.SubTextParts; } }
		public ApplicationFieldCollection ApplicationFields { get { return window.ApplicationFields; } }
		public TextFieldCollection TextFields { get { return window.TextFields; } }
		public ImageCollection Images { get { return window.Images; } }
		public NorvoZo.DataVisualization.DrawingCollection Drawings { get { return window.Drawings; } }
		public FrameCollection Frames { get { return window.Frames; } }
		public TextFrameCollection TextFrames { get { return window.TextFrames; } }
		public BarcodeCollection Barcodes { get { return window.Barcodes; } }
		public LineCollection Lines { get { return window.Lines; } }
		public TextCharCollection TextChars { get { return window.TextChars; } }
		public ParagraphCollection Paragraphs { get { return window.ParagraphCollection; } }
		public ParagraphStyleCollection ParagraphStyles { get { return new ParagraphStyleCollection(window); } }
		public MisspelledWordCollection MisspelledWords { get { return new MisspelledWordCollection(window); } }
		public DocumentPermissionsInfo DocumentPermissions { get { return m_documentPermissions; } }

		public FormFieldCollection FormFields { get { return window.FormFields; } }
		public HypertextLinkCollection HypertextLinks { get { return window.HypertextLinks; } }
		public DocumentLinkCollection DocumentLinks { get { return window.DocumentLinks; } }
		public DocumentTargetCollection DocumentTargets { get { return window.DocumentTargets; } }

		public TextField[] GetTextFields(TextFieldType textFieldType)
		{
			return window.GetTextFields(textFieldType);
		}

		public int Find(string text, int start, FindOptions options)
		{
			return window.Find(text, start, options);
		}

		public PageCollection GetPages()
		{
			return window.Pages;
		}

		public void SelectAll()
		{
			window.Select(0, window.Text.Length);
		}

		public void Select(int start, int length)
		{
			window.Select(start, length);
		}

		/// <summary>
		/// Empties the document.
		/// </summary>
		public void ResetContents()
		{
			window.Text = string.Empty;
			HandleEvent(new EventMessage { Message = new NotifyMessage { Msg = (int)EventCode.TX_TEXTRESET } });
		}

		/// <summary>
		/// Finds the text after the input position (or before it, with Reverse) in the parts of the
		/// filter and selects it; answers whether it was found.
		/// </summary>
		public bool Find(string text, FindOptions options, TextFinder.FindFilters filters)
		{
			return Find(text, window.SelStart + ((options & FindOptions.Reverse) != 0 ? 0 : window.SelLength), options) >= 0;
		}

		/// <summary>
		/// Opens the find dialog of the control: the find panel in a window of its own.
		/// </summary>
		public void Find()
		{
			ShowPanelDialog(Sidebar.SidebarContentLayout.Find);
		}

		/// <summary>
		/// Opens the replace dialog of the control.
		/// </summary>
		public void Replace()
		{
			ShowPanelDialog(Sidebar.SidebarContentLayout.Replace);
		}

		private void ShowPanelDialog(Sidebar.SidebarContentLayout layout)
		{
			new Window
			{
				Content = new FindAndReplacePanel(ContentPanel.ContentPanelAlignment.Dialog, this, layout, null),
				Title = ContentPanel.GetAcceleratorResourceString("ID_SIDEBAR_" + layout.ToString().ToUpperInvariant()),
				Owner = Window.GetWindow(this), ShowInTaskbar = false, SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.Show();
		}

		/// <summary>
		/// Whether a click selects the objects (frames) instead of placing the input position.
		/// </summary>
		public bool SelectObjects
		{
			get { return _selectObjects; }
			set { _selectObjects = value; OnPropertyChanged("SelectObjects"); }
		}
		private bool _selectObjects;

		#endregion

		#region Clipboard

		/// <summary>
		/// Copies the selected text to the clipboard (the parameter asks for the engine's own
		/// format as well; the stand-in engine copies text).
		/// </summary>
		public void Copy(bool plainText)
		{
			if (CanCopy && window.SelLength > 0)
				Clipboard.SetText(window.SelText);
		}

		public void Cut(bool plainText)
		{
			if (CanCopy && CanEdit && window.SelLength > 0)
			{
				Copy(plainText);
				window.ReplaceSelection(string.Empty);
			}
		}

		public void Paste(bool plainText)
		{
			Paste(plainText ? ClipboardFormat.PlainText : ClipboardFormat.ObteZoFormat);
		}

		/// <summary>
		/// Pastes the clipboard in the given format; the stand-in engine inserts the text formats
		/// as text and ignores the object formats.
		/// </summary>
		public void Paste(ClipboardFormat format)
		{
			if (!CanEdit)
				return;
			string text = null;
			switch (format)
			{
				case ClipboardFormat.PlainText:
				case ClipboardFormat.ObteZoFormat: text = Clipboard.GetText(); break;
				case ClipboardFormat.RichTextFormat: text = Clipboard.GetText(TextDataFormat.Rtf); break;
				case ClipboardFormat.HtmlFormat: text = Clipboard.GetText(TextDataFormat.Html); break;
			}
			if (!string.IsNullOrEmpty(text))
				window.ReplaceSelection(text);
		}

		/// <summary>
		/// Replaces the found text: a selection that matches is replaced and the next one found;
		/// with ReplaceAll every match is replaced. Answers the number of replacements.
		/// </summary>
		public int ReplaceSelection(string findText, string replaceText, FindOptions options, TextFinder.FindFilters filters)
		{
			int count = 0;
			StringComparison cmp = (options & FindOptions.MatchCase) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			do
			{
				if (string.Equals(window.SelText, findText, cmp) && findText.Length > 0)
				{
					window.ReplaceSelection(replaceText);
					count++;
				}
			}
			while (Find(findText, options, filters) && (filters & TextFinder.FindFilters.ReplaceAll) != 0);
			return count;
		}

		public IList GetClipboardFormats()
		{
			ArrayList formats = new ArrayList();
			if (Clipboard.ContainsText())
			{
				formats.Add(ClipboardFormat.PlainText);
				formats.Add(ClipboardFormat.ObteZoFormat);
			}
			if (Clipboard.ContainsText(TextDataFormat.Rtf)) formats.Add(ClipboardFormat.RichTextFormat);
			if (Clipboard.ContainsText(TextDataFormat.Html)) formats.Add(ClipboardFormat.HtmlFormat);
			if (Clipboard.ContainsImage()) formats.Add(ClipboardFormat.Bitmap);
			return formats;
		}

		public void Zoom(ZoomOption option)
		{
			if (viewportElement == null || documentElement == null)
				return;
			Size page = documentElement.PageSizeAt100;
			double factor = option == ZoomOption.FullPage ? Math.Min(viewportElement.ViewportWidth / page.Width, viewportElement.ViewportHeight / page.Height)
				: viewportElement.ViewportWidth / page.Width;
			ZoomFactor = Math.Max(10, (int)(factor * 100));
		}

		#endregion

		#region Permissions and modes

		/// <summary>
		/// The edit mode. With UsePassword, the protection the mode sets asks the user for a
		/// password; a protected control returns to Edit only after the same password is given.
		/// A cancelled or wrong password leaves the mode as it was.
		/// </summary>
		public EditMode EditMode
		{
			get { return _editMode; }
			set
			{
				EditMode mode = value & ~EditMode.UsePassword;
				if ((value & EditMode.UsePassword) != 0 && mode != EditMode.Edit)
				{
					string password = PromptPassword();
					if (password == null) { OnPropertyChanged("EditMode"); return; }
					m_protectionPassword = password;
				}
				else if (m_protectionPassword != null && mode == EditMode.Edit)
				{
					if (PromptPassword() != m_protectionPassword) { OnPropertyChanged("EditMode"); return; }
					m_protectionPassword = null;
				}
				_editMode = mode;
				window.EditMode = mode;
				OnPropertyChanged("EditMode");
				OnPropertyChanged("CanEdit");
			}
		}
		private string m_protectionPassword;

		/// <summary>
		/// Asks for the protection password in the user prompt dialog; null when cancelled.
		/// </summary>
		private string PromptPassword()
		{
			UserPromptDialog dialog = new UserPromptDialog(ContentPanel.GetAcceleratorResourceString("ID_PROTECTION_CAPTION"),
				ContentPanel.GetAcceleratorResourceString("ID_PROTECTION_PASSWORD"), null) { IsPassword = true, Owner = Window.GetWindow(this) };
			return dialog.ShowDialog() == true ? dialog.Value : null;
		}

		public bool CanEdit { get { return _editMode == EditMode.Edit && !m_documentPermissions.ReadOnly; } }
		public bool CanCopy { get { return m_documentPermissions.AllowCopy && _editMode != EditMode.NoTextInput; } }
		public bool CanPaste { get { return CanEdit && GetClipboardFormats().Count > 0; } }
		public bool CanCharacterFormat { get { return CanEdit && m_documentPermissions.AllowFormatting; } }
		public bool CanParagraphFormat { get { return CanEdit && m_documentPermissions.AllowFormatting; } }
		public bool CanStyleFormat { get { return CanEdit && m_documentPermissions.AllowFormattingStyles; } }
		public bool CanTableFormat { get { return CanEdit && Tables.GetItem() != null; } }

		/// <summary>
		/// The text part the input goes to.
		/// </summary>
		public TextPart TextPart
		{
			get { return _activeTextPart; }
			set { _activeTextPart = value; }
		}

		public ViewMode ViewMode
		{
			get { return window.ViewMode; }
			set { window.ViewMode = value; OnPropertyChanged("ViewMode"); }
		}

		public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(int), typeof(ObteZo),
			new FrameworkPropertyMetadata(100, (d, e) => ((ObteZo)d).documentElement?.InvalidateMeasure()));

		public int ZoomFactor
		{
			get { return (int)GetValue(ZoomFactorProperty); }
			set { SetValue(ZoomFactorProperty, value); }
		}

		public PermanentControlChar PermanentControlChars { get; set; }
		public bool ControlChars { get; set; }
		public bool DocumentTargetMarkers { get; set; }
		public bool TextFrameMarkerLines { get; set; }
		public bool DrawingMarkerLines { get; set; }
		public bool HideSelection { get; set; }
		public bool AllowDrag { get; set; }
		public bool AcceptsTab { get; set; }
		public bool IsUndoEnabled { get; set; }

		public bool IsTrackChangesEnabled
		{
			get { return window.IsTrackChangesOn; }
			set { window.IsTrackChangesOn = value; OnPropertyChanged("IsTrackChangesEnabled"); }
		}

		public bool IsHyphenationEnabled { get; set; }
		public bool IsLanguageDetectionEnabled { get; set; }
		public bool IsFormulaCalculationEnabled { get; set; }
		public FormulaReferenceStyle FormulaReferenceStyle { get; set; }
		public HighlightMode CommentHighlightMode { get; set; }
		public HighlightMode EditableRegionHighlightMode { get; set; }
		public string[] UserNames { get; set; }
		public MeasuringUnit PageUnit { get; set; }
		public FontSettings FontSettings { get; set; } = new FontSettings();
		public DisplayColors DisplayColors { get; } = new DisplayColors();
		public FontUnderlineStyle FontUnderlineStyle { get; set; }

		public PageMargins PageMargins
		{
			get { return window.PageMargins; }
			set { window.PageMargins = value; }
		}

		/// <summary>
		/// Names of the bars the control works with, found by name in its window.
		/// </summary>
		public string RulerBar { get; set; }
		public string VerticalRulerBar { get; set; }
		public string StatusBar { get; set; }

		#endregion

		#region Spell checking

		/// <summary>
		/// The name of the spell checker the control uses; "(none)" for no context menu.
		/// </summary>
		public string SpellChecker
		{
			get { return m_spellChecker; }
			set { m_spellChecker = value; }
		}

		public string SpellCheckContextMenu { get; set; } = "(default)";

		public bool IsSpellCheckingEnabled
		{
			get { return m_txSpellChecker != null && window.SpellChecker == m_txSpellChecker; }
			set
			{
				if (value && m_txSpellChecker == null)
					InitializeSpelling();
				window.SpellChecker = value ? m_txSpellChecker : null;
				OnPropertyChanged("IsSpellCheckingEnabled");
			}
		}

		/// <summary>
		/// Connects the engine's spell checker to the control.
		/// </summary>
		public void InitializeSpelling()
		{
			if (m_txSpellChecker == null)
			{
				m_txSpellChecker = new Proofing.TXSpellChecker();
				m_spellChecker = "SpellChecker";
			}
		}

		internal SpellCheckMenuProvider SpellCheckMenuProvider
		{
			get { return new SpellCheckMenuProvider(this); }
		}

		/// <summary>
		/// Opens the spell check dialog over the control's document.
		/// </summary>
		public void SpellCheckDialog()
		{
			InitializeSpelling();
			SpellCheckWindow dialog = new SpellCheckWindow(this, m_txSpellChecker, null);
			dialog.Owner = Window.GetWindow(this);
			dialog.ShowDialog();
		}

		#endregion

		#region Dialogs

		/// <summary>
		/// The engine's formatting dialogs; the color dialogs use the system's color dialog.
		/// </summary>
		public DialogResult FormattingStylesDialog() { return (DialogResult)window.FormattingStylesDialog(); }
		public DialogResult ListFormatDialog() { return (DialogResult)window.ListFormatDialog(); }
		public DialogResult FontDialog() { return (DialogResult)window.FontDialog(); }
		public DialogResult ParagraphFormatDialog() { return (DialogResult)window.ParagraphFormatDialog(); }
		public DialogResult TabDialog() { return (DialogResult)window.TabDialog(); }
		public DialogResult LanguageDialog() { return (DialogResult)window.LanguageDialog(); }
		public DialogResult TableFormatDialog() { return (DialogResult)window.TableFormatDialog(); }
		public DialogResult TableFormatDialog(int page) { return (DialogResult)window.TableFormatDialog(page); }
		public DialogResult TableOfContentsDialog() { return (DialogResult)window.TableOfContentsDialog(); }
		public DialogResult BarcodeLayoutDialog(int page) { return (DialogResult)window.BarcodeLayoutDialog(page); }
		public DialogResult DrawingLayoutDialog(int page) { return (DialogResult)window.DrawingLayoutDialog(page); }
		public DialogResult TextFrameAttributesDialog(int page) { return (DialogResult)window.TextFrameAttributesDialog(page); }

		public DialogResult ForeColorDialog()
		{
			return ColorDialog(Selection.ForeColor, c => Selection.ForeColor = c);
		}

		public DialogResult TextBackColorDialog()
		{
			return ColorDialog(Selection.TextBackColor, c => Selection.TextBackColor = c);
		}

		public DialogResult FrameFillColorDialog()
		{
			return ColorDialog(Selection.ParagraphFormat.BackColor, c => Selection.ParagraphFormat.BackColor = c);
		}

		public DialogResult FrameLineColorDialog()
		{
			return ColorDialog(Selection.ParagraphFormat.FrameLineColor, c => Selection.ParagraphFormat.FrameLineColor = c);
		}

		private static DialogResult ColorDialog(System.Drawing.Color color, Action<System.Drawing.Color> apply)
		{
			using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog { Color = color })
			{
				if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return DialogResult.Cancel;
				apply(dialog.Color);
				return DialogResult.OK;
			}
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		#region Events raised by HandleEvent

		public event EventHandler Changed;
		public event EventHandler InputPositionChanged;
		public event EventHandler CharFormatChanged;
		public event EventHandler ParagraphFormatChanged;
		public event EventHandler InputFormattingStyleChanged;
		public event EventHandler FormattingStyleListChanged;
		public event EventHandler FormattingStyleChanged;
		public event EventHandler HScroll;
		public event EventHandler VScroll;
		public event EventHandler PageFormatChanged;
		public event EventHandler PageChanged;
		public event EventHandler SectionChanged;
		public event EventHandler MainTextActivated;
		public event EventHandler HeaderFooterCreated;
		public event EventHandler HeaderFooterDeleted;
		public event EventHandler InputParagraphChanged;
		public event EventHandler FootnoteSectionActivated;
		public event EventHandler FootnoteSectionDeactivated;
		public event EventHandler DocumentLoaded;
		public event EventHandler ContentsReset;
		public event EventHandler HExpanded;
		public event EventHandler VExpanded;
		public event EventHandler HShrunk;
		public event EventHandler VShrunk;
		public event EventHandler FocusChanged;
		public event TextFieldEventHandler TextFieldClicked;
		public event TextFieldEventHandler TextFieldCreated;
		public event TextFieldEventHandler TextFieldDoubleClicked;

		public event TextFieldEventHandler TextFieldDeleted
		{
			add { textFieldDeletedHandler += value; }
			remove { textFieldDeletedHandler -= value; }
		}

		protected virtual void OnChanged(EventArgs e) { Changed?.Invoke(this, e); }
		protected virtual void OnInputPositionChanged(EventArgs e) { InputPositionChanged?.Invoke(this, e); }
		protected virtual void OnCharFormatChanged(EventArgs e) { CharFormatChanged?.Invoke(this, e); }
		protected virtual void OnParagraphFormatChanged(EventArgs e) { ParagraphFormatChanged?.Invoke(this, e); }
		protected virtual void OnInputFormattingStyleChanged(EventArgs e) { InputFormattingStyleChanged?.Invoke(this, e); }
		protected virtual void OnFormattingStyleListChanged(EventArgs e) { FormattingStyleListChanged?.Invoke(this, e); }
		protected virtual void OnFormattingStyleChanged(EventArgs e) { FormattingStyleChanged?.Invoke(this, e); }
		protected virtual void OnHScroll(EventArgs e) { HScroll?.Invoke(this, e); }
		protected virtual void OnVScroll(EventArgs e) { VScroll?.Invoke(this, e); }
		protected virtual void OnPageFormatChanged(EventArgs e) { PageFormatChanged?.Invoke(this, e); }
		protected virtual void OnPageChanged(EventArgs e) { PageChanged?.Invoke(this, e); }
		protected virtual void OnSectionChanged(EventArgs e) { SectionChanged?.Invoke(this, e); }
		protected virtual void OnMainTextActivated(EventArgs e) { MainTextActivated?.Invoke(this, e); }
		protected virtual void OnHeaderFooterCreated(EventArgs e) { HeaderFooterCreated?.Invoke(this, e); }
		protected virtual void OnHeaderFooterDeleted(EventArgs e) { HeaderFooterDeleted?.Invoke(this, e); }
		protected virtual void OnInputParagraphChanged(EventArgs e) { InputParagraphChanged?.Invoke(this, e); }
		protected virtual void OnFootnoteSectionActivated(EventArgs e) { FootnoteSectionActivated?.Invoke(this, e); }
		protected virtual void OnFootnoteSectionDeactivated(EventArgs e) { FootnoteSectionDeactivated?.Invoke(this, e); }
		protected virtual void OnDocumentLoaded(EventArgs e) { DocumentLoaded?.Invoke(this, e); }
		protected virtual void OnContentsReset(EventArgs e) { ContentsReset?.Invoke(this, e); }
		protected virtual void OnHExpanded(EventArgs e) { HExpanded?.Invoke(this, e); }
		protected virtual void OnVExpanded(EventArgs e) { VExpanded?.Invoke(this, e); }
		protected virtual void OnHShrunk(EventArgs e) { HShrunk?.Invoke(this, e); }
		protected virtual void OnVShrunk(EventArgs e) { VShrunk?.Invoke(this, e); }
		protected virtual void OnFocusChanged(EventArgs e) { FocusChanged?.Invoke(this, e); }
		protected virtual void OnTextFieldClicked(TextFieldEventArgs e) { TextFieldClicked?.Invoke(this, e); }
		protected virtual void OnTextFieldCreated(TextFieldEventArgs e) { TextFieldCreated?.Invoke(this, e); }
		protected virtual void OnTextFieldDoubleClicked(TextFieldEventArgs e) { TextFieldDoubleClicked?.Invoke(this, e); }

		#endregion
	}
}
