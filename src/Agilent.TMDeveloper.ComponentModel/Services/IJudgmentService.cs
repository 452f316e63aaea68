namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The service that evaluates measurements using test limits and gives a pass-fail result. It is asked for by
	/// its type.
	/// </summary>
	public interface IJudgmentService
	{
	}
}
