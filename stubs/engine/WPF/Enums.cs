// Engine stand-in: units, zoom options, clipboard formats and drawing shapes the WPF control
// names, and the conversion of twips to and from the .NET units.
using System;

namespace NorvoZo
{
    public enum MeasuringUnit
    {
        Twips = 0,
        Millimeter = 1,
        Inch = 2,
        Point = 3,
        Pixel = 4
    }

    public enum ZoomOption
    {
        FullPage = 1,
        PageWidth = 2,
        Text = 3
    }

    public enum ClipboardFormat
    {
        None = 0,
        PlainText = 1,
        ObteZoFormat = 2,
        RichTextFormat = 3,
        HtmlFormat = 4,
        EnhancedMetafile = 5,
        Bitmap = 6,
        TextFrame = 7,
        Chart = 8,
        Barcode = 9,
        Drawing = 10,
        Xml = 11,
        Png = 12,

        // the names the worker (006) reads the formats under
        Unknown = None,
        Text = PlainText,
        XTFormat = PlainText,
        TextFormat = ObteZoFormat,
        Html = HtmlFormat,
        HTMLFormat = HtmlFormat,
        Rtf = RichTextFormat,
        NativeRTF = RichTextFormat,
        PNG = Png,
        Image = Bitmap,
        NorvoZo_TextFrame = TextFrame,
        NorvoZo_Chart = Chart,
        NorvoZo_Barcode = Barcode,
        NorvoZo_Drawing = Drawing
    }

    /// <summary>
    /// Converts twips to and from the .NET units (96 pixels an inch).
    /// </summary>
    public static class TwipsConverter
    {
        private static double TwipsPer(MeasuringUnit unit)
        {
            switch (unit)
            {
                case MeasuringUnit.Millimeter: return 1440 / 25.4;
                case MeasuringUnit.Inch: return 1440;
                case MeasuringUnit.Point: return 20;
                case MeasuringUnit.Pixel: return 15;
            }
            return 1;
        }

        public static double Tw2DotNet(double twips, MeasuringUnit unit)
        {
            return twips / TwipsPer(unit);
        }

        public static double Tw2DotNet(double twips, MeasuringUnit unit, int decimals)
        {
            return Math.Round(twips / TwipsPer(unit), decimals);
        }

        public static int DotNet2Tw(double value, MeasuringUnit unit)
        {
            return (int)Math.Round(value * TwipsPer(unit));
        }
    }
}

namespace NorvoZo.Drawing
{
    /// <summary>
    /// The shapes a drawing can hold.
    /// </summary>
    public enum ShapeType
    {
        Line, BentConnector3, CurvedConnector3, Rectangle, RoundRectangle, Snip1Rectangle,
        Snip2SameRectangle, Snip2DiagonalRectangle, SnipRoundRectangle, Round1Rectangle,
        Round2SameRectangle, Round2DiagonalRectangle, Ellipse, Triangle, RightTriangle, Parallelogram,
        NonIsoscelesTrapezoid, Diamond, Pentagon, Hexagon, Heptagon, Octagon, Decagon, Dodecagon, Pie,
        Chord, Teardrop, Frame, HalfFrame, Corner, DiagonalStripe, Plus, Plaque, Can, Cube, Bevel, Donut,
        NoSmoking, BlockArc, FoldedCorner, SmileyFace, Heart, LightningBolt, Sun, Moon, Cloud, Arc,
        BracketPair, BracePair, LeftBracket, RightBracket, LeftBrace, RightBrace, RightArrow, LeftArrow,
        UpArrow, DownArrow, LeftRightArrow, UpDownArrow, QuadArrow, LeftRightUpArrow, BentArrow,
        UTurnArrow, LeftUpArrow, BentUpArrow, CurvedRightArrow, CurvedLeftArrow, CurvedUpArrow,
        CurvedDownArrow, StripedRightArrow, NotchedRightArrow, HomePlate, Chevron, RightArrowCallout,
        DownArrowCallout, LeftArrowCallout, UpArrowCallout, LeftRightArrowCallout, QuadArrowCallout,
        CircularArrow, MathPlus, MathMinus, MathMultiply, MathDivide, MathEqual, MathNotEqual,
        FlowChartProcess, FlowChartAlternateProcess, FlowChartDecision, FlowChartInputOutput,
        FlowChartPredefinedProcess, FlowChartInternalStorage, FlowChartDocument, FlowChartMultidocument,
        FlowChartTerminator, FlowChartPreparation, FlowChartManualInput, FlowChartManualOperation,
        FlowChartConnector, FlowChartOffpageConnector, FlowChartPunchedCard, FlowChartPunchedTape,
        FlowChartSummingJunction, FlowChartOr, FlowChartCollate, FlowChartSort, FlowChartExtract,
        FlowChartMerge, FlowChartOnlineStorage, FlowChartDelay, FlowChartMagneticTape,
        FlowChartMagneticDisk, FlowChartMagneticDrum, FlowChartDisplay, IrregularSeal1, IrregularSeal2,
        Star4, Star5, Star6, Star7, Star8
    }
}

namespace NorvoZo
{
    /// <summary>
    /// A formula the table cell cannot compute; CharacterIndex is the one-based position of the
    /// fault.
    /// </summary>
    public class FormulaException : Exception
    {
        public FormulaException(string message, int characterIndex) : base(message)
        {
            CharacterIndex = characterIndex;
        }

        public int CharacterIndex { get; private set; }
    }

    /// <summary>
    /// A number format the table cell does not know.
    /// </summary>
    public class NumberFormatException : Exception
    {
        public NumberFormatException(string message) : base(message)
        {
        }
    }
}
