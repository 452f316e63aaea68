namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The kind of a component property recorded in the results; the results manager turns it into a
	/// <see cref="PropertyState"/> and a <see cref="Parametric"/> value.
	/// </summary>
	public enum PropertyKinds
	{
		/// <summary>Raw data the component produces (an output).</summary>
		RawDataOut,
		/// <summary>Raw data the component takes (an input).</summary>
		RawDataIn,
		/// <summary>A primary parameter (input and output, not parametric).</summary>
		PrimaryParameter,
		/// <summary>A secondary parameter (input and output, parametric).</summary>
		SecondaryParameter
	}
}
