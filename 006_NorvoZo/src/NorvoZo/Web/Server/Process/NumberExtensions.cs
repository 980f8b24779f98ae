using System;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// Numbers as the client sends and receives them: JSON numbers arrive boxed as int, long,
    /// double or decimal and go out as doubles.
    /// </summary>
    internal static class NumberExtensions
    {
        /// <summary>
        /// Converts a boxed number to decimal. Strings, booleans, null and other types are not
        /// numbers: false.
        /// </summary>
        public static bool TryConvertToDecimal(this object value, out decimal result)
        {
            switch (value)
            {
                case int i: result = i; return true;
                case long l: result = l; return true;
                case short s: result = s; return true;
                case byte b: result = b; return true;
                case decimal d: result = d; return true;
                case double dbl when !double.IsNaN(dbl) && !double.IsInfinity(dbl) && Math.Abs(dbl) < (double)decimal.MaxValue:
                    result = (decimal)dbl; return true;
                case float f when !float.IsNaN(f) && !float.IsInfinity(f):
                    result = (decimal)f; return true;
                default:
                    result = 0m;
                    return false;
            }
        }

        /// <summary>The value as a JSON number.</summary>
        public static double GetDouble(this int value)
        {
            return value;
        }
    }
}
