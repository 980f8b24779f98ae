/*
 * Localizes resource names and offers small string and dictionary helpers. Local lookups use the
 * assembly's Resources manager. TX lookups, chart category names and chart titles all go through
 * one ApplicationFieldResources instance, created once by the static constructor and shared by
 * every call.
 */
#region Usings

using System;
using System.Resources;

using NorvoZo.Web.Server.Process.Properties;

using App.Overlays;

#endregion

namespace NorvoZo.Web.Server.Process
{
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;

    
    using NorvoZo.Web.Server.Process.Ribbon;

	internal static class ResourceExtensions
    {
        private static readonly ApplicationFieldResources s_txRes;

        static ResourceExtensions()
        {
            s_txRes = new ApplicationFieldResources();
        }

        /// <summary>
        /// Any lookup that yields null, including an origin other than Local or TX, returns the
        /// name itself, so a missing key "Foo" comes back as "Foo".
        /// </summary>
        public static string ToLocalizedString(this string stringResName, 
            ResourceOrigin origin = ResourceOrigin.Local /* default */)
        {
            string localStringResName = null;
            switch (origin)
            {
                case ResourceOrigin.Local:
                    localStringResName = Resources.ResourceManager.GetString(stringResName);
                    break;

                case ResourceOrigin.TX:
                    localStringResName = stringResName.ToLocalizedTXString();
                    break;
            }

            return localStringResName ?? stringResName;
            
        }

        public static string ToLocalizedTXString(this string stringResName)
        {
            return s_txRes.GetString(stringResName) ?? stringResName;
        }

        /// <summary>
        /// Builds a new dictionary of the TX entries whose keys start with value, using the default
        /// culture-sensitive StartsWith.
        /// </summary>
        public static Dictionary<string, string> GetTXStringsStartingWith(string value)
        {
            return s_txRes.Strings
                .Where(kv => kv.Key.StartsWith(value))
                .ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        public static string ToLocalizedChartCategory(this string category)
        {
            return s_txRes.GetHeaderCategory(category);
        }

        public static string ToLocalizedName(this ChartTemplateType chartTemplateType)
        {
            return s_txRes.GetChartTitle(chartTemplateType);
        }

        /// <summary>
        /// A missing key or a null entry gives default(T). An entry of another type throws
        /// InvalidCastException, for example a boxed long read as int.
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> dictionary, string key)
        {
            object value;
            dictionary.TryGetValue(key, out value);
            
            if (value != null)
                return (T)value;
            return default(T);
        }

        /// <summary>
        /// Replaces each ampersand and the character after it with that character. For example,
        /// "&amp;File" becomes "File", "&amp;&amp;Save" becomes "&amp;Save", and a trailing
        /// ampersand is removed.
        /// </summary>
        public static string StripAccelerators(this string text)
        {
            if (text == null)
                return null;
            return Regex.Replace(text, @"&(.?)", "$1");
        }
	}
}
