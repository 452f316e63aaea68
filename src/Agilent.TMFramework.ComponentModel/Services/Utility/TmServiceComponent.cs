using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// Base of the framework's services (managers). A service registers itself in its service container under its
	/// class and the interfaces it offers, and finds the other services through that container.
	/// </summary>
	public class TmServiceComponent : Component
	{
		#region Fields

		private readonly IServiceContainer m_ServiceContainer;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a service with a service container of its own.
		/// </summary>
		public TmServiceComponent()
		{
			m_ServiceContainer = new ServiceContainer();
		}

		/// <summary>
		/// Creates a service hosted in the given service container (usually the service manager).
		/// </summary>
		/// <param name="serviceContainer">The container in which the service registers itself and finds other services.</param>
		public TmServiceComponent(IServiceContainer serviceContainer)
		{
			m_ServiceContainer = serviceContainer;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the service container in which the service registers itself and finds other services.
		/// </summary>
		protected IServiceContainer ServiceContainer
		{
			get { return m_ServiceContainer; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a service from the service container, else from the site of the service.
		/// </summary>
		/// <param name="serviceType">The type of service to get.</param>
		/// <returns>The service, or null if none is found.</returns>
		protected override object GetService(Type serviceType)
		{
			object service = null;
			if (m_ServiceContainer != null)
			{
				service = m_ServiceContainer.GetService(serviceType);
			}
			if (service == null)
			{
				service = base.GetService(serviceType);
			}
			return service;
		}

		/// <summary>
		/// Gets a service on behalf of a requestor: the requestor's own services come first (a service provider, or
		/// the site of a component), then the services of this service.
		/// </summary>
		/// <param name="requestor">The object the service is needed for, or null.</param>
		/// <param name="serviceType">The type of service to get.</param>
		/// <returns>The service, or null if none is found.</returns>
		protected object GetService(object requestor, Type serviceType)
		{
			object service = null;
			if (requestor != this)
			{
				if (requestor is IServiceProvider)
				{
					service = ((IServiceProvider)requestor).GetService(serviceType);
				}
				else if (requestor is IComponent && ((IComponent)requestor).Site != null)
				{
					service = ((IComponent)requestor).Site.GetService(serviceType);
				}
			}
			if (service == null)
			{
				service = GetService(serviceType);
			}
			return service;
		}

		/// <summary>
		/// Gets the value of a policy from the configuration data service, as seen by the requestor.
		/// </summary>
		/// <param name="requestor">The object the policy applies to, or null.</param>
		/// <param name="key">The configuration key of the policy, e.g. "PauseOnFail.Action".</param>
		/// <param name="defaultValue">The value when the policy is not configured (or no configuration data service is found).</param>
		/// <returns>The configured value, or <paramref name="defaultValue"/>.</returns>
		public object GetPolicy(object requestor, string key, object defaultValue)
		{
			IConfigurationDataService configuration = GetService(requestor, typeof(IConfigurationDataService)) as IConfigurationDataService;
			if (configuration == null)
			{
				return defaultValue;
			}
			return configuration.GetData(requestor, key, defaultValue);
		}

		#endregion
	}
}
