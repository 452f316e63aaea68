using System;
using System.Collections;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Common;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Type description helpers of the TM framework, over <see cref="TypeDescriptor"/>.
	/// </summary>
	public static class TmTypeDescriptor
	{
		/// <summary>
		/// Gets the type converter of a type. A string array converts to and from a delimited string
		/// (<see cref="TmStringArrayTypeConverter"/>) so that it can be written as text and read back.
		/// </summary>
		/// <param name="type">The type to convert.</param>
		public static TypeConverter GetConverter(Type type)
		{
			if (type == typeof(string[]))
			{
				return new TmStringArrayTypeConverter();
			}
			return TypeDescriptor.GetConverter(type);
		}

		/// <summary>
		/// Builds a copy of an immutable object with one property changed, through the
		/// <see cref="TypeConverter.CreateInstance(IDictionary)"/> of the object's type converter.
		/// </summary>
		/// <param name="obj">The object to copy.</param>
		/// <param name="propertyName">The name of the property to change.</param>
		/// <param name="value">The new value of the property.</param>
		/// <returns>The new object.</returns>
		public static object CloneAndSetValue(object obj, string propertyName, object value)
		{
			IDictionary values = new Hashtable();
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
			{
				values[property.Name] = property.GetValue(obj);
			}
			values[propertyName] = value;

			return TypeDescriptor.GetConverter(obj).CreateInstance(values);
		}
	}
}
