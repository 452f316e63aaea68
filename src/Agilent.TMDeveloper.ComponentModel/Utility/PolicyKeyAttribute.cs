using System;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Names the configuration key under which a policy property of a <see cref="PolicyData"/> class is configured,
	/// e.g. "Station.Entity".
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class PolicyKeyAttribute : Attribute
	{
		private readonly string m_Key;

		/// <summary>
		/// Names the configuration key of a policy.
		/// </summary>
		/// <param name="key">The configuration key.</param>
		public PolicyKeyAttribute(string key)
		{
			m_Key = key;
		}

		/// <summary>
		/// Gets the configuration key of the policy.
		/// </summary>
		public string Key
		{
			get { return m_Key; }
		}
	}
}
