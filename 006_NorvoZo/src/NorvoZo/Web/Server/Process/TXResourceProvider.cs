using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace NorvoZo.Web.Server.Process
{
	/// <summary>
	/// The localized strings of a part of the product, in a culture. The strings of the worker
	/// process are its own resources; the web part's strings are not in this process.
	/// </summary>
	internal class TXResourceProvider
	{
		internal enum Assembly
		{
			Web,
			Process
		}

		private readonly Assembly m_assembly;
		private readonly CultureInfo m_culture;

		public TXResourceProvider(Assembly assembly, CultureInfo culture)
		{
			m_assembly = assembly;
			m_culture = culture ?? CultureInfo.CurrentUICulture;
		}

		/// <summary>The names and values of the strings; a key missing in the culture comes from its parent cultures.</summary>
		public IEnumerable<KeyValuePair<string, string>> ToEnumerable()
		{
			if (m_assembly != Assembly.Process)
				yield break;
			var keys = new HashSet<string>();
			for (CultureInfo culture = m_culture; ; culture = culture.Parent)
			{
				ResourceSet set;
				try
				{
					set = Properties.Resources.ResourceManager.GetResourceSet(culture, true, true);
				}
				catch (MissingManifestResourceException)
				{
					yield break;
				}
				foreach (DictionaryEntry entry in set)
					if (entry.Value is string && keys.Add((string)entry.Key))
						yield return new KeyValuePair<string, string>((string)entry.Key, (string)entry.Value);
				if (string.IsNullOrEmpty(culture.Name))
					break;
			}
		}
	}
}
