using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Tells whether a results field is a parameter (<see cref="Parametric"/>).
	/// </summary>
	public sealed class ParametricAttribute : Attribute
	{
		private readonly Parametric m_value;

		/// <summary>
		/// A field that is, or is not, a parameter.
		/// </summary>
		public ParametricAttribute(Parametric value)
		{
			m_value = value;
		}

		/// <summary>
		/// Whether the field is a parameter.
		/// </summary>
		public Parametric Value
		{
			get { return m_value; }
		}
	}
}
