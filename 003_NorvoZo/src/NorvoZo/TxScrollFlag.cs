/*
 * Internal scroll option values where each member is a distinct single bit, so members combine
 * with bitwise OR.
 */
namespace NorvoZo
{
    internal enum TxScrollFlag
    {
        TF_HSCROLL = 0x0001,
        TF_VSCROLL = 0x0002,
        TF_THUMBTRACK = 0x0004,
        TF_EXTPAGEVIEW = 0x0008,
        TF_NOHSCROLL = 0x8000,
        TF_NOVSCROLL = 0x4000,
        TF_THUMBPOSITION = 0x2000,
        TF_NOTEXTWIDTH = 0x1000,
        TF_NOTEXTHEIGHT = 0x0800,
        TF_PAGEVIEW = 0x0400,
    }
}
