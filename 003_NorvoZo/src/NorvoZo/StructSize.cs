/*
 * Fixed integer sizes kept as enum constants, each referred to by name.
 */
namespace NorvoZo
{
    internal enum StructSize
    {
		TXFILTERIO			= 514,
		TXDATAIO			= 72,
		TXLISTPARA			= 26,
		TXLISTPARAEX		= 102,
		FIO_RESERVEDBYTES	= 192,
		TXSTYLEATTR			= 164
	}
}
