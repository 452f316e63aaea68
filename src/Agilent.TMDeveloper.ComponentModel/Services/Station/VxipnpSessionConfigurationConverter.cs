/*
 * Presents a VxipnpSessionConfiguration in a property grid as an expandable node with a fixed
 * property order. Whenever a sub-property changes, it rebuilds the whole configuration from the
 * edited values. GetProperties sets the display order. CreateInstance reads the supplied
 * dictionary, requiring the two initialization flags and the driver type, while the description
 * and address may be absent.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	#region "VxipnpSessionConfigurationConverter"

	/// <summary>
	/// Type converter for VxipnpSessionConfiguration.
	/// </summary>
	public class VxipnpSessionConfigurationConverter : ExpandableObjectConverter
	{
		#region implementation of base class methods

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                                                                   Attribute[] attributes)
        {
            PropertyDescriptorCollection propertyDescriptorCollection =
                TypeDescriptor.GetProperties(value, attributes);

            // Sort the properties.
            String[] propOrder = new String[] {
                                                  "SessionName",
                                                  "Description",
                                                  "VisaResourceName",
                                                  "IdQueryAtInitialize",
                                                  "ResetAtInitialize",
                                                  "DriverType"
                                              };

            // Listed names appear first in this order, and unlisted properties follow them.
            return propertyDescriptorCollection.Sort(propOrder);
        }


        /// <summary>
		/// Always returns <b>true</b>
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Tells the grid to construct a new configuration through CreateInstance on every
			// sub-property edit, instead of assigning into the current one.
			return true;
		}

		/// <summary>
		/// Converts the specified dictionary of property values into an instance of the type for this converter.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="propertyValues"></param>
		/// <returns></returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			string description	= (string)propertyValues["Description"];

			// special handling of the VisaResourceName; it could be an empty string.
			VisaAddress visaAddress = (VisaAddress)propertyValues["VisaResourceName"];
			// A missing VisaResourceName entry yields an empty resource name instead of throwing.
			string visaResourceName = string.Empty;
			if( visaAddress != null )
				visaResourceName = visaAddress.ResourceName;

			bool queryAtInit	  = (bool)GetPropertyValue(propertyValues, "IdQueryAtInitialize");
			bool resetAtInit      = (bool)GetPropertyValue(propertyValues, "ResetAtInitialize");
			// The driver type is required as well, since it is passed straight into the new
			// configuration; a missing entry stops construction here.
			TypeInformation driverType = (TypeInformation)GetPropertyValue(propertyValues, "DriverType" );


			DriverSessionConfiguration vxipnpConfig = new VxipnpSessionConfiguration(
				description,
				visaResourceName,queryAtInit,resetAtInit,
				driverType);
			return vxipnpConfig;
		}

		/// <summary>
		/// Always returns <b>true</b>
		/// </summary>
		/// <param name="context"></param>
		/// <returns>Always <b>true</b>.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		private object GetPropertyValue( IDictionary propertyValues, string propName ) 
		{
			object val = propertyValues[propName];
			// A missing key and a stored null both end here with an ArgumentNullException whose
			// parameter name is the property, such as "DriverType".
			if (val == null) 
			{
				throw new ArgumentNullException( propName ,string.Format( Resources.Culture,
					Resources.PropertyMissingError, propName ) );
			}
			return val;
		}

		#endregion

	}

	#endregion
}
