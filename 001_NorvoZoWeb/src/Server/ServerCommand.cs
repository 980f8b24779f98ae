/*
 * Gives each server command a fixed integer code. Explicit assignments leave gaps, and every
 * member without one takes the previous code plus one. As a result, inserting or reordering a name
 * inside a run renumbers all later members up to the next explicit value, so the codes matter more
 * than the order of the names.
 */
using System.Reflection;

namespace NorvoZo.Web.Server;

[Obfuscation(Exclude = true)]
enum ServerCommand
{
    /// <summary>
    /// None is 0 and Image through NewFile take 1 to 6; codes 7 to 9 stay unused before Cut at 10.
    /// </summary>
    None,
    Image,
    GetResource,
    InitTxWrapper,
    Close,
    Undo,
    NewFile,
    Cut = 10,
    Copy,
    Paste,
    Redo,
    GetFileList,
    OpenFile,
    /// <summary>
    /// Code 16 is unused; GrowFont is 17, ShrinkFont 18 and SetLandscape 19.
    /// </summary>
    GrowFont = 17,
    ShrinkFont,
    SetLandscape,
    /// <summary>
    /// Codes 20 and 21 are skipped; IncreaseIndent and DecreaseIndent follow as 23 and 24.
    /// </summary>
    PrintToPDF = 22,
    IncreaseIndent,
    DecreaseIndent,
    /// <summary>
    /// Codes 25 to 31 are unused; this run ends with InsertBreak at 39.
    /// </summary>
    DocumentSizeChanged = 32,
    InputPositionChanged,
    WindowResized,
    HScroll,
    VScroll,
    ScrollDelta,
    InsertBlankPage,
    InsertBreak,
    /// <summary>
    /// Codes 40 to 43 are unused. The explicit 45 on Zoom equals the value it would get implicitly.
    /// </summary>
    TextViewLocation = 44,
    Zoom = 45,
    /// <summary>
    /// Codes 46 to 49 are unused; the run from 50 ends with DialogResult at 66.
    /// </summary>
    TCPServerMessage = 50,
    ConsoleLog,
    ImageLoaded,
    ClientPaste,
    GetDocumentTargets,
    InsertItem,
    GetItem,
    DeleteItem,
    EnableSpellChecking,
    EnableHyphenation,
    InsertDocumentFile,
    GetDialogResources,
    SetAppMode,
    MailMergePrevNav,
    FinishAndMerge,
    ShowDialog,
    DialogResult,
    /// <summary>
    /// Codes 67 and 68 are skipped; SelectMasterTable is 70, and 71 stays unused.
    /// </summary>
    WaitDialog = 69,
    SelectMasterTable,
    HighlightMergeFields = 72,
    /// <summary>
    /// Codes 73 to 75 are unused; the run continues through Scroll at 81.
    /// </summary>
    CursorChanged = 76,
    ComponentEvent,
    CaretStateChanged,
    CloseDialog,
    ImageRegions,
    Scroll,
    /// <summary>
    /// The explicit 82 equals the implicit value and 83 is unused; EditMergeBlocks at 84 starts a
    /// run that ends with TimeOut at 97.
    /// </summary>
    EditDataRelations = 82,
    EditMergeBlocks = 84,
    GoToItem,
    DisplayVisualElement,
    TableCommand,
    ContextMenuData,
    ContextMenuItemClicked,
    DrawShape,
    FieldPropertiesDialog,
    SetItemProperty,
    HypertextLinkClicked,
    SaveDocumentFile,
    Ping,
    Pong,
    TimeOut,
    /// <summary>
    /// After StringResources, codes 99 to 101 are unused.
    /// </summary>
    StringResources = 98,
    ServerEvent = 102,
    SetConnectionID,
    SaveDocumentAs,
    /// <summary>
    /// LoadText is 107 and Save 108, before ComponentActivationState.
    /// </summary>
    EnableLangDetect = 105,
    ItemActivationStateChangedEvent,
    LoadText,
    Save,
    ComponentActivationState = 109,
    /// <summary>
    /// Code 110 is unused; EditMode at 111 starts a run that ends with ServerConsoleWriteLine at
    /// 127.
    /// </summary>
    EditMode = 111,
    Selection,
    BackColor,
    StatusBarColor,
    RequestControlResources,
    ControlResources,
    SpellCheckDialogCommand,
    HTMLDialogState,
    OpenDirectory,
    DocumentDirtyChanged,
    DocumentSaved,
    EnableSaveDocumentQuestion,
    ContextMenusEnabled,
    SetTextFieldsEditable,
    TextPart,
    IsTouchDevice,
    ServerConsoleWriteLine,
    /// <summary>
    /// Code 128 is unused. This run goes from 129 to ObteZoChanged at 153.
    /// </summary>
    ImageResources = 129,
    CreateObteZo,
    SetCultures,
    SelectAll,
    TXSettings,
    SetFormattingPrinter,
    ResetContents,
    HighlightMergeBlocks,
    ClientSelection,
    EnableLoadWaitDialog,
    ClientTextPart,
    TrialString,
    ClipboardMode,
    ObteZoLoaded,
    SubTextPartEvent,
    GetFileDirectory,
    SetFileDirectory,
    ClientSetFormattingPrinter,
    ClientGetFormattingPrinter,
    ClientGetInstalledPrinters,
    ObteZoChanged,
    /// <summary>
    /// Counting from ImageResources at 129 ends with ObteZoChanged at 149, so codes 150 to 153 are
    /// unused and DrawingControlInfo resumes at 154.
    /// </summary>
    DrawingControlInfo = 154,
    /// <summary>
    /// Codes 155 and 156 are unused; this run reaches RibbonButtonEvent at 165.
    /// </summary>
    ClientTextField = 157,
    ClientSubTextPart,
    SpellCheck,
    FrameEvent,
    SetTxProperty,
    TransferCSharpType,
    RibbonMenuEvent,
    RibbonTabs,
    RibbonButtonEvent,
    /// <summary>
    /// Code 166 is unused; RibbonButtonState is 168, and the run ends with TXPropertyChanged at
    /// 185.
    /// </summary>
    RibbonControlState = 167,
    RibbonButtonState,
    RibbonMenuItemState,
    RibbonTextBoxEvent,
    RibbonTextBoxState,
    RibbonCheckBoxState,
    ShowFieldDialog,
    UpdateField,
    FrameInfo,
    ThesaurusDialogCommand,
    AppendDocumentFile,
    PermissionsAddUserDialogCommand,
    ListBoxEvent,
    ListItemState,
    ListBoxState,
    SetDocumentPermissions,
    SetRibbonTabProperty,
    SetUserNames,
    TXPropertyChanged,
    /// <summary>
    /// Codes 186, 187 and 189 are unused around this value.
    /// </summary>
    NorvoZoResources = 188,
    InputControlEvent = 190,
    FadeInViewers,
    RibbonTabChanged,
    TrackChangesEnabledState,
    ShowSideBar,
    FadeInRibbon,
    /// <summary>
    /// Code 196 is unused; this run ends with FinalizeRibbon at 210.
    /// </summary>
    RequestRibbonTabs = 197,
    RibbonTabsLoaded,
    AccessObteZoMember,
    OverlayControlCommand,
    EnableSaveMenuItem,
    RibbonComboBoxCommand,
    ClientConnectionLost,
    ReconnectionSuccessful,
    AbortReconnect,
    GetImages,
    VersionInfo,
    ClientInformation,
    RibbonTabTransferCompleted,
    FinalizeRibbon,
    /// <summary>
    /// Code 211 is unused; RibbonTab at 212 starts a run that ends with ImageDataReceived at 225.
    /// </summary>
    RibbonTab = 212,
    GetImagesAsync,
    LicenseError,
    ParagraphStructureLevelEntryEvent,
    ParagraphStructureLevelEntryState,
    SideBarToggleButtonState,
    SideBarToggleButtonEvent,
    SidebarClosed,
    SideBarState,
    FieldNavigatorEvent,
    CommentsViewerRefresh,
    CommentsCount,
    CommentsSidebarEvent,
    ImageDataReceived,
    /// <summary>
    /// Codes 226 to 229 are unused; this run ends with RibbonLabelState at 238.
    /// </summary>
    GenerateRibbonTabsAsync = 230,
    RibbonTabsGenerated,
    GetRibbonTabs,
    RibbonTabCreated,
    StatusBarState,
    StatusBarEvent,
    IsTxCore,
    WebSocketHandlerState,
    RibbonLabelState,
    /// <summary>
    /// From here on, every member has an explicit, sparse code. Each show and hide pair for ruler
    /// and status bars differs by one.
    /// </summary>
    RibbonControlEvent = 300,
    RibbonComboBoxState = 350,
    RibbonCheckBoxEvent = 360,
    TrackChangesViewerInitiate = 500,
    TrackedChangesViewerRefresh = 502,
    TrackChangesViewerDispose = 510,
    TrackedChangesCount = 515,
    ShowHorizontalRulerBar = 600,
    HideHorizontalRulerBar = 601,
    ShowVerticalRulerBar = 700,
    HideVerticalRulerBar = 701,
    ShowStatusBar = 800,
    HideStatusBar = 801,
    ObteZoEvent = 850,
    InputFormatEvent = 851,
    SelectionHTMLContent = 999
}
