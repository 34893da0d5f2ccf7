/*
 * Maps a NaN double to and from the text "(Auto)" for property editing, so NaN stands for an
 * automatic value. It lists NaN as the only standard value, and reads null, empty, "(Auto)" or
 * unparsable strings as NaN.
 */
using System.ComponentModel;
using System.Globalization;

internal class AutoDoubleConverter : DoubleConverter
{
	const string AutoText = "(Auto)";

	public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		if (value == null) 
			return double.NaN;

		if (value is string)
		{
			string text = value as string;
			if (text == AutoText) 
				return double.NaN;
			try
			{
				return string.IsNullOrEmpty(text) ? double.NaN : base.ConvertFrom(context, culture, value);
			}
			catch
			{
				// A parse failure yields NaN instead of throwing, so typing "abc" shows back as
				// "(Auto)".
				return double.NaN;
			}
		}
		return base.ConvertFrom(context, culture, value);
	}

	public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
	{
		// Only NaN going to string becomes "(Auto)"; other values use base formatting.
		if (((value is double)) && (destinationType == typeof(string)))
			if (double.IsNaN((double)value))
				return AutoText;

		return base.ConvertTo(context, culture, value, destinationType);
	}

	public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
	{
		return true;
	}

	public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
	{
		return new TypeConverter.StandardValuesCollection(new double[] { double.NaN });
	}
}
