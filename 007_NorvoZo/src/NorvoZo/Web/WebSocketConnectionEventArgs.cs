namespace NorvoZo.Web
{
	/// <summary>
	/// This class contains the data for a WebSocket client connection event.
	/// </summary>
	public class WebSocketConnectionEventArgs
	{
		/// <summary>
		/// Backing field for the WebSocketHandler property. It is set only through the constructor,
		/// so each event argument refers to the one handler it was created with.
		/// </summary>
		private WebSocketHandler webSocketHandler;
		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="webSocketHandler">The handler of the WebSocket connection.</param>
		public WebSocketConnectionEventArgs(WebSocketHandler webSocketHandler)
		{
			// Stored as passed, with no null check, so a null handler reaches event subscribers
			// unchanged.
			this.WebSocketHandler = webSocketHandler;
		}
		/// <summary>
		/// Gets the handler of the WebSocket connection.
		/// </summary>
		/// <value>The handler of the WebSocket connection.</value>
		public WebSocketHandler WebSocketHandler
		{
			get { return webSocketHandler; }
			private set { webSocketHandler = value; }
		}
	}
}
