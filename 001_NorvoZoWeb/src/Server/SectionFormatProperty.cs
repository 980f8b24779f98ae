/*
 * Numbers section format settings from 0 to 11 without gaps, so PageBorder is 8.
 */
namespace NorvoZo.Web.Server;

enum SectionFormatProperty
{
    BreakKind,
    ColumnDistances,
    ColumnLineColor,
    ColumnLineWidth,
    Columns,
    ColumnWidths,
    EqualColumnWidth,
    Landscape,
    PageBorder,
    PageMargins,
    PageSize,
    RestartPageNumbering
}
