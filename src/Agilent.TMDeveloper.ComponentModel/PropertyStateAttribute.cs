using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the role (<see cref="PropertyState"/>) of a results field.
	/// </summary>
	public sealed class PropertyStateAttribute : Attribute
	{
		private readonly PropertyState m_state;

		/// <summary>
		/// A field with the given role.
		/// </summary>
		public PropertyStateAttribute(PropertyState state)
		{
			m_state = state;
		}

		/// <summary>
		/// The role of the field.
		/// </summary>
		public PropertyState State
		{
			get { return m_state; }
		}
	}
}
