namespace NorvoZo.Web.Server
{
    /// <summary>
    /// Level of a ConsoleLog message, sent as Param1 (the browser's console levels, which 001
    /// names ConsoleLogType).
    /// </summary>
    internal enum MessageType
    {
        Error = 4
    }
}
