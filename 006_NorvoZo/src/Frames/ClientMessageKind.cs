namespace Frames
{
    internal enum ClientMessageKind
    {
        /// <summary>
        /// Disabled is 0, so default(ClientMessageKind) and unassigned fields read as Disabled.
        /// </summary>
        Disabled,
        Enabled,
        // The source of a WindowResized message: the viewers (0) or the tracked changes viewer (1).
        ViewerBounds = Disabled,
        TrackChangesBounds = Enabled
    }
}
