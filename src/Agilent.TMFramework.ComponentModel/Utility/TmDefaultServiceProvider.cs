using System;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// The process-wide default service provider: the first service manager created makes itself the default, so
	/// that code without a service provider of its own can still find the framework's services.
	/// </summary>
	public static class TmDefaultServiceProvider
	{
		#region Fields

		private static IServiceProvider m_DefaultServiceProvider;

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether a default service provider is set.
		/// </summary>
		public static bool HasDefaultServiceProvider
		{
			get { return m_DefaultServiceProvider != null; }
		}

		/// <summary>
		/// Gets or sets the default service provider, or null if none is set.
		/// </summary>
		public static IServiceProvider DefaultServiceProvider
		{
			get { return m_DefaultServiceProvider; }
			set { m_DefaultServiceProvider = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a service from the default service provider.
		/// </summary>
		/// <param name="serviceType">The type of service to get.</param>
		/// <returns>The service, or null if there is no default provider or it has no such service.</returns>
		public static object GetService(Type serviceType)
		{
			IServiceProvider provider = m_DefaultServiceProvider;
			if (provider == null)
			{
				return null;
			}
			return provider.GetService(serviceType);
		}

		/// <summary>
		/// Gets a service on behalf of a requestor: from the requestor if it is a service provider or a sited
		/// component, else from the default service provider.
		/// </summary>
		/// <typeparam name="T">The type of service to get.</typeparam>
		/// <param name="requestor">The object the service is needed for, or null.</param>
		/// <returns>The service, or null if none is found.</returns>
		public static T GetService<T>(object requestor) where T : class
		{
			T service = null;
			if (requestor is IServiceProvider)
			{
				service = ((IServiceProvider)requestor).GetService(typeof(T)) as T;
			}
			else if (requestor is IComponent && ((IComponent)requestor).Site != null)
			{
				service = ((IComponent)requestor).Site.GetService(typeof(T)) as T;
			}
			if (service == null)
			{
				service = GetService(typeof(T)) as T;
			}
			return service;
		}

		#endregion
	}
}
