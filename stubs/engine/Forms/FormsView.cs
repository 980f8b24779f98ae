// Engine stand-in: the kernel's view in a Windows Forms control window. The core paints its
// document into the window (at 100 %, from the top of the first page) and takes the window's
// typed characters, Backspace/Delete and Enter (where the text can be edited), arrows, Home/End
// and left clicks, unless a handler of the control's own events has handled them.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private Control m_formsControl;

        /// <summary>
        /// Whether the window's input may change the text, as the control computes it.
        /// </summary>
        internal bool CanEdit = true;

        /// <summary>
        /// Paints into the control's window and takes its input; null lets the last window go.
        /// </summary>
        private void OwnWindow(Control control)
        {
            if (m_formsControl != null)
            {
                m_formsControl.Paint -= PaintWindow;
                m_formsControl.PreviewKeyDown -= PreviewWindowKey;
                m_formsControl.KeyDown -= WindowKeyDown;
                m_formsControl.KeyPress -= WindowKeyPress;
                m_formsControl.MouseDown -= WindowMouseDown;
            }
            m_formsControl = control;
            if (control != null)
            {
                control.Paint += PaintWindow;
                control.PreviewKeyDown += PreviewWindowKey;
                control.KeyDown += WindowKeyDown;
                control.KeyPress += WindowKeyPress;
                control.MouseDown += WindowMouseDown;
            }
        }

        private void PaintWindow(object sender, PaintEventArgs e)
        {
            Rectangle clip = e.ClipRectangle;
            GraphicsState state = e.Graphics.Save();
            e.Graphics.ScaleTransform(1f / TwipsPerPixel, 1f / TwipsPerPixel);
            Draw(e.Graphics, new Rectangle(clip.X * TwipsPerPixel, clip.Y * TwipsPerPixel, clip.Width * TwipsPerPixel,
                clip.Height * TwipsPerPixel), true, true, Focused || m_selLength > 0);
            e.Graphics.Restore(state);
        }

        // The arrows move the caret, not the focus.
        private void PreviewWindowKey(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                e.IsInputKey = true;
        }

        // Backspace and Enter arrive as typed characters.
        private void WindowKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled && e.KeyCode != Keys.Back && e.KeyCode != Keys.Return && (CanEdit || e.KeyCode != Keys.Delete))
                e.Handled = KeyDown(e.KeyCode, e.Shift);
        }

        private void WindowKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!e.Handled && CanEdit)
                e.Handled = e.KeyChar == '\b' ? KeyDown(Keys.Back, false) : TypeChar(e.KeyChar);
        }

        private void WindowMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            m_formsControl.Focus();
            Click(new Point(e.X * TwipsPerPixel, e.Y * TwipsPerPixel), (Control.ModifierKeys & Keys.Shift) != 0);
        }
    }
}
