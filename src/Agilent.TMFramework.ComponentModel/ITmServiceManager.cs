using System.ComponentModel.Design;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The service manager: the container that hosts the framework's services and creates them on demand.
	/// Services are got from it through <see cref="System.IServiceProvider.GetService"/>.
	/// </summary>
	public interface ITmServiceManager : IServiceContainer
	{
	}
}
