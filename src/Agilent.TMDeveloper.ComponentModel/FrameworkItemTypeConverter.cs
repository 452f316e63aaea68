/*
 * Converts the service manager's service properties to text as each value's runtime type name
 * while keeping them expandable in a property grid; any other conversion falls back to the
 * expandable-object converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel
{
    public partial class BaseServiceManager
    {
        protected class FrameworkItemTypeConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // A null value skips this branch and goes to the base conversion.
                if (destinationType == typeof(string) && value != null)
                {
                    // Uses the runtime type, so a derived service shows its own class name rather
                    // than the declared property type.
                    return value.GetType().Name;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

        }
    }
}
