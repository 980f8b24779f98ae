using System;
using System.ComponentModel;
using System.Net;
using System.Globalization;

namespace NorvoZo.Web
{

    /// <summary>
    /// Converts an <see cref="System.Net.IPAddress" /> to an object that can be persisted at design time
    /// </summary>
    public class IPAddressConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, 
        /// using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides a format context</param>
        /// <param name="sourceType">The type you wish to convert from</param>
        /// <returns>The result of calling the base <see cref="System.ComponentModel.TypeConverter" /> class's 
        /// <see cref="System.ComponentModel.TypeConverter.CanConvertFrom(System.Type)" /> method. 
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides a format description</param>
        /// <param name="culture">Contains information about the target culture</param>
        /// <param name="value">The object to convert</param>
        /// <returns>An <see cref="System.Net.IPAddress" /> converted from the object to convert</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var asString = value as string;

            if (asString != null)
            {
                IPAddress ip;
                // A string that does not parse is passed to the base class, which throws
                // NotSupportedException rather than returning null.
                if (IPAddress.TryParse(asString, out ip))
                {
                    return ip;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides a format description</param>
        /// <param name="culture">Contains information about the target culture</param>
        /// <param name="value">The object to convert</param>
        /// <param name="destinationType">The type you wish to convert to</param>
        /// <returns>The value as an object</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only IPAddress values going to string are handled here; everything else goes to the
            // base converter.
            if (destinationType == typeof(string))
            {
                var ip = value as IPAddress;
                if (ip != null)
                {
                    // Gives the standard text form, which ConvertFrom parses back, so the round
                    // trip keeps the same value.
                    return ip.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    internal static class StringExtension
    {
        /// <summary>
        /// True only for whole numbers from 0 to 255 in the current culture's format; null or empty
        /// input gives false.
        /// </summary>
        public static bool IsByte(this string s)
        {
            byte b;
            return Byte.TryParse(s, out b);
        }
    }
}
