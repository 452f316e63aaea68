using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides a type converter to show the properties of an asset descriptor holder expandable.
	/// </summary>
	public class AssetDescriptorHolderTypeConverter : ExpandableObjectConverter
	{
	}
}
