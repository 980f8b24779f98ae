// Engine stand-in: the document's parts, view modes and page margins.
using System;

namespace NorvoZo
{
    /// <summary>
    /// The part of a document text belongs to.
    /// </summary>
    public enum TextPart
    {
        None = 0,
        MainText = 1,
        Body = MainText,
        BodyPart = MainText,
        BodyText = MainText,
        HeaderFooter = 2,
        MainTextFrame = 3,
        ShadowCursor = 4
    }

    public enum ViewMode
    {
        Normal = 0,
        PrintLayout = Normal,
        SimpleControl = 1,
        Draft = 2,
        DraftLayout = Draft,
        DraftView = Draft,
        FloatingText = 3,
        NormalOrdered = 4,
        Design = 5
    }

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
