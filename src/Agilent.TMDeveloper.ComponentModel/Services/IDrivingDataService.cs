namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The service that manages driving data (the former name of the TM data service). It is asked for by its type.
	/// </summary>
	public interface IDrivingDataService
	{
	}
}
