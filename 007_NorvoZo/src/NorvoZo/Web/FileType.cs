namespace NorvoZo.Web
{
	/// <summary>
	/// Defines a list of possible file types.
	/// </summary>
	public enum FileType
	{
		/// <summary>
		/// Document file (*.tx)
		/// </summary>
		Document = 0x00000000,
		/// <summary>
		/// Image file (*.tx)
		/// </summary>
		Image = 0x00000001,
		/// <summary>
		/// Database file (*.db.tx)
		/// </summary>
		DataBase = 0x00000002
	}
}
