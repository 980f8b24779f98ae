using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorvoZo
{
    /// <summary>
    /// The managed side of the text library as ObteZo.EngineCallbacks.cs names it: the licence interface, the
    /// event attributes, and the window messages the control passes to its helper windows (the
    /// spell check cursor, forms and dialogs). A message goes to the Windows Forms control that
    /// owns the window handle.
    /// </summary>
    internal static class LibManaged
    {
        internal const int WM_SETREDRAW = 0x000B;
        internal const int WM_USER_OBTEZO = 0x0804;

        /// <summary>
        /// The control's licence interface under its older name.
        /// </summary>
        internal interface ILibManaged : IObteZo
        {
        }

        internal sealed class LocalizedDescriptionAttribute : Internal.LocalizedDescriptionAttribute
        {
            internal LocalizedDescriptionAttribute(string key) : base(key)
            {
            }
        }

        internal sealed class LocalizedCategoryAttribute : Internal.LocalizedCategoryAttribute
        {
            internal LocalizedCategoryAttribute(string key) : base(key)
            {
            }
        }

        /// <summary>
        /// Window messages the control forwards from its child windows.
        /// </summary>
        internal enum WM
        {
            KEYDOWN = 0x0100,
            KEYUP = 0x0101,
            CHAR = 0x0102,
            SYSKEYDOWN = 0x0104,
            SYSCHAR = 0x0106,
            CONTEXTMENU = 0x007B,
            MOUSEMOVE = 0x0200,
            LBUTTONDOWN = 0x0201,
            LBUTTONUP = 0x0202,
            LBUTTONDBLCLK = 0x0203,
            RBUTTONDOWN = 0x0204,
            RBUTTONUP = 0x0205,
            RBUTTONDBLCLK = 0x0206,
            MBUTTONDOWN = 0x0207,
            MBUTTONUP = 0x0208,
            MBUTTONDBLCLK = 0x0209
        }

        /// <summary>
        /// Spell check notifications of the text library.
        /// </summary>
        internal enum WM_TX
        {
            SPX_SPELLWRONG = 0x0A00,
            SPX_SPELLMISTAKE,
            SPX_PARTIALWORDWRONG,
            SPX_PARTIALWORDMISTAKE,
            SPX_REPLACEWRONG,
            SPX_REPLACEMISTAKE,
            SPX_GRAMMATICALERROR,
            SPX_MISTAKE,
            SPX_OUTOFRANGE,
            SPX_FORMATCHANGE,
            SPX_READYCHECK,
            SPX_READYCHECKEND,
            SPX_UNKNOWN_MESSAGE
        }

        [Flags]
        internal enum SPELL_CHECK_FLAGS
        {
            SPELLCHECK_IGNORED = 1,
            SPELLCHECK_DUPLICATE = 2
        }

        [Flags]
        internal enum TX_SETWINDOWPOS
        {
            TX_NOSIZE = 0x0001,
            TX_NOMOVE = 0x0002,
            TX_NOZORDER = 0x0004,
            TX_NOACTIVATE = 0x0010,
            TX_HIDEWINDOW = 0x0080
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SPXNOTIFYEVENTSTRUCT
        {
            internal int dwMessage;
            internal IntPtr wParam;
            internal IntPtr lParam;
        }

        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;

            Message message = Message.Create(hWnd, msg, wParam, lParam);
            control.WindowTarget.OnMessage(ref message);
            return message.Result;
        }

        internal static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, int lParam)
        {
            return SendMessage(hWnd, msg, wParam, new IntPtr(lParam));
        }

        /// <summary>
        /// Sends the notification record; the receiver reads it from lParam.
        /// </summary>
        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref SPXNOTIFYEVENTSTRUCT notification)
        {
            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SPXNOTIFYEVENTSTRUCT)));
            try
            {
                Marshal.StructureToPtr(notification, data, false);
                return SendMessage(hWnd, msg, wParam, data);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        internal static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.Activate();
            return true;
        }

        /// <summary>
        /// Moves, sizes, shows or hides the control that owns the window handle.
        /// </summary>
        internal static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;

            if ((flags & (int)TX_SETWINDOWPOS.TX_NOMOVE) == 0)
                control.Location = new System.Drawing.Point(x, y);
            if ((flags & (int)TX_SETWINDOWPOS.TX_NOSIZE) == 0)
                control.Size = new System.Drawing.Size(cx, cy);
            if ((flags & (int)TX_SETWINDOWPOS.TX_HIDEWINDOW) != 0)
                control.Visible = false;
            return true;
        }

        /// <summary>
        /// The null-terminated UTF-16 string at the pointer.
        /// </summary>
        internal static string GetString(IntPtr text)
        {
            return text == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(text);
        }

        /// <summary>
        /// The 16-bit language id of a culture id.
        /// </summary>
        internal static ushort CultureIDToLCID(int cultureId)
        {
            return (ushort)(cultureId & 0xFFFF);
        }
    }

    /// <summary>
    /// The installed fonts the text library passes as one string, separated by semicolons.
    /// </summary>
    internal static class FontNameList
    {
        internal static string[] Split(string fontList)
        {
            return (fontList ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// Messages the control sends to a spell check cursor window.
    /// </summary>
    internal enum WM_TX_OBTEZO_MESSAGE
    {
        WM_TX_OBTEZO_LINKREFERENCE = 1
    }

    internal enum WM_GENERAL
    {
        WM_CLOSE = 0x0010
    }

    /// <summary>
    /// A window message a child window passes on to the control.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct TX_NOTIFY_STRUCT
    {
        internal int dwMessage;
        internal IntPtr wParam;
        internal IntPtr lParam;
    }

    /// <summary>
    /// View properties of the text library.
    /// </summary>
    internal enum VGPROP
    {
        VGP_DRAGTEXTCOLOR = 1157
    }
}
