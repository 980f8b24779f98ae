// Engine stand-in: what the WPF control asks of the document core. The core gets a window handle of
// its own and sends its notifications (EventCode) to the window procedure the control hands in, as
// EventMessage structures in unmanaged memory; it keeps a stack of pushed selections and answers
// the kernel queries on text length, words, positions and rectangles from its layout, and on
// permissions from the control's edit mode.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        internal const int TwipsPerPixel = 15;

        private static readonly Dictionary<IntPtr, ObteZoCore> s_windows = new Dictionary<IntPtr, ObteZoCore>();
        private static int s_lastHandle;

        private IntPtr m_handle;
        private WndProcDelegate m_wndProc;
        private bool m_internalUpdate;
        private bool m_textPartsHandled;
        private readonly Stack<int[]> m_pushedSelections = new Stack<int[]>();
        private readonly Stack<int[]> m_pushedFormatSelections = new Stack<int[]>();
        private readonly Dictionary<int, DataVisualization.ControlProxy> m_barcodeProxies = new Dictionary<int, DataVisualization.ControlProxy>();
        private readonly Dictionary<int, DataVisualization.ControlProxy> m_drawingProxies = new Dictionary<int, DataVisualization.ControlProxy>();

        /// <summary>
        /// The window procedure of a control: it gets each notification as a pointer to an
        /// EventMessage and answers whether it handled it.
        /// </summary>
        internal delegate bool WndProcDelegate(IntPtr lParam);

        /// <summary>
        /// Creates the core's window: from now on its notifications go to wndProc. Answers the
        /// window handle.
        /// </summary>
        internal IntPtr Create(WndProcDelegate wndProc)
        {
            m_wndProc = wndProc;
            lock (s_windows)
            {
                m_handle = new IntPtr(++s_lastHandle);
                s_windows[m_handle] = this;
            }
            Changed += delegate { Notify(EventCode.TX_CHANGE, 0, (int)TextPart.MainText); };
            SelectionChanged += delegate { Notify(EventCode.TX_INPUTPOSITIONCHANGED, 0, (int)TextPart.MainText); };
            return m_handle;
        }

        internal static ObteZoCore FromHandle(IntPtr handle)
        {
            ObteZoCore core;
            lock (s_windows)
                return s_windows.TryGetValue(handle, out core) ? core : null;
        }

        internal bool IsCreated()
        {
            return m_handle != IntPtr.Zero;
        }

        internal bool IsInitialized()
        {
            return IsCreated() && IsHandleCreated;
        }

        internal IntPtr GetHandle()
        {
            return m_handle;
        }

        internal IntPtr GetClient()
        {
            return m_handle;
        }

        internal ViewMode GetViewMode()
        {
            return ViewMode;
        }

        /// <summary>
        /// While an internal update runs, the core sends no notifications.
        /// </summary>
        internal void SetInternalUpdate(bool value)
        {
            m_internalUpdate = value;
        }

        /// <summary>
        /// Set when the control has handled the text parts' notifications.
        /// </summary>
        internal void SetTextPartsHandled(bool value)
        {
            m_textPartsHandled = value;
        }

        /// <summary>
        /// The control's edit mode: in every mode but Edit the permissions query answers read only.
        /// </summary>
        internal EditMode EditMode = EditMode.Edit;

        /// <summary>
        /// The proxies of the barcodes and drawings the control shows, by frame id.
        /// </summary>
        internal Dictionary<int, DataVisualization.ControlProxy> BarcodeProxies
        {
            get { return m_barcodeProxies; }
        }

        internal Dictionary<int, DataVisualization.ControlProxy> DrawingProxies
        {
            get { return m_drawingProxies; }
        }

        internal object objects
        {
            get { return m_barcodeProxies; }
        }

        /// <summary>
        /// Hands a notification to the control's window procedure as the native kernel does: an
        /// EventMessage in unmanaged memory. Answers the window procedure's result (1: handled).
        /// </summary>
        internal int Notify(EventCode code, int wParam, int lParam)
        {
            if (m_wndProc == null || m_internalUpdate)
                return 0;
            EventMessage message = new EventMessage();
            message.Message.HWnd = m_handle;
            message.Message.Msg = (int)code;
            message.WParam = wParam;
            message.LParam = lParam;
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(EventMessage)));
            try
            {
                Marshal.StructureToPtr(message, p, false);
                return m_wndProc(p) ? 1 : 0;
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        #region Selections

        internal void Select(TextPart textPart, int start, int length)
        {
            Select(start, length);
        }

        internal void PushSelection(TextPart textPart, int start, int length)
        {
            m_pushedSelections.Push(new int[] { m_selStart, m_selLength });
            m_selStart = Math.Max(0, Math.Min(start, m_text.Length));
            m_selLength = Math.Max(0, Math.Min(length, m_text.Length - m_selStart));
        }

        internal void PushFormatSelection(TextPart textPart, int start, int length)
        {
            m_pushedFormatSelections.Push(new int[] { m_selStart, m_selLength });
            m_selStart = Math.Max(0, Math.Min(start, m_text.Length));
            m_selLength = Math.Max(0, Math.Min(length, m_text.Length - m_selStart));
        }

        internal void PopFormatSelection(TextPart textPart)
        {
            if (m_pushedFormatSelections.Count == 0)
                return;
            int[] s = m_pushedFormatSelections.Pop();
            m_selStart = Math.Min(s[0], m_text.Length);
            m_selLength = Math.Min(s[1], m_text.Length - m_selStart);
        }

        internal void PopSelection(TextPart textPart)
        {
            if (m_pushedSelections.Count == 0)
                return;
            int[] s = m_pushedSelections.Pop();
            m_selStart = Math.Min(s[0], m_text.Length);
            m_selLength = Math.Min(s[1], m_text.Length - m_selStart);
        }

        #endregion

        /// <summary>
        /// Carries out a command of the text context menu: undo, copy, and the text pastes.
        /// </summary>
        internal bool ContextMenuCommand(MenuItemId command)
        {
            switch (command)
            {
                case MenuItemId.Undo:
                    return Undo();
                case MenuItemId.Copy:
                    if (m_selLength > 0)
                        System.Windows.Forms.Clipboard.SetText(SelText);
                    return m_selLength > 0;
                case MenuItemId.MenuItem_Paste:
                case MenuItemId.MenuItem_PasteText:
                case MenuItemId.MenuItem_PasteUnicodeText:
                case MenuItemId.PasteText:
                case MenuItemId.PastePlainText:
                    if (!System.Windows.Forms.Clipboard.ContainsText())
                        return false;
                    ReplaceSelection(System.Windows.Forms.Clipboard.GetText());
                    return true;
            }
            return false;
        }

        #region Kernel queries

        internal const int GetTextLengthMessage = 1136;
        internal const int GetIndentsMessage = 1144;
        internal const int GetWordBoundsMessage = 1989;

        internal int SendMessage(TextPart textPart, ᜀ.SelectionAction action, int lParam, ref ᜀ.ContextMenuData data)
        {
            return this.ᜀ(textPart, action, lParam, ref data);
        }

        internal int SendMessage(ᜀ.SelectionAction action, int wParam, int lParam)
        {
            return this.ᜀ(action, wParam, lParam);
        }

        #endregion
    }

    /// <summary>
    /// The kernel calls the automation and mini toolbar code makes on a core under the kernel's
    /// names: selections, pushed selections, and queries on text length, words, positions and
    /// rectangles.
    /// </summary>
    internal static partial class KernelCalls
    {
        internal static void ᜀ(this ObteZoCore tx, TextPart textPart, int start, int length)
        {
            tx.Select(textPart, start, length);
        }

        internal static void ᜀ(this ObteZoCore tx, TextPart textPart, out int start, out int length)
        {
            start = tx.SelStart;
            length = tx.SelLength;
        }

        internal static void ᜂ(this ObteZoCore tx, TextPart textPart, int start, int length)
        {
            tx.PushSelection(textPart, start, length);
        }

        internal static void ᜂ(this ObteZoCore tx, TextPart textPart)
        {
            tx.PopSelection(textPart);
        }

        /// <summary>
        /// The format selection: the range whose attributes are read; pushed and popped like the
        /// text selection.
        /// </summary>
        internal static void ᜃ(this ObteZoCore tx, TextPart textPart, int start, int length)
        {
            tx.PushFormatSelection(textPart, start, length);
        }

        internal static void ᜃ(this ObteZoCore tx, TextPart textPart)
        {
            tx.PopFormatSelection(textPart);
        }

        /// <summary>
        /// 1136 answers the text length.
        /// </summary>
        internal static int ᜀ(this ObteZoCore tx, TextPart textPart, int msg, int wParam, int lParam)
        {
            return msg == ObteZoCore.GetTextLengthMessage ? tx.Text.Length : 0;
        }

        internal static int ᜀ(this ObteZoCore tx, TextPart textPart, int msg, int wParam, int[] info)
        {
            return tx.ᜀ((global::ᜀ.SelectionAction)msg, wParam, info);
        }

        /// <summary>
        /// 1989 fills info[1], info[2] with the bounds of the word at position info[0], with the
        /// spaces after it; 1144 fills the indents (the plain text has none).
        /// </summary>
        internal static int ᜀ(this ObteZoCore tx, ᜀ.SelectionAction action, int wParam, int[] info)
        {
            switch ((int)action)
            {
                case ObteZoCore.GetWordBoundsMessage:
                    int pos = Math.Max(0, Math.Min(info[0], tx.Text.Length));
                    int start = pos, end = pos;
                    while (start > 0 && !char.IsWhiteSpace(tx.Text[start - 1]))
                        start--;
                    while (end < tx.Text.Length && !char.IsWhiteSpace(tx.Text[end]))
                        end++;
                    while (end < tx.Text.Length && tx.Text[end] == ' ')
                        end++;
                    info[1] = start;
                    info[2] = end;
                    return 1;
                case ObteZoCore.GetIndentsMessage:
                    for (int i = 0; i < info.Length; i++)
                        info[i] = 0;
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// 1173 scrolls the view to the text at the vertical position lParam (twips); 1991
        /// answers the permissions (16: read only).
        /// </summary>
        internal static int ᜀ(this ObteZoCore tx, ᜀ.SelectionAction action, int wParam, int lParam)
        {
            switch ((int)action)
            {
                case 1173:
                    tx.ScrollTo(tx.PositionAt(new Point(0, Math.Max(0, lParam))));
                    tx.Notify(EventCode.TX_VERTSCROLLEVENT, 0, (int)TextPart.MainText);
                    return 1;
                case 1991:
                    return tx.EditMode != EditMode.Edit ? 16 : 0;
                case (int)global::ᜀ.SelectionAction.ContextMenuCommand:
                    return tx.ContextMenuCommand((MenuItemId)(wParam & 0xFFFF)) ? 1 : 0;
            }
            return 0;
        }

        /// <summary>
        /// 1990 converts a rectangle in twips to client pixels; 1201 answers the rectangle of the
        /// input position.
        /// </summary>
        internal static int ᜀ(this ObteZoCore tx, TextPart textPart, ᜀ.SelectionAction action, int lParam, ref ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect rect)
        {
            switch ((int)action)
            {
                case 1990:
                    int top = tx.CharBounds(tx.ScrollPosition).Top;
                    rect = new ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect(rect.Left / ObteZoCore.TwipsPerPixel, (rect.Top - top) / ObteZoCore.TwipsPerPixel,
                        rect.Right / ObteZoCore.TwipsPerPixel, (rect.Bottom - top) / ObteZoCore.TwipsPerPixel);
                    return 1;
                case 1201:
                    rect = new ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect(tx.CharBounds(tx.SelStart));
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// 1215 answers the text position under a client point (pixels).
        /// </summary>
        internal static int ᜀ(this ObteZoCore tx, TextPart textPart, ᜀ.SelectionAction action, int lParam, ref ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint point)
        {
            if ((int)action != 1215)
                return 0;
            return tx.PositionAt(new Point(point.X * ObteZoCore.TwipsPerPixel, point.Y * ObteZoCore.TwipsPerPixel + tx.CharBounds(tx.ScrollPosition).Top));
        }

        /// <summary>
        /// GetCursorRect and GetContextInformation fill the context of a context menu or mini
        /// toolbar at the input position: where it is (text, a selection, a misspelled word), the
        /// point, the kind of click (1: mouse) and the word's position.
        /// </summary>
        internal static ContextMenuLocation ContextLocation(this ObteZoCore tx)
        {
            ContextMenuLocation location = tx.SelLength > 0 ? ContextMenuLocation.TextSelection : ContextMenuLocation.Text;
            if (new MisspelledWordCollection(tx).GetItem(tx.SelStart, MisspelledWordKind.Misspelled) != null)
                location |= ContextMenuLocation.SpellCheck;
            return location;
        }

        internal static int ᜀ(this ObteZoCore tx, TextPart textPart, ᜀ.SelectionAction action, int lParam, ref ᜀ.ContextMenuData data)
        {
            Rectangle r = tx.CharBounds(tx.SelStart);
            int top = tx.CharBounds(tx.ScrollPosition).Top;
            data.point = new ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint(r.Left / ObteZoCore.TwipsPerPixel, (r.Bottom - top) / ObteZoCore.TwipsPerPixel);
            data.context = (int)tx.ContextLocation();
            data.type = 1;
            data.param = tx.SelStart;
            return 1;
        }

    }
}
