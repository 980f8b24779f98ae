/*
 * Declares named event kinds with fixed integer values, most of them grouped as created, deleted,
 * selected and deselected sets for objects such as barcodes, charts, drawings, images, frames and
 * tracked changes.
 */
namespace NorvoZo.Web.Server
{
    /// <summary>
    /// The TextViewGeneratorEvent enumeration defines events that are applicable for all (sub)views like the main/header/footer, etc.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    enum TextViewGeneratorEvent
    {
        /// <summary>
        /// Numbering starts at 2, so the enum's default value 0 has no name, and an uninitialized
        /// field of this type matches none of the members.
        /// </summary>
        BarcodeCreated = 2,
        BarcodeDeleted = 3,
        BarcodeDeselected = 4,
        BarcodeSelected = 5,
        CannotTrackChange = 6,
        Changed = 7,
        CharFormatChanged = 8,
        ChartCreated = 9,
        ChartDeleted = 10,
        ChartDeselected = 11,
        ChartSelected = 12,
        ContentsReset = 13,
        DocumentLinkClicked = 14,
        /// <summary>
        /// The values skip 15 here, and skip 39, 43, 45 and 55 further down. Casting one of those
        /// integers to this enum still succeeds but gives an unnamed value, so Enum.IsDefined is
        /// needed wherever incoming numbers must be checked.
        /// </summary>
        DocumentSizeChanged = 16,
        DrawingActivated = 17,
        DrawingCreated = 18, 
        DrawingDeactivated = 19,
        DrawingDeleted = 20, 
        DrawingDeselected = 21,
        DrawingSelected = 22, 
        EditableRegionCreated = 23,
        EditableRegionDeleted = 24,
        EditableRegionEntered = 25,
        EditableRegionLeft = 26,
        FrameDeselected = 27,
        FrameMoved = 28,
        FrameSelected = 29,
        FrameSized = 30,
        HeaderFooterActivated = 31, 
        HeaderFooterDeactivated = 32, 
        HypertextLinkClicked = 33,
        HyphenateWord = 34,
        ImageCreated = 35,
        ImageDeleted = 36,
        ImageDeselected = 37, 
        ImageSelected = 38, 
        MainTextActivated = 40,
        PageFormatChanged = 41,
        ParagraphFormatChanged = 42,
        RemoveCombobox = 44,
        SpellCheckText = 46,
        SubTextPartClicked = 47,
        SubTextPartCreated = 48,
        SubTextPartDeleted = 49,
        SubTextPartDoubleClicked = 50,
        SubTextPartEntered = 51,
        SubTextPartLeft = 52,
        TableCreated = 53,
        TableDeleted = 54,
        TextFieldClicked = 56, 
        TextFieldEntered = 57,
        TextFieldLeft = 58,
        TextFrameActivated = 59, 
        TextFrameCreated = 60,
        TextFrameDeactivated = 61,
        TextFrameDeleted = 62, 
        TextFrameDeselected = 63,
        TextFrameSelected = 64, 
        TrackedChangeChanged = 65,
        TrackedChangeCreated = 66,
        TrackedChangeDeleted = 67,
        /// <summary>
        /// Because every value is explicit, members can be reordered without renumbering them.
        /// </summary>
        TrackedChangeStateChanged = 68
    }
}
