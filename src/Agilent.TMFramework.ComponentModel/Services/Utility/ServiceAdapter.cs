using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// Base of the adapters a service holds in its adapter collections. An adapter is named in its collection and
	/// finds services through the collection's owner. It is a component, and so a MarshalByRefObject: adapters are
	/// used from other application domains through proxies.
	/// </summary>
	public class ServiceAdapter : Component
	{
		#region Fields

		private readonly IServiceContainer m_ServiceContainer;
		private string m_AdapterName;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an adapter that finds services through the adapter collection it is added to.
		/// </summary>
		public ServiceAdapter()
		{
		}

		/// <summary>
		/// Creates an adapter that finds services in the given service container first.
		/// </summary>
		/// <param name="serviceContainer">The container the adapter gets services from.</param>
		public ServiceAdapter(IServiceContainer serviceContainer)
		{
			m_ServiceContainer = serviceContainer;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of the adapter in its adapter collection.
		/// </summary>
		public string AdapterName
		{
			get { return m_AdapterName; }
			set { m_AdapterName = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a service from the adapter's service container, else through its site (the adapter collection's owner).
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

		#endregion
	}
}
