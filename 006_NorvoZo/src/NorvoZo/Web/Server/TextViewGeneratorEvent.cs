/*
 * Gives each text view generator event a fixed integer code, with explicit values running from 2
 * up to 0x44. Because every member is numbered explicitly, adding or reordering members never
 * renumbers the others, but changing a value changes the integer that code holding it carries.
 */
namespace NorvoZo.Web.Server
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal enum TextViewGeneratorEvent
    {
        /// <summary>
        /// No member has value 0 or 1, so default(TextViewGeneratorEvent) and an unassigned field
        /// hold 0, which Enum.IsDefined reports as undefined and ToString prints as "0".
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
        /// Decimal and hex literals are mixed; 0x10 is 16, so 15 has no member, and neither do 39,
        /// 43, 45 and 55 further down.
        /// </summary>
        DocumentSizeChanged = 0x10,
        DrawingActivated = 0x11,
        DrawingCreated = 0x12,
        DrawingDeactivated = 0x13,
        DrawingDeleted = 20,
        DrawingDeselected = 0x15,
        DrawingSelected = 0x16,
        EditableRegionCreated = 0x17,
        EditableRegionDeleted = 0x18,
        EditableRegionEntered = 0x19,
        EditableRegionLeft = 0x1a,
        FrameDeselected = 0x1b,
        FrameMoved = 0x1c,
        FrameSelected = 0x1d,
        FrameSized = 30,
        HeaderFooterActivated = 0x1f,
        HeaderFooterDeactivated = 0x20,
        HypertextLinkClicked = 0x21,
        HyphenateWord = 0x22,
        ImageCreated = 0x23,
        ImageDeleted = 0x24,
        ImageDeselected = 0x25,
        ImageSelected = 0x26,
        MainTextActivated = 40,
        PageFormatChanged = 0x29,
        ParagraphFormatChanged = 0x2a,
        RemoveCombobox = 0x2c,
        SpellCheckText = 0x2e,
        SubTextPartClicked = 0x2f,
        SubTextPartCreated = 0x30,
        SubTextPartDeleted = 0x31,
        SubTextPartDoubleClicked = 50,
        SubTextPartEntered = 0x33,
        SubTextPartLeft = 0x34,
        TableCreated = 0x35,
        TableDeleted = 0x36,
        TextFieldClicked = 0x38,
        TextFieldEntered = 0x39,
        TextFieldLeft = 0x3a,
        TextFrameActivated = 0x3b,
        TextFrameCreated = 60,
        TextFrameDeactivated = 0x3d,
        TextFrameDeleted = 0x3e,
        TextFrameDeselected = 0x3f,
        TextFrameSelected = 0x40,
        TrackedChangeChanged = 0x41,
        TrackedChangeCreated = 0x42,
        TrackedChangeDeleted = 0x43,
        /// <summary>
        /// 0x44 is 68, the highest value; casting any other integer to this type still succeeds at
        /// run time, so code receiving raw codes must check them itself.
        /// </summary>
        TrackedChangeStateChanged = 0x44
    }
}
