namespace NorvoZo.Web.Server.Process.Viewers
{
	/// <summary>
	/// Represents the prefix of a base64 data URL.
	/// </summary>
	internal static class Base64DataURLPrefix
	{

		#region Constants

		/// <summary>
		/// The prefix for a base64 data URL representing a <c>PNG</c> resource.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The resulting HTML <c>img</c> tag looks like this:
		/// </para>
		/// <para>
		/// <c>&lt;img src=&quot;data:image/png;base64,ReplaceThisWithTheBase64EncodedBinaryData&quot; /&gt;</c>
		/// </para>
		/// </remarks>
		public const string PNG = "data:image/png;base64,";

		/// <summary>
		/// The prefix for a base64 data URL representing a <c>JPEG</c> resource.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The resulting HTML <c>img</c> tag looks like this:
		/// </para>
		/// <para>
		/// <c>&lt;img src=&quot;data:image/jpeg;base64,ReplaceThisWithTheBase64EncodedBinaryData&quot; /&gt;</c>
		/// </para>
		/// </remarks>
		public const string JPEG = "data:image/jpeg;base64,";

		#endregion

	}
}
