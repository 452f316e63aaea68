using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Common
{
	/// <summary>
	/// Converts an array of strings to and from one string in which the items are separated by semicolons,
	/// e.g. "{TmDeveloperData}\Components;C:\Components".
	/// </summary>
	public class TmStringArrayTypeConverter : ArrayConverter
	{
		private const char Separator = ';';

		/// <summary>
		/// A string array can be built from a string.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Splits a string at the separators; each item is trimmed and empty items are left out.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string[] items = ((string)value).Split(Separator);
				int count = 0;
				for (int i = 0; i < items.Length; i++)
				{
					string item = items[i].Trim();
					if (item.Length > 0)
					{
						items[count++] = item;
					}
				}
				Array.Resize(ref items, count);
				return items;
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Joins the items of a string array with the separator.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is string[])
			{
				return string.Join(Separator.ToString(), (string[])value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
