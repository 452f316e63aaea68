namespace Agilent.TMFramework.ComponentModel.Services.Station
{
	/// <summary>
	/// The service that manages the equipment configuration of the station. It is asked for by its type.
	/// </summary>
	public interface IEquipmentService
	{
	}
}
