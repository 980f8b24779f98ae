/*
 * Holds one shape choice for a menu: its shape type, tooltip text, a key built from the shape
 * name, and an image fetched once at construction using that key and scale.
 */
#pragma warning disable 1591

namespace App.Automation
{
	using System.Reflection;
	using System.Windows.Media;

	using NorvoZo.WPF;

	using static NorvoZo.ImageProvider;

	class ShapeMenuItem
	{
		private NorvoZo.Drawing.ShapeType shapeType;
		private ImageSource imageSource;
		private string toolTipText;
		private string resourceKey;

		public ShapeMenuItem(NorvoZo.Drawing.ShapeType shapeType, string toolTipText, double scale)
		{
			this.ShapeType = shapeType;
			this.ToolTipText = toolTipText;
			// Must be set before the image call below, which reads it; a shape named X gives
			// "TXITEM_SHAPE_X".
			ResourceKey = "TXITEM_SHAPE_" + shapeType.ToString();
			this.ImageSource = ResourceProvider.ᜀ(ResourceKey, ImageKind.LargeIcon, scale);
		}

		[Obfuscation(Exclude = true)]
		public NorvoZo.Drawing.ShapeType ShapeType
		{
			get
			{
				return shapeType;
			}
			private set
			{
				shapeType = value;
			}
		}

		[Obfuscation(Exclude = true)]
		public ImageSource ImageSource
		{
			get
			{
				return imageSource;
			}
			// Unlike the other public properties, the image can be replaced within the assembly
			// after construction.
			internal set
			{
				imageSource = value;
			}
		}

		[Obfuscation(Exclude = true)]
		public string ToolTipText
		{
			get
			{
				return this.toolTipText;
			}
			private set
			{
				this.toolTipText = value;
			}
		}

		internal string ResourceKey
		{
			get
			{
				return this.resourceKey;
			}
			set
			{
				this.resourceKey = value;
			}
		}

		/// <summary>
		/// Returns the resource key, not the tooltip.
		/// </summary>
		public override string ToString()
		{
			return ResourceKey;
		}
	}
}
