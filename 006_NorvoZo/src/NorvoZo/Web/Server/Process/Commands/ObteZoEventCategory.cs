namespace NorvoZo.Web.Server.Process.Commands
{
    /// <summary>
    /// The kind of an ObteZo event the client subscribes to and receives: a plain event or a
    /// change of the input format.
    /// </summary>
    internal enum ObteZoEventCategory
    {
        Event,
        Format
    }
}
