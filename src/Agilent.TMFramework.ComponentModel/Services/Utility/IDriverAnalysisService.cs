using System;
using System.Collections.Generic;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// A service that lets designers analyze instrument driver types: whether a driver type is supported, and the
	/// configurable (user-defined) properties of a driver session for a resource.
	/// </summary>
	public interface IDriverAnalysisService
	{
		/// <summary>
		/// Gets whether a driver technology of the service supports the driver type.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="driverType">The driver type.</param>
		/// <returns>True if the driver type is supported.</returns>
		bool IsDriverTypeSupported(object requestor, Type driverType);

		/// <summary>
		/// Gets the driver session configuration of a resource for a driver type, as an object to serialize.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="resource">The resource the session is for.</param>
		/// <param name="driverType">The driver type.</param>
		/// <returns>The session configuration.</returns>
		object SerializeConfiguration(object requestor, ResourceDescriptor resource, Type driverType);

		/// <summary>
		/// Gets the configurable properties of the driver session of a resource for a driver type.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="resource">The resource the session is for.</param>
		/// <param name="driverType">The driver type.</param>
		/// <returns>The property descriptors.</returns>
		IEnumerable<ConfigurablePropertyDescriptor> GetConfigurableProperties(object requestor, ResourceDescriptor resource, Type driverType);

		/// <summary>
		/// Forgets the driver session of a resource for a driver type, and so the values set on it.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="resource">The resource the session is for.</param>
		/// <param name="driverType">The driver type.</param>
		void ClearProperties(object requestor, ResourceDescriptor resource, Type driverType);

		/// <summary>
		/// Gets the value of a configurable property of the driver session of a resource.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="resource">The resource the session is for.</param>
		/// <param name="driverType">The driver type.</param>
		/// <param name="property">The property.</param>
		/// <returns>The value.</returns>
		object GetValue(object requestor, ResourceDescriptor resource, Type driverType, ConfigurablePropertyDescriptor property);

		/// <summary>
		/// Sets the value of a configurable property of the driver session of a resource.
		/// </summary>
		/// <param name="component">The object making the request, or null.</param>
		/// <param name="resource">The resource the session is for.</param>
		/// <param name="driverType">The driver type.</param>
		/// <param name="propertyDescriptor">The property.</param>
		/// <param name="value">The new value.</param>
		void SetValue(object component, ResourceDescriptor resource, Type driverType, ConfigurablePropertyDescriptor propertyDescriptor, object value);
	}
}
