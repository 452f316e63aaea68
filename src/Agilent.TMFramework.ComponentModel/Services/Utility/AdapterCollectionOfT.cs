using System;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// An ordered, named collection of adapters of one kind.
	/// </summary>
	/// <typeparam name="T">The kind of adapter the collection holds.</typeparam>
	public class AdapterCollection<T> : AdapterCollection
		where T : ServiceAdapter
	{
		#region Nested Types

		/// <summary>
		/// Provides data for the events raised when an adapter is added to or removed from the collection.
		/// </summary>
		/// <typeparam name="TAdapter">The kind of adapter.</typeparam>
		public class AdapterCollectionChangedEventArgs<TAdapter> : EventArgs
		{
			private readonly TAdapter m_Adapter;

			/// <summary>
			/// Creates the event data.
			/// </summary>
			/// <param name="adapter">The adapter added or removed.</param>
			public AdapterCollectionChangedEventArgs(TAdapter adapter)
			{
				m_Adapter = adapter;
			}

			/// <summary>
			/// Gets the adapter added or removed.
			/// </summary>
			public TAdapter Adapter
			{
				get { return m_Adapter; }
			}
		}

		/// <summary>
		/// Represents the method that handles the addition or removal of an adapter.
		/// </summary>
		public delegate void AdapterCollectionChangedEventHandler(object sender, AdapterCollectionChangedEventArgs<T> e);

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty collection whose adapters get their services from the given provider.
		/// </summary>
		/// <param name="serviceProvider">The provider of the owning service.</param>
		public AdapterCollection(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised after an adapter is added to the collection.
		/// </summary>
		public new event AdapterCollectionChangedEventHandler AdapterAdded;

		/// <summary>
		/// Raised after an adapter is removed from the collection.
		/// </summary>
		public new event AdapterCollectionChangedEventHandler AdapterRemoved;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the adapter at the given position.
		/// </summary>
		public new T this[int index]
		{
			get { return (T)base[index]; }
		}

		/// <summary>
		/// Gets the adapter with the given name, or null if the collection has none.
		/// </summary>
		public new T this[string adapterName]
		{
			get { return (T)base[adapterName]; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds an adapter at the end of the collection under its own <see cref="ServiceAdapter.AdapterName"/>.
		/// </summary>
		/// <param name="adapter">The adapter to add.</param>
		public void Add(T adapter)
		{
			AddAdapter(adapter, adapter == null ? null : adapter.AdapterName);
		}

		/// <summary>
		/// Adds an adapter at the end of the collection under the given name.
		/// </summary>
		/// <param name="adapter">The adapter to add.</param>
		/// <param name="name">The name of the adapter in the collection.</param>
		public void Add(T adapter, string name)
		{
			AddAdapter(adapter, name);
		}

		/// <summary>
		/// Adds an adapter, which must be of the collection's kind.
		/// </summary>
		/// <param name="adapter">The adapter to add.</param>
		/// <param name="name">The name of the adapter in the collection.</param>
		protected override void AddAdapter(ServiceAdapter adapter, string name)
		{
			if (adapter != null && !(adapter is T))
			{
				throw new ArgumentException(string.Format("The adapter, {0}, is not a {1}.", adapter.GetType().Name, typeof(T).Name), "adapter");
			}
			base.AddAdapter(adapter, name);
		}

		/// <summary>
		/// Raises the adapter-added events.
		/// </summary>
		/// <param name="adapter">The adapter added.</param>
		protected override void OnAdapterAdded(ServiceAdapter adapter)
		{
			base.OnAdapterAdded(adapter);
			if (AdapterAdded != null)
			{
				AdapterAdded(this, new AdapterCollectionChangedEventArgs<T>((T)adapter));
			}
		}

		/// <summary>
		/// Raises the adapter-removed events.
		/// </summary>
		/// <param name="adapter">The adapter removed.</param>
		protected override void OnAdapterRemoved(ServiceAdapter adapter)
		{
			base.OnAdapterRemoved(adapter);
			if (AdapterRemoved != null)
			{
				AdapterRemoved(this, new AdapterCollectionChangedEventArgs<T>((T)adapter));
			}
		}

		#endregion
	}
}
