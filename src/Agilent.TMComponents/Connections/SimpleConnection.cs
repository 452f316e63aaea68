using System.ComponentModel;

namespace Agilent.TMComponents.Connections
{
	/// <summary>
	/// A simple connection component from the TM components assembly, which compiled expressions reference.
	/// </summary>
	public class SimpleConnection : Component
	{
	}
}
