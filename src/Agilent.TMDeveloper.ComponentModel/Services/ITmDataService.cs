namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The service that manages TM data components (driving data and specification data). It is asked for by its type.
	/// </summary>
	public interface ITmDataService
	{
	}
}
