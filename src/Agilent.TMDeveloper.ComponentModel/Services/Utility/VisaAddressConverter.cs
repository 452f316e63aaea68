/*
 * Converts between a VisaAddress and its resource-name text: strings go through
 * VisaAddress.TryParse, blank text becomes null, and null converts back to an empty string, so "no
 * address" round-trips.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Converts a <see cref="VisaAddress"/> to and from its VISA resource name; an empty name stands for no address.
	/// </summary>
	public class VisaAddressConverter : TypeConverter
	{
		/// <exclude/>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <exclude/>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
			{
				// Non-string sources go to the base converter, which throws NotSupportedException
				// for types it cannot convert.
				return base.ConvertFrom(context, culture, value);
			}
			if (text.Trim().Length == 0)
			{
				// Whitespace-only text such as "  " means no address, not a parse error.
				return null;
			}
			VisaAddress address = VisaAddress.TryParse(text);
			if (address == null)
			{
				// TryParse gives null for unparseable text; it is reported as a FormatException.
				throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a VISA resource name.", text));
			}
			return address;
		}

		/// <exclude/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				VisaAddress address = value as VisaAddress;
				// A null or non-VisaAddress value gives an empty string, matching the
				// blank-to-null rule in ConvertFrom.
				return address == null ? string.Empty : address.ResourceName;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
