using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Serialization
{
	/// <summary>
	/// Tells the service serializer and the service editor whether instances of a class are persisted;
	/// <see cref="DesignerSerializationVisibility.Hidden"/> keeps them out.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class ClassDesignerSerializationVisibilityAttribute : Attribute
	{
		private readonly DesignerSerializationVisibility m_Visibility;

		/// <summary>
		/// Initializes the attribute.
		/// </summary>
		/// <param name="visibility">Whether instances of the class are persisted.</param>
		public ClassDesignerSerializationVisibilityAttribute(DesignerSerializationVisibility visibility)
		{
			m_Visibility = visibility;
		}

		/// <summary>
		/// Gets whether instances of the class are persisted.
		/// </summary>
		public DesignerSerializationVisibility Visibility
		{
			get { return m_Visibility; }
		}
	}
}
