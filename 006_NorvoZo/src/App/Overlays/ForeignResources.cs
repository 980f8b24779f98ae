using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace App.Overlays
{
    /// <summary>
    /// The localized strings of another assembly's resource set: m_rm reads them; without it,
    /// or without such a resource set, there are no strings.
    /// </summary>
    internal abstract class ForeignResources
    {
        protected ResourceManager m_rm;
        private Dictionary<string, string> m_strings;

        /// <summary>All strings of the resource set for the current UI culture, by name.</summary>
        public Dictionary<string, string> Strings
        {
            get
            {
                if (m_strings == null)
                {
                    m_strings = new Dictionary<string, string>();
                    ResourceSet set = null;
                    try
                    {
                        set = m_rm?.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
                    }
                    catch (MissingManifestResourceException)
                    {
                    }
                    if (set != null)
                        foreach (DictionaryEntry entry in set)
                            if (entry.Value is string)
                                m_strings[(string)entry.Key] = (string)entry.Value;
                }
                return m_strings;
            }
        }

        /// <summary>The named string, null when there is none.</summary>
        public string GetString(string name)
        {
            try
            {
                return m_rm?.GetString(name);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }

    /// <summary>The resource set baseName of the assembly that holds T.</summary>
    internal abstract class ForeignResources<T> : ForeignResources
    {
        protected ForeignResources(string baseName)
        {
            m_rm = new ResourceManager(baseName, typeof(T).Assembly);
        }
    }
}
