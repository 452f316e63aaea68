using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Attaches a named value to a results field (for example the coverage factor of an uncertainty); the
	/// results store it as an attribute of that name. A field may carry several.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class NameValuePairAttribute : Attribute
	{
		private readonly string m_name;
		private readonly string m_value;

		/// <summary>
		/// A named value.
		/// </summary>
		public NameValuePairAttribute(string name, string value)
		{
			m_name = name;
			m_value = value;
		}

		/// <summary>
		/// The name.
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// The value.
		/// </summary>
		public string Value
		{
			get { return m_value; }
		}

		/// <summary>
		/// One identity per name, so that a member keeps one pair of each name.
		/// </summary>
		public override object TypeId
		{
			get { return GetType().FullName + ":" + m_name; }
		}
	}
}
