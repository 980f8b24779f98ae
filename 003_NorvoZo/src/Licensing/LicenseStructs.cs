/*
 * Holds the constants the license provider uses to locate and check keys: validator codes,
 * registry subkey GUIDs, fallback value names and embedded resource names. ControlLicense carries
 * a key, usage mode and level, and tests whether that level covers a required tier, either by
 * throwing or by returning a flag.
 */
using System;
using System.Text;
using System.ComponentModel;
using NorvoZo;
using System.Resources;

namespace Licensing
{
    /// <summary>
    /// Passed to LicenseValidator.GetLevel as version keys when a control is checked against
    /// another product's license.
    /// </summary>
    internal class LicenseCodes
    {
        internal const string 
            WinFormsCode = "RW-46082", ServerCode = "XW-44366";
    }
    /// <summary>
    /// Each names a subkey of HKEY_CLASSES_ROOT\Licenses read by GetRegistryKey.
    /// </summary>
    internal class LicenseGuids
    {
        internal const string
            WinFormsGuid = "dc5ef845-b74a-11ec-bab5-7085c299db80",
            WpfGuid = "dc5ef846-b74a-11ec-bab5-7085c299db80",
            ServerGuid = "dc5ef848-b74a-11ec-bab5-7085c299db80";
    }

    /// <summary>
    /// GetRegistryKey returns one of these in place of a key when the registry value has the wrong
    /// length, and GetDesignTimeKey compares the result with ServerValueName.
    /// </summary>
    internal class LicenseValueNames
    {
        internal const string
            WinFormsValueName = "TXekmkshdindn",
            ServerValueName = "SXekmkshdindn",
            WpfValueName = "WXekmkshdindn",
            AlternateValueName = "RXekmkshdindn";
    }

    /// <summary>
    /// Appended to the assembly's file name, or matched as substrings of manifest resource names,
    /// by FindLicenseResource.
    /// </summary>
    internal class LicenseFileNames
    {
        internal const string
            WinFormsLicenseFile = "norvozo.winforms.license",
            ServerLicenseFile = "norvozo.server.license",
            WpfLicenseFile = "norvozo.wpf.license",
            ServerLicenseFileAlt = "norvozo.server.license";
    }

    /// <summary>
    /// Created by ControlLicenseProvider.GetLicense; its level starts as Trial and is replaced by
    /// the result of ResolveLevel.
    /// </summary>
    internal class ControlLicense : License
    {
        private string key;
        private LicenseLevel level;        
        private LicenseUsageMode usageMode;

        internal ControlLicense(string key, LicenseLevel level, LicenseUsageMode usageMode)
        {
            this.key = key;
            this.level = level;
            this.usageMode = usageMode;
        }

        /// <summary>
        /// May be null or not 13 characters long when GetLicense runs without exceptions, in which
        /// case ResolveLevel decides.
        /// </summary>
        public override string LicenseKey
        {
            get
            {
                return this.key;
            }
        }

        internal LicenseLevel Level
        {
            get
            {

                return this.level;
            }
            set
            {

                this.level = value;
            }
        }

        internal LicenseUsageMode UsageMode
        {
            get
            {
                return usageMode;
            }
        }

        /// <summary>
        /// Throws LicenseLevelException with a localized message when the level falls short.
        /// Professional rejects only Standard, Enterprise rejects Standard and Professional, and
        /// Server accepts only Server and Trial, while any other required level passes. Trial
        /// therefore satisfies every tier.
        /// </summary>
        internal void EnsureLevel(LicenseLevel required)
        {
            string errorKey = null;
            switch (required)
            {
                case LicenseLevel.Professional:
                    if (this.level == LicenseLevel.Standard)
                        errorKey = "ERR_NEEDSPROFLICENSE";
                    break;
                case LicenseLevel.Enterprise:
                    if (this.level == LicenseLevel.Standard || this.level == LicenseLevel.Professional)
                        errorKey = "ERR_NEEDSENTERLICENSE";
                    break;
                case LicenseLevel.Server:
                    if (this.level != LicenseLevel.Server && this.level != LicenseLevel.Trial)
                        errorKey = "ERR_NEEDSSERVERLICENSE";
                    break;
            }
            if (errorKey != null)
                throw new LicenseLevelException(new ResourceManager(typeof(ObteZoCore)).GetString(errorKey));
        }

        /// <summary>
        /// Applies the same rules as EnsureLevel but returns a flag instead of throwing, so the two
        /// switches must change together.
        /// </summary>
        internal bool IsLevelAllowed(LicenseLevel required)
        {
            bool allowed = true;
            switch (required)
            {
                case LicenseLevel.Professional:
                    if (this.level == LicenseLevel.Standard)
                        allowed = false;
                    break;
                case LicenseLevel.Enterprise:
                    if (this.level == LicenseLevel.Standard || this.level == LicenseLevel.Professional)
                        allowed = false;
                    break;
                case LicenseLevel.Server:
                    if (this.level != LicenseLevel.Server && this.level != LicenseLevel.Trial)
                        allowed = false;
                    break;
            }
            return allowed;
        }

        #region IDisposable

        /// <summary>
        /// The license holds nothing that needs releasing.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
