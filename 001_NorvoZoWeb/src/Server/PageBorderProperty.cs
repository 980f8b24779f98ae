/*
 * Numbers page border settings alphabetically from 0 to 16, with a distance, line color and line
 * width for each side.
 */
namespace NorvoZo.Web.Server;

enum PageBorderProperty
{
    BottomDistance,
    BottomLineColor,
    BottomLineWidth,
    FirstPageOnly,
    LeftDistance,
    LeftLineColor,
    LeftLineWidth,
    MeasureFromText,
    OmitFirstPage,
    RightDistance,
    RightLineColor,
    RightLineWidth,
    SurroundFooter,
    SurroundHeader,
    TopDistance,
    TopLineColor,
    TopLineWidth
}
