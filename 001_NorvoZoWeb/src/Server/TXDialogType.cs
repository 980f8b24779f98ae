/*
 * Numbers dialog kinds from Unknown at 0 to TableOfContentsDialog at 22; codes 8, 10 and 11 are
 * unused.
 */
using System.Reflection;

namespace NorvoZo.Web.Server;

[Obfuscation(Exclude = true)]
enum TXDialogType
{
    Unknown,
    FontDialog,
    ParagraphFormatDialog,
    InsertTableDialog,
    ChildDialog,
    /// <summary>
    /// The explicit 5 equals the implicit value after ChildDialog at 4.
    /// </summary>
    ListFormatDialog = 5,
    FormattingStylesDialog,
    SectionFormatDialog,
    /// <summary>
    /// Code 8 is skipped here; TabDialog at 12 then starts the run to 22.
    /// </summary>
    TableFormatDialog = 9,
    TabDialog = 12,
    ObjectAttributesDialog,
    FindDialog,
    ReplaceDialog,
    ForeColorDialog,
    TextBackColorDialog,
    InsertSymbolDialog,
    FrameFillColorDialog,
    FrameLineColorDialog,
    PageColorDialog,
    TableOfContentsDialog
}
