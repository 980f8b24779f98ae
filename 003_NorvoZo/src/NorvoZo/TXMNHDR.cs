using System.Runtime.InteropServices;

namespace NorvoZo
{
    /// <summary>
    /// This structure is used for context menu messages (NMTXTCONTEXTMENU).
    /// <seealso cref="Win32.MNHDR"/>
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct TXMNHDR
    {
        /// <summary>
        /// NMHDR structure.
        /// </summary>
	    internal Win32.MNHDR nmhdr;
        /// <summary>
        /// Reserved.
        /// </summary>
	    internal uint id;
        /// <summary>
        /// Set TRUE if the message is handled (no internal context menu is displayed).
        /// </summary>
	    internal int bHandled;
        /// <summary>
        /// Reserved.
        /// </summary>
	    internal uint dwTextPart;
    }
}
