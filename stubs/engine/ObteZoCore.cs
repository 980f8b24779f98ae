// Engine stand-in: the document core behind a text control. A document is plain text in
// paragraphs ('\n' between them) with a selection; styles, XML elements and embedded objects
// (charts, barcodes) are kept in lists. Each change raises Changed or SelectionChanged.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private const int FindNextObject = 1239;
        private const int RemoveObjectMessage = 1237;
        internal const int LineHeightTwips = 276;

        private string m_text = string.Empty;
        private int m_selStart;
        private int m_selLength;
        private readonly ᜀ.ᝡ m_kernelText;

        public ObteZoCore()
        {
            m_kernelText = new ᜀ.ᝡ(this);
            IsHandleCreated = true;
            ViewMode = ViewMode.Normal;
            PageMargins = new PageMargins(100, 100, 100, 100);
            PageSize = new Size(850, 1100);
        }

        /// <summary>
        /// Raised after the text changes.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// Raised after the selection moves or changes its length.
        /// </summary>
        internal event EventHandler SelectionChanged;

        internal bool IsHandleCreated { get; set; }

        internal ViewMode ViewMode { get; set; }

        internal PageMargins PageMargins { get; set; }

        /// <summary>
        /// Page size in hundredths of an inch.
        /// </summary>
        internal Size PageSize { get; set; }

        /// <summary>
        /// The whole text; paragraphs are separated by '\n'. Setting it clears the selection.
        /// </summary>
        internal string Text
        {
            get { return m_text; }
            set
            {
                m_text = (value ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
                m_selStart = m_selLength = 0;
                OnChanged();
                OnSelectionChanged();
            }
        }

        internal int SelStart
        {
            get { return m_selStart; }
        }

        internal int SelLength
        {
            get { return m_selLength; }
        }

        internal string SelText
        {
            get { return m_text.Substring(m_selStart, m_selLength); }
        }

        internal string[] Paragraphs
        {
            get { return m_text.Split('\n'); }
        }

        /// <summary>
        /// Selects length characters from start; both are clipped to the text.
        /// </summary>
        internal void Select(int start, int length)
        {
            m_currentTable = null;
            start = Math.Max(0, Math.Min(start, m_text.Length));
            length = Math.Max(0, Math.Min(length, m_text.Length - start));
            if (start == m_selStart && length == m_selLength)
                return;
            m_selStart = start;
            m_selLength = length;
            OnSelectionChanged();
        }

        /// <summary>
        /// Replaces the selection with text and places the caret after it.
        /// </summary>
        internal void ReplaceSelection(string text)
        {
            if (IsTrackChangesOn)
            {
                ReplaceSelectionTracked(text);
                return;
            }
            int start = m_selStart;
            ReplaceRange(start, m_selLength, text);
            m_selStart = Math.Min(start + (text ?? string.Empty).Replace("\r\n", "\n").Length, m_text.Length);
            m_selLength = 0;
            OnSelectionChanged();
        }

        internal void OnChanged()
        {
            if (m_changesSuspended > 0)
                m_changedWhileSuspended = true;
            else if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        private int m_changesSuspended;
        private bool m_changedWhileSuspended;

        /// <summary>
        /// Starts (true) or ends (false) a change made by the program: it is one undo step and
        /// raises Changed once, at its end.
        /// </summary>
        internal void ᜁ(bool begin)
        {
            if (begin)
            {
                if (m_changesSuspended++ == 0)
                    AddUndoUnit();
            }
            else if (m_changesSuspended > 0 && --m_changesSuspended == 0 && m_changedWhileSuspended)
            {
                m_changedWhileSuspended = false;
                OnChanged();
            }
        }

        internal void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The kernel handle of the text.
        /// </summary>
        internal ᜀ.ᝡ ᜀ()
        {
            return m_kernelText;
        }

        #region Printing

        internal int SendToKernel(TxMessage msg, int wParam)
        {
            return SendToKernel(msg, wParam, 0);
        }

        /// <summary>
        /// TX_GETPAGECOUNT: lParam is the printable page height in twips. TX_GETPAGEPARAMS: the
        /// page's flags (0, portrait). TX_PRINT: wParam is a device context to draw the text on.
        /// </summary>
        internal int SendToKernel(TxMessage msg, int wParam, int lParam)
        {
            switch (msg)
            {
                case TxMessage.TX_GETPAGECOUNT:
                    return PageCount(LinesPerPage(lParam));
                case TxMessage.TX_GETPAGEPARAMS:
                    return 0;
                case TxMessage.TX_PRINT:
                    using (Graphics g = Graphics.FromHdc(new IntPtr(wParam)))
                        DrawLines(g, Paragraphs, 0, int.MaxValue);
                    return 1;
            }
            return 0;
        }

        internal int SendToKernel(TxMessage msg, int wParam, ref PRINTINFO pi)
        {
            if (msg == TxMessage.TX_PRINTSTART)
                pi.nStarted = 1;
            else if (msg == TxMessage.TX_PRINTEND)
                pi.nStarted = 0;
            return 1;
        }

        /// <summary>
        /// TX_PRINTPAGE: draws page pp.wPageNo on the device context wParam.
        /// </summary>
        internal int SendToKernel(TxMessage msg, int wParam, ref PRINTPAGE pp)
        {
            if (msg != TxMessage.TX_PRINTPAGE)
                return 0;
            int perPage = LinesPerPage(Tx.In2Tw(PageSize.Height - PageMargins.Top - PageMargins.Bottom));
            using (Graphics g = Graphics.FromHdc(new IntPtr(wParam)))
                DrawLines(g, Paragraphs, (pp.wPageNo - 1) * perPage, perPage);
            return 1;
        }

        internal static int LinesPerPage(int heightTwips)
        {
            return Math.Max(1, heightTwips / LineHeightTwips);
        }

        internal int PageCount(int linesPerPage)
        {
            return Math.Max(1, (Paragraphs.Length + linesPerPage - 1) / linesPerPage);
        }

        private void DrawLines(Graphics g, string[] lines, int first, int count)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                float y = (float)PageMargins.Top / 100f * g.DpiY;
                float x = (float)PageMargins.Left / 100f * g.DpiX;
                for (int i = first; i < lines.Length && i - first < count; i++)
                {
                    g.DrawString(lines[i], font, Brushes.Black, x, y);
                    y += font.GetHeight(g);
                }
            }
        }

        #endregion

        #region Embedded objects (charts, barcodes)

        internal sealed class EngineObject
        {
            internal int Id;
            internal int Kind;
            internal IntPtr Data;
            internal int InsertionMode;
            internal int TextPosition;
            internal Point Location;
            internal int ZOrder;
            internal FrameBase Frame;
        }

        internal readonly SortedDictionary<int, EngineObject> m_objects = new SortedDictionary<int, EngineObject>();
        private int m_nextObjectId = 1;

        /// <summary>
        /// ᜪ.ᠠ answers the id the next inserted object gets.
        /// </summary>
        internal int ᜀ(ᜀ.ᜪ query, int wParam, int lParam)
        {
            return query == global::ᜀ.ᜪ.ᠠ ? m_nextObjectId : 0;
        }

        /// <summary>
        /// Object messages: 1239 answers the id of the next object of kind lParam after id wParam
        /// (0 when there is none), 1237 removes the object with id wParam.
        /// </summary>
        internal int ᜀ(ᜀ.ᝡ tx, int msg, int wParam, int lParam)
        {
            switch (msg)
            {
                case FindNextObject:
                    foreach (EngineObject o in m_objects.Values)
                        if (o.Id > wParam && o.Kind == lParam)
                            return o.Id;
                    return 0;
                case RemoveObjectMessage:
                    return RemoveObject(wParam) ? 1 : 0;
            }
            return 0;
        }

        /// <summary>
        /// Selects the object layer of the text; the stand-in keeps objects apart from the text
        /// selection, so there is nothing to change.
        /// </summary>
        internal void ᜄ(ᜀ.ᝡ tx)
        {
        }

        /// <summary>
        /// Ends the object layer selection of ᜄ.
        /// </summary>
        internal void ᜅ(ᜀ.ᝡ tx)
        {
        }

        /// <summary>
        /// Inserts an object and answers its id.
        /// </summary>
        internal int InsertObject(int kind, IntPtr data, int insertionMode, int textPosition, Point location)
        {
            EngineObject o = new EngineObject();
            o.Id = m_nextObjectId++;
            o.Kind = kind;
            o.Data = data;
            o.InsertionMode = insertionMode;
            o.TextPosition = textPosition < 0 ? m_selStart : Math.Min(textPosition, m_text.Length);
            o.Location = location;
            o.ZOrder = o.Id;
            m_objects.Add(o.Id, o);
            m_activeFrameId = o.Id;
            OnChanged();
            return o.Id;
        }

        /// <summary>
        /// Removes an object; the collection that holds its data is told to release it.
        /// </summary>
        internal bool RemoveObject(int id)
        {
            EngineObject o;
            if (!m_objects.TryGetValue(id, out o))
                return false;
            m_objects.Remove(id);
            ᜂ.ᝎ data = ᜂ.ᝎ.FromHandle(o.Data);
            if (data != null && data.Owner != null)
                data.Owner.aan(id);
            OnChanged();
            return true;
        }

        private int m_activeFrameId;

        /// <summary>
        /// The id of the frame last inserted or activated, 0 when there is none.
        /// </summary>
        internal int ActiveFrameId
        {
            get { return m_objects.ContainsKey(m_activeFrameId) ? m_activeFrameId : 0; }
        }

        internal bool ActivateFrame(int id)
        {
            if (!m_objects.ContainsKey(id))
                return false;
            m_activeFrameId = id;
            OnSelectionChanged();
            return true;
        }

        /// <summary>
        /// The frames in z-order, the lowest first.
        /// </summary>
        internal List<EngineObject> FramesInZOrder()
        {
            List<EngineObject> frames = new List<EngineObject>(m_objects.Values);
            frames.Sort((a, b) => a.ZOrder.CompareTo(b.ZOrder));
            return frames;
        }

        internal bool ChangeZOrder(int id, ZOrder zOrder)
        {
            List<EngineObject> frames = FramesInZOrder();
            int index = frames.FindIndex(o => o.Id == id);
            if (index < 0)
                return false;
            EngineObject frame = frames[index];
            frames.RemoveAt(index);
            switch (zOrder)
            {
                case ZOrder.BringToFront: frames.Add(frame); break;
                case ZOrder.SendToBack: frames.Insert(0, frame); break;
                case ZOrder.BringForward: frames.Insert(Math.Min(index + 1, frames.Count), frame); break;
                case ZOrder.SendBackward: frames.Insert(Math.Max(index - 1, 0), frame); break;
            }
            for (int i = 0; i < frames.Count; i++)
                frames[i].ZOrder = i + 1;
            OnChanged();
            return true;
        }

        #endregion

        #region Undo

        private readonly Stack<KeyValuePair<string, Point>> m_undo = new Stack<KeyValuePair<string, Point>>();

        /// <summary>
        /// Records the text and the selection as one step Undo goes back to.
        /// </summary>
        internal void AddUndoUnit()
        {
            m_undo.Push(new KeyValuePair<string, Point>(m_text, new Point(m_selStart, m_selLength)));
        }

        internal bool CanUndo
        {
            get { return m_undo.Count > 0; }
        }

        internal bool Undo()
        {
            if (m_undo.Count == 0)
                return false;
            KeyValuePair<string, Point> step = m_undo.Pop();
            m_text = step.Key;
            m_selStart = step.Value.X;
            m_selLength = step.Value.Y;
            OnChanged();
            OnSelectionChanged();
            return true;
        }

        #endregion

        #region Styles

        internal readonly List<FormattingStyle> m_styles = new List<FormattingStyle>();

        internal FormattingStyle FindStyle(string name, eStyleType type)
        {
            foreach (FormattingStyle style in m_styles)
                if (style.m_type == type && style.Name == name)
                    return style;
            return null;
        }

        internal string[] StyleNames(eStyleType type)
        {
            List<string> names = new List<string>();
            foreach (FormattingStyle style in m_styles)
                if (style.m_type == type)
                    names.Add(style.Name);
            return names.ToArray();
        }

        #endregion

        #region XML elements

        private readonly Dictionary<string, List<string>> m_xmlElements = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, int> m_activeXmlElement = new Dictionary<string, int>();

        internal List<string> XmlElements(string name)
        {
            name = name ?? string.Empty;
            List<string> list;
            if (!m_xmlElements.TryGetValue(name, out list))
                m_xmlElements[name] = list = new List<string>();
            return list;
        }

        /// <summary>
        /// XMLGetElementCount answers the number of elements named q.Name; XMLRemove removes the
        /// element at 1-based q.Number (0: the active one) and answers 2 on success.
        /// </summary>
        internal IntPtr MessageSend(Licensing.CommandCode code, int wParam, ref Licensing.ElementQuery q)
        {
            List<string> list = XmlElements(q.Name);
            switch (code)
            {
                case Licensing.CommandCode.XMLGetElementCount:
                    return new IntPtr(list.Count);
                case Licensing.CommandCode.XMLRemove:
                    int number = q.Number == 0 ? ActiveXmlElement(q.Name) : q.Number;
                    if (number < 1 || number > list.Count)
                        return IntPtr.Zero;
                    list.RemoveAt(number - 1);
                    m_activeXmlElement[q.Name ?? string.Empty] = Math.Min(number, list.Count);
                    OnChanged();
                    return new IntPtr(2);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// XMLGetActiveElement answers the 1-based number of the active element named name, 0
        /// when there is none.
        /// </summary>
        internal IntPtr MessageSend(Licensing.CommandCode code, int wParam, string name)
        {
            return code == Licensing.CommandCode.XMLGetActiveElement ? new IntPtr(ActiveXmlElement(name)) : IntPtr.Zero;
        }

        /// <summary>
        /// XMLInsert inserts an element with the text before (flag 1) or after (flag 2) the
        /// zero-based element q.Number, makes it the active one and answers 2.
        /// </summary>
        internal IntPtr MessageSend(Licensing.CommandCode code, string text, ref Licensing.ElementQuery q)
        {
            if (code != Licensing.CommandCode.XMLInsert)
                return IntPtr.Zero;
            List<string> list = XmlElements(q.Name);
            int index = Math.Max(0, Math.Min(q.Flags == 1 ? q.Number : q.Number + 1, list.Count));
            list.Insert(index, text ?? string.Empty);
            m_activeXmlElement[q.Name ?? string.Empty] = index + 1;
            OnChanged();
            return new IntPtr(2);
        }

        private int ActiveXmlElement(string name)
        {
            int number;
            return m_activeXmlElement.TryGetValue(name ?? string.Empty, out number) ? number : 0;
        }

        #endregion
    }
}
