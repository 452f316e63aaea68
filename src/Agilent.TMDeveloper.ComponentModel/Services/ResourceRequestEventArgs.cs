using System;
using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// Provides data for the events raised before and after a resource (a driver, a session configuration, an asset
	/// descriptor, a connection) is acquired. A handler may change the identifier, supply the resource, or ask for a retry.
	/// </summary>
	public class ResourceRequestEventArgs : EventArgs
	{
		#region Fields

		private readonly object m_Requestor;
		private readonly Type m_ResourceType;
		private readonly DriverSessionConfiguration m_SessionConfiguration;
		private string m_ResourceIdentifier;
		private object m_Resource;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the data of a request for a resource not yet acquired.
		/// </summary>
		/// <param name="requestor">The object requesting the resource.</param>
		/// <param name="resourceIdentifier">The name of the resource.</param>
		/// <param name="resourceType">The type of resource requested.</param>
		public ResourceRequestEventArgs(object requestor, string resourceIdentifier, Type resourceType)
			: this(requestor, resourceIdentifier, resourceType, null)
		{
		}

		/// <summary>
		/// Creates the data of a request for a resource.
		/// </summary>
		/// <param name="requestor">The object requesting the resource.</param>
		/// <param name="resourceIdentifier">The name of the resource.</param>
		/// <param name="resourceType">The type of resource requested.</param>
		/// <param name="resource">The resource acquired so far, or null.</param>
		public ResourceRequestEventArgs(object requestor, string resourceIdentifier, Type resourceType, object resource)
		{
			m_Requestor = requestor;
			m_ResourceIdentifier = resourceIdentifier;
			m_ResourceType = resourceType;
			m_Resource = resource;
			Retry = false;
		}

		/// <summary>
		/// Creates the data of a request for a driver.
		/// </summary>
		/// <param name="requestor">The object requesting the driver.</param>
		/// <param name="resourceIdentifier">The driver session name.</param>
		/// <param name="resourceType">The type of driver requested.</param>
		/// <param name="sessionConfiguration">The session configuration of the driver.</param>
		/// <param name="resource">The driver acquired so far, or null.</param>
		public ResourceRequestEventArgs(object requestor, string resourceIdentifier, Type resourceType, DriverSessionConfiguration sessionConfiguration, object resource)
			: this(requestor, resourceIdentifier, resourceType, resource)
		{
			m_SessionConfiguration = sessionConfiguration;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the object requesting the resource.
		/// </summary>
		public object Requestor
		{
			get { return m_Requestor; }
		}

		/// <summary>
		/// Gets or sets the name of the resource.
		/// </summary>
		public string ResourceIdentifier
		{
			get { return m_ResourceIdentifier; }
			set { m_ResourceIdentifier = value; }
		}

		/// <summary>
		/// Gets the type of resource requested.
		/// </summary>
		public Type ResourceType
		{
			get { return m_ResourceType; }
		}

		/// <summary>
		/// Gets the session configuration of the driver requested, or null.
		/// </summary>
		public DriverSessionConfiguration SessionConfiguration
		{
			get { return m_SessionConfiguration; }
		}

		/// <summary>
		/// Gets or sets the resource; a handler before acquisition may supply it.
		/// </summary>
		public object Resource
		{
			get { return m_Resource; }
			set { m_Resource = value; }
		}

		/// <summary>
		/// Gets or sets whether the acquisition is tried again.
		/// </summary>
		public bool Retry { get; set; }

		#endregion
	}
}
