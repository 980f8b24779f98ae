// Engine stand-in: page margins.
using System;

namespace NorvoZo
{
    /// <summary>
    /// Page margins in hundredths of an inch.
    /// </summary>
    public partial class PageMargins
    {
        public PageMargins()
        {
        }

        public PageMargins(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public void CopyTo(PageMargins target)
        {
            target.Left = Left;
            target.Top = Top;
            target.Right = Right;
            target.Bottom = Bottom;
        }
    }
}
