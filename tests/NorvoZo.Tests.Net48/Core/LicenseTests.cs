using System;
using System.ComponentModel;
using System.Reflection;
using Licensing;
using NorvoZo;
using Xunit;

namespace NorvoZo.Tests.Core
{
    [LicenseProvider(typeof(ObteZoLicenseProvider))]
    public class LicensedControl : IObteZo
    {
        public ControlProduct Product = ControlProduct.WinForms;

        public Assembly GetEntryAssembly() { return typeof(LicensedControl).Assembly; }
        public ControlProduct GetControlType() { return Product; }
        public string GetVersionKey() { return "RW-46082"; }
        public int GetIsInDesignMode() { return 0; }
    }

    /// <summary>
    /// A license context that hands out a saved key of the right length.
    /// </summary>
    class SavedKeyContext : LicenseContext
    {
        readonly LicenseUsageMode mode;
        public SavedKeyContext(LicenseUsageMode mode) { this.mode = mode; }
        public override LicenseUsageMode UsageMode { get { return mode; } }
        public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) { return "ABCDEFGHIJKLM"; }
    }

    [Collection("LicenseManager")]
    public class LicenseTests
    {
        [Fact]
        public void ValidateWithoutKeyIsRefused()
        {
            LicenseException e = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedControl), new LicensedControl()));
            Assert.Equal("No valid license was found for " + typeof(LicensedControl).FullName, e.Message);
        }

        [Theory]
        [InlineData(LicenseUsageMode.Runtime, ControlProduct.WinForms)]
        [InlineData(LicenseUsageMode.Runtime, ControlProduct.Server)]
        [InlineData(LicenseUsageMode.Designtime, ControlProduct.Server)]
        public void SavedKeyOfAnyContextIsRefused(LicenseUsageMode mode, ControlProduct product)
        {
            LicenseContext saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new SavedKeyContext(mode);
            try
            {
                LicensedControl control = new LicensedControl { Product = product };
                Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedControl), control));
                License license;
                Assert.False(LicenseManager.IsValid(typeof(LicensedControl), control, out license));
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
            }
        }

        [Theory]
        [InlineData(LicenseLevel.Standard, LicenseLevel.Professional, false)]
        [InlineData(LicenseLevel.Professional, LicenseLevel.Professional, true)]
        [InlineData(LicenseLevel.Professional, LicenseLevel.Enterprise, false)]
        [InlineData(LicenseLevel.Enterprise, LicenseLevel.Enterprise, true)]
        [InlineData(LicenseLevel.Enterprise, LicenseLevel.Server, false)]
        [InlineData(LicenseLevel.Trial, LicenseLevel.Server, true)]
        [InlineData(LicenseLevel.Server, LicenseLevel.Server, true)]
        [InlineData(LicenseLevel.Standard, LicenseLevel.Standard, true)]
        public void LevelRulesOfEnsureLevelAndIsLevelAllowedAgree(LicenseLevel level, LicenseLevel required, bool allowed)
        {
            ControlLicense license = new ControlLicense("ABCDEFGHIJKLM", level, LicenseUsageMode.Runtime);
            Assert.Equal(allowed, license.IsLevelAllowed(required));
            if (allowed)
                license.EnsureLevel(required);
            else
                Assert.Throws<LicenseLevelException>(() => license.EnsureLevel(required));
        }
    }
}
