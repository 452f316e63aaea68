/*
 * Type converter that shows a driver session configuration in a property grid both as a single
 * string and as an expandable list of its properties. ConvertTo turns a DriverSessionInfo into its
 * AcquisitionName. GetProperties orders the child properties by a fixed list of names.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Provides a type converter to convert an instance of a driver session configuration object to and from a string
    /// representation.
    /// </summary>
    public class SessionInfoConverter : ExpandableObjectConverter
    {
        /// <exclude/>
        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type destinationType)
        {
            // Conversion to string is always reported as possible, but ConvertTo handles only
            // DriverSessionInfo values itself and passes any other value to the base converter.
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <exclude/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is DriverSessionInfo)
                {
                    return ((DriverSessionInfo) value).AcquisitionName;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <exclude/>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true lets a property grid expand the value and ask GetProperties for its
            // children.
            return true;
        }

        /// <exclude/>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
                                                                   object value, Attribute[] attributes)
        {
            // The attributes passed by the caller filter the value's properties before they are
            // sorted.
            PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(value, attributes);

            string[] propertyOrder = new string[]
                {
                    "AcquisitionName",
                    "QueryResponse",
                    "QueryStatus",
                    "QueryException",
                    "SessionName",
                    "Description",
                    "VisaResourceName",
                    "DriverType",
                    "DriverAssemblyName"
                };

            // Sort places the named properties first, in the listed order, and the remaining
            // properties after them alphabetically; listed names the value does not have are
            // skipped.
            return baseProps.Sort(propertyOrder);
        }
    }
}
