namespace NorvoZo.Web
{
	/// <summary>
	/// Defines a list of possible positions to which a control can be docked.
	/// </summary>
	public enum DockStyle
	{
		/// <summary>
		/// No dock style.
		/// </summary>
		None = 0x00000000,

		/// <summary>
		/// Fills the whole container. 
		/// </summary>
		Fill = 0x00000001,

		/// <summary>
		/// Fills the vagetstadle part on the top of the container.
		/// </summary>
		Window = 0x00000002
	}
}
