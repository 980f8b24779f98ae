namespace NorvoZo.Web.Server.Process
{
	using global::System.Collections.Generic;

	using NorvoZo.Web.Server.Process.Ribbon;

    internal static class RibbonExtensions
    {
        /// <summary>
        /// Sets all given controls to enable or disabled.
        /// </summary>
        public static void Enable(this IEnumerable<RibbonControl> controls, bool enable)
        {
            foreach (var ctrl in controls)
            {
                ctrl.Enabled = enable;
            }
        }
    }
}
