// Engine stand-in: the server control with a view. The view draws the document's pages as the
// document core draws them (white pages, the text in the document font, the selection and the
// caret) on the desktop color, at the zoom asked. Typed characters, Backspace/Delete, arrows,
// Home/End, Enter and clicks edit the document; each change redraws the view and raises the
// change events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoZo.ServerVisualisation
{
    public partial class TextViewGenerator : ServerObteZo
    {
        private readonly View m_view;
        private readonly UserInput m_input;
        private ActivationState m_activationState = ActivationState.Deactivated;
        private int m_resolution = 96;
        private Size m_documentSize;
        private RulerBarViewGenerator m_rulerBar;
        private RulerBarViewGenerator m_verticalRulerBar;
        private StatusBarViewGenerator m_statusBar;
        private ViewMode m_viewMode = ViewMode.PrintLayout;

        public TextViewGenerator()
        {
            m_view = new View(new DocumentViewContent(this));
            m_input = new UserInput(new DocumentInput(this));
            DisplayColors = new Colors(this);
        }

        public event DocumentSizeChangedEventHandler DocumentSizeChanged;
        public event CaretStateEventHandler CaretStateChanged;
        public event EventHandler PageFormatChanged;
        public event TextContextMenuEventHandler TextContextMenuOpening;
        public event DrawShapeEventHandler DrawShape;
        public event ShowDialogBoxEventHandler ShowDialogBox;
        public event ShowErrorMessageEventHandler ShowErrorMessage;
        public event DrawComboboxEventHandler DrawCombobox;
        public event EventHandler RemoveCombobox;
        public event DrawDateControlEventHandler DrawDateControl;
        public event EventHandler RemoveDateControl;

        public View View
        {
            get { return m_view; }
        }

        public UserInput UserInput
        {
            get { return m_input; }
        }

        /// <summary>Where the client shows the view, in pixels.</summary>
        public Point Location { get; set; }

        /// <summary>The resolution the view is drawn at, in dots per inch.</summary>
        public int Resolution
        {
            get { return m_resolution; }
            set
            {
                m_resolution = Math.Max(24, value);
                m_view.Invalidate();
            }
        }

        /// <summary>Whether the view has the input focus; only then it shows the caret.</summary>
        public ActivationState ActivationState
        {
            get { return m_activationState; }
            set
            {
                if (m_activationState == value)
                    return;
                m_activationState = value;
                m_view.Invalidate();
                OnCaretStateChanged();
            }
        }

        public Colors DisplayColors { get; }

        public ViewMode ViewMode
        {
            get { return m_viewMode; }
            set
            {
                m_viewMode = value;
                m_view.Invalidate();
            }
        }

        public bool AllowDrag { get; set; }
        public bool AllowDrop { get; set; }
        public bool SelectObjects { get; set; }
        public bool DocumentTargetMarkers { get; set; }
        public bool DrawingMarkerLines { get; set; }
        public bool TextFrameMarkerLines { get; set; }
        public bool ControlChars { get; set; }

        /// <summary>The horizontal ruler that shows the page width and the input position.</summary>
        public RulerBarViewGenerator RulerBar
        {
            get { return m_rulerBar; }
            set { m_rulerBar = value; value?.Attach(this, false); }
        }

        public RulerBarViewGenerator VerticalRulerBar
        {
            get { return m_verticalRulerBar; }
            set { m_verticalRulerBar = value; value?.Attach(this, true); }
        }

        /// <summary>The status bar that shows page, line and column of the input position.</summary>
        public StatusBarViewGenerator StatusBar
        {
            get { return m_statusBar; }
            set { m_statusBar = value; value?.Attach(this); }
        }

        /// <summary>Sets the zoom so that the page or its text fits the view.</summary>
        public void Zoom(ZoomOption option)
        {
            int pageWidth = Core.PageWidthTwips, pageHeight = Core.PageHeightTwips;
            int textWidth = Tx.In2Tw(Core.PageSize.Width - Core.PageMargins.Left - Core.PageMargins.Right);
            int textHeight = Tx.In2Tw(Core.PageSize.Height - Core.PageMargins.Top - Core.PageMargins.Bottom);
            double pixelsPerTwip = m_resolution / 1440.0;
            double byWidth(int twips) => m_view.Size.Width / (twips * pixelsPerTwip);
            double byHeight(int twips) => m_view.Size.Height / (twips * pixelsPerTwip);
            double factor;
            switch (option)
            {
                case ZoomOption.WholePage:
                case ZoomOption.PageSize:
                    factor = Math.Min(byWidth(pageWidth), byHeight(pageHeight));
                    break;
                case ZoomOption.TextWidth:
                    factor = byWidth(textWidth);
                    break;
                case ZoomOption.TextSize:
                    factor = Math.Min(byWidth(textWidth), byHeight(textHeight));
                    break;
                default:
                    factor = byWidth(pageWidth);
                    break;
            }
            m_view.ZoomFactor = (int)Math.Floor(factor * 100);
        }

        /// <summary>Sets the zoom in percent.</summary>
        public void Zoom(int percent)
        {
            m_view.ZoomFactor = percent;
        }

        public enum DialogBoxKind
        {
            Find,
            Replace,
            Font,
            ForeColor,
            TextBackColor,
            FormattingStyles,
            FrameFillColor,
            FrameLineColor,
            ParagraphFormat,
            ListFormat,
            Tab,
            Language,
            InsertSymbol,
            InsertTable,
            TableFormat,
            TableOfContents,
            SectionFormat,
            PageColor,
            ImageAttributes,
            TextFrameAttributes,
            BarcodeAttributes,
            ChartAttributes,
            DrawingFrameAttributes
        }

        /// <summary>A dialog box of the engine; it shows its caption and closes on Enter or Escape.</summary>
        public DialogViewGenerator GetDialogBox(DialogBoxKind kind)
        {
            return GetDialogBox(kind, 0);
        }

        public DialogViewGenerator GetDialogBox(DialogBoxKind kind, int page)
        {
            return new DialogViewGenerator(kind.ToString());
        }

        protected override void OnCoreChanged(object sender, EventArgs e)
        {
            base.OnCoreChanged(sender, e);
            UpdateDocumentSize();
            m_view.Invalidate();
            m_statusBar?.Refresh();
        }

        protected override void OnCoreSelectionChanged(object sender, EventArgs e)
        {
            base.OnCoreSelectionChanged(sender, e);
            ScrollToCaret();
            m_view.Invalidate();
            m_statusBar?.Refresh();
            OnCaretStateChanged();
        }

        private void UpdateDocumentSize()
        {
            var lines = Core.LayoutLines();
            int pages = lines.Count == 0 ? 1 : lines[lines.Count - 1].Page + 1;
            var size = new Size(Core.PageWidthTwips, pages * Core.PageHeightTwips);
            if (size == m_documentSize)
                return;
            m_documentSize = size;
            DocumentSizeChanged?.Invoke(this, new DocumentSizeChangedEventArgs(size.Width, size.Height));
        }

        /// <summary>The document size in twips.</summary>
        internal Size DocumentSize
        {
            get
            {
                if (m_documentSize.IsEmpty)
                    UpdateDocumentSize();
                return m_documentSize;
            }
        }

        /// <summary>The caret rectangle in twips.</summary>
        internal Rectangle CaretBounds
        {
            get
            {
                var r = Core.CharBounds(Core.SelStart + Core.SelLength);
                return new Rectangle(r.X, r.Y, 20, r.Height);
            }
        }

        /// <summary>Scrolls the view so that the caret is in it.</summary>
        private void ScrollToCaret()
        {
            var caret = CaretBounds;
            float scale = m_view.Scale;
            int visibleHeight = (int)(m_view.Size.Height / scale), visibleWidth = (int)(m_view.Size.Width / scale);
            var location = m_view.Location;
            if (caret.Top < location.Y)
                location.Y = caret.Top;
            else if (caret.Bottom > location.Y + visibleHeight)
                location.Y = caret.Bottom - visibleHeight;
            if (caret.Left < location.X)
                location.X = Math.Max(-ScrollPaddingTwips, caret.Left - visibleWidth / 2);
            else if (caret.Right > location.X + visibleWidth)
                location.X = caret.Right - visibleWidth / 2;
            m_view.Location = location;
        }

        internal const int ScrollPaddingTwips = 0;

        private void OnCaretStateChanged()
        {
            var caret = CaretBounds;
            float scale = m_view.Scale;
            var location = new Point((int)((caret.X - m_view.Location.X) * scale), (int)((caret.Y - m_view.Location.Y) * scale));
            var size = new Size(Math.Max(1, (int)(caret.Width * scale)), (int)(caret.Height * scale));
            CaretStateChanged?.Invoke(this, new CaretStateEventArgs(
                m_activationState == ActivationState.Activated && Core.SelLength == 0, location, size, Direction.LeftToRight));
        }

        internal void OnShowErrorMessage(string caption, string message)
        {
            ShowErrorMessage?.Invoke(this, new ShowErrorMessageEventArgs(caption, message));
        }

        /// <summary>The colors of the view.</summary>
        public class Colors
        {
            private readonly TextViewGenerator m_owner;
            private Color m_desktopColor;

            internal Colors(TextViewGenerator owner)
            {
                m_owner = owner;
                ResetDesktopColor();
                ResetDarkShadowColor();
                ResetLightShadowColor();
                ResetHeaderFooterLabelColor();
                ResetHeaderFooterLineColor();
                FormFieldColor = Color.FromArgb(230, 230, 230);
                ActiveFormFieldColor = Color.FromArgb(200, 220, 255);
            }

            public Color DesktopColor
            {
                get { return m_desktopColor; }
                set
                {
                    m_desktopColor = value;
                    m_owner.m_view.Invalidate();
                }
            }

            public Color DarkShadowColor { get; set; }
            public Color LightShadowColor { get; set; }
            public Color HeaderFooterLabelColor { get; set; }
            public Color HeaderFooterLineColor { get; set; }
            public Color FormFieldColor { get; set; }
            public Color ActiveFormFieldColor { get; set; }

            public void ResetDesktopColor() { DesktopColor = Color.FromArgb(200, 200, 200); }
            public void ResetDarkShadowColor() { DarkShadowColor = Color.FromArgb(128, 128, 128); }
            public void ResetLightShadowColor() { LightShadowColor = Color.FromArgb(224, 224, 224); }
            public void ResetHeaderFooterLabelColor() { HeaderFooterLabelColor = Color.FromArgb(96, 96, 96); }
            public void ResetHeaderFooterLineColor() { HeaderFooterLineColor = Color.FromArgb(160, 160, 160); }
        }

        /// <summary>Draws the visible pages of the document with their text, the selection and the caret.</summary>
        private sealed class DocumentViewContent : ViewContent
        {
            private readonly TextViewGenerator m_owner;

            internal DocumentViewContent(TextViewGenerator owner)
            {
                m_owner = owner;
            }

            internal override int Resolution => m_owner.m_resolution;
            internal override int ScrollPadding => ScrollPaddingTwips;
            internal override Color BackColor => m_owner.DisplayColors.DesktopColor;

            internal override void Paint(Graphics g, View view)
            {
                var core = m_owner.Core;
                var visible = new Rectangle(view.Location, new Size((int)(view.Size.Width / view.Scale) + 1, (int)(view.Size.Height / view.Scale) + 1));
                var document = new Rectangle(Point.Empty, m_owner.DocumentSize);
                var clip = Rectangle.Intersect(visible, document);
                if (clip.IsEmpty)
                    return;
                core.Draw(g, clip, true, true, m_owner.m_activationState == ActivationState.Activated || core.SelLength > 0);
                using (var pen = new Pen(m_owner.DisplayColors.DarkShadowColor, 15))
                    for (int y = 0; y < document.Height; y += core.PageHeightTwips)
                        g.DrawRectangle(pen, 0, y, core.PageWidthTwips, core.PageHeightTwips);
            }
        }

        /// <summary>
        /// The editing of the document by keyboard and mouse, as the document core does it; in
        /// a read-only mode only the caret moves.
        /// </summary>
        private sealed class DocumentInput : InputHandler
        {
            private const int VK_BACK = 8, VK_RETURN = 13, VK_DELETE = 46;
            private readonly TextViewGenerator m_owner;
            private bool m_dragging;

            internal DocumentInput(TextViewGenerator owner)
            {
                m_owner = owner;
            }

            private ObteZoCore Core => m_owner.Core;

            /// <summary>The text part that takes typing and keys: an activated header or footer, else the main text.</summary>
            private ObteZoCore ActivePart => m_owner.Core.ActiveHeaderFooter?.Content ?? m_owner.Core;

            internal override void KeyDown(int keyCode, UserInput.ModifierKeys modifierKeys)
            {
                bool shift = (modifierKeys & UserInput.ModifierKeys.Shift) != 0;
                bool control = (modifierKeys & UserInput.ModifierKeys.Control) != 0;
                if (control && keyCode == 'A')
                    m_owner.SelectAll();
                else if (control && keyCode == 'Z')
                    m_owner.Undo();
                else if (control && keyCode == 'Y')
                    m_owner.Redo();
                else if (keyCode == VK_DELETE)
                {
                    if (m_owner.CanEdit)
                        ActivePart.KeyDown(Keys.Delete, shift);
                }
                else if (keyCode != VK_BACK && keyCode != VK_RETURN)
                    ActivePart.KeyDown((Keys)keyCode, shift);
            }

            internal override void KeyPress(int keyChar, UserInput.ModifierKeys modifierKeys)
            {
                if (!m_owner.CanEdit || (modifierKeys & (UserInput.ModifierKeys.Control | UserInput.ModifierKeys.Alt)) == UserInput.ModifierKeys.Control)
                    return;
                if (keyChar == VK_BACK)
                    ActivePart.KeyDown(Keys.Back, false);
                else if (keyChar <= char.MaxValue)
                    ActivePart.TypeChar((char)keyChar);
            }

            internal override void MouseDown(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys)
            {
                if ((buttons & UserInput.MouseButtons.Left) == 0)
                    return;
                m_owner.ActivationState = ActivationState.Activated;
                Core.Click(m_owner.m_view.ToContent(location), (modifierKeys & UserInput.ModifierKeys.Shift) != 0);
                m_dragging = true;
            }

            internal override void MouseMove(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys)
            {
                if (m_dragging && (buttons & UserInput.MouseButtons.Left) != 0)
                    Core.Click(m_owner.m_view.ToContent(location), true);
            }

            internal override void MouseUp(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys)
            {
                m_dragging = false;
            }

            internal override void MouseDoubleClick(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys)
            {
                Core.Click(m_owner.m_view.ToContent(location), false);
                m_owner.SelectWord();
            }

            internal override void MouseWheel(Point location, int delta, UserInput.ModifierKeys modifierKeys)
            {
                var view = m_owner.m_view;
                int y = view.Location.Y - delta * 3 * Core.CharBounds(0).Height / 120;
                view.Location = new Point(view.Location.X, Math.Max(0, Math.Min(y, m_owner.DocumentSize.Height - (int)(view.Size.Height / view.Scale))));
            }
        }
    }
}
