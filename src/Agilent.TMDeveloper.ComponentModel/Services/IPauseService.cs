namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The service used to pause and resume an active test run. It is asked for by its type.
	/// </summary>
	public interface IPauseService
	{
	}
}
