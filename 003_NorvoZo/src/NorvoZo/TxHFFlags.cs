/*
 * Internal bit values that pick header, footer or main text areas, with the style bits kept in
 * 0xF000.
 */
namespace NorvoZo
{
    internal enum TxHFFlags
    {
        TF_HF_AUTO				= 0,
        TF_HF_HEADER			= 0x0001,
        TF_HF_1STHEADER			= 0x0002,
        TF_HF_FOOTER			= 0x0004,
        TF_HF_1STFOOTER			= 0x0008,
        TF_HF_MAINTEXT			= 0x0010,
        TF_HF_MOUSECLICK		= 0x8000,
        TF_HF_NOMOUSEDBLCLK		= 0x4000,
        TF_HF_SOLIDFRAME		= 0x2000,
        TF_HF_UNFRAMED			= 0x1000,
        /// <summary>
        /// Masks the four style bits 0x1000 through 0x8000, which covers every nonzero
        /// HeaderFooterStyles value.
        /// </summary>
        TF_HF_STYLES			= 0xF000,
    }
}
