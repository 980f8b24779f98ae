// Engine stand-in: the engine's own dialogs the WPF control opens (formatting styles, list format,
// font, paragraph, tabs, language, table format, table of contents, and the layout of barcodes,
// drawings and text frames; page is the dialog page shown first). The stand-in has none of these
// dialogs: each answers Cancel, as a dialog closed without a change.
using System.Windows.Forms;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        internal DialogResult FormattingStylesDialog() { return DialogResult.Cancel; }
        internal DialogResult ListFormatDialog() { return DialogResult.Cancel; }
        internal DialogResult FontDialog() { return DialogResult.Cancel; }
        internal DialogResult ParagraphFormatDialog() { return DialogResult.Cancel; }
        internal DialogResult TabDialog() { return DialogResult.Cancel; }
        internal DialogResult LanguageDialog() { return DialogResult.Cancel; }
        internal DialogResult TableFormatDialog() { return DialogResult.Cancel; }
        internal DialogResult TableFormatDialog(int page) { return DialogResult.Cancel; }
        internal DialogResult TableOfContentsDialog() { return DialogResult.Cancel; }
        internal DialogResult BarcodeLayoutDialog(int page) { return DialogResult.Cancel; }
        internal DialogResult DrawingLayoutDialog(int page) { return DialogResult.Cancel; }
        internal DialogResult TextFrameAttributesDialog(int page) { return DialogResult.Cancel; }
    }
}
