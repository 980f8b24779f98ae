// Engine stand-in: the kernel's notification codes and message structure the WPF control reads, and
// the obfuscated kernel helpers it names. Values are the stand-in's own.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NorvoZo
{
    /// <summary>
    /// Notifications the core sends to the control's window procedure.
    /// </summary>
    internal enum EventCode
    {
        TX_CHANGE = 0x0700, TX_INPUTPOSITIONCHANGED, TX_CHARFORMATCHANGED, TX_PARAFORMATCHANGED,
        TX_INPUTFORMATTINGSTYLECHANGED, TX_LISTCHANGED, TX_FORMATTINGSTYLECHANGED, TX_HORZSCROLLEVENT,
        TX_VERTSCROLLEVENT, TX_PAGEFORMATCHANGED, TX_PAGEIDCHANGED, TX_SECTIONIDCHANGED, TX_SETFOCUS,
        TX_SETFOCUSTOARROWHEAD, TX_KILLFOCUSFROMARROWHEAD, TX_DOHORZSCROLL, TX_DOVERTSCROLL,
        TX_TABLECURRENTCELLCHANGE, TX_MAINTEXTACTIVATED, TX_HEADERFOOTERCREATED, TX_HEADERFOOTERDELETED,
        TX_HEADERFOOTERACTIVATED, TX_HEADERFOOTERDEACTIVATED, TX_INPUTPARAFORMATCHANGED,
        TX_FOOTNOTESECTIONACTIVATED, TX_FOOTNOTESECTIONDEACTIVATED, TX_TEXTCHANGE, TX_TEXTRESET,
        TX_TEXTPARTSHANDLED, TX_HEXPANDED, TX_VEXPANDED, TX_VSHRUNK, TX_HSHRUNK, TX_REQUESTWIDTH,
        TX_REQUESTHEIGHT, TX_TEXTFIELDDELETED, TX_TEXTFIELDCLICKED, TX_TEXTFIELDCREATED,
        TX_TEXTFIELDDOUBLECLICKED, TX_TEXTFIELDCHANGED, TX_TEXTFIELDENTERED, TX_TEXTFIELDLEFT,
        TX_FORMFIELDSETTINGSCHANGED, TX_CHECKFORMFIELDSTATECHANGED, TX_DATEFORMFIELDSTATECHANGED,
        TX_SELECTIONFORMFIELDSTATECHANGED, TX_TEXTFORMFIELDSTATECHANGED, TX_HYPERTEXTLINKCLICKED,
        TX_DOCUMENTLINKCLICKED, TX_FRAMECLICKED, TX_FRAMEMOVED, TX_FRAMESIZED, TX_FRAMEDOUBLECLICKED,
        TX_FRAMEDELETED, TX_FRAMECREATED, TX_TEXTFRAMEACTIVATED, TX_TEXTFRAMEDEACTIVATED,
        TX_FRAMERIGHTCLICKED, TX_FRAMESELECTED, TX_FRAMEDESELECTED, TX_DRAWINGACTIVATED,
        TX_DRAWINGDEACTIVATED, TX_FRAMELAYOUTCHANGED, TX_TEXTFRAMEAPPEARANCECHANGED, TX_TABLECREATED,
        TX_TABLEDELETED, TX_TABLEFORMATCHANGED, TX_XMLNOTWELLFORMED, TX_XMLINVALID,
        TX_TEXTCONTEXTMENUOPENING, TX_MINITOOLBAROPENING, TX_MINITOOLBAR_CLICK, TX_SUBTEXTPARTCREATED,
        TX_SUBTEXTPARTDELETED, TX_SUBTEXTPARTENTERED, TX_SUBTEXTPARTLEFT, TX_SUBTEXTPARTCLICKED,
        TX_SUBTEXTPARTDOUBLECLICKED, TX_EDITABLERANGECREATED, TX_EDITABLERANGEDELETED,
        TX_EDITABLERANGEENTERED, TX_EDITABLERANGELEFT, TX_CANNOTTRACKCHANGE, TX_TRACKEDCHANGECHANGED,
        TX_TRACKEDCHANGECREATED, TX_TRACKEDCHANGEDELETED, TX_TRACKEDCHANGESTATECHANGED,
        TX_DOCUMENTTARGETCREATED, TX_DOCUMENTTARGETDELETED, TX_TABLEOFCONTENTSCREATED,
        TX_TABLEOFCONTENTSDELETED, TX_TABLEOFCONTENTSENTERED, TX_TABLEOFCONTENTSLEFT,
        TX_COMMENTCREATED, TX_COMMENTDELETED, TX_COMMENTEDTEXTENTERED, TX_COMMENTEDTEXTLEFT,
        TX_COMMENTTEXTCHANGED, TX_COMMENTSTATECHANGED, TX_FOOTNOTECREATED, TX_FOOTNOTEDELETED,
        TX_FOOTNOTEREFERENCEMARKENTERED, TX_FOOTNOTEREFERENCEMARKLEFT
    }

    /// <summary>
    /// One notification: the window message, its wParam (an object id or a value) and lParam (the
    /// text part).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct EventMessage
    {
        internal NotifyMessage Message;
        internal int WParam;
        internal int LParam;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NotifyMessage
    {
        internal IntPtr HWnd;
        internal int Msg;
    }
}

namespace ᜀ
{
    /// <summary>
    /// Kernel actions and attributes.
    /// </summary>
    internal enum SelectionAction
    {
        GetCursorRect = 1200,
        GetContextInformation = 1202,
        ContextMenuCommand = 1203,
        TX_OBTEZO_ATTR_SHOWPAGEBREAKS = 1204,
        TX_OBTEZO_FUNCTION_PRINTSETSTRUCT = 1205
    }

    /// <summary>
    /// Text encodings of the kernel's string streams.
    /// </summary>
    internal enum TextEncoding
    {
        Default = 0
    }

    /// <summary>
    /// Context information of a context menu or mini toolbar: the location flags, the point
    /// (client pixels), the kind of click (1: mouse) and a parameter (the misspelled word).
    /// </summary>
    internal struct ContextMenuData
    {
        internal int context;
        internal __nb6eea3cacf391cd8c663cef7.NativePoint point;
        internal int type;
        internal int param;
        internal __nb6eea3cacf391cd8c663cef7.NativePoint ᜂ;

        internal void Init()
        {
            this = new ContextMenuData();
        }

        internal void ᜀ()
        {
            Init();
        }

        internal int ᜆ
        {
            get { return type; }
        }
    }

    /// <summary>
    /// Window helpers of the kernel: client rectangles, cursor positions, parameter packing.
    /// </summary>
    internal class __nb6eea3cacf391cd8c663cef7
    {
        internal struct NativePoint
        {
            public int X;
            public int Y;

            public NativePoint(int x, int y)
            {
                X = x;
                Y = y;
            }

            internal int x { get { return X; } }
            internal int y { get { return Y; } }
            internal int ᜀ { get { return X; } }
            internal int ᜁ { get { return Y; } }
        }

        internal struct NativeRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public NativeRect(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public NativeRect(Rectangle r) : this(r.Left, r.Top, r.Right, r.Bottom)
            {
            }

            internal int Left { get { return left; } set { left = value; } }
            internal int Top { get { return top; } set { top = value; } }
            internal int Right { get { return right; } set { right = value; } }
            internal int Bottom { get { return bottom; } set { bottom = value; } }
            internal int ᜁ { get { return top; } }
            internal int ᜂ { get { return right; } }
            internal int ᜃ { get { return bottom; } }

            internal Rectangle ᜀ()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>
        /// The client rectangle of the text's window.
        /// </summary>
        internal static bool ᜀ(ᝡ text, ref NativeRect rect)
        {
            rect = new NativeRect(new Rectangle(0, 0, text.Core.PageWidthTwips / NorvoZo.ObteZoCore.TwipsPerPixel, text.Core.PageHeightTwips / NorvoZo.ObteZoCore.TwipsPerPixel));
            return true;
        }

        /// <summary>
        /// The mouse position in the text's client area: the stand-in has no mouse of its own and
        /// answers the input position.
        /// </summary>
        internal static bool ᜁ(ᝡ text, ref NativePoint point)
        {
            Rectangle r = text.Core.CharBounds(text.Core.SelStart);
            point = new NativePoint(r.Left / NorvoZo.ObteZoCore.TwipsPerPixel, (r.Bottom - text.Core.CharBounds(text.Core.ScrollPosition).Top) / NorvoZo.ObteZoCore.TwipsPerPixel);
            return true;
        }

        /// <summary>
        /// Packs two values into one parameter (low word, high word).
        /// </summary>
        internal static int ᜀ(int low, int high)
        {
            return (low & 0xFFFF) | (high << 16);
        }

        /// <summary>
        /// A color as the kernel's COLORREF value.
        /// </summary>
        internal static int ᜀ(Color color)
        {
            return ColorTranslator.ToWin32(color);
        }
    }
}
