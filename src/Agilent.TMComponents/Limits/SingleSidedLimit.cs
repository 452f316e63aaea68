using System.ComponentModel;

namespace Agilent.TMComponents.Limits
{
	/// <summary>
	/// A single-sided limit component from the TM components assembly, whose types the TM Developer component
	/// adapter catalogs.
	/// </summary>
	public class SingleSidedLimit : Component
	{
	}
}
