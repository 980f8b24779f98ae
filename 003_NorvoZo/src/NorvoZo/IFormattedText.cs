using NorvoZo.DataVisualization;

namespace NorvoZo
{
    /// <summary>
    /// A formatted text: the main text of a control, a header or footer, a text frame. It gives
    /// access to the selection and to the objects its text holds.
    /// </summary>
    public interface IFormattedText
    {
        Selection Selection { get; set; }

        ParagraphCollection Paragraphs { get; }

        LineCollection Lines { get; }

        TextCharCollection TextChars { get; }

        TableCollection Tables { get; }

        ImageCollection Images { get; }

        FrameCollection Frames { get; }

        BarcodeCollection Barcodes { get; }

        TextFieldCollection TextFields { get; }

        ApplicationFieldCollection ApplicationFields { get; }

        FormFieldCollection FormFields { get; }

        HypertextLinkCollection HypertextLinks { get; }

        DocumentLinkCollection DocumentLinks { get; }

        DocumentTargetCollection DocumentTargets { get; }

        SubTextPartCollection SubTextParts { get; }

        CommentCollection Comments { get; }

        TrackedChangeCollection TrackedChanges { get; }

        EditableRegionCollection EditableRegions { get; }

        TableOfContentsCollection TablesOfContents { get; }

        MisspelledWordCollection MisspelledWords { get; }

        /// <summary>
        /// The text fields of the kinds.
        /// </summary>
        TextField[] GetTextFields(TextFieldType textFieldType);

        /// <summary>
        /// Finds a text from a position and selects it; answers its position or -1.
        /// </summary>
        int Find(string text, int start, FindOptions options);
    }
}
