using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Connections
{
	/// <summary>
	/// Base of the components that connect a measurement to equipment through a path; the connection
	/// service hands them out by name.
	/// </summary>
	public abstract class ConnectionModule : Component
	{
		/// <summary>
		/// Gets the path through which the module is connected.
		/// </summary>
		public abstract Path ConnectedPath { get; }
	}
}
