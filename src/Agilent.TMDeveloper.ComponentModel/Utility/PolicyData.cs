using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Base of the classes that hold the policies of a service. Each policy is a read-only property marked with a
	/// <see cref="PolicyKeyAttribute"/> (its configuration key) and a <see cref="DefaultValueAttribute"/>; its value is
	/// read from the configuration data the owner sees, or is the default.
	/// </summary>
	public class PolicyData
	{
		#region Fields

		private readonly object m_Owner;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the policies of an owner: a service, or a service provider.
		/// </summary>
		/// <param name="owner">The service or service provider through which the configuration data is read.</param>
		public PolicyData(object owner)
		{
			m_Owner = owner;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the properties of a policies object that are policies.
		/// </summary>
		/// <param name="policies">The policies object.</param>
		/// <returns>The policy properties.</returns>
		public static PropertyDescriptorCollection GetAllPolicies(PolicyData policies)
		{
			PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(policies))
			{
				if (property.Attributes[typeof(PolicyKeyAttribute)] != null)
				{
					result.Add(property);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the value of a policy.
		/// </summary>
		/// <param name="propertyName">The name of the policy property.</param>
		/// <returns>The configured value, or the default value of the property.</returns>
		protected object GetPolicy(string propertyName)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(this)[propertyName];
			if (property == null)
			{
				throw new ArgumentException(string.Format("{0} has no policy named {1}.", GetType().Name, propertyName), "propertyName");
			}

			PolicyKeyAttribute key = (PolicyKeyAttribute)property.Attributes[typeof(PolicyKeyAttribute)];
			DefaultValueAttribute defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
			object value = defaultValue == null ? null : defaultValue.Value;
			if (key == null)
			{
				return value;
			}

			if (m_Owner is TmServiceComponent)
			{
				return ((TmServiceComponent)m_Owner).GetPolicy(null, key.Key, value);
			}
			if (m_Owner is IServiceProvider)
			{
				IConfigurationDataService configuration = ((IServiceProvider)m_Owner).GetService(typeof(IConfigurationDataService)) as IConfigurationDataService;
				if (configuration != null)
				{
					return configuration.GetData(null, key.Key, value);
				}
			}
			return value;
		}

		#endregion
	}
}
