// Engine stand-in: the kernel's side of a Windows Forms control window. The control gives the
// core its window; the core then sends its notifications there (Notify), and answers the queries
// the control sends to that window (NativeMethods.SendMessage).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorvoZo.Internals;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private static readonly Dictionary<IntPtr, ObteZoCore> formsWindows = new Dictionary<IntPtr, ObteZoCore>();
        private IntPtr m_formsWindow;
        private bool m_suppressNotifications;

        /// <summary>
        /// The control window the core notifies; zero while the control has no handle. Text and
        /// selection changes are sent as Changed and InputPositionChanged.
        /// </summary>
        internal IntPtr FormsWindow
        {
            get { return m_formsWindow; }
            set
            {
                lock (formsWindows)
                {
                    if (m_formsWindow != IntPtr.Zero)
                    {
                        formsWindows.Remove(m_formsWindow);
                        Changed -= NotifyChanged;
                        SelectionChanged -= NotifySelectionChanged;
                    }
                    m_formsWindow = value;
                    if (value != IntPtr.Zero)
                    {
                        formsWindows[value] = this;
                        Changed += NotifyChanged;
                        SelectionChanged += NotifySelectionChanged;
                    }
                }
            }
        }

        internal static ObteZoCore FromFormsWindow(IntPtr window)
        {
            ObteZoCore core;
            lock (formsWindows)
                return formsWindows.TryGetValue(window, out core) ? core : null;
        }

        /// <summary>
        /// Whether the window has the input focus, as the control last reported it.
        /// </summary>
        internal bool Focused { get; private set; }

        internal void SetFocused(bool focused)
        {
            Focused = focused;
        }

        /// <summary>
        /// Suppresses (true) or resumes (false) the notifications to the control window.
        /// </summary>
        internal void ᜁ(bool suppress)
        {
            m_suppressNotifications = suppress;
        }

        /// <summary>
        /// Sends a notification to the control window and answers the control's result: 0 when
        /// there is no window or notifications are suppressed.
        /// </summary>
        internal int Notify(WM code, TextPart textPart, int id)
        {
            Control control = Control.FromHandle(m_formsWindow);
            if (control == null || m_suppressNotifications)
                return 0;

            NotificationData data = new NotificationData();
            data.Header.HwndFrom = m_formsWindow;
            data.Header.Msg = (int)code;
            data.Index = (int)textPart;
            data.Id = id;

            IntPtr record = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NotificationData)));
            try
            {
                Marshal.StructureToPtr(data, record, false);
                Message message = Message.Create(m_formsWindow, NativeMethods.WM_NOTIFY, IntPtr.Zero, record);
                control.WindowTarget.OnMessage(ref message);
                return (int)message.Result;
            }
            finally
            {
                Marshal.FreeHGlobal(record);
            }
        }

        private void NotifyChanged(object sender, EventArgs e)
        {
            Notify(WM.Changed, TextPart.MainText, 0);
        }

        private void NotifySelectionChanged(object sender, EventArgs e)
        {
            Notify(WM.InputPositionChanged, TextPart.MainText, 0);
        }

        /// <summary>
        /// The kind of the frame with the id.
        /// </summary>
        internal NativeFrameType FrameType(int id)
        {
            EngineObject o;
            if (!m_objects.TryGetValue(id, out o) || o.Frame == null)
                return NativeFrameType.None;

            switch (o.Frame.m_kind)
            {
                case FrameKind.Image: return NativeFrameType.Picture;
                case FrameKind.TextFrame: return NativeFrameType.Text;
                case FrameKind.Chart: return NativeFrameType.Chart;
                case FrameKind.Barcode: return NativeFrameType.Barcode;
                case FrameKind.Drawing: return NativeFrameType.Drawing;
            }
            return NativeFrameType.None;
        }
    }
}

namespace NorvoZo.Internals
{
    /// <summary>
    /// The messages a Windows Forms control sends to its window: queries the core of the window
    /// answers, and other messages, which reach the control itself.
    /// </summary>
    internal static partial class NativeMethods
    {
        internal const int WM_NOTIFY = 0x004E;
        internal const int WM_CHILDNOTIFY = 0x0803;
        internal const int GetFrameTypeMessage = 1887;

        internal static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            ObteZoCore core = ObteZoCore.FromFormsWindow(hWnd);
            if (msg == GetFrameTypeMessage && core != null)
                return (int)core.FrameType(wParam);

            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            Message message = Message.Create(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
            control.WindowTarget.OnMessage(ref message);
            return (int)message.Result;
        }

        /// <summary>
        /// The number of a section from the section reference a notification carries; the
        /// stand-in's references are the 1-based section numbers.
        /// </summary>
        internal static int GetSectionNumber(int section)
        {
            return section;
        }
    }
}
