// Engine stand-in: the text control without a window, as the worker process uses it. It holds one
// document (an ObteZoCore): plain text in paragraphs with a selection, loaded and saved in the
// formats of the document core. Every text change can be undone and redone. While spell checking
// is on, the spell checker it is given marks the misspelled words of the main text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorvoZo
{
    public partial class ServerObteZo : IDisposable, IFormattedText
    {
        private readonly ObteZoCore m_core = new ObteZoCore();
        private readonly UndoList m_undo;
        private bool m_created;
        private EditMode m_editMode = EditMode.Edit;

        /// <summary>The text copied or cut last, shared by all controls of the process.</summary>
        private static string s_clipboard;

        public ServerObteZo()
        {
            m_undo = new UndoList(m_core);
            m_core.Changed += OnCoreChanged;
            m_core.SelectionChanged += OnCoreSelectionChanged;
            AttachReviewEvents();
            m_core.HeaderFooterActivationChanged += OnHeaderFooterActivationChanged;
        }

        internal ObteZoCore Core
        {
            get { return m_core; }
        }

        /// <summary>Raised after the text changes.</summary>
        public event EventHandler Changed;

        /// <summary>Raised after the input position (the selection) moves.</summary>
        public event EventHandler InputPositionChanged;

        /// <summary>Raised after a document is loaded.</summary>
        public event EventHandler DocumentLoaded;

        /// <summary>Raised after the contents are reset.</summary>
        public event EventHandler ContentsReset;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Makes the control ready for use.</summary>
        public void Create()
        {
            m_created = true;
        }

        public void Dispose()
        {
            m_core.Changed -= OnCoreChanged;
            m_core.SelectionChanged -= OnCoreSelectionChanged;
            m_created = false;
        }

        protected virtual void OnCoreChanged(object sender, EventArgs e)
        {
            if (!m_misspelledWordsOnly)
            {
                m_undo.TextChanged();
                MarkMisspelledWords();
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCoreSelectionChanged(object sender, EventArgs e)
        {
            m_undo.SelectionChanged();
            InputPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Text and selection

        /// <summary>The whole text; paragraphs end with a line break ("\r\n").</summary>
        public string Text
        {
            get { return m_core.Text.Replace("\n", "\r\n"); }
            set { m_core.Text = value; }
        }

        public void Select(int start, int length)
        {
            m_core.Select(start, length);
        }

        public void SelectAll()
        {
            m_core.Select(0, m_core.Text.Length);
        }

        /// <summary>Selects the word at the input position.</summary>
        public void SelectWord()
        {
            string text = m_core.Text;
            int start = Math.Min(m_core.SelStart, text.Length), end = start;
            while (start > 0 && char.IsLetterOrDigit(text[start - 1]))
                start--;
            while (end < text.Length && char.IsLetterOrDigit(text[end]))
                end++;
            m_core.Select(start, end - start);
        }

        /// <summary>Deletes the selected text.</summary>
        public void Clear()
        {
            if (CanEdit)
                m_core.ReplaceSelection(string.Empty);
        }

        /// <summary>Removes the whole contents.</summary>
        public void ResetContents()
        {
            m_core.Text = string.Empty;
            m_undo.Clear();
            ContentsReset?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Edit mode

        public EditMode EditMode
        {
            get { return m_editMode; }
            set
            {
                // UsePassword only asks for a password on a change of protection; the mode is kept without it
                value &= ~EditMode.UsePassword;
                if (m_editMode == value)
                    return;
                m_editMode = value;
                OnPropertyChanged("EditMode");
            }
        }

        /// <summary>Whether the text can be changed: only in the Edit mode (UsePassword may be added).</summary>
        public bool CanEdit
        {
            get { return (m_editMode & ~EditMode.UsePassword) == EditMode.Edit; }
        }

        #endregion

        #region Undo

        public bool AllowUndo
        {
            get { return m_undo.Enabled; }
            set { m_undo.Enabled = value; }
        }

        public bool CanUndo
        {
            get { return m_undo.CanUndo; }
        }

        public bool CanRedo
        {
            get { return m_undo.CanRedo; }
        }

        public string UndoActionName
        {
            get { return m_undo.UndoName; }
        }

        public string RedoActionName
        {
            get { return m_undo.RedoName; }
        }

        public void Undo()
        {
            m_undo.Undo();
        }

        public void Redo()
        {
            m_undo.Redo();
        }

        public void ClearUndo()
        {
            m_undo.Clear();
        }

        /// <summary>Makes all changes until EndUndoAction one step, undone at once.</summary>
        public void BeginUndoAction(string name)
        {
            m_undo.Begin(name);
        }

        public void EndUndoAction()
        {
            m_undo.End();
        }

        #endregion

        #region Clipboard

        public bool CanCopy
        {
            get { return m_core.SelLength > 0; }
        }

        public bool CanPaste
        {
            get { return CanEdit && !string.IsNullOrEmpty(s_clipboard); }
        }

        public void Copy()
        {
            if (m_core.SelLength > 0)
                s_clipboard = m_core.SelText;
        }

        public void Cut()
        {
            if (m_core.SelLength == 0 || !CanEdit)
                return;
            s_clipboard = m_core.SelText;
            m_core.ReplaceSelection(string.Empty);
        }

        public void Paste()
        {
            if (CanPaste)
                m_core.ReplaceSelection(s_clipboard);
        }

        #endregion

        #region Load and save

        /// <summary>Loads a document, replacing the contents.</summary>
        public void Load(string text, StringStreamType streamType)
        {
            Load(text, streamType, null);
        }

        public void Load(string text, StringStreamType streamType, LoadSettings settings)
        {
            m_core.Load(text, (StreamType)streamType, settings);
            OnDocumentLoaded();
        }

        public void Load(byte[] data, BinaryStreamType streamType)
        {
            Load(data, streamType, null);
        }

        public void Load(byte[] data, BinaryStreamType streamType, LoadSettings settings)
        {
            m_core.Load(data, (StreamType)streamType, settings);
            OnDocumentLoaded();
        }

        private void OnDocumentLoaded()
        {
            m_undo.Clear();
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Adds a document at the end of the contents.</summary>
        public void Append(byte[] data, BinaryStreamType streamType, AppendSettings settings)
        {
            Append(data, streamType, null, settings);
        }

        public void Append(string text, StringStreamType streamType, AppendSettings settings)
        {
            Append(text, streamType, null, settings);
        }

        public void Append(byte[] data, BinaryStreamType streamType, LoadSettings loadSettings, AppendSettings settings)
        {
            string text = ObteZoCore.ReadBytes(data, (StreamType)streamType, loadSettings);
            AppendText(text);
            m_core.ReadItems(data, (StreamType)streamType, m_core.Text.Length - text.Length);
        }

        public void Append(string text, StringStreamType streamType, LoadSettings loadSettings, AppendSettings settings)
        {
            AppendText(ObteZoCore.ReadString(text, (StreamType)streamType, loadSettings));
        }

        private void AppendText(string text)
        {
            int end = m_core.Text.Length;
            m_core.ReplaceRange(end, 0, (end > 0 ? "\n" : string.Empty) + text);
        }

        public void Save(out string text, StringStreamType streamType)
        {
            Save(out text, streamType, null);
        }

        public void Save(out string text, StringStreamType streamType, SaveSettings settings)
        {
            m_core.Save(out text, (StreamType)streamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType streamType)
        {
            Save(out data, streamType, null);
        }

        public void Save(out byte[] data, BinaryStreamType streamType, SaveSettings settings)
        {
            m_core.Save(out data, (StreamType)streamType, settings);
        }

        #endregion

        /// <summary>
        /// The undo steps of a document: each step is the text and selection before a change.
        /// </summary>
        private sealed class UndoList
        {
            private sealed class Step
            {
                internal string Text;
                internal int SelStart;
                internal int SelLength;
                internal string Name;
            }

            private readonly ObteZoCore m_core;
            private readonly Stack<Step> m_undo = new Stack<Step>();
            private readonly Stack<Step> m_redo = new Stack<Step>();
            private Step m_current;
            private bool m_restoring;
            private int m_groupDepth;
            private bool m_groupRecorded;
            private string m_groupName;

            internal UndoList(ObteZoCore core)
            {
                m_core = core;
                Enabled = true;
                m_current = Snapshot(null);
            }

            internal bool Enabled { get; set; }
            internal bool CanUndo => m_undo.Count > 0;
            internal bool CanRedo => m_redo.Count > 0;
            internal string UndoName => m_undo.Count > 0 ? m_undo.Peek().Name : string.Empty;
            internal string RedoName => m_redo.Count > 0 ? m_redo.Peek().Name : string.Empty;

            private Step Snapshot(string name)
            {
                return new Step { Text = m_core.Text, SelStart = m_core.SelStart, SelLength = m_core.SelLength, Name = name ?? string.Empty };
            }

            /// <summary>The text has changed: the state before it becomes an undo step.</summary>
            internal void TextChanged()
            {
                if (m_restoring)
                    return;
                if (Enabled && !(m_groupDepth > 0 && m_groupRecorded))
                {
                    m_current.Name = m_groupName ?? string.Empty;
                    m_undo.Push(m_current);
                    m_redo.Clear();
                    m_groupRecorded = m_groupDepth > 0;
                }
                m_current = Snapshot(null);
            }

            internal void SelectionChanged()
            {
                if (m_restoring)
                    return;
                m_current.SelStart = m_core.SelStart;
                m_current.SelLength = m_core.SelLength;
            }

            internal void Begin(string name)
            {
                if (m_groupDepth++ == 0)
                {
                    m_groupRecorded = false;
                    m_groupName = name;
                }
            }

            internal void End()
            {
                if (m_groupDepth > 0 && --m_groupDepth == 0)
                    m_groupName = null;
            }

            internal void Undo()
            {
                if (m_undo.Count > 0)
                    Restore(m_undo.Pop(), m_redo);
            }

            internal void Redo()
            {
                if (m_redo.Count > 0)
                    Restore(m_redo.Pop(), m_undo);
            }

            private void Restore(Step step, Stack<Step> other)
            {
                var now = Snapshot(step.Name);
                m_restoring = true;
                try
                {
                    m_core.Text = step.Text;
                    m_core.Select(step.SelStart, step.SelLength);
                }
                finally
                {
                    m_restoring = false;
                }
                other.Push(now);
                m_current = Snapshot(null);
            }

            internal void Clear()
            {
                m_undo.Clear();
                m_redo.Clear();
                m_current = Snapshot(null);
            }
        }
    }

    /// <summary>
    /// The document's objects, formats and settings, as the document core holds them, and the
    /// events of the control. The stand-in raises the change events of the text; the events of
    /// objects it does not track are never raised.
    /// </summary>
    public partial class ServerObteZo
    {
        private DocumentPermissions m_documentPermissions;
        private DocumentSettings m_documentSettings;
        private FontSettings m_fontSettings;
        private TextPartCollection m_textParts;

        public event DataVisualization.BarcodeEventHandler BarcodeCreated;
        public event DataVisualization.BarcodeEventHandler BarcodeDeleted;
        public event DataVisualization.BarcodeEventHandler BarcodeDeselected;
        public event DataVisualization.BarcodeEventHandler BarcodeSelected;
        public event CannotTrackChangeEventHandler CannotTrackChange;
        public event EventHandler CharFormatChanged;
        public event DataVisualization.ChartEventHandler ChartCreated;
        public event DataVisualization.ChartEventHandler ChartDeleted;
        public event DataVisualization.ChartEventHandler ChartDeselected;
        public event DataVisualization.ChartEventHandler ChartSelected;
        public event CommentEventHandler CommentChanged;
        public event CommentEventHandler CommentCreated;
        public event CommentEventHandler CommentDeleted;
        public event CommentEventHandler CommentStateChanged;
        public event CommentEventHandler CommentedTextEntered;
        public event CommentEventHandler CommentedTextLeft;
        public event DocumentLinkEventHandler DocumentLinkClicked;
        public event DataVisualization.DrawingEventHandler DrawingActivated;
        public event DataVisualization.DrawingEventHandler DrawingCreated;
        public event DataVisualization.DrawingEventHandler DrawingDeactivated;
        public event DataVisualization.DrawingEventHandler DrawingDeleted;
        public event DataVisualization.DrawingEventHandler DrawingDeselected;
        public event DataVisualization.DrawingEventHandler DrawingSelected;
        public event EditableRegionEventHandler EditableRegionCreated;
        public event EditableRegionEventHandler EditableRegionDeleted;
        public event EditableRegionEventHandler EditableRegionEntered;
        public event EditableRegionEventHandler EditableRegionLeft;
        public event FootnoteEventHandler FootnoteCreated;
        public event FootnoteEventHandler FootnoteDeleted;
        public event FootnoteEventHandler FootnoteReferenceMarkEntered;
        public event FootnoteEventHandler FootnoteReferenceMarkLeft;
        public event EventHandler FootnoteSectionActivated;
        public event EventHandler FootnoteSectionDeactivated;
        public event CheckFormFieldEventHandler FormFieldCheckChanged;
        public event DateFormFieldEventHandler FormFieldDateChanged;
        public event SelectionFormFieldEventHandler FormFieldSelectionChanged;
        public event FormFieldEventHandler FormFieldSettingsChanged;
        public event TextFormFieldEventHandler FormFieldTextChanged;
        public event EventHandler FormattingStyleChanged;
        public event EventHandler FormattingStyleListChanged;
        public event FrameEventHandler FrameDeselected;
        public event FrameEventHandler FrameMoved;
        public event FrameEventHandler FrameSelected;
        public event FrameEventHandler FrameSized;
        public event HeaderFooterEventHandler HeaderFooterActivated;
        public event HeaderFooterEventHandler HeaderFooterDeactivated;
        public event HypertextLinkEventHandler HypertextLinkClicked;
        public event HyphenateWordEventHandler HyphenateWord;
        public event ImageEventHandler ImageCreated;
        public event ImageEventHandler ImageDeleted;
        public event ImageEventHandler ImageDeselected;
        public event ImageEventHandler ImageSelected;
        public event EventHandler InputParagraphChanged;
        public event EventHandler MainTextActivated;
        public event EventHandler ParagraphFormatChanged;
        public event SignatureFieldEventHandler SignatureFieldCreated;
        public event SignatureFieldEventHandler SignatureFieldDeleted;
        public event SignatureFieldEventHandler SignatureFieldDeselected;
        public event SignatureFieldEventHandler SignatureFieldSelected;
        public event SpellCheckTextEventHandler SpellCheckText;
        public event SubTextPartEventHandler SubTextPartClicked;
        public event SubTextPartEventHandler SubTextPartCreated;
        public event SubTextPartEventHandler SubTextPartDeleted;
        public event SubTextPartEventHandler SubTextPartDoubleClicked;
        public event SubTextPartEventHandler SubTextPartEntered;
        public event SubTextPartEventHandler SubTextPartLeft;
        public event TableEventHandler TableCreated;
        public event TableEventHandler TableDeleted;
        public event TableOfContentsEventHandler TableOfContentsCreated;
        public event TableOfContentsEventHandler TableOfContentsDeleted;
        public event TableOfContentsEventHandler TableOfContentsEntered;
        public event TableOfContentsEventHandler TableOfContentsLeft;
        public event TextFieldEventHandler TextFieldClicked;
        public event TextFieldEventHandler TextFieldCreated;
        public event TextFieldEventHandler TextFieldDeleted;
        public event TextFieldEventHandler TextFieldEntered;
        public event TextFieldEventHandler TextFieldLeft;
        public event TextFrameEventHandler TextFrameActivated;
        public event TextFrameEventHandler TextFrameCreated;
        public event TextFrameEventHandler TextFrameDeactivated;
        public event TextFrameEventHandler TextFrameDeleted;
        public event TextFrameEventHandler TextFrameDeselected;
        public event TextFrameEventHandler TextFrameSelected;
        public event TrackedChangeEventHandler TrackedChangeChanged;
        public event TrackedChangeEventHandler TrackedChangeCreated;
        public event TrackedChangeEventHandler TrackedChangeDeleted;
        public event TrackedChangeEventHandler TrackedChangeStateChanged;

        public Selection Selection
        {
            get { return m_core.Selection; }
            set { m_core.Selection = value; }
        }

        public InputPosition InputPosition
        {
            get { return m_core.InputPosition; }
            set { m_core.InputPosition = value; }
        }

        public InputFormat InputFormat => m_core.InputFormat;
        public ParagraphFormat ParagraphFormat => Selection.ParagraphFormat;
        public ListFormat ListFormat => Selection.ListFormat;

        public ParagraphCollection Paragraphs => m_core.ParagraphCollection;
        public LineCollection Lines => m_core.Lines;
        public TextCharCollection TextChars => m_core.TextChars;
        public TableCollection Tables => m_core.Tables;
        public ImageCollection Images => m_core.Images;
        public FrameCollection Frames => m_core.Frames;
        public DataVisualization.BarcodeCollection Barcodes => m_core.Barcodes;
        public DataVisualization.ChartCollection Charts => m_core.Charts;
        public DataVisualization.DrawingCollection Drawings => m_core.Drawings;
        public TextFrameCollection TextFrames => m_core.TextFrames;
        public TextFieldCollection TextFields => m_core.TextFields;
        public ApplicationFieldCollection ApplicationFields => m_core.ApplicationFields;
        public FormFieldCollection FormFields => m_core.FormFields;
        public HypertextLinkCollection HypertextLinks => m_core.HypertextLinks;
        public DocumentLinkCollection DocumentLinks => m_core.DocumentLinks;
        public DocumentTargetCollection DocumentTargets => m_core.DocumentTargets;
        public SubTextPartCollection SubTextParts => m_core.SubTextParts;
        public CommentCollection Comments => m_core.Comments;
        public TrackedChangeCollection TrackedChanges => m_core.TrackedChanges;
        public EditableRegionCollection EditableRegions => m_core.EditableRegions;
        public TableOfContentsCollection TablesOfContents => m_core.TablesOfContents;
        public MisspelledWordCollection MisspelledWords => m_core.MisspelledWords;
        public FootnoteCollection Footnotes => m_core.Footnotes;
        public SectionCollection Sections => m_core.SectionCollection;
        public ParagraphStyleCollection ParagraphStyles => m_core.ParagraphStyles;
        public InlineStyleCollection InlineStyles => m_core.InlineStyles;
        public SignatureFieldCollection SignatureFields => new SignatureFieldCollection(m_core);

        /// <summary>The headers and footers of the section with the input position.</summary>
        public HeaderFooterCollection HeadersAndFooters => m_core.SectionAt(m_core.SelStart).HeadersAndFooters;

        /// <summary>The main text, the headers and footers and the text frames of the document.</summary>
        public TextPartCollection TextParts => m_textParts ?? (m_textParts = new TextPartCollection(m_core));

        public TextField[] GetTextFields(TextFieldType textFieldType) => m_core.GetTextFields(textFieldType);

        public int Find(string text, int start, FindOptions options) => m_core.Find(text, start, options);

        public PageCollection GetPages() => m_core.Pages;

        /// <summary>The number of pages.</summary>
        public int Pages => m_core.Pages.Count;

        /// <summary>Page margins in hundredths of an inch.</summary>
        public PageMargins PageMargins
        {
            get { return m_core.PageMargins; }
            set { m_core.PageMargins = value; m_core.OnChanged(); }
        }

        /// <summary>The page size in hundredths of an inch.</summary>
        public PageSize PageSize => new PageSize(m_core.PageSize.Width, m_core.PageSize.Height) { Changed = SetPageSize };

        public bool Landscape
        {
            get { return m_core.PageSize.Width > m_core.PageSize.Height; }
            set
            {
                if (value != Landscape)
                {
                    m_core.PageSize = new Size(m_core.PageSize.Height, m_core.PageSize.Width);
                    m_core.OnChanged();
                }
            }
        }

        public DocumentPermissions DocumentPermissions => m_documentPermissions ?? (m_documentPermissions = new DocumentPermissions());
        public DocumentSettings DocumentSettings => m_documentSettings ?? (m_documentSettings = new DocumentSettings());
        public FontSettings FontSettings => m_fontSettings ?? (m_fontSettings = new FontSettings());

        /// <summary>The font families the document can use.</summary>
        public string[] GetSupportedFonts()
        {
            return FontFamily.Families.Select(f => f.Name).ToArray();
        }

        /// <summary>The paper sizes of the formatting printer: the usual ones.</summary>
        public PaperSize[] GetSupportedPaperSizes()
        {
            return new[]
            {
                new PaperSize("Letter", 850, 1100), new PaperSize("Legal", 850, 1400),
                new PaperSize("A4", 827, 1169), new PaperSize("A5", 583, 827)
            };
        }

        /// <summary>The formats the clipboard holds: plain text after a copy.</summary>
        public ClipboardFormat[] GetClipboardFormats()
        {
            return string.IsNullOrEmpty(s_clipboard) ? new ClipboardFormat[0] : new[] { ClipboardFormat.Text, ClipboardFormat.TextFormat };
        }

        public void Paste(ClipboardFormat format)
        {
            Paste();
        }

        public VersionInfo GetVersionInfo() => new VersionInfo();

        public string FormattingPrinter { get; set; }
        public bool IsHyphenationEnabled { get; set; }
        public bool IsLanguageDetectionEnabled { get; set; }
        public bool IsFormulaCalculationEnabled { get; set; }
        public FormulaReferenceStyle FormulaReferenceStyle { get; set; }
        public bool IsFormFieldValidationEnabled { get; set; }
        public bool IsTrackChangesEnabled { get { return m_core.IsTrackChangesOn; } set { m_core.IsTrackChangesOn = value; } }
        public HighlightMode CommentHighlightMode { get; set; }
        public HighlightMode EditableRegionHighlightMode { get; set; }
        public PermanentControlChar PermanentControlChars { get; set; }
        public MeasuringUnit PageUnit { get; set; }
        public string[] UserNames { get; set; }

        public Color BackColor
        {
            get { return m_core.BackColor; }
            set { m_core.BackColor = value; m_core.OnChanged(); }
        }

        public Color ForeColor { get { return Selection.ForeColor; } set { Selection.ForeColor = value; } }
        public Color TextBackColor { get { return Selection.TextBackColor; } set { Selection.TextBackColor = value; } }
        public int Baseline { get { return Selection.Baseline; } set { Selection.Baseline = value; } }
        public FontUnderlineStyle FontUnderlineStyle { get { return Selection.Underline; } set { Selection.Underline = value; } }

        /// <summary>Formatting and printing follow the edit mode and the document permissions.</summary>
        public bool CanCharacterFormat => CanEdit && DocumentPermissions.AllowFormatting;
        public bool CanParagraphFormat => CanEdit && DocumentPermissions.AllowFormatting;
        public bool CanTableFormat => CanEdit && DocumentPermissions.AllowFormatting;
        public bool CanDocumentFormat => CanEdit && DocumentPermissions.AllowFormatting;
        public bool CanStyleFormat => CanEdit && DocumentPermissions.AllowFormattingStyles;
        public bool CanPrint => DocumentPermissions.AllowPrinting;
    }

    public partial class ServerObteZo
    {
        private object m_spellChecker;
        private bool m_isSpellCheckingEnabled, m_misspelledWordsOnly;

        /// <summary>
        /// The spell checker (the spell checker assembly's TXSpell) that finds the misspelled
        /// words of the main text while spell checking is on.
        /// </summary>
        public object SpellChecker
        {
            get { return m_spellChecker; }
            set { m_spellChecker = value; RemarkMisspelledWords(); }
        }

        public bool IsSpellCheckingEnabled
        {
            get { return m_isSpellCheckingEnabled; }
            set { m_isSpellCheckingEnabled = value; RemarkMisspelledWords(); }
        }

        /// <summary>
        /// Marks the misspelled words of the main text that the spell checker finds, none while
        /// spell checking is off. The checker is known by its CheckText(string): each word's
        /// 0-based start, length, whether it repeats the word before it, and its language. True
        /// when the marks changed.
        /// </summary>
        private bool MarkMisspelledWords()
        {
            List<MisspelledWord> words = new List<MisspelledWord>();
            MethodInfo check = m_spellChecker?.GetType().GetMethod("CheckText", new[] { typeof(string) });
            if (m_isSpellCheckingEnabled && check != null)
                foreach (Tuple<int, int, bool, CultureInfo> word in (Tuple<int, int, bool, CultureInfo>[])check.Invoke(m_spellChecker, new object[] { m_core.Text }))
                    words.Add(new MisspelledWord(word.Item1 + 1, word.Item2, MisspelledWordKind.Misspelled, word.Item4) { IsDuplicate = word.Item3 });
            return m_core.SetMisspelledWords(words);
        }

        /// <summary>
        /// Marks the words anew after the checker or its settings changed; new marks are drawn
        /// and reported as a change, though not as an undo step, as the text stays.
        /// </summary>
        private void RemarkMisspelledWords()
        {
            if (!MarkMisspelledWords())
                return;
            m_misspelledWordsOnly = true;
            try
            {
                m_core.OnChanged();
            }
            finally
            {
                m_misspelledWordsOnly = false;
            }
        }
    }
}
