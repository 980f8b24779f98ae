/*
 * Flag values choosing the frame and activation of a header or footer, combined with bitwise OR.
 */
using System;

namespace NorvoZo
{
    /// <summary>
    /// Header and footer styles
    /// </summary>
    [Flags()]
    public enum HeaderFooterStyles
    {
        DottedFrame				= 0x0000,
        NoFrame					= 0x1000,
        SingleFrame				= 0x2000,
        /// <summary>
        /// Zero, like DottedFrame, so it is the default whenever ActivateClick is not set.
        /// </summary>
        ActivateDoubleClick		= 0x0000,
        ActivateClick			= 0x8000
    }
}
