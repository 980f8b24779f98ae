namespace NorvoZo
{
    /// <summary>
    /// The license provider the controls name in their LicenseProvider attributes.
    /// </summary>
    public class ObteZoLicenseProvider : Licensing.ControlLicenseProvider
    {
    }
}
