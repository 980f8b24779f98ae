using System;

namespace NorvoZo
{
    /// <summary>
    /// The part of a document text belongs to. Body, BodyPart and BodyText name the main text.
    /// </summary>
    public enum TextPart
    {
        None = 0,
        MainText = 1,
        Body = MainText,
        BodyPart = MainText,
        BodyText = MainText,
        HeaderFooter = 2,
        MainTextFrame = 3,
        ShadowCursor = 4
    }

    public enum ViewMode
    {
        Normal = 0,
        PrintLayout = Normal,
        SimpleControl = 1,
        Draft = 2,
        DraftLayout = Draft,
        DraftView = Draft,
        FloatingText = 3,
        NormalOrdered = 4,
        Design = 5
    }

    public enum EditMode
    {
        Edit = 1,
        ReadAndSelect = 2,
        ReadOnly = 3,
        NoTextInput = 4,
        UsePassword = 2048
    }

    /// <summary>
    /// How a frame sits in the text; values combine.
    /// </summary>
    [Flags]
    public enum FrameInsertionMode
    {
        AsCharacter = 0x0001,
        DisplaceText = 0x0002,
        DisplaceCompleteLines = 0x0004,
        AboveTheText = 0x0008,
        BelowTheText = 0x0010,
        MoveWithText = 0x0020,
        FixedOnPage = 0x0040,
        KeepInsideMargins = 0x0080
    }

    /// <summary>
    /// How an image sits in the text; the values are those of FrameInsertionMode.
    /// </summary>
    [Flags]
    public enum ImageInsertionMode
    {
        AsCharacter = FrameInsertionMode.AsCharacter,
        DisplaceText = FrameInsertionMode.DisplaceText,
        DisplaceCompleteLines = FrameInsertionMode.DisplaceCompleteLines,
        AboveTheText = FrameInsertionMode.AboveTheText,
        BelowTheText = FrameInsertionMode.BelowTheText,
        MoveWithText = FrameInsertionMode.MoveWithText,
        FixedOnPage = FrameInsertionMode.FixedOnPage
    }

    /// <summary>
    /// How a text frame sits in the text; the values are those of FrameInsertionMode.
    /// </summary>
    [Flags]
    public enum TextFrameInsertionMode
    {
        AsCharacter = FrameInsertionMode.AsCharacter,
        DisplaceText = FrameInsertionMode.DisplaceText,
        DisplaceCompleteLines = FrameInsertionMode.DisplaceCompleteLines,
        AboveTheText = FrameInsertionMode.AboveTheText,
        BelowTheText = FrameInsertionMode.BelowTheText,
        MoveWithText = FrameInsertionMode.MoveWithText,
        FixedOnPage = FrameInsertionMode.FixedOnPage
    }

    public enum TextFrameType
    {
        TextFrame = 1,
        Image = 2,
        Chart = 3,
        Barcode = 4,
        Drawing = 5
    }

    /// <summary>
    /// The kind of a frame. The names ending in 2 are those of the frames that are not part of
    /// the text flow.
    /// </summary>
    public enum FrameKind
    {
        Other = 0,
        TextFrame = 1,
        Image = 2,
        Chart = 3,
        Barcode = 4,
        Drawing = 5,
        Signature = 6,
        SignatureField = Signature,
        Text2 = 0x11,
        Image2 = 0x12,
        Chart2 = 0x13,
        Barcode2 = 0x14,
        Drawing2 = 0x15
    }

    public enum ZOrder
    {
        BringToFront = 1,
        SendToBack = 2,
        BringForward = 3,
        SendBackward = 4
    }

    public enum FormFieldType
    {
        Unknown = 0,
        TextFormField = 1,
        Text = TextFormField,
        SelectionFormField = 2,
        Selection = SelectionFormField,
        CheckFormField = 3,
        DateFormField = 4
    }

    [Flags]
    public enum TextFieldType
    {
        TextField = 0x01,
        ApplicationField = 0x02,
        MailMergeField = 0x04,
        DateField = 0x08,
        IfField = 0x10,
        AnyFormField = 0x20,
        All = 0x3F
    }

    [Flags]
    public enum ApplicationFieldFormat
    {
        MSWord = 0x01,
        MSWordTXFormFields = 0x02,
        FieldShading = 0x04,
        FieldText = 0x08,
        EntireResult = 0x10
    }

    public enum AutoGenerationType
    {
        None = 0,
        BookmarkRef = 1
    }

    public enum HorizontalAlignment
    {
        Left = 0,
        Right = 1,
        Center = 2,
        Justify = 3,
        Stretch = 4
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3
    }

    public enum Direction
    {
        LeftToRight = 0,
        RightToLeft = 1
    }

    public enum FontUnderlineStyle
    {
        None = 0,
        Single = 1,
        Doubled = 2,
        Words = 3,
        Dotted = 4,
        Dashed = 5,
        DashDot = 6
    }

    public enum AutoBaseline
    {
        None = 0,
        Superscript = 1,
        Subscript = 2
    }

    public enum Capitals
    {
        Normal = 0,
        AllCapitals = 1,
        SmallCapitals = 2
    }

    public enum HighlightMode
    {
        Never = 0,
        None = Never,
        Normal = 1,
        Activated = 2,
        Always = 3,
        HighlightTextAndMarkers = 4,
        HighlightWithBorder = 5,
        TextPart = 6,
        SelectedTextPart = 7
    }

    /// <summary>
    /// The lines of a paragraph frame; values combine.
    /// </summary>
    [Flags]
    public enum Frame
    {
        NoFrame = 0,
        LeftLine = 0x01,
        RightLine = 0x02,
        TopLine = 0x04,
        BottomLine = 0x08,
        BoxFrame = 0x10,
        LineBetween = 0x20
    }

    public enum FrameStyle
    {
        Single = 1,
        SINGLE_LINE = Single,
        Double = 2,
        DOUBLE_LINE = Double
    }

    [Flags]
    public enum BorderSides
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        All = Left | Top | Right | Bottom
    }

    public enum TabType
    {
        LeftTab = 1,
        RightTab = 2,
        CenterTab = 3,
        DecimalTab = 4
    }

    public enum TabLeader
    {
        None = 0,
        Dots = 1,
        Dashes = 2,
        Line = 3
    }

    public enum ListType
    {
        None = 0,
        Bulleted = 1,
        Numbered = 2,
        Structured = 3
    }

    public enum NumberFormat
    {
        ArabicNumbers = 1,
        CapitalLetters = 2,
        Letters = 3,
        RomanNumbers = 4,
        SmallRomanNumbers = 5
    }

    public enum TableAddPosition
    {
        Before = 0,
        After = 1
    }

    public enum FormulaReferenceStyle
    {
        A1 = 0,
        R1C1 = 1
    }

    public enum SectionBreakKind
    {
        BeginAtNewPage = 1,
        BeginAtNewLine = 2
    }

    /// <summary>
    /// Header and footer kinds; the values are the kernel's header/footer flags.
    /// </summary>
    [Flags]
    public enum HeaderFooterType
    {
        Header = 0x0001,
        FirstPageHeader = 0x0002,
        Footer = 0x0004,
        FirstPageFooter = 0x0008
    }

    public enum ChangeKind
    {
        InsertedText = 1,
        DeletedText = 2
    }

    public enum CapitalizationSettings
    {
        Uppercase = 1,
        Lowercase = 2,
        SentenceCase = 3,
        CapitalizeEachWord = 4,
        TitleCase = 5,
        ToggleCase = 6
    }

    [Flags]
    public enum MisspelledWordKind
    {
        Misspelled = 1,
        NegativeWord = 2
    }

    /// <summary>
    /// Where a context menu opens; values combine (0x200: in a table).
    /// </summary>
    [Flags]
    public enum ContextMenuLocation
    {
        Text = 0x00001,
        TextSelection = 0x00002,
        SelectedFrame = 0x00004,
        Image = 0x00008,
        Drawing = 0x00010,
        HeaderFooter = 0x00020,
        Paragraph = 0x00040,
        SpellCheck = 0x00080,
        SingleText = 0x00100,
        Table = 0x00200,
        InTable = Table,
        Cell = 0x00400,
        Row = 0x00800,
        Column = 0x01000,
        TableGrid = 0x02000,
        RowResizing = 0x04000,
        VerticalColumnResizing = 0x08000,
        MergeFields = 0x10000,
        Layout = 0x20000,
        ObjectContextMenu = 0x40000
    }

    /// <summary>
    /// Control characters shown on the screen; values combine.
    /// </summary>
    [Flags]
    public enum PermanentControlChar
    {
        Space = 0x0001,
        Tab = 0x0002,
        ParagraphBreak = 0x0004,
        LineBreak = 0x0008,
        PageBreak = 0x0010,
        SectionBreak = 0x0020,
        ColumnBreak = 0x0040,
        HardSpace = 0x0080,
        OptionalHyphen = 0x0100,
        FrameAnchor = 0x0200,
        FrameContentStart = 0x0400,
        TextFieldBounds = 0x0800,
        AlwaysDisplayWhitepaceSymbols = 0x1000,
        All = 0x1FFF
    }

    [Flags]
    public enum FindOptions
    {
        None = 0,
        MatchCase = 1,
        WholeWord = 2,
        Reverse = 4,
        NoMessageBox = 8
    }

    /// <summary>
    /// Stream formats; the values are those of NorvoZo.Web.StreamType.
    /// </summary>
    [Flags]
    public enum StreamType
    {
        PlainAnsiText = 1,
        InternalFormat = 2,
        HTMLFormat = 4,
        RichTextFormat = 8,
        PlainText = 16,
        InternalUnicodeFormat = 32,
        MSWord = 64,
        XMLFormat = 128,
        CascadingStylesheet = 256,
        AdobePDF = 512,
        WordprocessingML = 1024,
        AdobePDFA = 2048,
        SpreadsheetML = 4096,
        All = 8191
    }

    [Flags]
    public enum StringStreamType
    {
        HTMLFormat = StreamType.HTMLFormat,
        RichTextFormat = StreamType.RichTextFormat,
        PlainText = StreamType.PlainText,
        XMLFormat = StreamType.XMLFormat,
        CascadingStylesheet = StreamType.CascadingStylesheet
    }

    [Flags]
    public enum BinaryStreamType
    {
        InternalFormat = StreamType.InternalFormat,
        InternalUnicodeFormat = StreamType.InternalUnicodeFormat,
        MSWord = StreamType.MSWord,
        AdobePDF = StreamType.AdobePDF,
        WordprocessingML = StreamType.WordprocessingML,
        AdobePDFA = StreamType.AdobePDFA,
        SpreadsheetML = StreamType.SpreadsheetML
    }

    public enum ControlChars
    {
        LineBreak = 1,
        PageBreak = 2,
        ColumnBreak = 3,
        SectionBreak = 4
    }

    public enum CssSaveMode
    {
        None = 0,
        Inline = 1,
        CreateFile = 2,
        OverwriteFile = 3
    }

    [Flags]
    public enum DocumentAccessPermissions
    {
        AllowNone = 0,
        AllowPrinting = 0x01,
        AllowHighLevelPrinting = 0x02,
        AllowChanges = 0x04,
        AllowContentCopying = 0x08,
        AllowAuthoring = 0x10,
        AllowFormFields = 0x20,
        AllowDocumentAssembly = 0x40,
        AllowContentAccessibility = 0x80,
        AllowAll = 0xFF
    }

    [Flags]
    public enum PDFImportSettings
    {
        GenerateLines = 0x01,
        GenerateParagraphs = 0x02,
        GenerateTextFrames = 0x04,
        LoadEmbeddedFiles = 0x08
    }

    public enum ImageSaveMode
    {
        SaveAsFileReference = 0,
        SaveAsData = 1,
        JPEG = 2,
        PNG = 3
    }

    [Flags]
    public enum OmittedContent
    {
        None = 0,
        EmbeddedObjects = 1,
        EncryptionSettings = 2
    }

    public enum ReportingMergeBlockFormat
    {
        NorvoZoLegacy = 0,
        SubTextParts = 1,
        KeepMergeBlocks = 2,
        DisplayShadingOnly = 3
    }
}
