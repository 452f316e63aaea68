using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the <see cref="PublishActions"/> of a results field.
	/// </summary>
	public sealed class PublishActionAttribute : Attribute
	{
		private readonly PublishActions m_actions;

		/// <summary>
		/// A field with the given actions.
		/// </summary>
		public PublishActionAttribute(PublishActions actions)
		{
			m_actions = actions;
		}

		/// <summary>
		/// The actions.
		/// </summary>
		public PublishActions Actions
		{
			get { return m_actions; }
		}
	}
}
