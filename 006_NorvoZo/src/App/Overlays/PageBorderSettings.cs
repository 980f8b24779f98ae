/*
 * Reduces a page border's four per-side widths and colors to one width, one color and a set of
 * visible sides, so a single setting can represent the whole border. When the border has no lines
 * at all, width and color fall back to static last-user values shared by every instance, which
 * start at 20 and the system window-text color. Setting the last-user color raises
 * LastUserColorChanged. Differing sides are reported as -1 for the width and null for the color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Frames;
using BorderSides = NorvoZo.BorderSides;

namespace App.Overlays
{
    internal class PageBorderSettings
    {
        /// <summary>
        /// Shared across all instances and changed only through LastUserWidth and LastUserColor.
        /// </summary>
        private static int _lastUserWidth;
        private static System.Drawing.Color _lastUserColor;

        internal static event EventHandler LastUserColorChanged;

        private static void OnLastUserColorChanged()
        {
            var handler = LastUserColorChanged;
            if (handler != null)
                handler(LastUserColor, EventArgs.Empty);
        }

        static PageBorderSettings()
        {
            // A static constructor runs before any static member is used, including adding an
            // event handler, so the event raised by this color assignment reaches no subscriber.
            LastUserWidth = 20;
            LastUserColor = SystemColors.WindowText;
        }

        public PageBorderSettings(NorvoZo.PageBorder border)
        {
            Width = GetBorderWidth(border);
            Color = GetBorderColor(border);
            VisibleBorders = GetVisibleBorders(border);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public BorderSides VisibleBorders { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int Width { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public System.Drawing.Color? Color { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int LastUserWidth
        {
            get
            {
                return _lastUserWidth;
            }
            set
            {
                _lastUserWidth = value;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static System.Drawing.Color LastUserColor
        {
            get
            {
                return _lastUserColor;
            }
            set
            {
                _lastUserColor = value;
                OnLastUserColorChanged();
            }
        }

        internal static BorderSides GetVisibleBorders(NorvoZo.PageBorder border)
        {
            BorderSides sides = default(BorderSides);
            // Only a positive width makes a side visible; a zero or negative width leaves that
            // flag unset.
            if (border.LeftLineWidth > 0)
                sides |= BorderSides.Left;
            if (border.TopLineWidth > 0)
                sides |= BorderSides.Top;
            if (border.RightLineWidth > 0)
                sides |= BorderSides.Right;
            if (border.BottomLineWidth > 0)
                sides |= BorderSides.Bottom;
            return sides;
        }

        public static int GetBorderWidth(NorvoZo.PageBorder border)
        {
            // A border with no lines at all shows the width the user last chose.
            if (border.LeftLineWidth == 0 && border.TopLineWidth == 0 && border.RightLineWidth == 0 && border.BottomLineWidth == 0)
                return LastUserWidth;

            var widths = new List<int>();
            if (border.LeftLineWidth > 0)
                widths.Add(border.LeftLineWidth);
            if (border.TopLineWidth > 0)
                widths.Add(border.TopLineWidth);
            if (border.RightLineWidth > 0)
                widths.Add(border.RightLineWidth);
            if (border.BottomLineWidth > 0)
                widths.Add(border.BottomLineWidth);

            // Example: widths 20, 0, 20, 20 give 20 because zero sides are skipped, while 20 and
            // 30 give -1; if no width is positive but some are nonzero, the list is empty and -1
            // is returned as well.
            if (widths.Count > 0)
            {
                int first = widths.First();
                if (widths.All(x => x == first))
                    return first;
            }
            return -1;
        }

        internal static System.Drawing.Color? GetBorderColor(NorvoZo.PageBorder border)
        {
            if (border.LeftLineWidth == 0 && border.TopLineWidth == 0 && border.RightLineWidth == 0 && border.BottomLineWidth == 0)
                return LastUserColor;

            // Color equality compares more than the ARGB value, so the system color itself, still
            // marked as a known color, is returned only when every side holds that exact value.
            if (border.LeftLineColor == SystemColors.WindowText && border.TopLineColor == SystemColors.WindowText && border.RightLineColor == SystemColors.WindowText && border.BottomLineColor == SystemColors.WindowText)
                return SystemColors.WindowText;

            // Otherwise the sides are compared by ARGB value, including sides whose width is zero;
            // when all four match, the left color is returned.
            if (border.LeftLineColor.ToArgb() == border.TopLineColor.ToArgb()
                && border.TopLineColor.ToArgb() == border.RightLineColor.ToArgb()
                && border.RightLineColor.ToArgb() == border.BottomLineColor.ToArgb())
                return border.LeftLineColor;

            // null signals that the side colors differ.
            return null;
        }
    }
}
