using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides a type converter to show an equipment asset by its acquisition name, with its properties expandable.
	/// </summary>
	public class AssetInfoTypeConverter : ExpandableObjectConverter
	{
		/// <exclude/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(string) && value is AssetInfo)
			{
				return ((AssetInfo)value).AcquisitionName;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
