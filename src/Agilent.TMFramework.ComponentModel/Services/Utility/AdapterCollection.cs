using System;
using System.Collections;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// An ordered, named collection of the adapters of a service. It is the container of its adapters: their sites
	/// give them their names and forward their service requests to the owner of the collection.
	/// </summary>
	public class AdapterCollection : IContainer, IEnumerable
	{
		#region Nested Types

		/// <summary>
		/// Provides data for the events raised when an adapter is added to or removed from the collection.
		/// </summary>
		public class AdapterCollectionChangedEventArgs : EventArgs
		{
			private readonly ServiceAdapter m_Adapter;

			/// <summary>
			/// Creates the event data.
			/// </summary>
			/// <param name="adapter">The adapter added or removed.</param>
			public AdapterCollectionChangedEventArgs(ServiceAdapter adapter)
			{
				m_Adapter = adapter;
			}

			/// <summary>
			/// Gets the adapter added or removed.
			/// </summary>
			public ServiceAdapter Adapter
			{
				get { return m_Adapter; }
			}
		}

		/// <summary>
		/// The site of an adapter in the collection.
		/// </summary>
		private class AdapterSite : ISite
		{
			private readonly AdapterCollection m_Collection;
			private readonly ServiceAdapter m_Adapter;

			public AdapterSite(AdapterCollection collection, ServiceAdapter adapter)
			{
				m_Collection = collection;
				m_Adapter = adapter;
			}

			public IComponent Component
			{
				get { return m_Adapter; }
			}

			public IContainer Container
			{
				get { return m_Collection; }
			}

			public bool DesignMode
			{
				get { return false; }
			}

			public string Name
			{
				get { return m_Adapter.AdapterName; }
				set { m_Adapter.AdapterName = value; }
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(ISite))
				{
					return this;
				}
				return m_Collection.GetService(serviceType);
			}
		}

		#endregion

		#region Fields

		private readonly IServiceProvider m_ServiceProvider;
		private readonly ArrayList m_Adapters = new ArrayList();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty collection whose adapters get their services from the given provider.
		/// </summary>
		/// <param name="serviceProvider">The provider of the owning service.</param>
		public AdapterCollection(IServiceProvider serviceProvider)
		{
			m_ServiceProvider = serviceProvider;
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised after an adapter is added to the collection.
		/// </summary>
		public event EventHandler<AdapterCollectionChangedEventArgs> AdapterAdded;

		/// <summary>
		/// Raised after an adapter is removed from the collection.
		/// </summary>
		public event EventHandler<AdapterCollectionChangedEventArgs> AdapterRemoved;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the number of adapters in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				lock (m_Adapters)
				{
					return m_Adapters.Count;
				}
			}
		}

		/// <summary>
		/// Gets the adapter at the given position.
		/// </summary>
		public ServiceAdapter this[int index]
		{
			get
			{
				lock (m_Adapters)
				{
					return (ServiceAdapter)m_Adapters[index];
				}
			}
		}

		/// <summary>
		/// Gets the adapter with the given name, or null if the collection has none.
		/// </summary>
		public ServiceAdapter this[string adapterName]
		{
			get
			{
				lock (m_Adapters)
				{
					foreach (ServiceAdapter adapter in m_Adapters)
					{
						if (adapter.AdapterName == adapterName)
						{
							return adapter;
						}
					}
				}
				return null;
			}
		}

		ComponentCollection IContainer.Components
		{
			get { return new ComponentCollection(ToArray()); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the position of an adapter in the collection.
		/// </summary>
		/// <param name="adapter">The adapter.</param>
		/// <returns>The position of the adapter, or -1 if it is not in the collection.</returns>
		public int IndexOf(ServiceAdapter adapter)
		{
			lock (m_Adapters)
			{
				return m_Adapters.IndexOf(adapter);
			}
		}

		/// <summary>
		/// Moves an adapter of the collection to the given position (the last one when the position is past the end).
		/// </summary>
		/// <param name="adapter">The adapter to move.</param>
		/// <param name="index">Its new position.</param>
		public void MoveTo(ServiceAdapter adapter, int index)
		{
			lock (m_Adapters)
			{
				if (!m_Adapters.Contains(adapter))
				{
					throw new ArgumentException("The adapter is not in the collection.", "adapter");
				}
				m_Adapters.Remove(adapter);
				m_Adapters.Insert(Math.Min(index, m_Adapters.Count), adapter);
			}
		}

		/// <summary>
		/// Removes an adapter from the collection.
		/// </summary>
		/// <param name="component">The adapter to remove.</param>
		public void Remove(IComponent component)
		{
			ServiceAdapter adapter = component as ServiceAdapter;
			lock (m_Adapters)
			{
				if (adapter == null || !m_Adapters.Contains(adapter))
				{
					return;
				}
				m_Adapters.Remove(adapter);
				adapter.Site = null;
			}
			OnAdapterRemoved(adapter);
		}

		/// <summary>
		/// Removes all the adapters from the collection.
		/// </summary>
		public void Clear()
		{
			foreach (ServiceAdapter adapter in ToArray())
			{
				Remove(adapter);
			}
		}

		/// <summary>
		/// Returns an enumerator over the adapters, in order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ToArray().GetEnumerator();
		}

		/// <summary>
		/// Disposes of the adapters and empties the collection.
		/// </summary>
		public void Dispose()
		{
			ServiceAdapter[] adapters;
			lock (m_Adapters)
			{
				adapters = ToArray();
				m_Adapters.Clear();
			}
			for (int i = adapters.Length - 1; i >= 0; i--)
			{
				adapters[i].Site = null;
				adapters[i].Dispose();
			}
		}

		void IContainer.Add(IComponent component)
		{
			ServiceAdapter adapter = component as ServiceAdapter;
			AddAdapter(adapter, adapter == null ? null : adapter.AdapterName);
		}

		void IContainer.Add(IComponent component, string name)
		{
			AddAdapter(component as ServiceAdapter, name);
		}

		/// <summary>
		/// Adds an adapter at the end of the collection under the given name, taking it out of any other container.
		/// </summary>
		/// <param name="adapter">The adapter to add.</param>
		/// <param name="name">The name of the adapter in the collection.</param>
		protected virtual void AddAdapter(ServiceAdapter adapter, string name)
		{
			if (adapter == null)
			{
				throw new ArgumentException("An adapter collection holds service adapters only.", "adapter");
			}
			lock (m_Adapters)
			{
				if (m_Adapters.Contains(adapter))
				{
					return;
				}
				if (adapter.Site != null && adapter.Site.Container != null)
				{
					adapter.Site.Container.Remove(adapter);
				}
				adapter.AdapterName = name;
				adapter.Site = new AdapterSite(this, adapter);
				m_Adapters.Add(adapter);
			}
			OnAdapterAdded(adapter);
		}

		/// <summary>
		/// Raises the <see cref="AdapterAdded"/> event.
		/// </summary>
		/// <param name="adapter">The adapter added.</param>
		protected virtual void OnAdapterAdded(ServiceAdapter adapter)
		{
			if (AdapterAdded != null)
			{
				AdapterAdded(this, new AdapterCollectionChangedEventArgs(adapter));
			}
		}

		/// <summary>
		/// Raises the <see cref="AdapterRemoved"/> event.
		/// </summary>
		/// <param name="adapter">The adapter removed.</param>
		protected virtual void OnAdapterRemoved(ServiceAdapter adapter)
		{
			if (AdapterRemoved != null)
			{
				AdapterRemoved(this, new AdapterCollectionChangedEventArgs(adapter));
			}
		}

		/// <summary>
		/// Gets a service for an adapter of the collection from the owner of the collection.
		/// </summary>
		/// <param name="serviceType">The type of service to get.</param>
		/// <returns>The service, or null if none is found.</returns>
		protected virtual object GetService(Type serviceType)
		{
			if (serviceType == typeof(IContainer))
			{
				return this;
			}
			if (m_ServiceProvider == null)
			{
				return null;
			}
			return m_ServiceProvider.GetService(serviceType);
		}

		private ServiceAdapter[] ToArray()
		{
			lock (m_Adapters)
			{
				return (ServiceAdapter[])m_Adapters.ToArray(typeof(ServiceAdapter));
			}
		}

		#endregion
	}
}
