using System;

namespace NorvoZo.Web
{
	/// <summary>
	/// Defines a list of possible header and footer types.
	/// </summary>
    [Flags]
	public enum HeaderFooterType
	{
		/// <summary>
		/// Primary header.
		/// </summary>
		Header = 0x00000001,
		/// <summary>
		/// First page header.
		/// </summary>
		FirstPageHeader = 0x00000002,
		/// <summary>
		/// Primary footer.
		/// </summary>
		Footer = 0x00000004,
		/// <summary>
		/// First page footer.
		/// </summary>
		FirstPageFooter = 0x00000008,
		/// <summary>
		/// Even page header.
		/// </summary>
		EvenHeader = 0x00000080,
		/// <summary>
		/// Even page footer.
		/// </summary>
		EvenFooter = 0x00008000
	}
}
