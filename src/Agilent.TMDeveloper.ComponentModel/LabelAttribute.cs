using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the label under which a results field is shown.
	/// </summary>
	public sealed class LabelAttribute : Attribute
	{
		private readonly string m_label;

		/// <summary>
		/// A field shown under the given label.
		/// </summary>
		public LabelAttribute(string label)
		{
			m_label = label;
		}

		/// <summary>
		/// The label.
		/// </summary>
		public string Label
		{
			get { return m_label; }
		}
	}
}
