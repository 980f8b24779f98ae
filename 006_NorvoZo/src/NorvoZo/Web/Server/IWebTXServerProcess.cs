namespace NorvoZo.Web.Server {
    #region Internal Enums
    /// <summary>
    /// Specifies the application mode of TX ObteZo / TX Rich Text Editor
    /// </summary>
    internal enum ApplicationMode {
        /// <summary>
        /// Normal Mode
        /// </summary>
        Normal = 0,
        /// <summary>
        /// MailMerge Preview Mode
        /// </summary>
        MailMergePreview = 1,
        /// <summary>
        /// Editing: the normal mode.
        /// </summary>
        Edit = Normal,
    }

    /// <summary>
    /// Specifies the clipboard format of a request command.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ClipboardFormatButton {
        /// <summary>
        /// The plain paste button: pastes in the default format.
        /// </summary>
        Paste = 0,
        /// <summary>
        /// Copy content to or paste from the clipboard formatted.
        /// </summary>
        FormattedText = 1,
        /// <summary>
        /// Copy content to or paste from the clipboard unformatted.
        /// </summary>
        UnformattedText = 2,
        /// <summary>
        /// Copy or paste an image in the ObteZo to or from the clipboard.
        /// </summary>
        Image = 3,
        /// <summary>
        /// These values continue directly after Image (3) with no gaps, up to Drawing at 7. They
        /// are independent of ItemType, where Chart is 8 rather than 5, so a value of one
        /// enumeration must not be cast to the other.
        /// </summary>
        TextFrame = 4,
        Chart = 5,
        Barcode = 6,
        Drawing = 7
    }

    /// <summary>
    /// TX Ribbon Types
    /// </summary>
    internal enum ComponentType {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// ObteZo
        /// </summary>
        TextView = 0,
        /// <summary>
        /// Horizontal Ruler
        /// </summary>
        HorRuler = 1,
        /// <summary>
        /// Vertical Ruler
        /// </summary>
        VertRuler = 2,
        /// <summary>
        /// Statusbar
        /// </summary>
        StatusBar = 3,
        /// <summary>
        /// TxDialog
        /// </summary>
        TxDialog = 4,
        /// <summary>
        /// TrackChangesView
        /// </summary>
        TrackChangesView = 5,
        ObteZo = TextView
    }

    /// <summary>
    /// No member has the value 0, so default(DataBaseType), and with it any unset field, matches
    /// neither XML nor JSON. Enum.IsDefined returns false for such a value.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum DataBaseType {
        XML = 1,
        JSON = 2
    }

    /// <summary>
    /// Specifies whether the dialog is a TX ObteZo ActiveX Dialog or HTML Dialog.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum DialogCategory {
        /// <summary>
        /// TXDialog is 0, so an unset DialogCategory reads as TXDialog, not HTMLDialog.
        /// </summary>
        TXDialog = 0,
        HTMLDialog = 1
    }

    /// <summary>
    /// Document permission properties
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum DocumentPermissionsProperty {
        /// <summary>
        /// Allow copy
        /// </summary>
        AllowCopy = 1,
        /// <summary>
        /// Allow formatting
        /// </summary>
        AllowFormatting = 2,
        /// <summary>
        /// Allow formatting styles
        /// </summary>
        AllowFormattingStyles = 3,
        /// <summary>
        /// Allow printing
        /// </summary>
        AllowPrinting = 4,
        /// <summary>
        /// Allow editing interactive form fields
        /// </summary>
        AllowEditingFormFields = 5,
        /// <summary>
        /// ReadOnly flag
        /// </summary>
        ReadOnly = 6
    }

    /// <summary>
    /// MergeField (0) to DateField (3) sit one below the matching dialogs in HTMLDialogType (1 to
    /// 4). NextIfField, however, is 5 in both, so no fixed offset converts a field type into its
    /// dialog type. MergeField is also the value of an unset FieldType.
    /// </summary>
    internal enum FieldType {
        MergeField = 0,
        IfField = 1,
        IncludeTextField = 2,
        DateField = 3,
        NextField = 4,
        NextIfField = 5
    }

    /// <summary>
    /// Starts at 1, so 0 is not a defined event. These are plain values, not flags: Moved | Sized
    /// would be 3, which is no member.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum FrameEventType {
        Moved = 1,
        Sized = 2
    }

    /// <summary>
    /// None (0) is the default. The numbers skip 13, 16, 23 and 30, so looping from None to the
    /// last member, or indexing an array by value, meets undefined entries. Some names also appear
    /// in TXDialogType with other numbers: FontDialog is 25 here and 1 there.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum HTMLDialogType {
        None = 0,
        MergeFieldDialog = 1,
        IfFieldDialog = 2,
        IncludeTextFieldDialog = 3,
        DateFieldDialog = 4,
        NextIfFieldDialog = 5,
        MaxPreviewRowsDialog = 6,
        InputBoxDialog = 7,
        EditMergeBlocksDialog = 8,
        InsertMergeBlockDialog = 9,
        /// <summary>
        /// WaitDialog is 10 here, while ServerCommand.WaitDialog is 69. The two enumerations are
        /// numbered independently.
        /// </summary>
        WaitDialog = 10,
        EditDataRelationsDialog = 11,
        CreateDataRelationDialog = 12,
        HyperlinkDialog = 14,
        OptionsDialog = 15,
        ChartDataRelDialog = 17,
        SaveDocumentAsDialog = 18,
        ClientPasteDialog = 19,
        SpellCheckDialog = 20,
        OpenFileDialog = 21,
        LoadDictionaryDialog = 22,
        SetChartDataRelationDialog = 24,
        FontDialog = 25,
        ThesaurusDialog = 26,
        LoadThesaurusDialog = 27,
        PermissionsAddUserDialog = 28,
        CannotTrackChangeDialog = 29,
        InsertDocumentFileDialog = 31,
        TxDialogFrame = 32,
        MessageBoxDialog = 33,
        FileSaveQuestionDialog = 34,
        ManageConditionalInstructionsDialog = 35,
        ConditionalInstructionDialog = 36,
        AdvancedInstructionSettingsDialog = 37,
        InsertBookmarkDialog = 38,
        DeleteBookmarksDialog = 39,
        MergeBlockFilterAndSortDialog = 40
    }

    /// <summary>
    /// Supported image formats
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ImageFormat {
        /// <summary>
        /// BMP
        /// </summary>
        Bmp = 1,
        /// <summary>
        /// EMF
        /// </summary>
        Emf = 2,
        /// <summary>
        /// GIF
        /// </summary>
        Gif = 3,
        /// <summary>
        /// JPEG
        /// </summary>
        Jpeg = 4,
        /// <summary>
        /// PNG
        /// </summary>
        Png = 5,
        /// <summary>
        /// TIFF
        /// </summary>
        Tiff = 6,
        /// <summary>
        /// WMF
        /// </summary>
        Wmf = 7
    }

    /// <summary>
    /// Values run from 0 to 47 without gaps and follow the alphabetical order of the names. Because
    /// every value is explicit, a member inserted in alphabetical order without its own value would
    /// take the previous value plus one and duplicate its neighbour. For example, a name between
    /// BoldChanged (1) and BottomAlignedChanged (2) would get 2. Giving a new member 48 leaves all
    /// existing values unchanged.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum InputFormatEvent {
        /// <summary>
        /// Being 0, this is also the value of an unset InputFormatEvent.
        /// </summary>
        AllFrameLinesChanged = 0,
        BoldChanged = 1,
        BottomAlignedChanged = 2,
        BottomDistanceChanged = 3,
        BottomFrameLineChanged = 4,
        BoxFrameChanged = 5,
        BulletCharacterChanged = 6,
        BulletedListChanged = 7,
        CenteredChanged = 8,
        FontFamilyChanged = 9,
        FontSizeChanged = 10,
        FrameFillColorChanged = 11,
        FrameLineColorChanged = 12,
        FrameLineWidthChanged = 13,
        HangingIndentChanged = 14,
        InnerHorizontalFrameLinesChanged = 15,
        InnerVerticalFrameLinesChanged = 16,
        ItalicChanged = 17,
        JustifiedChanged = 18,
        LeftAlignedChanged = 19,
        LeftFrameLineChanged = 20,
        LeftIndentChanged = 21,
        LeftToRightChanged = 22,
        LineSpacingChanged = 23,
        NumberedListChanged = 24,
        NumberedListFormatChanged = 25,
        NumberFormatChanged = 26,
        NumberTextTypeChanged = 27,
        RightAlignedChanged = 28,
        RightFrameLineChanged = 29,
        RightIndentChanged = 30,
        RightToLeftChanged = 31,
        StandardTextTypeChanged = 32,
        StrikeoutChanged = 33,
        StructuredListChanged = 34,
        StructuredListFormatChanged = 35,
        StyleNameChanged = 36,
        StyleNamesChanged = 37,
        SubscriptChanged = 38,
        SuperscriptChanged = 39,
        TextBackColorChanged = 40,
        TextColorChanged = 41,
        TopAlignedChanged = 42,
        TopDistanceChanged = 43,
        TopFrameLineChanged = 44,
        UnderlineChanged = 45,
        UnderlineStyleChanged = 46,
        VerticallyCenteredChanged = 47
    }

    /// <summary>
    /// The numbers skip 2 and 9, and HypertextLink (0) is the default. Chart is 8 here but 5 in
    /// ClipboardFormatButton, so the two enumerations are not interchangeable by cast.
    /// </summary>
    internal enum ItemType {
        HypertextLink = 0,
        DocumentLink = 1,
        DocumentTarget = 3,
        Link = 4,
        PageNumber = 5,
        FieldAdapter = 6,
        ApplicationField = 7,
        Chart = 8,
        Frame = 10,
        MergeBlock = 11,
        HeaderFooter = 12,
        ImagePlaceholder = 13,
        TextField = 14,
        Shape = 15,
        DrawingCanvas = 16,
        DrawingFrame = 17
    }

    /// <summary>
    /// Defining all MailmergeCommands
    /// </summary>
    internal enum MailMergeNavButton {
        /// <summary>
        /// First item
        /// </summary>
        First = 0,
        /// <summary>
        /// Previous item
        /// </summary>
        Previous = 1,
        /// <summary>
        /// Next item
        /// </summary>
        Next = 2,
        /// <summary>
        /// Last item
        /// </summary>
        Last = 3
    }

    /// <summary>
    /// All available commands
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum ServerCommand {
        /// <summary>
        /// No
        /// </summary>
        None = 0,
        /// <summary>
        /// Image update command from the client
        /// </summary>
        Image = 1,
        /// <summary>
        /// Get Resource request from client /res/*
        /// </summary>
        GetResource = 2,
        /// <summary>
        /// Initialize the ObteZo wrapper
        /// </summary>
        InitTxWrapper = 3,
        /// <summary>
        /// Close command
        /// </summary>
        Close = 4,
        /// <summary>
        /// Undo
        /// </summary>
        Undo = 5,
        /// <summary>
        /// New text file command
        /// </summary>
        NewFile = 6,
        /// <summary>
        /// Cut
        /// </summary>
        Cut = 10,
        /// <summary>
        /// Copy
        /// </summary>
        Copy = 11,
        /// <summary>
        /// Paste
        /// </summary>
        Paste = 12,
        /// <summary>
        /// Redo
        /// </summary>
        Redo = 13,
        /// <summary>
        /// GetFileList
        /// </summary>
        GetFileList = 14,
        /// <summary>
        /// OpenFile
        /// </summary>
        OpenFile = 15,
        /// <summary>
        /// Grow font
        /// </summary>
        GrowFont = 17,
        /// <summary>
        /// Shrink font
        /// </summary>
        ShrinkFont = 18,
        /// <summary>
        /// Set Orientation to landscape
        /// </summary>
        SetLandscape = 19,
        /// <summary>
        /// Print dialog
        /// </summary>
        PrintToPDF = 22,
        /// <summary>
        /// Increase paragraph indent
        /// </summary>
        IncreaseIndent = 23,
        /// <summary>
        /// Decrease paragraph indent
        /// </summary>
        DecreaseIndent = 24,
        /// <summary>
        /// Document size changed
        /// </summary>
        DocumentSizeChanged = 32,
        /// <summary>
        /// Input position changed
        /// </summary>
        InputPositionChanged = 33,
        /// <summary>
        /// Window resized
        /// </summary>
        WindowResized = 34,
        /// <summary>
        /// The HScroll state
        /// </summary>
        HScroll = 35,
        /// <summary>
        /// The VScroll state
        /// </summary>
        VScroll = 36,
        /// <summary>
        /// ScrollDelta sits between VScroll (36) and InsertBlankPage (38). The numbers up to this
        /// point also skip 7 to 9, 16, 20, 21 and 25 to 31.
        /// </summary>
        ScrollDelta = 37,
        /// <summary>
        /// Insert blank Page
        /// </summary>
        InsertBlankPage = 38,
        /// <summary>
        /// Insert formatted break
        /// </summary>
        InsertBreak = 39,
        /// <summary>
        /// Text view location
        /// </summary>
        TextViewLocation = 44,
        /// <summary>
        /// Zoom factor Command
        /// </summary>
        Zoom = 45,
        /// <summary>
        /// Receive message over TCP server
        /// </summary>
        TCPServerMessage = 50,

        /// <summary>
        /// Every value in this enumeration is explicit and the numbering has gaps, for example 67,
        /// 68 and 71 are unused. A new member needs a number checked against the whole list. C#
        /// accepts duplicate enum values without a warning, and two names that share a number
        /// cannot be told apart after a cast or in ToString.
        /// </summary>
        ConsoleLog = 51,
        ImageLoaded = 52,
        ClientPaste = 53,
        GetDocumentTargets = 54,

        InsertItem = 55,
        GetItem = 56,
        DeleteItem = 57,

        EnableSpellChecking = 58,
        EnableHyphenation = 59,
        InsertDocumentFile = 60,
        GetDialogResources = 61,
        SetAppMode = 62,

        MailMergePrevNav = 63,
        FinishAndMerge = 64,

        ShowDialog = 65,
        DialogResult = 66,

        WaitDialog = 69,
        SelectMasterTable = 70,
        HighlightMergeFields = 72,

        CursorChanged = 76,
        ComponentEvent = 77,
        CaretStateChanged = 78,

        CloseDialog = 79,
        ImageRegions = 80,

        Scroll = 81,

        EditDataRelations = 82,

        EditMergeBlocks = 84,
        GoToItem = 85,
        DisplayVisualElement = 86,
        /// <summary>
        /// This member has the same name as the TableCommand enumeration below. The command value
        /// (87) and the TableCommand members (0 to 7) are separate numberings.
        /// </summary>
        TableCommand = 87,
        ContextMenuData = 88,
        ContextMenuItemClicked = 89,
        DrawShape = 90,
        FieldPropertiesDialog = 91,
        SetItemProperty = 92,
        HypertextLinkClicked = 93,
        SaveDocumentFile = 94,
        Ping = 95,
        Pong = 96,

        TimeOut = 97,
        StringResources = 98,
        ServerEvent = 102,
        SetConnectionID = 103,
        SaveDocumentAs = 104,
        EnableLangDetect = 105,
        ItemActivationStateChangedEvent = 106,
        LoadText = 107,
        Save = 108,
        ComponentActivationState = 109,
        EditMode = 111,
        Selection = 112,
        BackColor = 113,
        StatusBarColor = 114,
        RequestControlResources = 115,
        ControlResources = 116,
        SpellCheckDialogCommand = 117,
        HTMLDialogState = 118,
        OpenDirectory = 119,
        DocumentDirtyChanged = 120,
        DocumentSaved = 121,
        EnableSaveDocumentQuestion = 122,
        ContextMenusEnabled = 123,
        SetTextFieldsEditable = 124,
        TextPart = 125,
        IsTouchDevice = 126,
        ServerConsoleWriteLine = 127,
        ImageResources = 129,
        CreateObteZo = 130,
        SetCultures = 131,
        SelectAll = 132,
        TXSettings = 133,
        SetFormattingPrinter = 134,
        ResetContents = 135,
        HighlightMergeBlocks = 136,
        ClientSelection = 137,
        EnableLoadWaitDialog = 138,
        ClientTextPart = 139,
        TrialString = 140,
        ClipboardMode = 141,
        ObteZoLoaded = 142,
        SubTextPartEvent = 143,
        GetFileDirectory = 144,
        SetFileDirectory = 145,
        ClientSetFormattingPrinter = 146,
        ClientGetFormattingPrinter = 147,
        ClientGetInstalledPrinters = 148,
        ObteZoChanged = 149,
        DrawingControlInfo = 154,
        ClientTextField = 157,
        ClientSubTextPart = 158,
        SpellCheck = 159,
        FrameEvent = 160,
        SetTxProperty = 161,
        TransferCSharpType = 162,
        RibbonMenuEvent = 163,
        RibbonTabs = 164,
        RibbonButtonEvent = 165,
        RibbonControlState = 167,
        RibbonButtonState = 168,
        RibbonMenuItemState = 169,
        RibbonTextBoxEvent = 170,
        RibbonTextBoxState = 171,
        RibbonCheckBoxState = 172,
        ShowFieldDialog = 173,
        UpdateField = 174,
        FrameInfo = 175,
        ThesaurusDialogCommand = 176,
        AppendDocumentFile = 177,
        PermissionsAddUserDialogCommand = 178,
        ListBoxEvent = 179,
        ListItemState = 180,
        ListBoxState = 181,
        SetDocumentPermissions = 182,
        SetRibbonTabProperty = 183,
        SetUserNames = 184,
        TXPropertyChanged = 185,
        NorvoZoResources = 188,
        InputControlEvent = 190,
        FadeInViewers = 191,
        RibbonTabChanged = 192,
        TrackChangesEnabledState = 193,
        ShowSideBar = 194,
        FadeInRibbon = 195,
        RequestRibbonTabs = 197,
        RibbonTabsLoaded = 198,
        AccessObteZoMember = 199,
        OverlayControlCommand = 200,
        EnableSaveMenuItem = 201,
        RibbonComboBoxCommand = 202,
        ClientConnectionLost = 203,
        ReconnectionSuccessful = 204,
        AbortReconnect = 205,
        GetImages = 206,
        VersionInfo = 207,
        ClientInformation = 208,
        RibbonTabTransferCompleted = 209,
        FinalizeRibbon = 210,
        RibbonTab = 212,
        GetImagesAsync = 213,
        LicenseError = 214,
        ParagraphStructureLevelEntryEvent = 215,
        ParagraphStructureLevelEntryState = 216,
        SideBarToggleButtonState = 217,
        SideBarToggleButtonEvent = 218,
        SidebarClosed = 219,
        SideBarState = 220,
        FieldNavigatorEvent = 221,
        CommentsViewerRefresh = 222,
        CommentsCount = 223,
        CommentsSidebarEvent = 224,
        ImageDataReceived = 225,
        GenerateRibbonTabsAsync = 230,
        RibbonTabsGenerated = 231,
        GetRibbonTabs = 232,
        RibbonTabCreated = 233,
        /// <summary>
        /// Ribbon control, combo box and check box events sit at 300, 350 and 360, far from the
        /// other ribbon commands in the 160s and 200s. Sorting by value does not group the commands
        /// by area.
        /// </summary>
        RibbonControlEvent = 300,
        RibbonComboBoxState = 350,
        RibbonCheckBoxEvent = 360,
        /// <summary>
        /// The track changes viewer commands use 500, 502, 510 and 515, with unused numbers in
        /// between.
        /// </summary>
        TrackChangesViewerInitiate = 500,
        TrackedChangesViewerRefresh = 502,
        TrackChangesViewerDispose = 510,
        TrackedChangesCount = 515,
        /// <summary>
        /// Show and hide commands pair up as an even number and the next odd one: 600/601, 700/701
        /// and 800/801.
        /// </summary>
        ShowHorizontalRulerBar = 600,
        HideHorizontalRulerBar = 601,
        ShowVerticalRulerBar = 700,
        HideVerticalRulerBar = 701,
        ShowStatusBar = 800,
        HideStatusBar = 801,
        ObteZoEvent = 850,
        InputFormatEvent = 851,
        /// <summary>
        /// This is the highest value. The enumeration has far fewer members than 999, so the
        /// largest value cannot serve as a member count or an array length.
        /// </summary>
        SelectionHTMLContent = 999,
        // The names the worker's queueing and sending use for the text, HTML and tile commands.
        GetText = Selection,
        GetHTML = SelectionHTMLContent,
        ImageTile = Scroll
    }

    /// <summary>
    /// Flags enumeration. All (7) equals TrackChanges | FieldNavigator | Comments (1 | 2 | 4). A
    /// new sidebar type needs the next power of two, 8, and All must then become 15, or it no
    /// longer covers every type. None is 0, so HasFlag(None) is true for any value.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [System.Flags]
    internal enum SideBarType {
        None = 0,
        TrackChanges = 1,
        FieldNavigator = 2,
        Comments = 4,
        All = 7
    }

    /// <summary>
    /// SubTextPart commands
    /// </summary>
    internal enum SubTextPartCommand {
        /// <summary>
        /// Starts at 1, leaving 0 undefined. Values 1 to 5 name the same actions as in
        /// TextFieldCommand (get all, set property, get item, add, remove), but 6 is ScrollTo here
        /// and ShowDialog there.
        /// </summary>
        GetAll = 1,
        SetProperty = 2,
        GetItem = 3,
        AddItem = 4,
        RemoveItem = 5,
        ScrollTo = 6
    }

    /// <summary>
    /// Properties for SubTextParts
    /// </summary>
    internal enum SubTextPartProperty {
        /// <summary>
        /// The name of the additional text. The name is a unique default identifier.
        /// </summary>
        Name = 1,
        /// <summary>
        /// The text position of the additional text in the current ObteZo.
        /// </summary>
        Start = 2,
        /// <summary>
        /// The text length of the additional text in the current ObteZo.
        /// </summary>
        Length = 3,
        /// <summary>
        /// Any custom identifier
        /// </summary>
        ID = 4,
        /// <summary>
        /// HighlightColor for user edit mode
        /// </summary>
        HighlightColor = 5,
        /// <summary>
        /// HighlightMode for user edit mode
        /// </summary>
        HighlightMode = 6
    }

    /// <summary>
    /// Unknown (0) is the default. The numbers skip 10 and 11 between TableFormatDialog (9) and
    /// TabDialog (12). FontDialog is 1 here and 25 in HTMLDialogType.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum TXDialogType {
        Unknown = 0,
        FontDialog = 1,
        ParagraphFormatDialog = 2,
        InsertTableDialog = 3,
        ChildDialog = 4,
        ListFormatDialog = 5,
        FormattingStylesDialog = 6,
        SectionFormatDialog = 7,
        LanguageDialog = 8,
        TableFormatDialog = 9,
        TabDialog = 12,
        ObjectAttributesDialog = 13,
        FindDialog = 14,
        ReplaceDialog = 15,
        ForeColorDialog = 16,
        TextBackColorDialog = 17,
        InsertSymbolDialog = 18,
        FrameFillColorDialog = 19,
        FrameLineColorDialog = 20,
        PageColorDialog = 21,
        TableOfContentsDialog = 22
    }

    /// <summary>
    /// Table commands
    /// </summary>
    internal enum TableCommand {
        /// <summary>
        /// Select table element
        /// </summary>
        SelectElement = 0,
        /// <summary>
        /// Delete table element
        /// </summary>
        DeleteElement = 1,
        /// <summary>
        /// Insert table element
        /// </summary>
        InsertElement = 2,
        /// <summary>
        /// Set Cell Alignment
        /// </summary>
        CellAlignment = 3,
        /// <summary>
        /// Merge Table Cells
        /// </summary>
        MergeCells = 4,
        /// <summary>
        /// Split Table cells
        /// </summary>
        SplitCells = 5,
        /// <summary>
        /// Split table
        /// </summary>
        SplitTable = 6,
        /// <summary>
        /// Creating a table
        /// </summary>
        Create = 7
    }

    /// <summary>
    /// Supported Table Structures
    /// </summary>
    internal enum TableElement {
        /// <summary>
        /// The element type is set to table cell
        /// </summary>
        Cell = 0,
        /// <summary>
        /// The element type is set to table column
        /// </summary>
        Column = 1,
        /// <summary>
        /// The element type is set to table row
        /// </summary>
        Row = 2,
        /// <summary>
        /// The element type is set to table
        /// </summary>
        WholeTable = 3
    }

    /// <summary>
    /// TextField commands
    /// </summary>
    internal enum TextFieldCommand {
        /// <summary>
        /// Get all textfields
        /// </summary>
        GetAll = 1,
        /// <summary>
        /// Set property
        /// </summary>
        SetProperty = 2,
        /// <summary>
        /// Get item
        /// </summary>
        GetItem = 3,
        /// <summary>
        /// Add item
        /// </summary>
        Add = 4,
        /// <summary>
        /// Remove item
        /// </summary>
        Remove = 5,
        /// <summary>
        /// Show textfield dialog
        /// </summary>
        ShowDialog = 6,
    }

    /// <summary>
    /// Properties for TextFields
    /// </summary>
    internal enum TextFieldProperty {
        /// <summary>
        /// The actual text of the <see cref="TextField" />.
        /// </summary>
        Text = 0,
        /// <summary>
        /// The parameters of the <see cref="TextField" />
        /// </summary>
        Parameters = 1,
        /// <summary>
        /// The name of the <see cref="TextField" />.
        /// </summary>
        Name = 2,
        /// <summary>
        /// The name of the type of the <see cref="TextField" />.
        /// </summary>
        TypeName = 3,
        /// <summary>
        /// Any custom identifier
        /// </summary>
        ID = 4,
        /// <summary>
        /// Determines if the <textfield> element is removable by user interaction. Default is true.
        /// </summary>
        Deleteable = 5,
        /// <summary>
        /// A value that determines whether the textfield be able to trick the input position to be
        /// inserted at the beginning or the end of the field. Default is true.
        /// </summary>
        DoubledInputPosition = 6,
        /// <summary>
        /// A value that determines whether the textfield be editable. Default is true.
        /// </summary>
        Editable = 7,
        /// <summary>
        /// A value that determines whether the textfield should be indicated when the input
        /// position is within the textfield. Default is true.
        /// </summary>
        ShowActivated = 8,
        /// <summary>
        /// A value that determines whether the textfield will check the user input for spelling
        /// issues while typing.
        /// </summary>
        IsSpellCheckingEnabled = 9
    }
    /// <summary>
    /// TextPart commands
    /// </summary>
    internal enum TextPartCommand {
        /// <summary>
        /// Get count
        /// </summary>
        GetCount = 0,
        /// <summary>
        /// Get text part
        /// </summary>
        GetTextPart = 1,
        /// <summary>
        /// Activate text part
        /// </summary>
        Activate = 2,
        /// <summary>
        /// Get all text parts
        /// </summary>
        GetAll = 3,
        /// <summary>
        /// Get item
        /// </summary>
        GetItem = 4,
        /// <summary>
        /// Access TX ObteZo member
        /// </summary>
        AccessObteZoMember = 5
    }

    /// <summary>
    /// TX ObteZo Visual Elements
    /// </summary>
    internal enum VisualElement {
        /// <summary>
        /// Invisible chars
        /// </summary>
        ControlChars = 0,
        /// <summary>
        /// Text frame marker lines
        /// </summary>
        TextFrameMarkerLines = 1,
        /// <summary>
        /// Bookmark markers
        /// </summary>
        BookmarkMarkers = 2,
        /// <summary>
        /// Table grid lines
        /// </summary>
        TableGridLines = 3,
        /// <summary>
        /// Drawing marker lines
        /// </summary>
        DrawingMarkerLines = 4,
        /// <summary>
        /// Frame Anchors
        /// </summary>
        FrameAnchors = 5
    }
    #endregion
}
