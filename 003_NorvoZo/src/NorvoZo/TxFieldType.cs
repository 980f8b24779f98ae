/*
 * Numbers field kinds, with FT_STANDARD as 0.
 */
namespace NorvoZo
{
    internal enum TxFieldType
    {
        FT_STANDARD,
		FT_EXTERNALLINK,
		FT_INTERNALLINK,
		FT_PAGENUMBER,
		FT_LINKTARGET,
		/// <summary>
		/// Skips 5 and 6, so FT_HIGHEDIT becomes 8.
		/// </summary>
		FT_MSWORD = 7,
		FT_HIGHEDIT
    }
}
