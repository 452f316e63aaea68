using System;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Marks a property whose value a user sets for a resource, e.g. a driver session setting that a designer
	/// offers. Filtering properties with UserDefined(true) keeps only the marked ones.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class UserDefinedAttribute : Attribute
	{
		private readonly bool m_UserDefined;

		/// <summary>
		/// Initializes the attribute.
		/// </summary>
		/// <param name="userDefined">true when a user sets the property.</param>
		public UserDefinedAttribute(bool userDefined)
		{
			m_UserDefined = userDefined;
		}

		/// <summary>
		/// A property without the attribute is not user defined.
		/// </summary>
		public override bool IsDefaultAttribute()
		{
			return !m_UserDefined;
		}
	}
}
