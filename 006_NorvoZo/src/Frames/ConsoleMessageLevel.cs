namespace Frames
{
    /// <summary>
    /// The level of a console log message sent to the client; the values are the client's log
    /// type codes (Warn 3, Error 4).
    /// </summary>
    internal enum ConsoleMessageLevel
    {
        Warning = 3,
        Error = 4
    }
}
