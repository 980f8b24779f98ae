using System;
using NorvoZo;

namespace Licensing
{
    /// <summary>
    /// Decides the level of a license key. The key format is not known, so no key has a level:
    /// every lookup answers 0 (no license).
    /// </summary>
    internal static class LicenseValidator
    {
        internal static LicenseLevel GetLevel(ControlProduct product, string versionKey)
        {
            return 0;
        }

        internal static LicenseLevel GetLevel(string versionKey, string licenseKey)
        {
            return 0;
        }
    }
}
