/*
 * Bit flags that can be combined, running from CanCopy at 1 to SelectObjects at 16384; None is 0,
 * with no bit set.
 */
using System;

namespace NorvoZo.Web.Server;

[Flags]
enum UIStateFlag
{
    None = 0,
    CanCopy = 1,
    CanPaste = 2,
    CanUndo = 4,
    CanRedo = 8,
    ControlChars = 0x10, // 16
    Header = 0x20, // 32
    Footer = 0x40, // 64
    TableGridLines = 0x80, // 128
    DocumentTargetMarkers = 0x100, // 256
    DrawingMarkerLines = 0x200, // 512
    TextFrameMarkerLines = 0x400, // 1024
    ContextMenusEnabled = 0x800, // 2048
    TextFieldsEditable = 0x1000, // 4096
    FrameAnchors = 0x2000, // 8192
    SelectObjects = 0x4000, // 16384
    /// <summary>
    /// NoUpdate sets all sixteen low bits, so HasFlag reports true for every other flag on it.
    /// </summary>
    NoUpdate = 0xFFFF // 65535
}
