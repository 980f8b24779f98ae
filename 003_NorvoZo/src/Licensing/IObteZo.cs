using System;
using System.Reflection;

namespace NorvoZo
{
    /// <summary>
    /// Implemented by the text controls so that the license provider can ask them for the
    /// product, version key, entry assembly and design mode.
    /// </summary>
    public interface IObteZo
    {
        Assembly GetEntryAssembly();

        ControlProduct GetControlType();

        string GetVersionKey();

        /// <summary>
        /// 2 means the control is hosted by a designer.
        /// </summary>
        int GetIsInDesignMode();
    }

    /// <summary>
    /// The control products a license is issued for.
    /// </summary>
    public enum ControlProduct
    {
        WinForms = 1,
        Wpf = 2,
        Server = 3
    }
}
