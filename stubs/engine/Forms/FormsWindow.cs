// Engine stand-in: the kernel's side of a Windows Forms control window. The control gives the
// core its window; the core then paints into it and takes its input (FormsView.cs), sends its
// notifications there (Notify), and answers the queries the control sends to that window
// (NativeMethods.SendMessage).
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
        /// The control window the core notifies, paints and takes input from; zero while the
        /// control has no handle. Text and selection changes are sent as Changed and
        /// InputPositionChanged, each followed by Update.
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
                    OwnWindow(Control.FromHandle(value));
                    if (value != IntPtr.Zero)
                    {
                        formsWindows[value] = this;
                        m_notifiedItems = new List<IDocumentObject>(m_items);
                        m_notifiedFrames = FrameKinds();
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
            bool changed = Focused != focused;
            Focused = focused;
            if (changed)
                Notify(WM.Update, TextPart.MainText, 0);
        }

        /// <summary>
        /// Sends a notification to the control window and answers the control's result: 0 when
        /// there is no window or notifications are suppressed (while ResetContents works).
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
                Message message = Message.Create(m_formsWindow, NativeMethods.WM_ENGINENOTIFY, IntPtr.Zero, record);
                control.WindowTarget.OnMessage(ref message);
                return (int)message.Result;
            }
            finally
            {
                Marshal.FreeHGlobal(record);
            }
        }

        // The kinds of document objects the control is told about: the notification when one is
        // created, deleted, entered by the input position and left (0: none).
        private static readonly Type[] notifiedKinds =
        {
            typeof(CommentedText), typeof(SubTextPart), typeof(EditableRegion), typeof(TableOfContents),
            typeof(TrackedChange), typeof(DocumentTarget), typeof(TextField), typeof(Table)
        };

        private static readonly WM[,] kindNotifications =
        {
            { WM.CommentCreated, WM.CommentDeleted, WM.CommentedTextEntered, WM.CommentedTextLeft },
            { WM.SubTextPartCreated, WM.SubTextPartDeleted, WM.SubTextPartEntered, WM.SubTextPartLeft },
            { WM.EditableRegionCreated, WM.EditableRegionDeleted, WM.EditableRegionEntered, WM.EditableRegionLeft },
            { WM.TableOfContentsCreated, WM.TableOfContentsDeleted, WM.TableOfContentsEntered, WM.TableOfContentsLeft },
            { WM.TrackedChangeCreated, WM.TrackedChangeDeleted, 0, 0 },
            { WM.DocumentTargetCreated, WM.DocumentTargetDeleted, 0, 0 },
            { WM.TextFieldCreated, WM.TextFieldDeleted, WM.TextFieldEntered, WM.TextFieldLeft },
            { WM.TableCreated, WM.TableDeleted, 0, 0 }
        };

        private List<IDocumentObject> m_notifiedItems = new List<IDocumentObject>();
        private Dictionary<int, FrameKind> m_notifiedFrames = new Dictionary<int, FrameKind>();
        private readonly Dictionary<int, FrameKind> m_deletedFrames = new Dictionary<int, FrameKind>();
        private bool m_objectsReportPosted;
        private readonly IDocumentObject[] m_itemsAtInput = new IDocumentObject[notifiedKinds.Length];

        /// <summary>
        /// After a change: Changed, and, once the change is complete (posted to the window), the
        /// objects and frames created and deleted since the last report.
        /// </summary>
        private void NotifyChanged(object sender, EventArgs e)
        {
            Notify(WM.Changed, TextPart.MainText, 0);
            Notify(WM.Update, TextPart.MainText, 0);

            Control control = Control.FromHandle(m_formsWindow);
            if (control != null && !m_objectsReportPosted)
            {
                m_objectsReportPosted = true;
                control.BeginInvoke(new MethodInvoker(NotifyObjects));
            }
        }

        private void NotifyObjects()
        {
            m_objectsReportPosted = false;

            List<IDocumentObject> items = new List<IDocumentObject>(m_items);
            List<IDocumentObject> notified = m_notifiedItems;
            m_notifiedItems = items;
            // A deleted object can still be found by its id while its deletion is sent.
            foreach (IDocumentObject item in notified)
                if (!items.Contains(item))
                {
                    m_items.Add(item);
                    try
                    {
                        NotifyItem(item, 1);
                    }
                    finally
                    {
                        m_items.Remove(item);
                    }
                }
            foreach (IDocumentObject item in items)
                if (!notified.Contains(item))
                    NotifyItem(item, 0);

            // A deleted frame's kind is answered from the last report while its deletion is sent.
            Dictionary<int, FrameKind> frames = FrameKinds();
            Dictionary<int, FrameKind> notifiedFrames = m_notifiedFrames;
            m_notifiedFrames = frames;
            foreach (KeyValuePair<int, FrameKind> frame in notifiedFrames)
                if (!frames.ContainsKey(frame.Key))
                {
                    m_deletedFrames[frame.Key] = frame.Value;
                    Notify(WM.FrameDeleted, TextPart.MainText, frame.Key);
                    m_deletedFrames.Remove(frame.Key);
                }
            foreach (int id in frames.Keys)
                if (!notifiedFrames.ContainsKey(id))
                    Notify(WM.FrameCreated, TextPart.MainText, id);
        }

        private Dictionary<int, FrameKind> FrameKinds()
        {
            Dictionary<int, FrameKind> kinds = new Dictionary<int, FrameKind>();
            foreach (EngineObject o in m_objects.Values)
                if (o.Frame != null)
                    kinds[o.Id] = o.Frame.m_kind;
            return kinds;
        }

        /// <summary>
        /// After the selection moves: InputPositionChanged, then the objects left and entered.
        /// </summary>
        private void NotifySelectionChanged(object sender, EventArgs e)
        {
            Notify(WM.InputPositionChanged, TextPart.MainText, 0);
            Notify(WM.Update, TextPart.MainText, 0);
            NotifyItemsAtInput();
        }

        private void NotifyItemsAtInput()
        {
            for (int kind = 0; kind < notifiedKinds.Length; kind++)
            {
                if (kindNotifications[kind, 2] == 0)
                    continue;
                IDocumentObject at = null;
                foreach (IDocumentObject item in m_items)
                {
                    IRangeObject range = item as IRangeObject;
                    if (range != null && notifiedKinds[kind].IsInstanceOfType(item) && m_selStart >= range.RangeStart &&
                        m_selStart <= range.RangeStart + range.RangeLength &&
                        (at == null || range.RangeLength < ((IRangeObject)at).RangeLength))
                        at = item;
                }
                IDocumentObject before = m_itemsAtInput[kind];
                if (at == before)
                    continue;
                m_itemsAtInput[kind] = at;
                if (before != null && m_items.Contains(before))
                    Notify(kindNotifications[kind, 3], TextPart.MainText, before.Id);
                if (at != null)
                    Notify(kindNotifications[kind, 2], TextPart.MainText, at.Id);
            }
        }

        /// <summary>
        /// Tells the control an object was created (what 0) or deleted (1).
        /// </summary>
        private void NotifyItem(IDocumentObject item, int what)
        {
            for (int kind = 0; kind < notifiedKinds.Length; kind++)
                if (notifiedKinds[kind].IsInstanceOfType(item))
                {
                    Notify(kindNotifications[kind, what], TextPart.MainText, item.Id);
                    return;
                }
        }

        /// <summary>
        /// The kind of the frame with the id.
        /// </summary>
        internal NativeFrameType FrameType(int id)
        {
            EngineObject o;
            FrameKind kind;
            if (m_objects.TryGetValue(id, out o) && o.Frame != null)
                kind = o.Frame.m_kind;
            else if (!m_deletedFrames.TryGetValue(id, out kind))
                return NativeFrameType.None;

            switch (kind)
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
        /// <summary>
        /// The message the kernel notifies the window with (lParam: a NotificationData record).
        /// </summary>
        internal const int WM_ENGINENOTIFY = 0x0802;

        /// <summary>
        /// The message a child window passes its input on with (lParam: a TX_NOTIFY_STRUCT).
        /// </summary>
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
