/*
 * Lets a property grid expand a JediDriverSessionConfiguration and rebuild it from edited values.
 * Since the configuration's fields are read-only, each edit goes through CreateInstance, which
 * reads the values from a dictionary keyed by property name and builds a new instance.
 * GetProperties sets the order of the eight named sub-properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class JediDriverSessionConfigurationConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            // Properties named here come first, in this order, and any unlisted properties follow
            // them.
            String[] sortOrder = new String[8];
			sortOrder[0] = "SessionName";
			sortOrder[1] = "Description";
			sortOrder[2] = "LockedAtOpen";
			sortOrder[3] = "OpenTimeout";
			sortOrder[4] = "Timeout";
			sortOrder[5] = "VisaResourceName";
			sortOrder[6] = "DriverType";
			sortOrder[7] = "ProgrammaticType";
			return props.Sort(sortOrder);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		/// <summary>
		/// Description may be null, and a missing VISA address becomes an empty string.
		/// LockedAtOpen, both timeouts and DriverType are required, and GetPropertyValue throws
		/// when any is absent. The casts unbox, so an entry holding a numeric type other than int
		/// fails the cast.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			String description = (String) propertyValues["Description"];
			VisaAddress va = (VisaAddress) propertyValues["VisaResourceName"];
			String visaResourceName = string.Empty;
			if (va != null)
			{
				visaResourceName = va.ResourceName;
			}
			Boolean lockedAtOpen = (Boolean) this.GetPropertyValue(propertyValues, "LockedAtOpen");
			int openTimeout = (int) this.GetPropertyValue(propertyValues, "OpenTimeout");
			int timeout = (int) this.GetPropertyValue(propertyValues, "Timeout");
			TypeInformation driverType = (TypeInformation) this.GetPropertyValue(propertyValues, "DriverType");
			DriverSessionConfiguration sessConfig = new JediDriverSessionConfiguration(description, visaResourceName, lockedAtOpen, openTimeout, timeout, driverType);

			return sessConfig;
        }

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Fetches a required entry. A missing key or a null value throws ArgumentNullException,
		/// named after the property.
		/// </summary>
		private object GetPropertyValue(IDictionary propertyValues, String propName)
		{
			object val = propertyValues[propName];

			if (val == null)
			{
				throw new ArgumentNullException(propName, 
					String.Format(Resources.Culture, Resources.PropertyMissingError, propName));
			}
			return val;
		}
	}
}
