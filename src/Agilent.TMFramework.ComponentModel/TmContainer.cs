using System;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A container of components whose sites get their services from a service provider (usually the service
	/// manager or a service's container). Component names are unique in the container.
	/// </summary>
	public class TmContainer : Container
	{
		#region Fields

		private readonly IServiceProvider m_ServiceProvider;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a container whose components get no services but the container itself.
		/// </summary>
		public TmContainer()
		{
		}

		/// <summary>
		/// Creates a container whose components get their services from the given provider.
		/// </summary>
		/// <param name="serviceProvider">The provider of the services.</param>
		public TmContainer(IServiceProvider serviceProvider)
		{
			m_ServiceProvider = serviceProvider;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a service for a component of the container: the container itself, else a service of the provider.
		/// </summary>
		/// <param name="service">The type of service to get.</param>
		/// <returns>The service, or null if none is found.</returns>
		protected override object GetService(Type service)
		{
			object result = base.GetService(service);
			if (result == null && m_ServiceProvider != null)
			{
				result = m_ServiceProvider.GetService(service);
			}
			return result;
		}

		#endregion
	}
}
