/*
 * Numbers the kinds of document item from HypertextLink at 0; codes 2 and 9 are left unused.
 */
namespace NorvoZo.Web.Server;

enum ItemType
{
    HypertextLink,
    DocumentLink,
    DocumentTarget = 3,
    Link,
    PageNumber,
    FieldAdapter,
    ApplicationField,
    Chart,
    Frame = 10,
    MergeBlock,
    HeaderFooter,
    ImagePlaceholder,
    TextField,
    Shape,
    DrawingCanvas,
    DrawingFrame
}
