// Stands in for Agilent.TMFramework.InstrumentIO.VisaResourceName of the Agilent T&M Toolkit (VISA I/O), which no
// package serves. ExpressionManager names only this type, to find the VISA I/O assembly and give it to the expression
// compiler as a reference; no file uses its members, so none is given.
namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// The name of a VISA resource.
	/// </summary>
	public class VisaResourceName
	{
	}
}
