// Engine stand-in: the kernel library's exported functions that the WPF control calls. A window
// handle names a core (ObteZoCore.FromHandle); the messages are handled by the core: input
// (keys, characters, mouse clicks), frame kinds, page numbers and XML error details.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorvoZo;

namespace Native
{
    internal class NativeMethods : ᜀ.__nb6eea3cacf391cd8c663cef7
    {
        internal const int WM_KEYDOWN = 2062;
        internal const int WM_CHAR = 2063;
        internal const int WM_LBUTTONUP = 2066;
        internal const int WM_LBUTTONDOWN = 2067;
        internal const int WM_LBUTTONDBLCLK = 2125;
        internal const int WM_RBUTTONUP = 2069;
        internal const int TX_GETFRAMEKIND = 1887;
        internal const int TX_GETXMLERROR = 1824;

        /// <summary>
        /// Sends a message to the core whose window is hWnd; 0 when there is none.
        /// </summary>
        internal static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            ObteZoCore core = ObteZoCore.FromHandle(hWnd);
            return core == null ? 0 : core.WndProc(msg, wParam, lParam);
        }

        /// <summary>
        /// TX_GETXMLERROR: fills the details of the last XML error; 0 when there is none.
        /// </summary>
        internal static int SendMessage(IntPtr hWnd, int msg, int wParam, ref NorvoZo.Internals.XmlErrorInfo info)
        {
            ObteZoCore core = ObteZoCore.FromHandle(hWnd);
            if (core == null || msg != TX_GETXMLERROR || core.LastXmlError == null || info.Text == IntPtr.Zero)
                return 0;
            string text = core.LastXmlError.Length < NorvoZo.Internals.XmlErrorInfo.TextCapacity ? core.LastXmlError
                : core.LastXmlError.Substring(0, NorvoZo.Internals.XmlErrorInfo.TextCapacity - 1);
            System.Runtime.InteropServices.Marshal.Copy((text + "\0").ToCharArray(), 0, info.Text, text.Length + 1);
            info.Line = 0;
            return 1;
        }

        /// <summary>
        /// The page number encoded in a header/footer notification (low word).
        /// </summary>
        internal static int GetPageNumber(int lParam)
        {
            return lParam & 0xFFFF;
        }

        internal static int MakeWParam(int low, int high)
        {
            return ᜀ(low, high);
        }

        internal static int MAKELPARAM(int low, int high)
        {
            return ᜀ(low, high);
        }

        internal static bool ScreenToClient(IntPtr hWnd, ref NativePoint point)
        {
            return true;
        }

        /// <summary>
        /// SM_CXSMICON and the other metrics: the stand-in answers the 96 dpi sizes.
        /// </summary>
        internal static int GetSystemMetrics(int index)
        {
            return 16;
        }

        /// <summary>
        /// Draws image number index of an image list into a new bitmap; the stand-in's image lists
        /// hold no images.
        /// </summary>
        internal static IntPtr WPFDrawIndirect(IntPtr imageList, IntPtr index)
        {
            return IntPtr.Zero;
        }

        internal static void WPFDeleteBitmap(IntPtr bitmap)
        {
            DeleteObject(bitmap);
        }

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr handle);
    }
}

namespace NorvoZo.Internals
{
    /// <summary>
    /// The XML error record under the names the WPF control uses for its buffer.
    /// </summary>
    internal partial struct XmlErrorInfo
    {
        internal void Allocate()
        {
            Initialize();
        }

        internal void Free()
        {
            Release();
        }
    }
}

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        internal string LastXmlError;

        /// <summary>
        /// The kind of the frame with the id.
        /// </summary>
        internal FrameKind FrameKindOf(int id)
        {
            EngineObject o;
            if (m_objects.TryGetValue(id, out o) && o.Frame != null)
                return o.Frame is Image ? FrameKind.Image : o.Frame is TextFrame ? FrameKind.TextFrame
                    : o.Frame is DataVisualization.BarcodeFrame ? FrameKind.Barcode : o.Frame is DataVisualization.DrawingFrame ? FrameKind.Drawing
                    : FrameKind.Chart;
            return FrameKind.Other;
        }

        /// <summary>
        /// The window procedure of the core: keys (virtual key codes, modifier flag 4: Shift),
        /// typed characters, a click placing the caret (lParam: client pixels), a right click opening
        /// the text context menu and the mini toolbar, and the kind of a
        /// frame (wParam: its id).
        /// </summary>
        internal int WndProc(int msg, int wParam, int lParam)
        {
            switch (msg)
            {
                case Native.NativeMethods.WM_KEYDOWN:
                    return KeyDown((System.Windows.Forms.Keys)wParam, (lParam & 4) != 0) ? 1 : 0;
                case Native.NativeMethods.WM_CHAR:
                    return wParam != '\r' && TypeChar((char)wParam) ? 1 : 0;
                case Native.NativeMethods.WM_LBUTTONDOWN:
                case Native.NativeMethods.WM_LBUTTONDBLCLK:
                    Click(new Point((short)(lParam & 0xFFFF) * TwipsPerPixel, (lParam >> 16) * TwipsPerPixel + CharBounds(ScrollPosition).Top), false);
                    return 1;
                case Native.NativeMethods.WM_RBUTTONUP:
                    // A right click outside a selection places the caret; then the text context
                    // menu opens, and the mini toolbar with it, for the place clicked.
                    if (SelLength == 0)
                        Click(new Point((short)(lParam & 0xFFFF) * TwipsPerPixel, (lParam >> 16) * TwipsPerPixel + CharBounds(ScrollPosition).Top), false);
                    Notify(EventCode.TX_TEXTCONTEXTMENUOPENING, 0, (int)TextPart.MainText);
                    Notify(EventCode.TX_MINITOOLBAROPENING, (int)this.ContextLocation(), (int)TextPart.MainText);
                    return 1;
                case Native.NativeMethods.TX_GETFRAMEKIND:
                    return (int)FrameKindOf(wParam);
            }
            return 0;
        }
    }
}

namespace NorvoZo.WPF
{
    /// <summary>
    /// The kernel functions the WPF viewport forwards its input through.
    /// </summary>
    internal class TXNativeMethodProvider : Native.NativeMethods
    {
    }
}

namespace NorvoZo.WPF
{
    /// <summary>
    /// The native helper library of the WPF control: the image lists of its menus. The stand-in's
    /// image lists hold no images.
    /// </summary>
    internal class HelperLibraries
    {
        internal HelperLibraries(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        internal IntPtr GetImageList()
        {
            return IntPtr.Zero;
        }
    }
}

namespace NorvoZo.WPF
{
    /// <summary>
    /// The kernel library's functions as the WPF control's own files name them.
    /// </summary>
    internal class NativeMethods : Native.NativeMethods
    {
    }
}
