using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides a type converter to show the properties of an equipment asset expandable.
	/// </summary>
	public class AssetInfoTypeConverter : ExpandableObjectConverter
	{
	}
}
