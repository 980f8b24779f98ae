// Engine stand-in: keyboard and mouse input. Typed characters replace the selection; Backspace
// and Delete remove the selection or one character; the arrows, Home and End move the caret (with
// Shift they extend the selection); Enter starts a new paragraph; a click places the caret.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        /// <summary>
        /// Types a character at the input position.
        /// </summary>
        internal bool TypeChar(char c)
        {
            if (c == '\r')
                c = '\n';
            if (char.IsControl(c) && c != '\n' && c != '\t')
                return false;
            ReplaceSelection(c.ToString());
            return true;
        }

        /// <summary>
        /// Handles a key; false when the key does nothing.
        /// </summary>
        internal bool KeyDown(Keys key, bool shift)
        {
            int caret = Caret;
            List<LayoutLine> lines = LayoutLines();
            LayoutLine line = lines[LineIndexOf(lines, caret)];
            int lineIndex = LineIndexOf(lines, caret);
            int lineEnd = line.Start + line.Length - (lineIndex < lines.Count - 1 ? 1 : 0);
            switch (key)
            {
                case Keys.Return:
                    return TypeChar('\n');
                case Keys.Back:
                    if (m_selLength == 0 && m_selStart == 0)
                        return false;
                    if (m_selLength == 0)
                        Select(m_selStart - 1, 1);
                    ReplaceSelection(string.Empty);
                    return true;
                case Keys.Delete:
                    if (m_selLength == 0 && m_selStart == m_text.Length)
                        return false;
                    if (m_selLength == 0)
                        Select(m_selStart, 1);
                    ReplaceSelection(string.Empty);
                    return true;
                case Keys.Left:
                    return MoveCaret(shift || m_selLength == 0 ? caret - 1 : m_selStart, shift);
                case Keys.Right:
                    return MoveCaret(shift || m_selLength == 0 ? caret + 1 : m_selStart + m_selLength, shift);
                case Keys.Home:
                    return MoveCaret(line.Start, shift);
                case Keys.End:
                    return MoveCaret(lineEnd, shift);
                case Keys.Up:
                case Keys.Down:
                    int target = lineIndex + (key == Keys.Up ? -1 : 1);
                    if (target < 0 || target >= lines.Count)
                        return false;
                    LayoutLine next = lines[target];
                    int nextEnd = next.Start + next.Length - (target < lines.Count - 1 ? 1 : 0);
                    return MoveCaret(Math.Min(next.Start + caret - line.Start, nextEnd), shift);
            }
            return false;
        }

        /// <summary>
        /// Places the caret at a point in twips; with shift, the selection extends to it.
        /// </summary>
        internal void Click(Point location, bool shift)
        {
            MoveCaret(PositionAt(location), shift);
        }

        private int m_anchor = -1;

        /// <summary>
        /// The end of the selection the caret is at.
        /// </summary>
        private int Caret
        {
            get { return m_anchor == m_selStart + m_selLength ? m_selStart : m_selStart + m_selLength; }
        }

        private bool MoveCaret(int position, bool extend)
        {
            position = Math.Max(0, Math.Min(position, m_text.Length));
            int anchor = extend ? (m_anchor >= 0 && (m_anchor == m_selStart || m_anchor == m_selStart + m_selLength) ? m_anchor : m_selStart) : position;
            Select(Math.Min(anchor, position), Math.Abs(position - anchor));
            m_anchor = anchor;
            return true;
        }
    }
}
