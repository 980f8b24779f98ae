/*
 * Names seven clipboard format choices, numbered explicitly from one to seven.
 */
namespace NorvoZo.Web
{
    public enum ClipboardFormatButton
    {
        /// <summary>
        /// Zero has no member, so a default value names no format.
        /// </summary>
        FormattedText = 1,
        UnformattedText = 2,
        Image = 3,
        TextFrame = 4,
        Chart = 5,
        Barcode = 6,
        Drawing = 7
    }
}
