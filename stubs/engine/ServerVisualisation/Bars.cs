// Engine stand-in: the rulers, the status bar and the dialog boxes of a text view generator, each
// with its own view. A ruler shows the page width in inches, the status bar the page, line and
// column of the input position; a dialog box shows its caption and closes on Enter or Escape.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorvoZo.ServerVisualisation
{
    public enum RulerBarBorderStyle
    {
        None,
        FixedSingle,
        Fixed3D
    }

    public enum RulerBarScaleUnit
    {
        Inch,
        Centimeter,
        Point
    }

    public enum RulerBarFormulaMode
    {
        DesignMode,
        Word,
        RulerBarFormulaInsertMode
    }

    public enum StatusBarBorderStyle
    {
        None,
        FixedSingle,
        Fixed3D
    }

    /// <summary>What a bar or a dialog box shows; drawn in pixels (one twip is one unit here).</summary>
    internal abstract class BarContent : ViewContent
    {
        internal int BarResolution = 96;
        internal override int Resolution => 1440;
        internal override Color BackColor => Color.FromArgb(240, 240, 240);
    }

    public class RulerBarViewGenerator : IDisposable
    {
        private readonly View m_view;
        private TextViewGenerator m_owner;
        private bool m_vertical;

        public RulerBarViewGenerator()
        {
            m_view = new View(new RulerContent(this));
            UserInput = new UserInput(null);
            DisplayColors = new Colors(m_view);
        }

        public View View => m_view;
        public UserInput UserInput { get; }
        public Colors DisplayColors { get; }
        public Point Location { get; set; }
        public int Resolution { get; set; } = 96;
        public RulerBarBorderStyle BorderStyle { get; set; }
        public RulerBarScaleUnit ScaleUnit { get; set; }
        public RulerBarFormulaMode FormulaMode { get; set; }
        public bool EnablePageMargins { get; set; } = true;
        public bool ReadOnly { get; set; }

        public void Create()
        {
        }

        public void Dispose()
        {
            m_owner = null;
        }

        public void ResetDisplayColors()
        {
            DisplayColors.Reset();
        }

        internal void Attach(TextViewGenerator owner, bool vertical)
        {
            m_owner = owner;
            m_vertical = vertical;
            owner.View.Changed += (s, e) => m_view.Invalidate();
        }

        public class Colors
        {
            private readonly View m_view;

            internal Colors(View view)
            {
                m_view = view;
                Reset();
            }

            internal void Reset()
            {
                ResetBackColor();
                ResetGradientBackColor();
                ResetForeColor();
                ResetRulerColor();
                ResetSeparatorColorDark();
                ResetSeparatorColorLight();
            }

            public Color BackColor { get; set; }
            public Color GradientBackColor { get; set; }
            public Color ForeColor { get; set; }
            public Color RulerColor { get; set; }
            public Color SeparatorColorDark { get; set; }
            public Color SeparatorColorLight { get; set; }

            public void ResetBackColor() { BackColor = Color.FromArgb(240, 240, 240); m_view.Invalidate(); }
            public void ResetGradientBackColor() { GradientBackColor = Color.FromArgb(240, 240, 240); }
            public void ResetForeColor() { ForeColor = Color.Black; }
            public void ResetRulerColor() { RulerColor = Color.White; }
            public void ResetSeparatorColorDark() { SeparatorColorDark = Color.Gray; }
            public void ResetSeparatorColorLight() { SeparatorColorLight = Color.White; }
        }

        private sealed class RulerContent : BarContent
        {
            private readonly RulerBarViewGenerator m_ruler;

            internal RulerContent(RulerBarViewGenerator ruler)
            {
                m_ruler = ruler;
            }

            internal override Color BackColor => m_ruler.DisplayColors.BackColor;

            internal override void Paint(Graphics g, View view)
            {
                var doc = m_ruler.m_owner;
                if (doc == null)
                    return;
                // the ruler follows the document view: one inch is 1440 twips there
                float scale = doc.View.Scale;
                int offset = m_ruler.m_vertical ? doc.View.Location.Y : doc.View.Location.X;
                int length = m_ruler.m_vertical ? doc.DocumentSize.Height : doc.Core.PageWidthTwips;
                float thickness = m_ruler.m_vertical ? view.Size.Width : view.Size.Height;
                using (var brush = new SolidBrush(m_ruler.DisplayColors.RulerColor))
                using (var pen = new Pen(m_ruler.DisplayColors.ForeColor))
                {
                    float start = -offset * scale, end = (length - offset) * scale;
                    if (m_ruler.m_vertical)
                        g.FillRectangle(brush, 2, start, thickness - 4, end - start);
                    else
                        g.FillRectangle(brush, start, 2, end - start, thickness - 4);
                    for (int t = 0; t <= length; t += 360)
                    {
                        float at = (t - offset) * scale, tick = t % 1440 == 0 ? thickness / 2 : thickness / 5;
                        if (m_ruler.m_vertical)
                            g.DrawLine(pen, thickness - tick, at, thickness, at);
                        else
                            g.DrawLine(pen, at, thickness - tick, at, thickness);
                    }
                }
            }
        }
    }

    public class StatusBarViewGenerator : IDisposable
    {
        private readonly View m_view;
        private TextViewGenerator m_owner;

        public StatusBarViewGenerator()
        {
            m_view = new View(new StatusContent(this));
            UserInput = new UserInput(null);
            DisplayColors = new Colors(m_view);
            PageText = "Page";
            SectionText = "Section";
            LineText = "Line";
            ColumnText = "Column";
            ShowPage = ShowLine = ShowColumn = ShowZoom = true;
        }

        public View View => m_view;
        public UserInput UserInput { get; }
        public Colors DisplayColors { get; }
        public Point Location { get; set; }
        public int Resolution { get; set; } = 96;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 8f);
        public StatusBarBorderStyle BorderStyle { get; set; }
        public string PageText { get; set; }
        public string SectionText { get; set; }
        public string LineText { get; set; }
        public string ColumnText { get; set; }
        public string PageCounterText { get; set; }
        public string SectionCounterText { get; set; }
        public bool ShowPage { get; set; }
        public bool ShowPageCounter { get; set; }
        public bool ShowSection { get; set; }
        public bool ShowSectionCounter { get; set; }
        public bool ShowLine { get; set; }
        public bool ShowColumn { get; set; }
        public bool ShowLanguage { get; set; }
        public bool ShowKeyStates { get; set; }
        public bool ShowZoom { get; set; }
        public bool ShowZoomTrackBar { get; set; }

        public void Create()
        {
        }

        public void Dispose()
        {
            m_owner = null;
        }

        public void ResetDisplayColors()
        {
            DisplayColors.Reset();
        }

        internal void Attach(TextViewGenerator owner)
        {
            m_owner = owner;
            Refresh();
        }

        internal void Refresh()
        {
            m_view.Invalidate();
        }

        public class Colors
        {
            private readonly View m_view;

            internal Colors(View view)
            {
                m_view = view;
                Reset();
            }

            internal void Reset()
            {
                ResetBackColor();
                ResetGradientBackColor();
                ResetBackColorTop();
                ResetBackColorMiddle();
                ResetBackColorBottom();
                ResetForeColor();
                ResetFrameColor();
                ResetSeparatorColorDark();
                ResetSeparatorColorLight();
            }

            public Color BackColor { get; set; }
            public Color GradientBackColor { get; set; }
            public Color BackColorTop { get; set; }
            public Color BackColorMiddle { get; set; }
            public Color BackColorBottom { get; set; }
            public Color ForeColor { get; set; }
            public Color FrameColor { get; set; }
            public Color SeparatorColorDark { get; set; }
            public Color SeparatorColorLight { get; set; }

            public void ResetBackColor() { BackColor = Color.FromArgb(240, 240, 240); m_view.Invalidate(); }
            public void ResetGradientBackColor() { GradientBackColor = Color.FromArgb(240, 240, 240); }
            public void ResetBackColorTop() { BackColorTop = Color.FromArgb(240, 240, 240); }
            public void ResetBackColorMiddle() { BackColorMiddle = Color.FromArgb(240, 240, 240); }
            public void ResetBackColorBottom() { BackColorBottom = Color.FromArgb(240, 240, 240); }
            public void ResetForeColor() { ForeColor = Color.Black; }
            public void ResetFrameColor() { FrameColor = Color.Gray; }
            public void ResetSeparatorColorDark() { SeparatorColorDark = Color.Gray; }
            public void ResetSeparatorColorLight() { SeparatorColorLight = Color.White; }
        }

        private sealed class StatusContent : BarContent
        {
            private readonly StatusBarViewGenerator m_bar;

            internal StatusContent(StatusBarViewGenerator bar)
            {
                m_bar = bar;
            }

            internal override Color BackColor => m_bar.DisplayColors.BackColorMiddle;

            internal override void Paint(Graphics g, View view)
            {
                var doc = m_bar.m_owner;
                if (doc == null)
                    return;
                var core = doc.Core;
                var lines = core.LayoutLines();
                int caret = core.SelStart;
                int index = core.LineIndexOf(lines, caret);
                var line = lines[index];
                int pages = lines[lines.Count - 1].Page + 1;
                string text = string.Empty;
                if (m_bar.ShowPage)
                    text += string.Format("{0} {1}/{2}    ", m_bar.PageText, line.Page + 1, pages);
                if (m_bar.ShowLine)
                    text += string.Format("{0} {1}    ", m_bar.LineText, index + 1);
                if (m_bar.ShowColumn)
                    text += string.Format("{0} {1}    ", m_bar.ColumnText, caret - line.Start + 1);
                if (m_bar.ShowZoom)
                    text += string.Format("{0}%", doc.View.ZoomFactor);
                using (var brush = new SolidBrush(m_bar.DisplayColors.ForeColor))
                    g.DrawString(text, m_bar.Font, brush, 4, 2);
            }
        }
    }

    /// <summary>A dialog box of the engine: its view shows the caption; Enter or Escape closes it.</summary>
    public class DialogViewGenerator : IDisposable
    {
        private readonly View m_view;

        internal DialogViewGenerator(string caption)
        {
            Caption = caption;
            m_view = new View(new DialogContent(this));
            m_view.Size = new Size(360, 120);
            UserInput = new UserInput(new DialogInput(this));
        }

        public event CaretStateEventHandler CaretStateChanged;
        public event EventHandler Closed;
        public event ShowDialogBoxEventHandler ShowDialogBox;
        public event ShowErrorMessageEventHandler ShowErrorMessage;

        public string Caption { get; }
        public View View => m_view;
        public UserInput UserInput { get; }
        public ActivationState ActivationState { get; set; }

        public void Dispose()
        {
        }

        private void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private sealed class DialogContent : BarContent
        {
            private readonly DialogViewGenerator m_dialog;

            internal DialogContent(DialogViewGenerator dialog)
            {
                m_dialog = dialog;
            }

            internal override void Paint(Graphics g, View view)
            {
                using (var font = new Font(FontFamily.GenericSansSerif, 9f))
                {
                    g.DrawString(m_dialog.Caption, font, Brushes.Black, 10, 10);
                    g.DrawRectangle(Pens.Gray, view.Size.Width - 90, view.Size.Height - 40, 80, 28);
                    g.DrawString("OK", font, Brushes.Black, view.Size.Width - 60, view.Size.Height - 34);
                }
            }
        }

        private sealed class DialogInput : InputHandler
        {
            private readonly DialogViewGenerator m_dialog;

            internal DialogInput(DialogViewGenerator dialog)
            {
                m_dialog = dialog;
            }

            internal override void KeyDown(int keyCode, UserInput.ModifierKeys modifierKeys)
            {
                if (keyCode == 13 || keyCode == 27)
                    m_dialog.Close();
            }

            internal override void MouseUp(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys)
            {
                var size = m_dialog.m_view.Size;
                if (new Rectangle(size.Width - 90, size.Height - 40, 80, 28).Contains(location))
                    m_dialog.Close();
            }
        }
    }
}
