/*
 * Numbers paragraph format settings alphabetically from 0 to 21 with no gaps, so inserting a name
 * shifts every later value by one.
 */
namespace NorvoZo.Web.Server;

enum ParagraphFormatProperty
{
    AbsoluteLineSpacing,
    Alignment,
    BackColor,
    BottomDistance,
    Direction,
    Frame,
    FrameDistance,
    FrameLineColor,
    FrameLineWidth,
    FrameStyle,
    HangingIndent,
    Justification,
    KeepLinesTogether,
    KeepWithNext,
    LeftIndent,
    LineSpacing,
    PageBreakBefore,
    RightIndent,
    TabPositions,
    TabTypes,
    TopDistance,
    WidowOrphanLines
}
