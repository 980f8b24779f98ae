/*
 * Two block kinds: Table is 0 and Paragraph is 1.
 */
namespace NorvoZo.Web.Server;

enum MergeBlockType
{
    Table,
    Paragraph
}
