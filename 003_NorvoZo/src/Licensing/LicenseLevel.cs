using System;

namespace NorvoZo
{
    /// <summary>
    /// License levels; 0 is no license.
    /// </summary>
    public enum LicenseLevel
    {
        Standard = 1,
        Professional = 2,
        Enterprise = 3,
        Server = 4,
        Trial = 5,
        TrialExpired = 6
    }

    /// <summary>
    /// Thrown when a feature needs a higher license level than the current one.
    /// </summary>
    public class LicenseLevelException : Exception
    {
        public LicenseLevelException(string message)
            : base(message)
        {
        }
    }
}
