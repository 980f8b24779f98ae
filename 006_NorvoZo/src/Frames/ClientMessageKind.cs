namespace Frames
{
    internal enum ClientMessageKind
    {
        /// <summary>
        /// Disabled is 0, so default(ClientMessageKind) and unassigned fields read as Disabled.
        /// </summary>
        Disabled,
        Enabled
    }
}
