using System;
using System.ComponentModel;
using Agilent.TMDeveloper.Design;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// A property of a resource's configuration that a user may set, such as a user defined setting of a driver
	/// session. It reads and writes the property of the configuration object through the descriptor it was made from.
	/// </summary>
	public class ConfigurablePropertyDescriptor : PassthroughPropertyDescriptor
	{
		private ConfigurablePropertyDescriptor(PropertyDescriptor descriptor)
			: base(descriptor)
		{
		}

		/// <summary>
		/// Makes the configurable property of a resource from a property descriptor of the resource's configuration object.
		/// </summary>
		/// <param name="resource">The resource the property configures.</param>
		/// <param name="descriptor">The descriptor of the property on the configuration object.</param>
		/// <param name="component">The configuration object.</param>
		/// <param name="requestor">The object that asked for the property.</param>
		/// <param name="owner">The object that owns the property's value.</param>
		/// <param name="componentTypeName">The assembly qualified name of the type that declares the property.</param>
		/// <param name="driverType">The driver type the resource is configured for.</param>
		/// <returns>The configurable property.</returns>
		public static ConfigurablePropertyDescriptor CreateResourcePropertyDescriptor(ResourceDescriptor resource,
			PropertyDescriptor descriptor, object component, object requestor, object owner, string componentTypeName,
			Type driverType)
		{
			return new ConfigurablePropertyDescriptor(descriptor);
		}

		/// <summary>
		/// Sets the value of the property on the configuration object of a resource configured for a driver type.
		/// </summary>
		/// <param name="component">The configuration object.</param>
		/// <param name="value">The new value.</param>
		/// <param name="driverType">The driver type the resource is configured for.</param>
		public void SetValue(object component, object value, Type driverType)
		{
			SetValue(component, value);
		}
	}
}
