namespace Frames
{
    enum ClipboardMode2
    { 
        /// <summary>
        /// Starts at 1 and Backward is 2, so the default value 0 names no member.
        /// </summary>
        Forward = 1,
        Backward,
        // The clipboard modes of the client: Client (1) tracks the selection (Default, Idle), Server (2) does not (Over).
        Client = Forward,
        Server = Backward,
        Default = Client,
        Idle = Client,
        Over = Server
    }
}
