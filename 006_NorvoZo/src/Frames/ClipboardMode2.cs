namespace Frames
{
    enum ClipboardMode2
    { 
        /// <summary>
        /// Starts at 1 and Backward is 2, so the default value 0 names no member.
        /// </summary>
        Forward = 1,
        Backward
    }
}
