// Engine stand-in: the notifications the kernel sends to the window of a Windows Forms control,
// and the queries it answers on that window. A notification is a WM_ENGINENOTIFY message whose lParam
// points to a NotificationData record; the code is in Header.Msg, the text part in Index and the
// object id (or a size) in Id. Values are the stand-in's own.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorvoZo.Internals
{
    internal enum WM
    {
        Changed = 0x0700,
        InputPositionChanged,
        InputParagraphChanged,
        HScroll,
        VScroll,
        Zoomed,
        CharFormatChanged,
        ParagraphFormatChanged,
        PageFormatChanged,
        InputFormattingStyleChanged,
        FormattingStyleListChanged,
        PageChanged,
        SectionChanged,
        Focus,
        SetFocus,
        HideCT,
        ShowCT,
        Activate,
        Update,
        DocumentLoaded,
        ContentsReset,
        HExpanded,
        VExpanded,
        HShrunk,
        VShrunk,
        ResizeWidth,
        ResizeHeight,
        WindowActivated,
        TextFieldMouseEnter = 0x0720,
        TextFieldClicked,
        TextFieldCreated,
        TextFieldDeleted,
        TextFieldDoubleClicked,
        TextFieldChanged,
        TextFieldEntered,
        TextFieldLeft,
        HypertextLinkClicked = 0x0730,
        DocumentLinkClicked,
        DocumentTargetCreated,
        DocumentTargetDeleted,
        HeaderFooterActivated = 0x0738,
        HeaderFooterDeactivated,
        FrameClicked = 0x0740,
        FrameDoubleClicked,
        FrameMoved,
        FrameRightClicked,
        FrameSized,
        FrameSelected,
        FrameDeselected,
        FrameLayoutChanged,
        FrameCreated,
        FrameDeleted,
        FrameActivated,
        FrameDeactivated,
        FrameAppearanceChanged,
        DrawingActivated,
        DrawingDeactivated,
        XMLNotWellFormed = 0x0760,
        XMLInvalid,
        TextContextMenuOpening = 0x0768,
        MiniToolbarOpening,
        TableCreated = 0x0770,
        TableDeleted,
        TableFormatChanged,
        TableOfContentsCreated,
        TableOfContentsDeleted,
        TableOfContentsEntered,
        TableOfContentsLeft,
        SubTextPartCreated = 0x0780,
        SubTextPartDeleted,
        SubTextPartEntered,
        SubTextPartLeft,
        SubTextPartClicked,
        SubTextPartDoubleClicked,
        EditableRegionCreated = 0x0790,
        EditableRegionDeleted,
        EditableRegionEntered,
        EditableRegionLeft,
        CannotTrackChange = 0x07A0,
        TrackedChangeCreated,
        TrackedChangeDeleted,
        TrackedChangeChanged,
        TrackedChangeStateChanged,
        CommentCreated = 0x07B0,
        CommentDeleted,
        CommentedTextEntered,
        CommentedTextLeft,
        CommentTextChanged,
        CommentStateChanged,
        FormFieldCheckChanged = 0x07C0,
        FormFieldDateChanged,
        FormFieldSelectionChanged,
        FormFieldTextChanged
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NotificationHeader
    {
        internal IntPtr HwndFrom;
        internal IntPtr IdFrom;
        internal int Msg;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NotificationData
    {
        internal NotificationHeader Header;
        internal int Index;
        internal int Id;
    }

    /// <summary>
    /// The kind of a frame, as the kernel answers it for a frame id.
    /// </summary>
    internal enum NativeFrameType
    {
        None = 0,
        Picture = 1,
        Text = 2,
        Chart = 3,
        Barcode = 4,
        Drawing = 5
    }
}
