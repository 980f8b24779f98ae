/*
 * Single-bit values that can be OR-ed together, so FGN_TOPIC | FGN_HIGHLIGHT gives 0x3000.
 */
namespace NorvoZo
{
    internal enum TxFieldEnumType
    {
        FGN_CHANGEANDDELETEABLEONLY = 1,
		FGN_UNCHANGEABLEONLY        = 2,
		FGN_UNDELETEABLEONLY        = 4,

		/// <summary>
		/// Starts at bit 8, above the low bits 1, 2 and 4.
		/// </summary>
		FGN_LINKTARGET              = (1 << 8),
		FGN_EXTERNALLINK            = (1 << 9),
		FGN_INTERNALLINK            = (1 << 10),
		FGN_PAGENUMBER              = (1 << 11),
		FGN_HIGHLIGHT               = (1 << 12),
		FGN_TOPIC                   = (1 << 13),
		FGN_STANDARD                = (1 << 14),
		FGN_MSWORD                  = (1 << 15),
		FGN_HIGHEDIT                = (1 << 16),
    }
}
