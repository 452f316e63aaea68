using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Gives the format string with which a results value is shown.
	/// </summary>
	public sealed class FormatAttribute : Attribute
	{
		private readonly string m_format;

		/// <summary>
		/// A value shown with the given format string.
		/// </summary>
		public FormatAttribute(string format)
		{
			m_format = format;
		}

		/// <summary>
		/// The format string.
		/// </summary>
		public string Format
		{
			get { return m_format; }
		}
	}
}
