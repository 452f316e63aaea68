using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides a type converter to show an asset descriptor holder by the name of its asset descriptor type, with its
	/// properties expandable.
	/// </summary>
	public class AssetDescriptorHolderTypeConverter : ExpandableObjectConverter
	{
		/// <exclude/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			AssetDescriptorHolder holder = value as AssetDescriptorHolder;
			if (destinationType == typeof(string) && holder != null && holder.AssetDescriptorType != null)
			{
				return holder.AssetDescriptorType.Name;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
