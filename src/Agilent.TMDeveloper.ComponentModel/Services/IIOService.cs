namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The service that gives components the I/O of the instruments they use. It is asked for by its type.
	/// </summary>
	public interface IIOService
	{
	}
}
