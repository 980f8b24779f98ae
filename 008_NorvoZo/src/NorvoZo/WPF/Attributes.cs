using System;
using System.ComponentModel;
using System.Resources;

namespace NorvoZo.WPF
{
	/// <summary>
	/// The control's strings, from the resources of ObteZoCore.
	/// </summary>
	internal static class Localization
	{
		private static readonly ResourceManager m_rm = new ResourceManager(typeof(ObteZoCore));

		internal static string GetString(string key)
		{
			return m_rm.GetString(key) ?? key;
		}
	}

	/// <summary>
	/// A designer category named by a resource key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class CategoryNameAttribute : CategoryAttribute
	{
		internal CategoryNameAttribute(string key) : base(key)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			return Localization.GetString(value);
		}
	}

	/// <summary>
	/// A designer description named by a resource key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class ResourceKeyAttribute : DescriptionAttribute
	{
		internal ResourceKeyAttribute(string key) : base(key)
		{
		}

		public override string Description
		{
			get { return Localization.GetString(DescriptionValue); }
		}
	}
}
