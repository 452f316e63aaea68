using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the kind of a property recorded in the results.
	/// </summary>
	public sealed class PropertyKindAttribute : Attribute
	{
		private readonly PropertyKinds m_kind;

		/// <summary>
		/// A property of the given kind.
		/// </summary>
		public PropertyKindAttribute(PropertyKinds kind)
		{
			m_kind = kind;
		}

		/// <summary>
		/// The kind of the property.
		/// </summary>
		public PropertyKinds Kind
		{
			get { return m_kind; }
		}
	}
}
