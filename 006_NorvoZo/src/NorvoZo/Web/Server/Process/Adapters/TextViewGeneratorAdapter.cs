/*
 * Exposes a server-side text view generator to the web process through flat properties and methods
 * that use only ints, strings, booleans and dictionaries. Most members forward to the wrapped
 * generator, cast to ServerObteZo for members that only that type offers. View options such as
 * control characters, marker lines and view mode go to the EditorBridge instead. Load and Append
 * take a Base64 document and serialized load settings, prepare the bridge, feed the generator, and
 * return the load settings serialized again. The constructor keeps the shared tracked-change ID
 * registry in step with the document, and TrackedChangeAdapter later reads its hash codes from
 * that registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using App.Overlays;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process.Viewers;
using ActivationState = NorvoZo.ServerVisualisation.ActivationState;
using TextFieldPosition = NorvoZo.TextFieldPosition;

namespace NorvoZo.Web.Server.Process.Adapters
{
	using ZoomOption = NorvoZo.ServerVisualisation.ZoomOption;
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class TextViewGeneratorAdapter : FormattedTextAdapter<TextViewGenerator>
	{
		/// <summary>
		/// The bridge's ServerObteZoInstance becomes the wrapped object and the bridge itself is
		/// kept for view-level settings; every ((ServerObteZo)m_wrapped) cast below relies on the
		/// wrapped object being a ServerObteZo and would throw InvalidCastException otherwise.
		/// </summary>
		public TextViewGeneratorAdapter(EditorBridge txWrapper)
			: base(
				txWrapper.ServerObteZoInstance,
				txWrapper)
		{
			// Changes already in the document are registered first, so each has an ID before any
			// adapter asks for one. The create and delete handlers below then add and remove later
			// changes from the same static registry.
			TrackedChangeCollectionAdapter.TrackedChangesIDManager.Register(
				((ServerObteZo)m_wrapped).TrackedChanges.OfType<TrackedChange>()
				);
			((ServerObteZo)m_wrapped).TrackedChangeCreated += TextViewGeneratorAdapter_TrackedChangeCreated;
			((ServerObteZo)m_wrapped).TrackedChangeDeleted += TextViewGeneratorAdapter_TrackedChangeDeleted;
			m_wrapped.TrackedChangeChanged += TextViewGeneratorAdapter_TrackedChangeChanged;
		}

		/// <summary>
		/// These four events are raised only by the matching property setters below, and only when
		/// the new value differs from the old one.
		/// </summary>
		public event EventHandler<GenericEventArgs<bool>> IsSpellCheckingEnabledChanged;
		public event EventHandler<GenericEventArgs<bool>> IsLanguageDetectionEnabledChanged;
		public event EventHandler<GenericEventArgs<bool>> IsHyphenationEnabledChanged;
		public event EventHandler<GenericEventArgs<bool>> IsFormulaCalculationEnabledChanged;

		#region Properties

		// Common Class Properties
		public object ActivationState
		{
			// The setter unboxes the object to ActivationState, so a value that cannot unbox to
			// that enum throws InvalidCastException.
			get{ return m_wrapped.ActivationState; }
			set { m_wrapped.ActivationState = (ActivationState)value; }
		}

		public SideBarType SideBarButton_AllowedSideBars
		{
			get { return m_txWrapper.CurrentSideBar; }
			set { m_txWrapper.CurrentSideBar = value; }
		}

		public SideBarType SideBarButton_CurrentSideBar
		{
			get { return m_txWrapper.ToggledSideBar; }
			set { m_txWrapper.ToggledSideBar = value; }
		}

		public bool AllowUndo
		{
			get { return m_wrapped.AllowUndo; }
			set { m_wrapped.AllowUndo = value; }
		}

		public bool AllowDrag
		{
			get { return m_wrapped.AllowDrag; }
			set { m_wrapped.AllowDrag = value; }
		}

		public bool AllowDrop
		{
			get { return m_wrapped.AllowDrop; }
			set { m_wrapped.AllowDrop = value; }
		}

		/// <summary>
		/// The Can* properties are read-only and are read from the generator on every access, so
		/// they reflect its state at that moment.
		/// </summary>
		public bool CanCharacterFormat
		{
			get
			{
				return m_wrapped.CanCharacterFormat;
			}
		}

		public bool CanCopy
		{
			get
			{
				return m_wrapped.CanCopy;
			}
		}

		public bool CanDocumentFormat
		{
			get
			{
				return m_wrapped.CanDocumentFormat;
			}
		}

		public bool CanEdit
		{
			get
			{
				return m_wrapped.CanEdit;
			}
		}

		public bool CanParagraphFormat
		{
			get
			{
				return m_wrapped.CanParagraphFormat;
			}
		}

		public bool CanPaste
		{
			get
			{
				return m_wrapped.CanPaste;
			}
		}

		public bool CanPrint
		{
			get
			{
				return m_wrapped.CanPrint;
			}
		}

		public bool CanRedo
		{
			get
			{
				return m_wrapped.CanRedo;
			}
		}

		public bool CanStyleFormat
		{
			get
			{
				return m_wrapped.CanStyleFormat;
			}
		}

		public bool CanTableFormat
		{
			get
			{
				return m_wrapped.CanTableFormat;
			}
		}

		public bool CanUndo
		{
			get
			{
				return m_wrapped.CanUndo;
			}
		}

		public bool ControlChars
		{
			get { return m_txWrapper.ControlChars; }
			set { m_txWrapper.ControlChars = value; }
		}

		/// <summary>
		/// Each read builds a new adapter around the generator's colours object, so two reads never
		/// return the same adapter instance.
		/// </summary>
		public TextViewGeneratorColorsAdapter DisplayColors
		{
			get { return new TextViewGeneratorColorsAdapter(m_wrapped.DisplayColors); }
		}

		public bool DocumentTargetMarkers
		{
			get { return m_txWrapper.DocumentTargetMarkers; }
			set { m_txWrapper.DocumentTargetMarkers = value; }
		}

		public DocumentPermissionsAdapter DocumentPermissions
		{
			get
			{
				return new DocumentPermissionsAdapter(m_wrapped.DocumentPermissions);
			}
		}

		public DocumentSettingsAdapter DocumentSettings
		{
			get
			{
				return new DocumentSettingsAdapter(((ServerObteZo)m_wrapped).DocumentSettings);
			}
		}

		public bool DrawingMarkerLines
		{
			get { return m_txWrapper.DrawingMarkerLines; }
			set { m_txWrapper.DrawingMarkerLines = value; }
		}

		/// <summary>
		/// The int is cast to the enum without a range check, so a number with no named member is
		/// stored as is; the other int-typed enum properties below behave the same way.
		/// </summary>
		public int EditMode
		{
			get { return (int)m_wrapped.EditMode; }
			set { m_wrapped.EditMode = (NorvoZo.EditMode)value; }
		}

		public FootnoteCollectionAdapter Footnotes
		{
			get { return new FootnoteCollectionAdapter(((ServerObteZo)m_wrapped).Footnotes); }
		}

		public InputFormatAdapter InputFormat
		{
			get { return new InputFormatAdapter(m_wrapped.InputFormat); }
		}

		public InputPositionAdapter InputPosition
		{
			get { return new InputPositionAdapter(((ServerObteZo)m_wrapped).InputPosition); }
		}

		/// <summary>
		/// Like ControlChars and the marker-line properties, these two settings are held by the
		/// bridge, not by the generator.
		/// </summary>
		public bool IsFormFieldValidationEnabled
		{
			get { return m_txWrapper.FormFieldValidationEnabled; }
			set { m_txWrapper.FormFieldValidationEnabled = value; }
		}

		public bool IsTrackChangesEnabled
		{
			get { return m_txWrapper.TrackChangesEnabled; }
			set { m_txWrapper.TrackChangesEnabled = value; }
		}

		/// <summary>
		/// The bridge enum is exposed as an int, so the client may combine values numerically if
		/// the enum is used as flags.
		/// </summary>
		public int PermanentControlChars
		{
			get { return (int)m_txWrapper.PermanentControlChars; }
			set { m_txWrapper.PermanentControlChars = (PermanentControlChar)value; }
		}

		public string RedoActionName
		{
			get { return m_wrapped.RedoActionName; }
		}

		public int RenderMode
		{
			get { return (int)m_txWrapper.RenderMode; }
			set { m_txWrapper.RenderMode = (ComponentRenderMode)value; }
		}

		public RulerBarViewGeneratorAdapter RulerBar
		{
			get
			{
				return new RulerBarViewGeneratorAdapter(m_wrapped.RulerBar);
			}
		}

		public SectionCollectionAdapter Sections
		{
			get { return new SectionCollectionAdapter(((ServerObteZo)m_wrapped).Sections); }
		}

		public bool SelectObjects
		{
			get { return m_wrapped.SelectObjects; }
			set { m_wrapped.SelectObjects = value; }
		}

		public SignatureFieldCollectionAdapter SignatureFields
		{
			get { return new SignatureFieldCollectionAdapter(((ServerObteZo)m_wrapped).SignatureFields); }
		}

		public StatusBarViewGeneratorAdapter StatusBar
		{
			get
			{
				return new StatusBarViewGeneratorAdapter(m_wrapped.StatusBar);
			}
		}

		public bool TextFrameMarkerLines
		{
			get { return m_txWrapper.TextFrameMarkerLines; }
			set { m_txWrapper.TextFrameMarkerLines = value; }
		}

		public TextFrameCollectionAdapter TextFrames
		{
			get { return new TextFrameCollectionAdapter(((ServerObteZo)m_wrapped).TextFrames); }
		}

		public string UndoActionName
		{
			get { return m_wrapped.UndoActionName; }
		}

		public int ViewMode
		{
			get { return (int)m_txWrapper.ViewMode; }
			set { m_txWrapper.ViewMode = (ViewMode)value; }
		}

		public object[] UserNames
		{
			get {
				return m_wrapped.UserNames; }
		}

		public RulerBarViewGeneratorAdapter VerticalRulerBar
		{
			get
			{
				return new RulerBarViewGeneratorAdapter(m_wrapped.VerticalRulerBar);
			}
		}

		// Wrapper Class Properties
		public string BackColor
		{
			// Colours cross the boundary as HTML colour strings, converted by HtmlColorTranslator
			// in both directions.
			get { return HtmlColorTranslator.ToHtml(((ServerObteZo)m_wrapped).BackColor); }
			set { ((ServerObteZo)m_wrapped).BackColor = HtmlColorTranslator.FromHtml(value); }
		}

		public int Baseline
		{
			get { return ((ServerObteZo)m_wrapped).Baseline; }
			set { ((ServerObteZo)m_wrapped).Baseline = value; }
		}

		public int CommentHighlightMode
		{
			get { return (int)m_wrapped.CommentHighlightMode; }
			set { m_wrapped.CommentHighlightMode = (HighlightMode)value; }
		}

		public int EditableRegionHighlightMode
		{
			get { return (int)m_wrapped.EditableRegionHighlightMode; }
			set { m_wrapped.EditableRegionHighlightMode = (HighlightMode)value; }
		}

		public int FontUnderlineStyle
		{
			get { return (int)((ServerObteZo)m_wrapped).FontUnderlineStyle; }
			set { ((ServerObteZo)m_wrapped).FontUnderlineStyle = (FontUnderlineStyle)value; }
		}

		public string ForeColor
		{
			get { return HtmlColorTranslator.ToHtml(((ServerObteZo)m_wrapped).ForeColor); }
			set { ((ServerObteZo)m_wrapped).ForeColor = HtmlColorTranslator.FromHtml(value); }
		}

		public int FormulaReferenceStyle
		{
			get { return (int)((ServerObteZo)m_wrapped).FormulaReferenceStyle; }
			set { ((ServerObteZo)m_wrapped).FormulaReferenceStyle = (FormulaReferenceStyle)value; }
		}

		public HeaderFooterCollectionAdapter HeadersAndFooters
		{
			get { return new HeaderFooterCollectionAdapter(((ServerObteZo)m_wrapped).HeadersAndFooters); }
		}

		/// <summary>
		/// Despite the name this is a property: every read calls GetPages() again and wraps the
		/// result in a new PageCollectionAdapter.
		/// </summary>
		public PageCollectionAdapter GetPages
		{
			get { return new PageCollectionAdapter(((ServerObteZo)m_wrapped).GetPages()); }
		}

		public InlineStyleCollectionAdapter InlineStyles
		{
			get { return new InlineStyleCollectionAdapter(((ServerObteZo)m_wrapped).InlineStyles); }
		}

		public bool IsFormulaCalculationEnabled
		{
			get { return ((ServerObteZo)m_wrapped).IsFormulaCalculationEnabled; }
			// The old value is read before the new one is stored, so the event fires only on a
			// real change. For example, setting true while it is already true stores true again
			// and raises nothing.
			set { bool oldValue = ((ServerObteZo)m_wrapped).IsFormulaCalculationEnabled;
				((ServerObteZo)m_wrapped).IsFormulaCalculationEnabled = value;
				if (value != oldValue)
					OnIsFormulaCalculationEnabledChanged(value);
			}
		}

		public bool IsHyphenationEnabled
		{
			get { return ((ServerObteZo)m_wrapped).IsHyphenationEnabled; }
			set { bool oldValue = ((ServerObteZo)m_wrapped).IsHyphenationEnabled;	
				((ServerObteZo)m_wrapped).IsHyphenationEnabled = value;
				if (value != oldValue)
					OnIsHyphenationEnabledChanged(value);
			}
		}

		public bool IsLanguageDetectionEnabled
		{
			get { return ((ServerObteZo)m_wrapped).IsLanguageDetectionEnabled; }
			set { bool oldValue = ((ServerObteZo)m_wrapped).IsLanguageDetectionEnabled;
				((ServerObteZo)m_wrapped).IsLanguageDetectionEnabled = value;
				if (value != oldValue)
					OnIsLanguageDetectionEnabledChanged(value);
			}
		}

		public bool IsSpellCheckingEnabled
		{
			get { return ((ServerObteZo)m_wrapped).IsSpellCheckingEnabled; }
			set { if (value != ((ServerObteZo)m_wrapped).IsSpellCheckingEnabled)
				OnIsSpellCheckingEnabledChanged(value); }
		}

		public bool Landscape
		{
			get { return ((ServerObteZo)m_wrapped).Landscape; }
			set { ((ServerObteZo)m_wrapped).Landscape = value; }
		}

		public ListFormatAdapter ListFormat
		{
			get { return new ListFormatAdapter(((ServerObteZo)m_wrapped).ListFormat); }
		}

		public PageMarginsAdapter PageMargins
		{
			get { return new PageMarginsAdapter(((ServerObteZo)m_wrapped).PageMargins); }
		}

		/// <summary>
		/// This is a read-only page count taken from the generator. The page collection itself is
		/// exposed through GetPages.
		/// </summary>
		public int Pages
		{
			get { return ((ServerObteZo)m_wrapped).Pages; }
		}

		public PageSizeAdapter PageSize
		{
			get { return new PageSizeAdapter(((ServerObteZo)m_wrapped).PageSize); }
		}

		public int PageUnit
		{
			get { return (int)((ServerObteZo)m_wrapped).PageUnit; }
			set { ((ServerObteZo)m_wrapped).PageUnit = (MeasuringUnit)value; }
		}

		public ParagraphFormatAdapter ParagraphFormat
		{
			get { return new ParagraphFormatAdapter(((ServerObteZo)m_wrapped).ParagraphFormat); }
		}

		public ParagraphStyleCollectionAdapter ParagraphStyles
		{
			get { return new ParagraphStyleCollectionAdapter(((ServerObteZo)m_wrapped).ParagraphStyles); }
		}

		public string Text
		{
			get { return ((ServerObteZo)m_wrapped).Text; }
			set { ((ServerObteZo)m_wrapped).Text = value; }
		}

		public string TextBackColor
		{
			get { return HtmlColorTranslator.ToHtml(((ServerObteZo)m_wrapped).TextBackColor); }
			set { ((ServerObteZo)m_wrapped).TextBackColor = HtmlColorTranslator.FromHtml(value); }
		}

		/// <summary>
		/// Unlike the other collection adapters, TextParts also receives the bridge.
		/// </summary>
		public TextPartCollectionAdapter TextParts
		{
			get { return new TextPartCollectionAdapter(((ServerObteZo)m_wrapped).TextParts, m_txWrapper); }
		}

		#endregion Properties

		#region Methods

		// Wrapper class methods
		public Dictionary<string, object> Append(string docDataB64, int nStreamType, Dictionary<string, object> dictLoadSettings, int nAppendSettings)
		{
			// The settings dictionary is deserialized first, so a malformed dictionary fails
			// before the document is decoded or the bridge is touched.
			LoadSettings loadSettings = LoadSettingsHelper.DeserializeLoadSettings(dictLoadSettings);
			return AppendHelper(docDataB64, nStreamType, loadSettings, (AppendSettings)nAppendSettings);
		}

		/// <summary>
		/// This shares its decoding steps with LoadHelper. It differs in that it appends to the
		/// current document and sends nothing to the bridge after the call.
		/// </summary>
		private Dictionary<string, object> AppendHelper(String p_InputString, int p_nStreamType, LoadSettings p_LoadSettings, AppendSettings p_AppendSettings)
		{
			var aStreamType = (StreamType)p_nStreamType;
			// Convert.FromBase64String throws FormatException on invalid Base64, and that
			// exception leaves this method before PrepareLoading runs.
			var aInput = Convert.FromBase64String(p_InputString);

			// PrepareLoading runs on the bridge before the generator receives any data.
			m_txWrapper.PrepareLoading();

			// Binary stream types receive the raw bytes. Every other type is decoded as UTF-8 text
			// and passed through the string overload.
			if (aStreamType.IsBinary())
			{
				((ServerObteZo)m_wrapped).Append(aInput, aStreamType, p_LoadSettings, p_AppendSettings);
			}
			else
			{
				var aDocString = System.Text.Encoding.UTF8.GetString(aInput);
				((ServerObteZo)m_wrapped).Append(aDocString, aStreamType, p_LoadSettings, p_AppendSettings);
			}

			// The same LoadSettings object given to Append is serialized here and returned, so the
			// caller gets the settings as they stand after the append.
			return LoadSettingsHelper.SerializeLoadSettings(p_LoadSettings);
		}

		public void BeginUndoAction(string actionName)
		{
			m_wrapped.BeginUndoAction(actionName);
		}

		public void ClearUndo()
		{
			m_wrapped.ClearUndo();
		}

		public void EndUndoAction()
		{
			m_wrapped.EndUndoAction();
		}

		// wrapper class methods
		public void LoadXmlDatabase(string xmlData)
		{
			// The XML string goes to the bridge, not the generator, with a fixed second argument
			// of true; LoadJsonData below follows the same pattern.
			m_txWrapper.LoadXmlString(xmlData, true);
		}

		// wrapper class methods
		public void LoadJsonData(string json)
		{
			m_txWrapper.LoadJsonString(json, true);
		}

		public void ResetContents()
		{
			// The reset is done by the bridge, while Clear further down goes to the generator.
			m_txWrapper.ResetDocument();
		}

		public void Redo()
		{
			m_wrapped.Redo();
		}

		public void Undo()
		{
			m_wrapped.Undo();
		}

		/// <summary>
		/// Zero and positive values go straight to the generator as a zoom factor. Only negative
		/// values are checked against the special page-fit modes.
		/// </summary>
		public void Zoom(int z)
		{
			if (z >= 0)
			{
				m_wrapped.Zoom(z);
				return;
			}
			ZoomSpecial(z);
		}

		private void ZoomSpecial(int z)
		{
			// The negative int is cast to SpecialZoomFactor and matched against the three named
			// members. Each match is translated to the ZoomOption of the same name.
			switch ((SpecialZoomFactor)z)
			{
				case SpecialZoomFactor.PageWidth:
					m_wrapped.Zoom(ZoomOption.PageWidth);
					return;
				case SpecialZoomFactor.WholePage:
					m_wrapped.Zoom(ZoomOption.WholePage);
					return;
				case SpecialZoomFactor.TextWidth:
					m_wrapped.Zoom(ZoomOption.TextWidth);
					return;
				// A negative value that matches none of the three named factors is still passed to
				// the generator's integer Zoom unchanged.
				default:
					m_wrapped.Zoom(z);
					return;
			}
		}

		// Wrapper class methods
		public void Clear()
		{
			((ServerObteZo)m_wrapped).Clear();
		}

		public string[] GetSupportedFonts()
		{
			return ((ServerObteZo)m_wrapped).GetSupportedFonts();
		}

		public object[] GetSupportedPaperSizes()
		{
			// Each paper size is projected to an anonymous object carrying only Name, Height and
			// Width, so the serialized result has just these three fields per entry.
			return ((ServerObteZo)m_wrapped).GetSupportedPaperSizes().Select(paperSize => new { paperSize.Name, paperSize.Height, paperSize.Width }).ToArray();
		}

		/// <summary>
		/// This works like Append, but it replaces the document and then notifies the client side
		/// through the bridge.
		/// </summary>
		public Dictionary<string, object> Load(string docDataB64, int nStreamType, Dictionary<string, object> dictLoadSettings)
		{
			LoadSettings loadSettings = LoadSettingsHelper.DeserializeLoadSettings(dictLoadSettings);
			return LoadHelper(docDataB64, nStreamType, loadSettings);
		}

		private Dictionary<string, object> LoadHelper(string p_InputString, int p_nStreamType, LoadSettings p_LoadSettings)
		{
			var aStreamType = (StreamType)p_nStreamType;
			var aInput = Convert.FromBase64String(p_InputString);

			m_txWrapper.PrepareLoading();

			// A MergeBlockConversionException from either Load overload is caught here, so the
			// bridge steps and the settings serialization below still run afterwards.
			try
			{
				if (aStreamType.IsBinary())
				{
					((ServerObteZo)m_wrapped).Load(aInput, aStreamType, p_LoadSettings);
				}
				else
				{
					var aDocString = System.Text.Encoding.UTF8.GetString(aInput);
					((ServerObteZo)m_wrapped).Load(aDocString, aStreamType, p_LoadSettings);
				}
			}
			catch(MergeBlockConversionException)
			{

			}
			// These three bridge calls run after every load that does not throw some other
			// exception: extra options are switched off, ServerCommand.ServerEvent is sent with
			// the argument 1, and the text view location is sent.
			m_txWrapper.ExtraOptionsEnabled = false;
			m_txWrapper.SendCommand(ServerCommand.ServerEvent, 1);
			m_txWrapper.SendTextViewLocation();

			// As in AppendHelper, the settings object that was passed in is serialized after the
			// load and returned.
			return LoadSettingsHelper.SerializeLoadSettings(p_LoadSettings);
		}

		// Wrapper class methods
		public void Select(int start, int length)
		{
			((ServerObteZo)m_wrapped).Select(start, length);
		}

		public void SelectAll()
		{
			((ServerObteZo)m_wrapped).SelectAll();
		}

		public void SelectWord()
		{
			((ServerObteZo)m_wrapped).SelectWord();
		}

		// Wrapper class methods
		public void SetInputPositionByPage(int page, int line, int column)
		{
			// Each SetInputPosition* method builds a new InputPosition and assigns it to the
			// generator. Here it is built from page, line and column.
			var ip = new InputPosition(page, line, column);
			((ServerObteZo)m_wrapped).InputPosition = ip;
		}

		// Wrapper class methods
		public void SetInputPositionByTextPosition(int textPosition, int nTextFieldPosition)
		{
			// The int is cast to TextFieldPosition without validation before it is paired with the
			// character position.
			var ip = new InputPosition(textPosition, (TextFieldPosition)nTextFieldPosition);
			((ServerObteZo)m_wrapped).InputPosition = ip;
		}

		// Wrapper class methods
		public void SetInputPositionByLocation(Dictionary<string, object> dictLocation)
		{
			// The location dictionary is turned into a point by the ToPoint extension, and the
			// position is taken from that location.
			var ip = new InputPosition(dictLocation.ToPoint());
			((ServerObteZo)m_wrapped).InputPosition = ip;
		}

		// Wrapper class methods
		protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
		{
			((ServerObteZo)m_wrapped).Save(out doc, streamType, ss);
		}

		// Wrapper class methods
		protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
		{
			((ServerObteZo)m_wrapped).Save(out strDoc, streamType, ss);
		}

		/// <summary>
		/// This removes a deleted change from the shared ID registry, so the registry tracks only
		/// changes that still exist in the document.
		/// </summary>
		private void TextViewGeneratorAdapter_TrackedChangeDeleted(object sender, TrackedChangeEventArgs e)
		{
			TrackedChangeCollectionAdapter.TrackedChangesIDManager.Unregister(e.TrackedChange);
		}

		/// <summary>
		/// A newly created change gets a registered ID straight away, which
		/// TrackedChangeAdapter.GetHashCode needs for it.
		/// </summary>
		private void TextViewGeneratorAdapter_TrackedChangeCreated(object sender, TrackedChangeEventArgs e)
		{
			TrackedChangeCollectionAdapter.TrackedChangesIDManager.Register(e.TrackedChange);
		}

		private void TextViewGeneratorAdapter_TrackedChangeChanged(object sender, TrackedChangeEventArgs e)
		{
		}

		/// <summary>
		/// Each On* method raises its event with the new value, but only if at least one handler is
		/// attached.
		/// </summary>
		protected virtual void OnIsSpellCheckingEnabledChanged(bool value)
		{
			if (IsSpellCheckingEnabledChanged != null)
				IsSpellCheckingEnabledChanged(this,
					new GenericEventArgs<bool>(value));
		}

		protected virtual void OnIsLanguageDetectionEnabledChanged(bool value)
		{
			if (IsLanguageDetectionEnabledChanged != null)
				IsLanguageDetectionEnabledChanged(this,
					new GenericEventArgs<bool>(value));
		}

		protected virtual void OnIsHyphenationEnabledChanged(bool value)
		{
			if (IsHyphenationEnabledChanged != null)
				IsHyphenationEnabledChanged(this,
					new GenericEventArgs<bool>(value));
		}

		protected virtual void OnIsFormulaCalculationEnabledChanged(bool value)
		{
			if (IsFormulaCalculationEnabledChanged != null)
				IsFormulaCalculationEnabledChanged(this,
					new GenericEventArgs<bool>(value));
		}

		#endregion Methods
	}

	[System.Reflection.Obfuscation(Exclude = true)]
	internal class TextViewGeneratorColorsAdapter : ObteZoClassAdapter<TextViewGenerator.Colors>
	{
		/// <summary>
		/// This adapter wraps the generator's colours object and exposes each colour as an HTML
		/// string. The two form-field colours use null to mean transparent.
		/// </summary>
		public TextViewGeneratorColorsAdapter(TextViewGenerator.Colors colors)
			: base(colors)
		{
		}

		public string ActiveFormFieldColor
		{
			get
			{
				// The colours are compared through ToArgb because Color equality also compares
				// names. A colour with the same ARGB value as Transparent therefore also reads as
				// null.
				return m_wrapped.ActiveFormFieldColor.ToArgb() == Color.Transparent.ToArgb() ? null : HtmlColorTranslator.ToHtml(m_wrapped.ActiveFormFieldColor);
			}
			set
			{
				// A null value is stored as Color.Transparent, and any other string is parsed as
				// an HTML colour. This mirrors the getter, so writing back a null that was read
				// keeps the colour transparent.
				m_wrapped.ActiveFormFieldColor = value == null
					? Color.Transparent
					: HtmlColorTranslator.FromHtml(value);
			}
		}
		/// <summary>
		/// Unlike the two form-field colours, this one and the colours below have no
		/// null-to-transparent mapping and always go through HtmlColorTranslator.
		/// </summary>
		public string DarkShadowColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.DarkShadowColor); }
			set { m_wrapped.DarkShadowColor = HtmlColorTranslator.FromHtml(value); }
		}
		public string DesktopColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.DesktopColor); }
			set { m_wrapped.DesktopColor = HtmlColorTranslator.FromHtml(value); }
		}
		public string FormFieldColor
		{
			get
			{
				return m_wrapped.FormFieldColor.ToArgb() == Color.Transparent.ToArgb() ? null : HtmlColorTranslator.ToHtml(m_wrapped.FormFieldColor);
			}
			set
			{
				m_wrapped.FormFieldColor = value == null
						? Color.Transparent
						: HtmlColorTranslator.FromHtml(value);
			}
		}
		public string HeaderFooterLabelColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.HeaderFooterLabelColor); }
			set { m_wrapped.HeaderFooterLabelColor = HtmlColorTranslator.FromHtml(value); }
		}
		public string HeaderFooterLineColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.HeaderFooterLineColor); }
			set { m_wrapped.HeaderFooterLineColor = HtmlColorTranslator.FromHtml(value); }
		}
		public string LightShadowColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.LightShadowColor); }
			set { m_wrapped.LightShadowColor = HtmlColorTranslator.FromHtml(value); }
		}

		/// <summary>
		/// The Reset* methods hand the reset to the wrapped colours object, which decides what
		/// value each colour is reset to.
		/// </summary>
		public void ResetDarkShadowColor()
		{
			m_wrapped.ResetDarkShadowColor();
		}
		public void ResetDesktopColor()
		{
			m_wrapped.ResetDesktopColor();
		}
		public void ResetHeaderFooterLabelColor()
		{
			m_wrapped.ResetHeaderFooterLabelColor();
		}
		public void ResetHeaderFooterLineColor()
		{
			m_wrapped.ResetHeaderFooterLineColor();
		}
		public void ResetLightShadowColor()
		{
			m_wrapped.ResetLightShadowColor();
		}
	}
}
