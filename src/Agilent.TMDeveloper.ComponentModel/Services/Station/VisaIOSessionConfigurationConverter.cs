/*
 * Lets a property grid show a VisaIOSessionConfiguration as an expandable node with its properties
 * in a fixed order. Because the timeouts and lock flag are read-only properties, an edit cannot
 * change the existing object. Instead, CreateInstance reads every value from the dictionary the
 * grid supplies and builds a fresh configuration.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Type converter for VisaIOSessionConfiguration.
	/// </summary>
	public class VisaIOSessionConfigurationConverter : ExpandableObjectConverter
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
                                                  "LockedAtOpen",
                                                  "OpenTimeout", 
                                                  "Timeout", 
                                                  "VisaResourceName",
                                                  "DriverType",
                                                  "ProgrammaticType"
                                              };

            // Sort puts the named properties first, in the listed order; any property not named in
            // the array follows after them.
            return propertyDescriptorCollection.Sort(propOrder);
        }

        /// <summary>
		/// Always returns <b>true</b>
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Returning true makes a property grid call CreateInstance with all current
			// sub-property values after an edit, rather than setting the value on the existing
			// instance.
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
			// A null address becomes an empty resource name rather than an error, so a
			// configuration with no VISA address can still be built.
			string visaResourceName = string.Empty;
			if( visaAddress != null )
				visaResourceName = visaAddress.ResourceName;

			// These three values must be present because unboxing a null would fail. A value of
			// the wrong type still throws InvalidCastException here.
			bool lockedAtOpen	  = (bool)GetPropertyValue(propertyValues, "LockedAtOpen");
			int openTimeout      = (int)GetPropertyValue(propertyValues, "OpenTimeout");
			int timeout			 = (int)GetPropertyValue(propertyValues, "Timeout" );


			DriverSessionConfiguration vioConfig = new VisaIOSessionConfiguration( description,
				visaResourceName,lockedAtOpen, openTimeout, timeout);
			return vioConfig;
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

		private object GetPropertyValue( IDictionary propertyValues, string propName  ) 
		{
			object val = propertyValues[propName];
			// A missing key and a stored null are treated alike. For example, a dictionary without
			// "Timeout" throws ArgumentNullException naming that property.
			if (val == null) 
			{
				throw new ArgumentNullException( propName ,string.Format( Resources.Culture, 
					Resources.PropertyMissingError, propName ) );
			}
			return val;
		}

		#endregion
	}
}
