/*
 * Numbers selection properties alphabetically without gaps, from Baseline at 0 to Underline at 16.
 */
namespace NorvoZo.Web.Server;

enum SelectionProperty
{
    Baseline,
    Bold,
    Culture,
    FontName,
    FontSize,
    ForeColor,
    FormattingStyle,
    Italic,
    Length,
    ListFormat,
    ParagraphFormat,
    SectionFormat,
    Start,
    Strikeout,
    Text,
    TextBackColor,
    Underline
}
