using System;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// Enum contains the type of the file to load or save.
	/// </summary>
	public enum FileType
	{
		/// <summary>
		/// Document file
		/// </summary>
		Document = 0,
		/// <summary>
		/// Image file
		/// </summary>
		Image = 1,
		/// <summary>
		/// Database file
		/// </summary>
		DataBase = 2
	}
}
