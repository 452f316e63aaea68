/*
 * Lets a property grid expand an IviComSessionConfiguration and rebuild it from edited values.
 * Because the configuration is immutable, each edit goes through CreateInstance, which reads the
 * values from a dictionary keyed by property name and builds a new object. GetProperties sets the
 * order in which the sub-properties are shown.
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
	public class IviComSessionConfigurationConverter : ExpandableObjectConverter
    {
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            // Properties named here come first, in this order, and any other properties follow
            // them.
            String[] sortOrder = new String[6];
			sortOrder[0] = "SessionName";
			sortOrder[1] = "IdQueryAtInitialize";
			sortOrder[2] = "ResetAtInitialize";
			sortOrder[3] = "Options";
			sortOrder[4] = "VisaResourceName";
			sortOrder[5] = "DriverType";
			return props.Sort(sortOrder);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		/// <summary>
		/// Description may be null, and a missing VISA address becomes an empty string, as does a
		/// missing Options entry. DriverType and both flags are required, and GetPropertyValue
		/// throws if any is absent. The Boolean casts unbox, so these entries must hold actual bool
		/// values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			String description = (String) propertyValues["Description"];
			VisaAddress visaAddr = (VisaAddress) propertyValues["VisaResourceName"];
			String visaResourceName = string.Empty;
			if (visaAddr != null)
				visaResourceName = visaAddr.ResourceName;
			TypeInformation driverType = (TypeInformation) this.GetPropertyValue(propertyValues, "DriverType");
			Boolean idQuery = (Boolean) this.GetPropertyValue(propertyValues, "IdQueryAtInitialize");
			Boolean reset = (Boolean) this.GetPropertyValue(propertyValues, "ResetAtInitialize");
			string options = string.Empty;
			if (propertyValues["Options"] != null)
				options = (string) propertyValues["Options"];
			
			IviComSessionConfiguration sessConfig = new IviComSessionConfiguration(description, visaResourceName, idQuery, reset, options, driverType);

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
