/*
 * Lets a property grid show a ManufacturerInformation as an expandable entry with its properties
 * in a fixed order, and rebuilds the object from all its property values whenever one of them is
 * edited.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Converter class to process the properties of a ManufacturerInformation object: orders the properties and
	/// builds a new object from property values.
	/// </summary>
	public class ManufacturerInformationConverter : ExpandableObjectConverter
	{
		/// <exclude/>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
			Attribute[] attributes)
		{
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

			// Sort puts these names first, in this order; any other property follows in the
			// collection's default order.
			string[] propertyOrder = new string[]
				{
					"Manufacturer", "Model", "Serial", "Options", "FirmwareVersion", "HardwareRevision",
					"AbbreviatedManufacturer", "BrandingName", "Description"
				};

			// Sort returns a new collection and leaves props as it was.
			return props.Sort(propertyOrder);
		}

		/// <exclude/>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// With true, the grid creates a new object through CreateInstance after a sub-property
			// edit.
			return true;
		}

		/// <exclude/>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// A missing key gives null, which casts to a null string; a value that is not a string
			// throws InvalidCastException.
			return new ManufacturerInformation(
				(string)propertyValues["Manufacturer"],
				(string)propertyValues["Model"],
				(string)propertyValues["Serial"],
				(string)propertyValues["Options"],
				(string)propertyValues["FirmwareVersion"],
				(string)propertyValues["HardwareRevision"],
				(string)propertyValues["AbbreviatedManufacturer"],
				(string)propertyValues["BrandingName"],
				(string)propertyValues["Description"]);
		}
	}
}
