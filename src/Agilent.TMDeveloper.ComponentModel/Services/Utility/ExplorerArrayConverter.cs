using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    internal class ExplorerArrayConverter : ArrayConverter
    {
        /// <summary>
        /// Only an exact string[] is joined: {"a","b"} becomes "{a, b}" and an empty array "{}";
        /// other values use the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // overwrite how string arrays are converted to string
            if (destinationType == typeof(string) && value != null && value.GetType() == typeof(string[]))
            {
                // return the string using the specified separator
                return "{" + string.Join(", ", (string[])value) + "}";
            }

            // use default on all other types
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
