using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Converts a <see cref="TypeInformation"/> to and from its assembly qualified name.
	/// </summary>
	internal class TypeInformationConverter : TypeConverter
	{
		/// <summary>
		/// A type information can be built from a string.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Parses an assembly qualified name; an empty string gives <see cref="TypeInformation.Empty"/>.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				return TypeInformation.ParseType((string)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Writes the assembly qualified name of a type information.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is TypeInformation)
			{
				return ((TypeInformation)value).AssemblyQualifiedName;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
