namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Resources;
	using Agilent.TMFramework;

    using Agilent.TMDeveloper.ComponentModel.Services.Properties;
	#endregion

	/// <summary>
	/// Converter class to process the properties of a DirectIOSessionConfiguration object.
	/// </summary>
	public class DirectIOSessionConfigurationConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Properties from the TYPE of the object are returned in alphabetical order, but
		/// properties from attributes are sorted in a totally different order.  To handle
		/// this situation, we need to specify sequential order for the property names.
		/// </summary>
		/// <param name="context">Loaded culture information, etc.</param>
		/// <param name="value"></param>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(
			ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection props = 
				System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);

			// Listed names appear in this order. Properties not listed follow alphabetically, and
			// listed names the object lacks are ignored.
			string[] propertyOrder = 
				new string[] 
					{"SessionName","Description", "LockedAtOpen", "OpenTimeout", "Timeout", "VisaResourceName", "DriverType", "ProgrammaticType"};

			return props.Sort(propertyOrder);
		}

		/// <summary>
		/// Returning true makes the property grid rebuild the whole object through CreateInstance
		/// whenever one of its sub-properties is edited.
		/// </summary>
		public override bool GetCreateInstanceSupported(
			ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(
			ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Description and VisaResourceName may be absent. A null address becomes an empty
			// resource name. The three values below are required.
			string description = (string)propertyValues["Description"];

			VisaAddress visaAddress = (VisaAddress)propertyValues["VisaResourceName"];
			string visaName = string.Empty;
			if (visaAddress != null)
			{
				visaName = visaAddress.ResourceName;
			}
			bool lockedAtOpen = (bool)GetPropertyValue(propertyValues,"LockedAtOpen");

			int openTimeout = (int)GetPropertyValue(propertyValues,"OpenTimeout");

			int timeout = (int)GetPropertyValue(propertyValues,"Timeout");

			TMDeveloper.ComponentModel.Services.Station.DriverSessionConfiguration s = 
				new DirectIOSessionConfiguration(description, visaName, lockedAtOpen, openTimeout, timeout);
			return s;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			// always return true because we're ALWAYS supporting get properties
			return true;
		}

		/// <summary>
		/// Throws ArgumentNullException naming the property when it is absent or null, so callers
		/// can unbox value types without a null check.
		/// </summary>
		object GetPropertyValue(IDictionary propertyValues, string propName)
		{
			object o = propertyValues[propName];

			if (o == null)
				throw new ArgumentNullException(
					propName, string.Format(Resources.Culture, Resources.PropertyMissingError, propName));
			return o;
		}
	}
}
