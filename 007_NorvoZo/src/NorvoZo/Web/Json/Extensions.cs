using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo.Web.Json
{
    /// <summary>
    /// Type and value helpers for the data that is turned into merge data.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// True for a dictionary that can stand for a data row: an IDictionary whose keys, when
        /// typed, are strings (the column names).
        /// </summary>
        internal static bool IsCorrectDictType(Type type)
        {
            if (!typeof(IDictionary).IsAssignableFrom(type))
                return false;

            var dictType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            return dictType == null || dictType.GetGenericArguments()[0] == typeof(string);
        }

        /// <summary>
        /// Converts a value of a numeric type to decimal; false for any other value and for numbers
        /// outside the decimal range (NaN, infinity).
        /// </summary>
        internal static bool TryConvertToDecimal(object value, out decimal result)
        {
            result = 0;

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    try
                    {
                        result = Convert.ToDecimal(value);
                        return true;
                    }
                    catch (OverflowException) { }
                    break;
            }

            return false;
        }
    }
}
