namespace Frames
{
    enum MessageTarget
    {
        /// <summary>
        /// Idle is 0, so an unassigned MessageTarget reads as Idle.
        /// </summary>
        Idle,
        Active,
        // Subscribe (0) and unsubscribe (1) of an event subscription message.
        Attach = Idle,
        Detach = Active
    }
}
