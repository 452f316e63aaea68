using System.ComponentModel;
namespace Agilent.TMDeveloper.ComponentModel.Serialization
{
	/// <summary>Filter service to modify serialization.</summary>
	public interface IServiceSerializationFilterService
	{
		/// <summary>Filter event to modify serialization</summary>
		PropertyDescriptorCollection GetProperties(object component, PropertyDescriptorCollection originalDescriptors);
	}
}
