using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorvoZo.WPF
{
	/// <summary>
	/// A flag as a check state. With a parameter, the value is checked when it equals the
	/// parameter, and checking gives the parameter back.
	/// </summary>
	internal class BooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter == null)
				return value is bool ? value : false;
			return value != null && value.ToString() == parameter.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter == null)
				return value;
			if (!(value is bool) || !(bool)value)
				return Binding.DoNothing;
			return targetType.IsEnum ? Enum.Parse(targetType, parameter.ToString()) : parameter;
		}
	}

	/// <summary>
	/// A System.Drawing color (null: none) as the WPF color of a gallery item.
	/// </summary>
	internal class ColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is System.Drawing.Color))
				return null;
			System.Drawing.Color c = (System.Drawing.Color)value;
			return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is System.Windows.Media.Color))
				return null;
			System.Windows.Media.Color c = (System.Windows.Media.Color)value;
			return (System.Drawing.Color?)System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
		}
	}

	/// <summary>
	/// The names of the underline styles, from the resources.
	/// </summary>
	internal class UnderlineStyleConverter : EnumConverter
	{
		internal UnderlineStyleConverter() : base(typeof(FontUnderlineStyle))
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is FontUnderlineStyle)
				return Localization.GetString("FontUnderlineStyle_" + value);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// A measure in twips as text in a unit, with at most Decimals decimals (trailing zeros
	/// dropped unless ShowAllDecimals).
	/// </summary>
	internal class MeasureConverter : IValueConverter
	{
		internal MeasuringUnit Unit { get; set; }
		internal int Decimals { get; set; }
		internal bool ShowAllDecimals { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is int))
				return DependencyProperty.UnsetValue;
			double measure = TwipsConverter.Tw2DotNet((int)value, Unit, Decimals);
			return measure.ToString(ShowAllDecimals ? "F" + Decimals : "0." + new string('#', Decimals), culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double measure;
			if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float, culture, out measure))
				return DependencyProperty.UnsetValue;
			return TwipsConverter.DotNet2Tw(measure, Unit);
		}
	}

	/// <summary>
	/// Shows an object's properties inline and expandable in a designer.
	/// </summary>
	internal class XamlInlineExpandableTypeConverter : ExpandableObjectConverter
	{
	}

	/// <summary>
	/// A set of colors of a bar, by slot. The bar's window reads them with the get message and
	/// is told of a change with the set message.
	/// </summary>
	public abstract class ColorBase
	{
		private readonly System.Windows.Media.Color[] m_colors;

		protected ColorBase(int count, int getMessage, int setMessage)
		{
			m_colors = new System.Windows.Media.Color[count];
			GetMessage = getMessage;
			SetMessage = setMessage;
		}

		internal int GetMessage { get; private set; }
		internal int SetMessage { get; private set; }

		protected System.Windows.Media.Color GetColor(int index)
		{
			return m_colors[index];
		}

		protected void SetColor(System.Windows.Media.Color color, int index)
		{
			m_colors[index] = color;
		}
	}
}
