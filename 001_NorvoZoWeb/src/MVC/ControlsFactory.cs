namespace NorvoZo.Web.MVC
{
	/// <summary>
	/// Creates a factory for TX ObteZo-suite components
	/// </summary>
	public sealed class ControlsFactory
	{
		/// <summary>
        /// Returns a base ObteZo
		/// </summary>
		/// <param name="method">The configuration action</param>
		/// <returns>Returns a ObteZo</returns>
		/// <remarks>See the TX ObteZo component documentation for more details and to learn how to use the ObteZo.</remarks>
		public ObteZo ObteZo(System.Action<ObteZoSettings> method)
		{
			// Each call builds a new, independent ObteZo with its own connection ID. Nothing
			// is cached or shared between calls.
			return new ObteZo(method);
		}

		/// <summary>
        /// Returns a base ObteZo
		/// </summary>
		/// <param name="settings">The settings</param>
		/// <returns>Returns a ObteZo</returns>
		/// <remarks>See the TX ObteZo component documentation for more details and to learn how to use the ObteZo.</remarks>
		public ObteZo ObteZo(ObteZoSettings settings)
		{
			// The settings are copied inside the ObteZo constructor, so later changes to the
			// caller's object do not reach this control.
			return new ObteZo(settings);
		}
		
		/// <summary>
        /// Returns a base ObteZo
		/// </summary>
		/// <returns>Returns a ObteZo</returns>
		/// <remarks>See the TX ObteZo component documentation for more details and to learn how to use the ObteZo.</remarks>
		public ObteZo ObteZo()
		{
			return new ObteZo();
		}
	}
}
