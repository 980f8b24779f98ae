/*
 * Undefined is -1, so the default value 0 is Auto; FootnoteText is 5.
 */
namespace NorvoZo.Web.Server;

enum TextPartType
{
    Undefined = -1,
    Auto,
    MainText,
    HeaderFooter,
    TextFrame,
    FootnoteSection,
    FootnoteText
}
