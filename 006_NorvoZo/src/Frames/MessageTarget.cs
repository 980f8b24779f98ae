namespace Frames
{
    enum MessageTarget
    {
        /// <summary>
        /// Idle is 0, so an unassigned MessageTarget reads as Idle.
        /// </summary>
        Idle,
        Active
    }
}
