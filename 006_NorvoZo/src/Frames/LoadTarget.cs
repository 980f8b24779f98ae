namespace Frames
{
    /// <summary>
    /// Where loaded content goes: Normal replaces the selection, Alternate replaces the whole
    /// document.
    /// </summary>
    internal enum LoadTarget
    {
        Normal,
        Alternate
    }
}
