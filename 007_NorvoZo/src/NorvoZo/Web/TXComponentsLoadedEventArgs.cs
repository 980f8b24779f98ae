using System;

namespace NorvoZo.Web
{
	/// <summary>
	/// Provides data for the TXComponentsLoaded event.
	/// </summary>
	public class TXComponentsLoadedEventArgs : EventArgs
	{
		private string connectionID;
		/// <summary>
		/// Gets the id of the client connection.
		/// </summary>
		/// <value>The ID of the client connection.</value>
		public string ConnectionID { get { return connectionID; } private set { connectionID = value; } }
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="commandID">The ID of the client connection.</param>
		public TXComponentsLoadedEventArgs(string commandID)
		{
			// The constructor parameter is named commandID but is stored as the connection ID. The
			// value is kept as given, with no check for null or empty.
			ConnectionID = commandID;
		}
	}

}
