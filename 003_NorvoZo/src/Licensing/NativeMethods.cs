/*
 * Declares Win32 entry points from user32, gdi32 and dwmapi, the structs and enums that give those
 * calls their argument layouts, and a few static helpers. The helpers pack and unpack 16-bit
 * words, convert between System.Drawing.Color and the 0x00BBGGRR integer layout, and choose the
 * 32-bit or 64-bit window-long entry point from IntPtr.Size. Frame sizing runs through
 * AdjustWindowRectForWindow, which reads the window's style and extended style through
 * GetWindowLongAuto and passes them to AdjustRectForDpi. A DPI of 0, which GetWindowDpi returns
 * when its call fails, selects the older AdjustWindowRectEx. The helpers are static and keep no
 * state between calls.
 */
namespace Licensing
{
    internal class NativeMethods
    {
        internal const int SetValue = 1;
        internal const int ClearValue = 0;

        /// <summary>
        /// The W entry point is named explicitly and both strings are marshalled as UTF-16;
        /// SetLastError lets the caller read the failure code through Marshal.GetLastWin32Error
        /// when the returned handle is 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        internal static extern nint CreateWindowEx(uint p0, string p1, string p2, uint p3, int p4, int p5, int p6, int p7, nint p8, nint p9, nint p10, nint p11);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool DestroyWindow(nint p0);

        /// <summary>
        /// Forwards a message to a window procedure given as a pointer, such as the previous
        /// procedure that SetWindowLongAuto returns when it replaces the WndProc slot; the other
        /// arguments are the target window, message, wParam and lParam.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "CallWindowProc", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint CallWindowProc(nint p0, nint p1, int p2, nint p3, nint p4);

        /// <summary>
        /// Gives client coordinates, so Left and Top come back as 0 and Right and Bottom hold the
        /// client width and height.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetClientRect", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool GetClientRect(nint p0, ref Rect p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        internal static extern bool SetWindowPos(nint p0, nint p1, int p2, int p3, int p4, int p5, uint p6);

        /// <summary>
        /// GetWindowLong and SetWindowLong carry 32-bit values; GetWindowLongAuto and
        /// SetWindowLongAuto choose between these and the Ptr forms below.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint GetWindowLong(nint p0, int p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint GetWindowLongPtr(nint p0, int p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SetWindowLong(nint p0, int p1, nint p2);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SetWindowLongPtr(nint p0, int p1, nint p2);

        /// <summary>
        /// Every SendMessage overload binds to the same user32 export; only the managed parameter
        /// types differ, and they decide how wParam and lParam are marshalled. With a ref struct
        /// argument the receiver gets an address, and changes it makes are visible to the caller
        /// after the call returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, ref MessageData p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, int p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, nint p2, int p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, int p2, ref Rect p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, nint p2, ref Rect p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, int p2, nint p3);

        /// <summary>
        /// The int array is passed as a pointer to its first element, so it has to be long enough
        /// for everything the message reads or writes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, int[] p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, uint p2, nint p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, uint p2, int p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, ref RefMessageData p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, SizedData[] p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, out SizedData p3);

        /// <summary>
        /// The message is typed as WindowMessage here, which marshals as its underlying int, so
        /// this overload sends the same numbers as the int overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, WindowMessage p1, int p2, ref Vertices p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SendMessage(nint p0, int p1, int p2, ref NotifyData p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, int p2, ref StructPayload p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, int p2, ref StructPayloadB p3);

        /// <summary>
        /// Both wParam and lParam are passed by reference here, so the receiver gets two pointers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SendMessage(nint p0, int p1, ref LinkedMessageData p2, ref StructPayload p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetFocus", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint SetFocus(nint p0);

        /// <summary>
        /// No CharSet is given, so the text is marshalled with the default ANSI setting; a p2 of -1
        /// tells DrawText to measure a null-terminated string instead of using a count.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DrawText")]
        internal static extern int DrawText(nint p0, string p1, int p2, ref Rect p3, uint p4);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint GetFocus();

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsChild", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool IsChild(nint p0, nint p1);

        /// <summary>
        /// Converts p1 in place from screen coordinates to p0's client coordinates; the BOOL result
        /// is declared as nint, so nonzero means success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ScreenToClient", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint ScreenToClient(nint p0, ref Point p1);

        /// <summary>
        /// Screen coordinates covering the whole window, nonclient frame included.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowRect", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool GetWindowRect(nint p0, ref Rect p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsZoomed", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool IsZoomed(nint p0);

        /// <summary>
        /// The StringBuilder needs a capacity of at least p2 characters; the return value is the
        /// number of characters copied, not counting the terminator.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int GetClassName(nint p0, System.Text.StringBuilder p1, int p2);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "LoadBitmap", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern nint LoadBitmap(nint p0, nint p1);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool DeleteObject(nint p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetBkMode", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int SetBkMode(nint p0, int p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow(nint p0, int p1);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetCapture")]
        internal static extern nint GetCapture();

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetCapture")]
        internal static extern nint SetCapture(nint p0);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        internal static extern bool ReleaseCapture();

        /// <summary>
        /// Unicode is explicit, so p2 counts UTF-16 characters including the terminating null; a
        /// buffer of GetWindowTextLength + 1 holds the whole text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]        
        internal static extern int GetWindowText(nint p0, System.Text.StringBuilder p1, int p2);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowTextLength")]
        internal static extern int GetWindowTextLength(nint p0);

        /// <summary>
        /// Grows a client rectangle in place to the window rectangle needed for the given style,
        /// menu flag and extended style; AdjustRectForDpi falls back to it when no DPI is
        /// available.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "AdjustWindowRectEx")]
        internal static extern bool AdjustWindowRectEx(ref Rect p0, uint p1, bool p2, uint p3);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "MessageBeep")]
        internal static extern bool MessageBeep(int p0);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        internal static extern int GetSystemMetrics(int p0);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DefWindowProc")]
        internal static extern nint DefWindowProc(nint p0, int p1, nint p2, nint p3);

        /// <summary>
        /// Returns the number of characters written into the StringBuilder, which needs room for at
        /// least p2 characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "RealGetWindowClassW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]        
        internal static extern uint RealGetWindowClassW(nint p0, System.Text.StringBuilder p1, uint p2);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool PostMessage(nint p0, int p1, int p2, int p3);

        /// <summary>
        /// Reports failure through the HRESULT return value, where 0 means success, and does not
        /// throw. Margins of -1 on every side extend the frame over the whole client area.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        internal static extern int DwmExtendFrameIntoClientArea(nint p0, ref FrameMargins p1);

        /// <summary>
        /// Returns true when the desktop window manager handled the message; p4 then holds the
        /// result the window procedure returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll", EntryPoint = "DwmDefWindowProc")]
        internal static extern bool DwmDefWindowProc(nint p0, int p1, nint p2, nint p3, ref nint p4);

        /// <summary>
        /// The HRESULT is returned and the composition state is written to p0 as a zero or nonzero
        /// BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        internal static extern int DwmIsCompositionEnabled(ref int p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateDIBSection")]
        internal static extern nint CreateDIBSection(nint p0, ref BitmapInfo p1, uint p2, nint p3, nint p4, uint p5);

        /// <summary>
        /// Called with a null buffer and size 0, it returns the number of bytes needed; a second
        /// call with a buffer of that size copies the metafile bits.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
        internal static extern uint GetEnhMetaFileBits(nint p0, uint p1, byte[] p2);

        [System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
        internal static extern bool DeleteEnhMetaFile(nint p0);

        /// <summary>
        /// Returns the object previously selected into the DC, which is put back before the DC or
        /// the new object is deleted.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        internal static extern nint SelectObject(nint p0, nint p1);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        internal static extern nint CreateCompatibleDC(nint p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        internal static extern bool DeleteDC(nint p0);

        /// <summary>
        /// Each DC obtained here is returned through ReleaseDC with the same window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetDCEx")]
        internal static extern nint GetDCEx(nint p0, nint p1, uint p2);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        internal static extern bool ReleaseDC(nint p0, nint p1);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        internal static extern bool BitBlt(nint p0, int p1, int p2, int p3, int p4, nint p5, int p6, int p7, uint p8);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FillRect")]
        internal static extern int FillRect(nint p0, [System.Runtime.InteropServices.In] ref Rect p1, nint p2);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetStockObject")]
        internal static extern nint GetStockObject(int p0);

        /// <summary>
        /// Takes a color in the 0x00BBGGRR layout that ColorToInt produces.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")]
        internal static extern nint CreateSolidBrush(int p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Rectangle")]
        internal static extern bool Rectangle(nint p0, int p1, int p2, int p3, int p4);

        /// <summary>
        /// p2 is the pen color, in the same 0x00BBGGRR layout as CreateSolidBrush.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreatePen")]
        internal static extern nint CreatePen(int p0, int p1, int p2);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "MoveToEx")]
        internal static extern bool MoveToEx(nint p0, int p1, int p2, nint p3);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "LineTo")]
        internal static extern bool LineTo(nint p0, int p1, int p2);

        /// <summary>
        /// Where user32 lacks this export, calling it throws EntryPointNotFoundException, which
        /// AdjustRectForDpi catches.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "AdjustWindowRectExForDpi")]
        internal static extern bool AdjustWindowRectExForDpi(ref Rect p0, uint p1, bool p2, uint p3, uint p4);

        /// <summary>
        /// GetWindowDpi wraps this call and turns any exception into 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
        internal static extern uint GetDpiForWindow(nint p0);

        /// <summary>
        /// p0 selects the setting, p1 and p3 are its extra arguments, and p4 is the DPI the
        /// returned metrics are scaled for.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SystemParametersInfoForDpi", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool SystemParametersInfoForDpi(int p0, int p1, ref NonClientMetrics p2, int p3, uint p4);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMetricsForDpi")]
        internal static extern int GetSystemMetricsForDpi(int p0, uint p1);

        /// <summary>
        /// Color.FromArgb takes alpha, red, green, blue, so passing B in the red position and R in
        /// the blue one yields 0x00BBGGRR; pure red (255, 0, 0) becomes 0x000000FF, which is 255.
        /// </summary>
        internal static int ColorToInt(System.Drawing.Color e) => System.Drawing.Color.FromArgb(0, e.B, e.G, e.R).ToArgb();
        /// <summary>
        /// A null color maps to int.MinValue (0x80000000). The non-null overload always leaves the
        /// top byte 0, so this value cannot collide with a real color.
        /// </summary>
        internal static int ColorToInt(System.Drawing.Color? e) => e is null ? int.MinValue : ColorToInt((System.Drawing.Color)e);
        /// <summary>
        /// Reverses ColorToInt: the low byte becomes red, the next byte green and the third blue,
        /// so 255 gives pure red again, now with alpha 255.
        /// </summary>
        internal static System.Drawing.Color IntToColor(int e) => System.Drawing.Color.FromArgb(e & 0xFF, (e & 0xFF00) >> 8, (e & 0xFF0000) >> 16);

        /// <summary>
        /// Packs two 16-bit halves into one int, with low in bits 0–15 and high in bits 16–31. Each
        /// argument may be given signed (down to -32768) or unsigned (up to 0xFFFF); anything
        /// outside that range throws. For low 10 and high 20 the result is 0x0014000A, which is
        /// 1310730.
        /// </summary>
        internal static int MakeLong(int low, int high)
        {
            if (low > 0xFFFF || low < short.MinValue)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            if (high > 0xFFFF || high < short.MinValue)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            // The cast wraps values above 32767, so 0xFFFF becomes -1; the ushort cast on the
            // return line turns that back into 0xFFFF without sign extension.
            short lowPart = (short)low;
            // high is cast to short and shifted into the top half; for high 0xFFFF the result is
            // 0xFFFF0000, a negative int.
            return (short)high << 16 | (ushort)lowPart;
        }

        /// <summary>
        /// For low 0x34 and high 0x12 the result is 0x1234.
        /// </summary>
        internal static ushort MakeWord(byte low, byte high) => (ushort)(high << 8 | low);

        /// <summary>
        /// The int overloads return unsigned halves, so a half of 0xFFFF stays 65535; HighWord
        /// masks after the arithmetic shift, so sign bits from a negative input are dropped.
        /// </summary>
        internal static ushort LowWord(int e) => (ushort)(e & 0xFFFF);

        internal static ushort HighWord(int e) => (ushort)(e >> 16 & 0xFFFF);

        /// <summary>
        /// The nint overloads keep only the low 32 bits and read each half as signed, so a half of
        /// 0xFFFF comes back as -1; HighWord returns that signed value widened to int.
        /// </summary>
        internal static short LowWord(nint e) => (short)((int)(long)e & 0xFFFF);

        internal static int HighWord(nint e) => (short)((int)(long)e >> 16 & 0xFFFF);

        /// <summary>
        /// For 0x1234, LowByte gives 0x34 and HighByte gives 0x12, the reverse of MakeWord.
        /// </summary>
        internal static byte LowByte(ushort e) => (byte)e;

        internal static byte HighByte(ushort e) => (byte)(e >> 8);

        /// <summary>
        /// Two ints in X, Y order, used by value in ScreenToClient, Vertices and PointFlags.
        /// </summary>
        internal struct Point
        {
            internal int X, Y;
            internal Point(int e, int t) { X = e; Y = t; }

            internal bool IsEqualTo(Point e) => e.X == X && e.Y == Y;
        }

        /// <summary>
        /// Stores edges instead of a size. ToRectangle turns (10, 20, 110, 70) into a Rectangle at
        /// (10, 20) that is 100 by 50, and the Rectangle constructor reverses that conversion.
        /// </summary>
        internal struct Rect
        {
            internal int Left, Top, Right, Bottom;

            internal Rect(int e, int t, int x, int y)
            {
                Left = e;
                Top = t;
                Right = x;
                Bottom = y;
            }

            internal Rect(System.Drawing.Rectangle e)
            {
                Left = e.Left;
                Top = e.Top;
                Right = e.Right;
                Bottom = e.Bottom;
            }

            internal System.Drawing.Rectangle ToRectangle() => new(Left, Top, Right - Left, Bottom - Top);
        }

        /// <summary>
        /// Message numbers as passed to SendMessage, PostMessage and window procedures. Some are
        /// written in decimal, so WindowPosChanging 70 is 0x46 and NcCalcSize 131 is 0x83.
        /// </summary>
        internal enum WindowMessage : int
        {
            Create = 1,
            Destroy = 2,
            Activate = 6,
            SetFocus = 7,
            KillFocus = 8,
            Enable = 10,
            SetText = 12,
            GetText = 13,
            GetTextLength = 14,
            Paint = 15,
            Close = 16,
            Quit = 0x12,
            ActivateApp = 0x1C,
            GetFont = 0x31,
            SetCursor = 0x20,
            MouseActivate = 0x21,
            GetMinMaxInfo = 0x24,
            SetFont = 0x30,
            GetIcon = 0x7F,
            WindowPosChanging = 70,
            WindowPosChanged = 0x47,
            NcCreate = 0x81,
            ContextMenu = 0x7B,
            NcCalcSize = 131,
            NcHitTest = 0x84,
            NcPaint = 133,
            NcActivate = 0x86,
            KeyDown = 0x100,
            KeyUp = 0x101,
            Char = 0x102,
            DeadChar = 0x103,
            SysKeyDown = 260,
            SysKeyUp = 0x105,
            SysChar = 0x106,
            SysDeadChar = 0x107,
            Command = 0x111,
            Timer = 0x113,
            HScroll = 0x114,
            VScroll = 0x115,
            MenuChar = 0x120,
            MouseMove = 0x200,
            LeftButtonDown = 0x201,
            LeftButtonUp = 0x202,
            LeftButtonDoubleClick = 0x203,
            RightButtonDown = 0x204,
            RightButtonUp = 0x205,
            RightButtonDoubleClick = 0x206,
            MiddleButtonDown = 0x207,
            MiddleButtonUp = 520,
            MiddleButtonDoubleClick = 0x209,
            MouseWheel = 0x20A,
            XButtonDown = 0x20B,
            XButtonUp = 0x20C,
            XButtonDoubleClick = 0x20D,
            ParentNotify = 0x210,
            ExitMenuLoop = 530,
            DpiChanged = 0x2E0,
            DpiScaledSize = 0x2E2,
            DpiRelated = 0x2E3,
            Cut = 0x300,
            Copy = 0x301,
            Paste = 770,
            Clear = 0x303,
            Print = 0x317,
            PrintClient = 0x318,
            Message794 = 0x31A,
            Reflect = 0x3FF,
            /// <summary>
            /// User marks the start of the range left for application-defined messages.
            /// </summary>
            User = 0x400,
            Message269 = 269,
            Message270 = 270,
            Message271 = 271,

            Message641 = 0x281,
            Message642 = 0x282,

            Message4864 = 0x1300,
            Message4877 = 0x130D,
            Message4904 = 0x1328,
            Message4907 = 0x132B,
        }

        /// <summary>
        /// Passed as the int second argument of ShowWindow.
        /// </summary>
        internal enum ShowCommand : int
        {
            Maximize = 3,
            ShowNoActivate = 4,
            Show = 5,
            Hide = 0,
            Minimize = 6,
            MinimizeNoActivate = 7,
            Mode256 = 0x100,
            Mode512 = 0x200,
            Mode768 = 0x300
        }

        /// <summary>
        /// Bit flags combined with OR for the style argument of CreateWindowEx. Caption, 12582912
        /// (0xC00000), is Border 0x800000 plus DlgFrame 0x400000, so testing for Caption means
        /// checking that both bits are set.
        /// </summary>
        internal enum WindowStyle : uint
        {
            Popup = 0x80000000,
            Child = 0x40000000,
            Visible = 0x10000000,
            HScroll = 1048576u,
            VScroll = 2097152u,
            Disabled = 134217728u,
            Border = 8388608u,
            Flag4096 = 4096u,
            Flag8192 = 8192u,
            Flag16384 = 16384u,
            DlgFrame = 4194304u,
            Caption = 12582912u
        }

        internal enum RedrawFlags : uint
        {
            Invalidate = 1, // RDW_INVALIDATE 
            InternalPaint = 2, // RDW_INTERNALPAINT 
            Erase = 4, // RDW_ERASE
            Validate = 8, // RDW_VALIDATE
            NoInternalPaint = 0x10, // RDW_NOINTERNALPAINT
            NoErase = 0x20, // RDW_NOERASE
        }

        /// <summary>
        /// Each member is a single bit, so values combine with OR.
        /// </summary>
        internal enum ControlFlags : uint
        {
            Option1 = 1,
            Option2 = 2,
            Option4 = 4,
            Option8 = 8,
            Option16 = 0x10,
            Option32 = 0x20,
            Option64 = 0x40,
            Option128 = 0x80,
        }

        /// <summary>
        /// Negative offsets for the window-long helpers; WndProc with SetWindowLongAuto replaces
        /// the window procedure and returns the previous one.
        /// </summary>
        internal enum WindowLongIndex
        {
            WndProc = -4,
            Style = -16,
            ExStyle = -20
        }

        /// <summary>
        /// Return values for nonclient hit testing. Several names share a value, such as Size and
        /// GrowBox at 4 and MinimizeButton and ReduceButton at 8, so ToString on such a value may
        /// print either name.
        /// </summary>
        internal enum HitTestResult
        {
            Error = -2,
            Transparent = -1,
            Nowhere = 0,
            Client = 1,
            Caption = 2,
            SystemMenu = 3,
            Size = 4,
            GrowBox = 4,
            Menu = 5,
            HorizontalScroll = 6,
            VerticalScroll = 7,
            MinimizeButton = 8,
            MaximizeButton = 9,
            Left = 10,
            Right = 11,
            Top = 12,
            TopLeft = 13,
            TopRight = 14,
            Bottom = 15,
            BottomLeft = 16,
            BottomRight = 17,
            Border = 18,
            ReduceButton = 8,
            ZoomButton = 9,
            LeftAlias = 10,
            BorderAlias = 17,
            Hit19 = 19,
            Hit20 = 20,
            Hit21 = 21,
        }

        internal enum SystemSetting
        {
            Setting9 = 9,
            Setting37 = 0x25,
            Setting38 = 0x26,
            Setting39 = 0x27,
            Setting40 = 0x28
        }

        internal struct HandlePair
        {
            internal nint First, Second;
            internal uint Flags;
        }

        /// <summary>
        /// Five Points placed back to back with no padding, 40 bytes in all; passed by reference
        /// through the SendMessage overload that takes a WindowMessage.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        internal struct Vertices
        {
            internal Point Vertex1, Vertex2, Vertex3, Vertex4, Vertex5;
        }

        /// <summary>
        /// Starts with two handle-sized fields, so the struct is 28 bytes in a 32-bit process and
        /// 40 bytes in a 64-bit one after padding to 8.
        /// </summary>
        internal struct NotifyHeader
        {
            internal nint Source, Target;
            internal int
                Value1, Value2, Value3, Value4, Value5;
        }

        internal struct PaintStruct
        {
            internal nint Hdc;
            internal int Erase;
            internal nint Reserved1, Reserved2;
            internal int Restore;

            internal Point Origin;
        }

        /// <summary>
        /// LOGFONT layout: five ints, eight bytes, then FaceName stored inline as a fixed
        /// 32-character buffer. With CharSet.Auto that buffer holds UTF-16 characters, and a longer
        /// name is truncated when marshalled.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal struct FontDescriptor
        {
            internal int Height, Width, Escapement, Orientation, Weight;
            internal byte Italic, Underline, StrikeOut, CharSet, OutPrecision, ClipPrecision, Quality, PitchAndFamily;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string FaceName;
        }

        /// <summary>
        /// The field order Left, Right, Top, Bottom differs from Rect's Left, Top, Right, Bottom,
        /// so values can't be copied between the two by position.
        /// </summary>
        internal struct FrameMargins
        {
            internal int Left, Right, Top, Bottom;
        }

        /// <summary>
        /// Rects stands for three Rect values stored inline, followed by the pointer WindowPos.
        /// </summary>
        internal struct CalcSizeParams
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
            internal Rect[] Rects;

            internal nint WindowPos;
        }

        /// <summary>
        /// A header followed by one inline color-table entry; CreateDIBSection reads it by
        /// reference.
        /// </summary>
        internal struct BitmapInfo
        {
            internal BitmapInfoHeader Header;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = System.Runtime.InteropServices.UnmanagedType.Struct)]
            internal RgbQuad[] Colors;
        }

        internal struct BitmapInfoHeader
        {
            internal uint Size;
            internal int Width, Height;
            internal ushort Planes, BitCount, Compression;
            internal uint SizeImage;
            internal int XPelsPerMeter, YPelsPerMeter;
            internal uint ClrUsed, ClrImportant;
        }

        /// <summary>
        /// The bytes are in blue, green, red order.
        /// </summary>
        internal struct RgbQuad
        {
            internal byte Blue, Green, Red, Reserved;
        }

        internal struct PointFlags
        {
            internal Point Point;

            internal uint Flags;
        }

        /// <summary>
        /// Follows the NONCLIENTMETRICS layout, with CharSet.Auto matching the nested
        /// FontDescriptor fields. Size has to hold the marshalled size of this struct before
        /// SystemParametersInfoForDpi is called.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal struct NonClientMetrics
        {
            internal int Size, BorderWidth, ScrollWidth, ScrollHeight, CaptionWidth, CaptionHeight;
            internal FontDescriptor CaptionFont;
            internal int SmallCaptionWidth, SmallCaptionHeight;
            internal FontDescriptor SmallCaptionFont;
            internal int MenuWidth, MenuHeight;
            internal FontDescriptor MenuFont, StatusFont, MessageFont;
            internal int PaddedBorderWidth;
        }

        /// <summary>
        /// IntPtr.Size is 4 in a 32-bit process, where user32 exports only GetWindowLong; in a
        /// 64-bit process GetWindowLongPtr returns the full pointer-sized value, which the WndProc
        /// slot needs.
        /// </summary>
        internal static nint GetWindowLongAuto(nint e, int t)
        {
            return System.IntPtr.Size == 4 ? GetWindowLong(e, t) : GetWindowLongPtr(e, t);
        }

        /// <summary>
        /// Makes the same 32-bit or 64-bit choice as GetWindowLongAuto and returns the value that
        /// was in the slot before.
        /// </summary>
        internal static nint SetWindowLongAuto(nint e, int t, nint x)
        {
            return System.IntPtr.Size == 4 ? SetWindowLong(e, t, x) : SetWindowLongPtr(e, t, x);
        }

        /// <summary>
        /// Uses the window's current styles instead of caller-supplied ones, so the result reflects
        /// any style change made since creation. lpRect is converted in place from a client
        /// rectangle to the window rectangle for those styles at the given DPI.
        /// </summary>
        internal static bool AdjustWindowRectForWindow(nint hWnd, ref Rect lpRect, bool bMenu, uint dpi)
        {
            // The styles are read as pointer-sized values and narrowed to the 32-bit form that the
            // adjust functions take.
            uint style = (uint)((System.IntPtr)GetWindowLongAuto(hWnd, (int)WindowLongIndex.Style)).ToInt32();
            uint exStyle = (uint)((System.IntPtr)GetWindowLongAuto(hWnd, (int)WindowLongIndex.ExStyle)).ToInt32();
            return AdjustRectForDpi(ref lpRect, style, bMenu, exStyle, dpi);
        }

        /// <summary>
        /// Returns 0 when GetDpiForWindow throws, for example with EntryPointNotFoundException
        /// where user32 lacks the export; passed to AdjustRectForDpi, a 0 selects the fallback
        /// path.
        /// </summary>
        internal static uint GetWindowDpi(nint e)
        {
            uint dpi = 0;
            
            try
            {
                dpi = GetDpiForWindow(e);
            }
            catch { }            
            return dpi;
        }

        /// <summary>
        /// With dpi 0 the DPI-aware call is skipped. Otherwise it runs first, and only an exception
        /// sends control to AdjustWindowRectEx; a false result from AdjustWindowRectExForDpi is
        /// returned as it is.
        /// </summary>
        internal static bool AdjustRectForDpi(ref Rect lpRect, uint dwStyle, bool bMenu, uint dwExStyle, uint dpi)
        {
            if (dpi != 0)
            {
                try
                {
                    return AdjustWindowRectExForDpi(ref lpRect, dwStyle, bMenu, dwExStyle, dpi);
                }
                catch { }
            }

            // Reached when dpi is 0 or the DPI-aware call threw; this call takes no DPI argument.
            return AdjustWindowRectEx(ref lpRect, dwStyle, bMenu, dwExStyle);
        }
    }
}
