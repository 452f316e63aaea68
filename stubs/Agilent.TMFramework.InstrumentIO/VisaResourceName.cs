// Stands in for Agilent.TMFramework.InstrumentIO.VisaResourceName of the Agilent T&M Toolkit (VISA I/O), which no
// package serves: the name of a VISA resource, e.g. "GPIB0::7::INSTR". ExpressionManager names this type to find the
// VISA I/O assembly and give it to the expression compiler as a reference.
namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// The name of a VISA resource.
	/// </summary>
	public class VisaResourceName
	{
		private readonly string m_Name;

		/// <summary>
		/// Initializes a new instance of the VisaResourceName class.
		/// </summary>
		/// <param name="name">The VISA resource name, e.g. "GPIB0::7::INSTR".</param>
		public VisaResourceName(string name)
		{
			m_Name = name;
		}

		/// <summary>
		/// Returns the VISA resource name.
		/// </summary>
		public override string ToString()
		{
			return m_Name;
		}
	}
}
