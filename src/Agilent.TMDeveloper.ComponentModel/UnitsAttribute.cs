using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the units of a results value.
	/// </summary>
	public sealed class UnitsAttribute : Attribute
	{
		private readonly string m_units;

		/// <summary>
		/// A value in the given units.
		/// </summary>
		public UnitsAttribute(string units)
		{
			m_units = units;
		}

		/// <summary>
		/// The units.
		/// </summary>
		public string Units
		{
			get { return m_units; }
		}
	}
}
