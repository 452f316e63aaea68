namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;

	using Agilent.TMDeveloper.ComponentModel.Services;
	using Agilent.TMDeveloper.ComponentModel.Utility;
	using Agilent.TMFramework.ComponentModel;
	using Agilent.TMFramework.ComponentModel.Services.Utility;

	/// <summary>
	/// <para>Manages the creation and distribution of component information throughout the TestManager environment.</para>
	/// <para>An instance for this class is stored in TmServiceProviderUtility.ServiceProvider; it may be accessed in a codebehind file using the code 'TmServiceProviderUtility.ComponentManager'.</para>
	/// <para>It is preferred to create instances externally; this is provided for instrument designers only.</para>
	/// </summary>
	[DesignerCategory("Code")]
	public class ComponentManager : LibraryManager, IComponentService
	{
		/// <summary>
		/// Provides data for the <see cref="CreateComponentRequestEventHandler"/>.
		/// </summary>
		public class CreateComponentRequestEventArgs : EventArgs
		{
			/// <summary>
			/// Handlers may change Container, ComponentName, InSeparateDomain and Component, and
			/// the manager copies all four back after raising the event. Requestor and
			/// ComponentType are fixed.
			/// </summary>
			readonly Type m_componentType;
			readonly object m_requestor;
			string m_componentName = string.Empty;

			/// <summary>
			/// Constructor to create CreateComponentRequestEventArgs
			/// </summary>
			/// <param name="requestor">Object which is requesting the creation of the component.</param>
			/// <param name="type">Type of component to create.</param>
			/// <param name="container">Container which shall create component.</param>
			/// <param name="name">Name given to the component.</param>
			/// <param name="inSeparateDomain">True to create the component in a separate domain from the call.</param>
			/// <param name="component">The component created by the PreCreateComponent.</param>
			public CreateComponentRequestEventArgs(object requestor, Type type, IContainer container, string name, bool inSeparateDomain, object component)
			{
				m_requestor = requestor;
				m_componentType = type;
				Container = container;
				m_componentName = name;
				InSeparateDomain = inSeparateDomain;
				Component = component;
			}

			/// <summary>
			/// Constructor to create CreateComponentRequestEventArgs
			/// </summary>
			/// <param name="requestor">Object which is requesting the creation of the component.</param>
			/// <param name="type">Type of component to create.</param>
			/// <param name="container">Container which shall create component.</param>
			/// <param name="name">Name given to the component.</param>
			/// <param name="inSeparateDomain">True to create the component in a separate domain from the call.</param>
			public CreateComponentRequestEventArgs(object requestor, Type type, IContainer container, string name, bool inSeparateDomain)
			{
				m_requestor = requestor;
				m_componentType = type;
				Container = container;
				m_componentName = name;
				InSeparateDomain = inSeparateDomain;
				Component = null;
			}

			/// <summary>
			/// Gets the object requesting the creation of the component.
			/// </summary>
			public object Requestor
			{
				get { return m_requestor; }
			}

			/// <summary>
			/// Gets the defined type of the component that will be created.
			/// </summary>
			public Type ComponentType
			{
				get { return m_componentType; }
			}

			/// <summary>
			/// Gets or sets the container to use for the component.
			/// </summary>
			public IContainer Container { get; set; }

			/// <summary>
			/// Gets or sets the name given to the component.
			/// </summary>
			public string ComponentName
			{
				get { return m_componentName; }
				set { m_componentName = value; }
			}

			/// <summary>
			/// Gets or sets whether the component is in a separate domain. Used only when a defined component does not exist.
			/// </summary>
			public bool InSeparateDomain { get; set; }

			/// <summary>
			/// When the request event is called after a component is created, this will be the component.
			/// </summary>
			public object Component { get; set; }
		}

		/// <summary>
		/// Represents the method that will handle the <see cref="PreCreateComponent"/> and <see cref="PostCreateComponent"/> events of a <see cref="ComponentManager"/>.
		/// </summary>
		/// <param name="sender">See Accompanying Text</param>
		/// <param name="e">See Accompanying Text</param>
		public delegate void CreateComponentRequestEventHandler(object sender, CreateComponentRequestEventArgs e);

		/// <summary>
		/// Names of the columns used in the DataSet produced by this class
		/// </summary>
		public class ColumnNames
		{
			/// <summary>
			/// TableName
			/// </summary>
			internal const string TableName = "ComponentList";
			/// <summary>
			/// Adapter column
			/// </summary>
			internal const string AdapterColumn = "Adapter";
			/// <summary>
			/// Assembly Name column
			/// </summary>
			internal const string AssemblyNameColumn = "AssemblyName";
			/// <summary>
			/// Assembly Version column
			/// </summary>
			internal const string AssemblyVersionColumn = "AssemblyVersion";
			/// <summary>
			/// Author column
			/// </summary>
			internal const string AuthorColumn = "Author";
			/// <summary>
			/// Category column
			/// </summary>
			internal const string CategoryColumn = "Category";
			/// <summary>
			/// CategoryFilter column
			/// </summary>
			internal const string CategoryFilterColumn = "CategoryFilter";
			/// <summary>
			/// CodeBase column
			/// </summary>
			internal const string CodeBaseColumn = "CodeBase";
			/// <summary>
			/// CreationDate column
			/// </summary>
			internal const string CreationDateColumn = "CreationDate";
			/// <summary>
			/// Description column
			/// </summary>
			internal const string DescriptionColumn = "Description";
			/// <summary>
			/// DocumentLocation column
			/// </summary>
			internal const string DocumentLocationColumn = "DocumentLocation";
			/// <summary>
			/// Interfaces column
			/// </summary>
			internal const string InterfacesColumn = "Interfaces";
			/// <summary>
			/// ITmExecutable column
			/// </summary>
			internal const string ITmExecutableColumn = "ITmExecutable";
			/// <summary>
			/// Keywords column
			/// </summary>
			internal const string KeywordsColumn = "Keywords";
			/// <summary>
			/// ModifiedDate column
			/// </summary>
			internal const string ModifiedDateColumn = "ModifiedDate";
			/// <summary>
			/// Organization column
			/// </summary>
			internal const string OrganizationColumn = "Organization";
			/// <summary>
			/// ResourceKind column
			/// </summary>
			internal const string ResourceKindColumn = "ResourceKind";
			/// <summary>
			/// SourceVersion column
			/// </summary>
			internal const string SourceVersionColumn = "SourceVersion";
			/// <summary>
			/// TypeName column
			/// </summary>
			internal const string TypeNameColumn = "TypeName";
		}

		/// <summary>
		/// Raised when changes to the data view are about to be made.
		/// </summary>
		public event DataViewChangeEventHandler DataViewChanging;
		/// <summary>
		/// Raised after changes to the data view have been made.
		/// </summary>
		public event DataViewChangeEventHandler DataViewChanged;

		DataAdapterCollection<ComponentAdapter> m_adapters;
		AdapterCollection<ComponentConfigurationAdapter> m_configurationAdapters;
		AdapterCollection<ComponentAnalyzer> m_analyzers;
		/// <summary>
		/// This is created on the first separate-domain request and reused until ResetAppDomain
		/// replaces it.
		/// </summary>
		AppDomain m_componentAppDomain;
		AltDomainLoader m_componentLoader;
		ComponentAdapter.ErrorInfo m_refreshErrors = new ComponentAdapter.ErrorInfo();
		TmContainer m_container;
		bool m_inSeparateDomain;

		/// <summary>
		/// Entries are keyed by locator. Weak references keep no component alive, and dead entries
		/// are removed when a lookup finds them.
		/// </summary>
		readonly Dictionary<string, WeakReference> m_componentCollection = new Dictionary<string, WeakReference>();

		/// <summary>
		/// Create a new instance of the component manager
		/// </summary>
		public ComponentManager()
			: base(false)
		{
			Initialize();
		}

		/// <summary>
		/// Create a new instance of the component manager with a provided service container
		/// </summary>
		/// <param name="serviceContainer"></param>
		public ComponentManager(IServiceContainer serviceContainer)
			: base(false, serviceContainer)
		{
			Initialize();
		}

		/// <summary>
		/// Add an analyzer to the manager, using default values.
		/// </summary>
		/// <param name="type">Type reference to the Analyzer</param>
		void AddAnalyzer(Type type)
		{
			// The analyzer's AdapterName becomes its class name.
			AddAnalyzer(type, type.Name, null);
		}

		/// <summary>
		/// Add an analyzer to the manager, using provided values.
		/// </summary>
		/// <param name="type">Type reference to the Analyzer</param>
		/// <param name="category">Category under which the analyzer will manage</param>
		/// <param name="kind">Kind of resource the analyzer uses, or null if none</param>
		void AddAnalyzer(Type type, string category, string kind)
		{
			// DefaultAnalyzer is configured by category and resource kind. Any other type needs a
			// public parameterless constructor and takes category as its AdapterName.
			if (type == typeof(DefaultAnalyzer))
			{
				DefaultAnalyzer analyzer = new DefaultAnalyzer();
				analyzer.ComponentCategory = category;
				analyzer.ResourceKind = kind;
				m_analyzers.Add(analyzer);
			}
			else
			{
				ComponentAnalyzer analyzer = (ComponentAnalyzer)Activator.CreateInstance(type);
				analyzer.AdapterName = category;
				m_analyzers.Add(analyzer);
			}
		}

		void Initialize()
		{
			// The list table is made before any adapter can be added, since adapter events write
			// into it.
			ListDataSet = CreateFormattedDataSet();
			m_adapters = new DataAdapterCollection<ComponentAdapter>(ServiceContainer);
			m_configurationAdapters = new AdapterCollection<ComponentConfigurationAdapter>(ServiceContainer);
			m_analyzers = new AdapterCollection<ComponentAnalyzer>(ServiceContainer);
			// These are hooked before any adapter is added, so every adapter's DataChanged reaches
			// this manager.
			m_adapters.AdapterAdded += AdapterAdded;
			m_adapters.AdapterRemoved += AdapterRemoved;
			m_inSeparateDomain = false;

			// basic analyzers
			AddAnalyzer(typeof(DefaultAnalyzer), "DrivingData", ResourceKind.DrivingData.ToString());
			AddAnalyzer(typeof(DefaultAnalyzer), "CalibrationData", ResourceKind.CalibrationData.ToString());
			AddAnalyzer(typeof(DefaultAnalyzer), "ConnectionInterface", ResourceKind.ConnectionInterface.ToString());
			AddAnalyzer(typeof(DefaultAnalyzer), "MeasurementInterface", ResourceKind.MeasurementInterface.ToString());
			AddAnalyzer(typeof(DefaultAnalyzer), "Test", null);
			AddAnalyzer(typeof(DefaultAnalyzer), "Limit", null);
			AddAnalyzer(typeof(DefaultAnalyzer), "AssetDescriptor", ResourceKind.AssetDescriptor.ToString());
			AddAnalyzer(typeof(DefaultAnalyzer), "Sequence", null);
			AddAnalyzer(typeof(DefaultAnalyzer), "SpecificationData", ResourceKind.DrivingData.ToString());

			// interface analyzers
			AddAnalyzer(typeof(ConnectionModuleAnalyzer));
			AddAnalyzer(typeof(MeasurementModuleAnalyzer));
			AddAnalyzer(typeof(CompositeMeasurementAnalyzer));

			// driver analyzers
			AddAnalyzer(typeof(DriverIviComAnalyzer));
			AddAnalyzer(typeof(DriverVxiPnpAnalyzer));
			AddAnalyzer(typeof(DriverDirectIOAnalyzer));
			AddAnalyzer(typeof(DriverVisaIOAnalyzer));

			// jedi analyzers
			AddAnalyzer(typeof(JediDriverModuleAnalyzer));

			// Registering under both the interface and the class lets either lookup find this
			// manager. Without a service container, nothing is registered.
			if (ServiceContainer != null)
			{
				ServiceContainer.AddService(typeof(IComponentService), this);
				ServiceContainer.AddService(typeof(ComponentManager), this);
				m_container = new TmContainer(ServiceContainer);
			}
			else
				m_container = new TmContainer();
		}

		/// <summary>
		/// Release resources allocated by the component manager.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// m_configurationAdapters is created along with m_adapters in Initialize, so one
				// null check covers both.
				if (m_adapters != null)
				{
					m_adapters.AdapterAdded -= AdapterAdded;
					m_adapters.AdapterRemoved -= AdapterRemoved;

					m_adapters.Dispose();
					m_configurationAdapters.Dispose();
				}
				if (m_analyzers != null)
					m_analyzers.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets a collection of repository adapters.
		/// </summary>
		[Browsable(false)]
		public DataAdapterCollection<ComponentAdapter> Adapters
		{
			get { return m_adapters; }
		}

		/// <summary>
		/// Gets a collection of configuration adapters.
		/// </summary>
		[Browsable(false)]
		public AdapterCollection<ComponentConfigurationAdapter> ConfigurationAdapters
		{
			get { return m_configurationAdapters; }
		}

		/// <summary>
		/// Gets a collection of repository analyzers.
		/// </summary>
		public AdapterCollection<ComponentAnalyzer> Analyzers
		{
			get { return m_analyzers; }
		}

		/// <summary>
		/// Gets a list of errors encountered during the last refresh
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object[] RefreshErrors
		{
			get { return m_refreshErrors.Errors; }
		}

		/// <summary>
		/// Gets the component AppDomain
		/// </summary>
		[Browsable(false)]
		public AppDomain ComponentApplicationDomain
		{
			get { return m_componentAppDomain; }
		}

		/// <summary>
		/// Gets and Sets whether or not component should be created in a separate application domain
		/// </summary>
		[DefaultValue(false)]
		public bool CreateComponentInSeparateDomain
		{
			get { return m_inSeparateDomain; }
			set { m_inSeparateDomain = value; }
		}

		/// <summary>
		/// Called by designers to create a view of data for a sensor editor.
		/// </summary>
		/// <returns></returns>
		public DataView CreateView()
		{
			return ListDataSet.DefaultViewManager.CreateDataView(ListDataTable);
		}

		/// <summary>
		/// Returns True if an adapter is busy refreshing.
		/// </summary>
		/// <returns>True if an adapter is busy refreshing, False otherwise.</returns>
		public bool IsBusy()
		{
			return m_adapters.IsBusy();
		}

		/// <summary>
		/// Create a formatted dataset
		/// </summary>
		/// <returns>A newly formatted dataset</returns>
		public static DataSet CreateFormattedDataSet()
		{
			DataSet returnValue = new DataSet();
			DataTable listTable = new DataTable("ComponentList");
			returnValue.Tables.Add(listTable);

			// These names must match ComponentManager.ColumnNames, which the change handlers use
			// to read the same columns.
			listTable.Columns.Add(CreateColumn("AssemblyName", typeof(string))); 
			listTable.Columns.Add(CreateColumn("Adapter", typeof(string))); 
			listTable.Columns.Add(CreateColumn("ResourceKind", typeof(string))); 
			listTable.Columns.Add(CreateColumn("Category", typeof(string)));
			listTable.Columns.Add(CreateColumn("CategoryFilter", typeof(string)));
			listTable.Columns.Add(CreateColumn("TypeName", typeof(string)));
			listTable.Columns.Add(CreateColumn("Description", typeof(string)));
			listTable.Columns.Add(CreateColumn("Interfaces", typeof(string)));
			listTable.Columns.Add(CreateColumn("ITmExecutable", typeof(bool)));
			listTable.Columns.Add(CreateColumn("DocumentLocation", typeof(string)));
			listTable.Columns.Add(CreateColumn("Keywords", typeof(string)));
			listTable.Columns.Add(CreateColumn("Author", typeof(string)));
			listTable.Columns.Add(CreateColumn("CreationDate", typeof(DateTime)));
			listTable.Columns.Add(CreateColumn("ModifiedDate", typeof(DateTime)));
			listTable.Columns.Add(CreateColumn("Organization", typeof(string)));
			listTable.Columns.Add(CreateColumn("SourceVersion", typeof(string)));
			listTable.Columns.Add(CreateColumn("AssemblyVersion", typeof(string)));
			listTable.Columns.Add(CreateColumn("CodeBase", typeof(string)));

			// The key is (AssemblyName, TypeName), in that order. Rows.Find and Rows.Contains
			// elsewhere pass their values in this order. The same type found by two adapters maps
			// to one row.
			DataColumn[] keys = new DataColumn[2];
			keys[0] = listTable.Columns["AssemblyName"];
			keys[1] = listTable.Columns["TypeName"];
			listTable.PrimaryKey = keys;

			return returnValue;
		}

		#region CreateComponent methods
		/// <summary>
		/// Create a component of the given type. This method does not place the new component in a container.  Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="requestor">Object that is requesting the System.ComponentModel.Container</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <returns>Created object.</returns>
		public object CreateComponent(object requestor, Type type)
		{
			return CreateComponent(requestor, type, null, null, CreateComponentInSeparateDomain);
		}

		/// <summary>
		/// Create a component of the given type. Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="requestor">Object that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to add this component to.</param>
		/// <param name="name">Name for the component.</param>
		/// <returns>The created component if successful, null if not.</returns>
		public object CreateComponent(object requestor, Type type, IContainer container, string name)
		{
			return CreateComponent(requestor, type, container, name, CreateComponentInSeparateDomain);
		}

		/// <summary>
		/// Creates a component of the given type that will be created in a separate domain. Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="requestor">Object that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to add this component to.</param>
		/// <param name="name">Name for the component.</param>
		/// <param name="inSeparateDomain">True to create component in a new application domain.</param>
		/// <returns>The created component if successful, null if not.</returns>
		public object CreateComponent(object requestor, Type type, IContainer container, string name, bool inSeparateDomain)
		{
			// Passes getIfExists false, so a new instance is always made, and it replaces any
			// entry at the same locator.
			return GetComponent(requestor, type, container, name, inSeparateDomain, false);
		}
		#endregion

		/// <summary>
		/// Gets the existing component or creates a new one if it does not exist. Not meant for runnable components.
		/// Component will be created in the same domain as the caller.
		/// </summary>
		/// <param name="requestor">Object that is requesting the Component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to add this component to.</param>
		/// <param name="name">Name for the component.</param>
		/// <param name="inSeparateDomain">True to create component in a new application domain.</param>
		/// <returns></returns>
		public object GetComponent(object requestor, Type type, IContainer container, string name, bool inSeparateDomain)
		{
			// Passes getIfExists true, so a live instance at the same locator is returned as it
			// is.
			return GetComponent(requestor, type, container, name, inSeparateDomain, true);
		}

		/// <summary>
		/// Clears the stored copy of a component; any future requests to get the component will cause an instance to be created.
		/// In addition, any component inside the component is removed from the manager, assumed to be removed from its container.
		/// </summary>
		/// <param name="requestor">Object that is requesting the Component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to cleanup this component from.</param>
		/// <param name="name">Name for the component.</param>
		public void ClearComponent(object requestor, Type type, IContainer container, string name)
		{
			// The locator is built the same way as at creation, so the same requestor, type and
			// name are needed to find the entry.
			string locator = GetLocator(requestor, type, name);
			if (m_componentCollection.ContainsKey(locator))
			{
				WeakReference component = m_componentCollection[locator];

				// Descendants, whose locators start with this one, are removed and disposed first.
				ClearChildComponents(locator);

				// remove the component from the manager
				m_componentCollection.Remove(locator);

				// The component is removed from the container before Dispose. A dead reference has
				// no target, so both steps are skipped for it.
				if (container != null && component.IsAlive && component.Target is IComponent)
				{
					// before we dispose, we may have to remove it from the container since some containers respond badly to this...
					try
					{
						container.Remove((IComponent)component.Target);
					}
					catch { }
				}

				// if necessary, dispose of the component
				if (component.Target is IDisposable)
				{
					try
					{
						(component.Target as IDisposable).Dispose();
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Generates new list and resource data.  This method runs synchronously.
		/// </summary>
		public void Refresh()
		{
			ClearErrors();
			Refresh(false);
		}

		/// <summary>
		/// Generates new list and resource data.
		/// </summary>
		/// <param name="asynchronous">True to refresh asynchronously, false to refresh synchronously.</param>
		public void Refresh(bool asynchronous)
		{
			ClearErrors();

			// review changes; for each modified adapter, check for equivalent changes, and request refresh
			foreach (ComponentAdapter loopAdapter in m_adapters)
			{

				// Forced, so every adapter scans whether or not it reports NeedsRefresh.
				RefreshInternal(loopAdapter, asynchronous, true);
			}
		}

		/// <summary>
		/// Refreshes only those adapters that indicate they need refreshing.
		/// </summary>
		/// <param name="asynchronous">True to refresh asynchronously, false to refresh synchoronously</param>
		public void FastRefresh(bool asynchronous)
		{
			ClearErrors();

			// review changes; for each modified adapter, check for equivalent changes, and request refresh
			foreach (ComponentAdapter loopAdapter in m_adapters)
			{
				// Not forced, so adapters whose NeedsRefresh is false are skipped.
				RefreshInternal(loopAdapter, asynchronous, false);
			}
		}

		/// <summary>
		/// Generates new list and resource data for a particular adapter.
		/// </summary>
		/// <param name="adapterName">Name of the adapter to refresh.</param>
		/// <param name="asynchronous">True to refresh the adapter asynchronously, false to refresh the adapter synchronously.</param>
		public void Refresh(string adapterName, bool asynchronous)
		{
			ClearErrors();
			Refresh(m_adapters[adapterName], asynchronous);
		}

		/// <summary>
		/// Generates new list and resource data for a particular adapter.
		/// </summary>
		/// <param name="adapter">Adapter to refresh.</param>
		/// <param name="asynchronous">True to refresh the adapter asynchronously, false to refresh the adapter synchronously.</param>
		public void Refresh(ComponentAdapter adapter, bool asynchronous)
		{
			ClearErrors();
			RefreshInternal(adapter, asynchronous, true);
		}

		/// <summary>
		/// When SetBusy refuses, nothing is scanned and no Refreshing event is raised. The
		/// synchronous path clears busy itself. The asynchronous path clears it in
		/// AdapterRefreshComplete.
		/// </summary>
		void RefreshInternal(ComponentAdapter adapter, bool asynchronous, bool forcedRefresh)
		{
			// only refresh if forced or if the adapter needs refreshing
			if (!forcedRefresh && !adapter.NeedsRefresh)
				return;

			// update the adapter to busy
			if (!m_adapters.SetBusy(adapter, !asynchronous))
				return;

			// indicate that we are refreshing, so clients can stop making new requests
			OnManagerRefreshing(new EventArgs());

			// update analyzers for the adapter
			ComponentAnalyzer[] analyzers = new ComponentAnalyzer[m_analyzers.Count];
			// The adapter gets a snapshot array, so analyzers added later do not reach a scan that
			// has already started.
			for (int i = 0; i < m_analyzers.Count; i++)
				analyzers[i] = m_analyzers[i];
			adapter.Analyzers = analyzers;

			// do refresh
			if (asynchronous)
			{
				// BeginInvoke runs adapter.Refresh on a thread-pool thread. Its out value here is
				// not used; the errors come back through EndInvoke in the callback.
				DataAdapterGetListHandler getList = new DataAdapterGetListHandler(adapter.Refresh);
				ComponentAdapter.ErrorInfo innerErrors;
				getList.BeginInvoke(out innerErrors, AdapterRefreshComplete, adapter);
			}
			else
			{
				ComponentAdapter.ErrorInfo innerErrors;
				// This runs on the caller's thread. A null dataset leaves this adapter's rows
				// unchanged.
				DataSet dataSet = adapter.Refresh(out innerErrors);
				m_refreshErrors.AddRange(innerErrors);
				UpdateAdapterList(adapter, dataSet);

				// since the refresh operation was done synchronously, we must clear the busy state manually
				m_adapters.ClearBusy(adapter);
			}
		}

		/// <summary>
		/// Cancels the refresh operation for all adapters.
		/// </summary>
		public void CancelRefresh()
		{
			foreach (ComponentAdapter loopAdapter in m_adapters)
			{
				CancelRefresh(loopAdapter);
			}
		}

		/// <summary>
		/// Cancels a refresh operation for a particular adapter.
		/// </summary>
		/// <param name="adapter">The adapter to cancel the refresh for.</param>
		public void CancelRefresh(ComponentAdapter adapter)
		{
			adapter.CancelRefresh();
		}

		/// <summary>
		/// This runs on the thread that did the refresh, not the caller's. The AsyncResult gives
		/// back the delegate needed for EndInvoke and, through AsyncState, the adapter passed to
		/// BeginInvoke.
		/// </summary>
		void AdapterRefreshComplete(IAsyncResult result)
		{
			// get inner delegate and somehow get the right adapter that we need (cannot delegate be null, as this message will be recieved if cancelled)
			System.Runtime.Remoting.Messaging.AsyncResult aysncResult = result as System.Runtime.Remoting.Messaging.AsyncResult;
			if (aysncResult == null)
				return;

			DataAdapterGetListHandler getList = aysncResult.AsyncDelegate as DataAdapterGetListHandler;
			if (getList == null)
				return;

			// get the data
			ComponentAdapter.ErrorInfo innerErrors = new ComponentAdapter.ErrorInfo();
			// EndInvoke returns the dataset and the errors. An exception thrown by the refresh is
			// rethrown here.
			DataSet dataSet = getList.EndInvoke(out innerErrors, result);
			m_refreshErrors.AddRange(innerErrors);
			ComponentAdapter adapter = aysncResult.AsyncState as ComponentAdapter;

			// update the list table & resources
			UpdateAdapterList(adapter, dataSet);

			// clear the busy lock, since we have completed asynchronously
			m_adapters.ClearBusy(adapter);
		}

		void UpdateAdapterList(ComponentAdapter adapter, DataSet dataSet)
		{
			// A failed refresh returns null, and the adapter's old rows stay in the table rather
			// than being emptied.
			if (dataSet == null)
				return;

			// Changing and Changed are raised outside the lock, so handlers never run while
			// SyncRoot is held.
			OnDataViewChanging();

			lock (((System.Collections.ICollection)ListDataSet.DefaultViewManager).SyncRoot)
			{
				// Quotes are doubled for the filter syntax, so an adapter named A'B gives Adapter
				// = 'A''B'.
				string rowFilter = "Adapter = '" + (adapter.AdapterName ?? string.Empty).Replace("'", "''") + "'";

				// delete old rows from the adapter
				DataView oldListTable = new DataView(ListDataTable, rowFilter, "", DataViewRowState.CurrentRows);
				// Index 0 is deleted until the view is empty, since the view shrinks with each
				// delete.
				while (oldListTable.Count > 0)
					oldListTable.Delete(0);

				// and accept the deletion, so we can do a proper changes check below...
				oldListTable.Table.AcceptChanges();

				// merge _then_ check for conflicts
				ListDataSet.Merge(dataSet, true, MissingSchemaAction.Add);

				// check for errors by assembly name and type name
				DataSet changedSet = ListDataSet.GetChanges(DataRowState.Modified);
				// Only rows whose key already existed before the merge come out Modified. New keys
				// are Added and are not examined. changedSet is null when no keys clashed.
				if (changedSet != null)
				{
					foreach (DataRow setRow in changedSet.Tables[0].Rows)
					{
						// this is one of the changed items; revisit to choose active one
						DataRow dataRow = dataSet.Tables[0].Rows.Find(new object[] { setRow["AssemblyName"], setRow["TypeName"] });
						// For each clashing key, the incoming row wins when its ModifiedDate is
						// later, or when the two are equal and its CreationDate is earlier. Both
						// date columns must hold values for these casts.
						DateTime setRowMod = (DateTime)setRow["ModifiedDate"];
						DateTime dataRowMod = (DateTime)dataRow["ModifiedDate"];
						if (setRowMod < dataRowMod)
						{
							// new item is newer; take the new item
							ListDataSet.Merge(new DataRow[] { dataRow }, false, MissingSchemaAction.Add);
						}
						else if (setRowMod == dataRowMod)
						{
							// if creation time of the new item is older, use that one instead
							DateTime setRowCre = (DateTime)setRow["CreationDate"];
							DateTime dataRowCre = (DateTime)dataRow["CreationDate"];
							if (dataRowCre < setRowCre)
							{
								ListDataSet.Merge(new DataRow[] { dataRow }, false, MissingSchemaAction.Add);
							}
						}
					}
				}

				// since we have changed this data acceptchanges is probably ok here
				ListDataSet.AcceptChanges();

				// Columns are made read-only once the table is settled, so the views handed out
				// cannot edit rows.
				foreach (DataColumn column in ListDataTable.Columns)
					column.ReadOnly = true;
			}

			OnDataViewChanged();
		}

		#region CreateComponent methods (overloads)

		/// <summary>
		/// Create a component of the given type and runs it if runnable.  Not meant for instrument designers to call.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="requestor">Object that is requesting the System.ComponentModel.Container</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="name">Name for the component.</param>
		/// <returns>Created object.</returns>
		public object CreateComponent(object requestor, Type type, string name)
		{
			return CreateComponent(requestor, type, null, name, CreateComponentInSeparateDomain);
		}

		/// <summary>
		/// Create a component of the given type. Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to add this component to.</param>
		/// <returns>The created component if successful, null if not.</returns>
		public object CreateComponent(Type type, IContainer container)
		{
			return CreateComponent(null, type, container, null, CreateComponentInSeparateDomain);
		}

		/// <summary>
		/// Create a component of the given type. Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="container">The System.ComponentModel.Container to add this component to.</param>
		/// <param name="inSeparateDomain">True to create component in a new application domain.</param>
		/// <returns>The created component if successful, null if not.</returns>
		public object CreateComponent(Type type, IContainer container, bool inSeparateDomain)
		{
			return CreateComponent(null, type, container, null, inSeparateDomain);
		}

		/// <summary>
		/// Creates a component of the given type that will be created in a separate domain. Not meant for runnable components.
		/// Component will be created based on the the ManagerPolicy, or will use a default policy if not set.
		/// </summary>
		/// <param name="requestor">Object that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="inSeparateDomain">True to create component in a new application domain.</param>
		/// <returns>The created component if successful, null if not.</returns>
		public object CreateComponent(object requestor, Type type, bool inSeparateDomain)
		{
			return CreateComponent(requestor, type, null, null, inSeparateDomain);
		}
		#endregion

		/// <summary>
		/// Get a component from a locator.
		/// </summary>
		/// <param name="locator">The locator associated with the component.</param>
		/// <returns>An object created with the locator.</returns>
		public object GetComponent(string locator)
		{
			// Null is returned both when no entry exists and when its component has been
			// collected. A dead entry is dropped.
			if (m_componentCollection.ContainsKey(locator))
			{
				WeakReference locatorReference = m_componentCollection[locator];
				if (locatorReference.IsAlive)
					return locatorReference.Target;
				else
					m_componentCollection.Remove(locator);
			}
			return null;
		}

		/// <summary>
		/// An event that ComponentConfigurationAdapters can subscribe to that would be raised before the component is created.
		/// </summary>
		public event CreateComponentRequestEventHandler PreCreateComponent;

		/// <summary>
		/// An event that ComponentConfigurationAdapters can subscribe to that would be raised after the component is created.
		/// </summary>
		public event CreateComponentRequestEventHandler PostCreateComponent;

		/// <summary>
		/// This runs only when handlers are attached. A handler that sets Component makes
		/// GetComponent return that object without registering it, configuring it, raising
		/// PostCreateComponent or tracking it.
		/// </summary>
		void OnPreCreateComponent(object requestor, Type type, ref IContainer container, ref string name, ref bool inSeparateDomain, out object component)
		{
			component = null;
			if (PreCreateComponent != null)
			{
				CreateComponentRequestEventArgs args = new CreateComponentRequestEventArgs(requestor, type, container, name, inSeparateDomain);
				PreCreateComponent(this, args);
				container = args.Container;
				name = args.ComponentName;
				inSeparateDomain = args.InSeparateDomain;
				component = args.Component;
			}
		}

		/// <summary>
		/// Handlers may replace the component. The caller and the run-info tracker get the
		/// replacement, while the registry keeps the object created before this event.
		/// </summary>
		void OnPostCreateComponent(object requestor, Type type, ref IContainer container, ref string name, ref bool inSeparateDomain, ref object component)
		{
			if (PostCreateComponent != null)
			{
				CreateComponentRequestEventArgs args = new CreateComponentRequestEventArgs(requestor, type, container, name, inSeparateDomain, component);
				PostCreateComponent(this, args);
				container = args.Container;
				name = args.ComponentName;
				inSeparateDomain = args.InSeparateDomain;
				component = args.Component;
			}
		}

		string GetLocator(object requestor, Type type, string name)
		{
			string locator = string.Empty;

			// Null and empty names both compare <= 0 against the empty string, so either falls
			// back to type.Name. For example, type Foo with name null gives LocatorRoot, the
			// separator, then "Foo".
			if (string.Compare(name, string.Empty) <= 0)
				name = type.Name;

			// A requestor that is an ITmComponent nests the locator under its own, and
			// ClearChildComponents matches on that nesting.
			if (requestor is ITmComponent)
			{
				locator = string.Format("{0}{1}{2}", ((ITmComponent)requestor).Locator, LocatorManipulator.LocatorSeparator, name);
			}
			else
			{
				locator = string.Format("{0}{1}{2}", LocatorManipulator.LocatorRoot, LocatorManipulator.LocatorSeparator, name);
			}
			return locator;
		}

		string SetLocator(object requestor, Type type, object obj, string name)
		{
			string locator = GetLocator(requestor, type, name);

			// The site name is set only for sited components, and only ITmComponents receive the
			// locator.
			if (obj is IComponent && ((IComponent)obj).Site != null)
				((IComponent)obj).Site.Name = name;

			if (obj is ITmComponent)
				((ITmComponent)obj).Locator = locator;

			return locator;
		}

		/// <summary>
		/// Get a component; create the component only if it does not already exist.
		/// </summary>
		/// <param name="requestor">Component that is requesting the component.</param>
		/// <param name="type">Type of the requested component.</param>
		/// <param name="container">Container to contain the component.</param>
		/// <param name="name">Name of the component.</param>
		/// <param name="inSeparateDomain">True if the component should be created in a separate domain.</param>
		/// <param name="getIfExists">True if an existing component should be used if possible.</param>
		/// <returns>An object created from the parameters.</returns>
		public object GetComponent(object requestor, Type type, IContainer container, string name, bool inSeparateDomain, bool getIfExists)
		{
			// The lookup uses the name as passed in, before PreCreateComponent handlers can change
			// it.
			if (getIfExists)
			{
				// a way to get it from the dictionary...
				string existingLocator = GetLocator(requestor, type, name);
				if (m_componentCollection.ContainsKey(existingLocator))
				{
					WeakReference locatorReference = m_componentCollection[existingLocator];
					if (locatorReference.IsAlive)
						return locatorReference.Target;

					// otherwise, clean the dead reference out and continue
					m_componentCollection.Remove(existingLocator);
				}
			}
			object returnValue = null;
			OnPreCreateComponent(requestor, type, ref container, ref name, ref inSeparateDomain, out returnValue);
			if (returnValue != null)
				return returnValue;

			// The loader domain is created on first use and is shared by all separate-domain
			// components until ResetAppDomain.
			if (inSeparateDomain == true)
			{
				if (m_componentAppDomain == null)
					ResetAppDomain();

				// Constructor choice: with no container, the parameterless constructor is used. A
				// type with an IContainer constructor gets the container through it. Otherwise an
				// IComponent result is added to the container afterwards, and other results are
				// not added at all.
				if (container == null)  
					returnValue = m_componentLoader.CreateInstance(type);
				else if (type.GetConstructor(new Type[1] { typeof(IContainer) }) != null)
					returnValue = m_componentLoader.CreateInstance(type, container);
				else
				{
					returnValue = m_componentLoader.CreateInstance(type);
					if (returnValue is IComponent)
						container.Add((IComponent)returnValue);
				}
			}
			else
			{
				if (container == null) // the user doesn't have a valid container
					returnValue = Activator.CreateInstance(type);
				else if (type.GetConstructor(new Type[1] { typeof(IContainer) }) != null)
					returnValue = Activator.CreateInstance(type, container);
				else
				{
					returnValue = Activator.CreateInstance(type);
					if (returnValue is IComponent)
						container.Add((IComponent)returnValue);
				}
			}

			// Set the locator for the object.
			string locator = SetLocator(requestor, type, returnValue, name);

			// make sure we do not have any grandchildren of this component 
			ClearChildComponents(locator);

			// Stale descendants of an earlier instance at this locator were cleared just above.
			// The new entry then replaces any old one.
			if (m_componentCollection.ContainsKey(locator))
			{
				// overwrite the existing entry
				m_componentCollection[locator] = new WeakReference(returnValue);
			}
			else
			{
				// add the new entry
				m_componentCollection.Add(locator, new WeakReference(returnValue));
			}

			// configure component
			foreach (ComponentConfigurationAdapter adapter in ConfigurationAdapters)
			{
				// Configuration adapters run before PostCreateComponent, so handlers see the
				// configured object.
				adapter.ConfigureObject(requestor, locator, returnValue);
			}

			OnPostCreateComponent(requestor, type, ref container, ref name, ref inSeparateDomain, ref returnValue);

			// Tracking happens only when GetService finds an IRunInfoService for the requestor.
			IRunInfoService runInfoService = GetService(requestor, typeof(IRunInfoService)) as IRunInfoService;
			if (runInfoService != null)
				runInfoService.TrackComponent(requestor, returnValue);

			return returnValue;
		}

		/// <summary>
		/// Clears all components with the given parent locator
		/// </summary>
		/// <param name="locator">The fully qualified parent locator.</param>
		public void ClearChildComponents(string locator)
		{
			// remove all existing grandchildren as well from the manager
			List<string> childrenList = new List<string>();
			// The separator is appended so that only descendants match. Neither the locator itself
			// nor a sibling whose name merely begins with the same text is included.
			string startsWith = locator + LocatorManipulator.LocatorSeparator;
			// Keys are collected first because the dictionary cannot be changed while it is being
			// enumerated.
			foreach (string key in m_componentCollection.Keys)
			{
				if (key.StartsWith(startsWith))
					childrenList.Add(key);
			}

			// remove those children from the collection, too
			foreach (string childKey in childrenList)
			{
				WeakReference child = m_componentCollection[childKey];

				m_componentCollection.Remove(childKey);

				// Collected targets are skipped, and a failing Dispose does not stop the remaining
				// children.
				if (child.IsAlive && child.Target is IDisposable)
				{
					try
					{
						(child.Target as IDisposable).Dispose();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Unloads the old Component AppDomain and starts a newly initialized one.
		/// </summary>
		public void ResetAppDomain()
		{
			// Components created in the old domain become unusable once it unloads. Their registry
			// entries are not removed here.
			if (m_componentAppDomain != null)
				AppDomain.Unload(m_componentAppDomain);

			Type loaderType = typeof(AltDomainLoader);

			AppDomainSetup domainSetup = new AppDomainSetup();
			// The new domain resolves assemblies from the current directory, not from this
			// assembly's location.
			string appBase = Environment.CurrentDirectory;
			// Application base must not contain file://
			appBase = System.Text.RegularExpressions.Regex.Replace(appBase, @"file:\\", "");
			domainSetup.ApplicationBase = appBase;

			m_componentAppDomain = AppDomain.CreateDomain("componentAppDomain", null, domainSetup);
			// The loader is a proxy, so its CreateInstance calls run inside the new domain.
			m_componentLoader = (AltDomainLoader)m_componentAppDomain.CreateInstanceAndUnwrap(loaderType.Assembly.FullName, loaderType.FullName);
		}

		/// <summary>
		/// It derives from MarshalByRefObject, so it stays in its own domain and is reached through
		/// a proxy. Objects it returns cross back by proxy or by copy, under the usual remoting
		/// rules.
		/// </summary>
		private class AltDomainLoader : MarshalByRefObject
		{
			public object CreateInstance(Type type)
			{
				return Activator.CreateInstance(type);
			}

			public object CreateInstance(Type type, IContainer container)
			{
				return Activator.CreateInstance(type, container);
			}

			public object CreateInstanceFrom(string assemblyName, string typeName, IContainer container)
			{
				System.Reflection.Assembly newAssembly = System.Reflection.Assembly.LoadFrom(assemblyName);
				Type creationType = newAssembly.GetType(typeName);
				return Activator.CreateInstance(creationType, container);
			}

			public System.Runtime.Remoting.ObjectHandle CreateInstanceFrom(string assemblyName, string typeName)
			{
				return Activator.CreateInstanceFrom(assemblyName, typeName);
			}
		}
		private delegate void RunComponentHandler(object runnableComponent);
		/// <summary>
		/// Run a component of the given type, and optionally within a separate domain
		/// </summary>
		/// <param name="requestor">Component that is requesting the component.</param>
		/// <param name="component">The already created component to run.</param>
		/// <returns></returns>
		public object RunComponent(object requestor, IComponent component)
		{
			// Run starts on a thread-pool thread, and this method returns at once, before Run
			// finishes.
			if (component is ITmExecutable)
			{
				RunComponentHandler runComponent = new RunComponentHandler(ComponentRunner);
				runComponent.BeginInvoke(component, null, null);
				return component;
			}

			return null;
		}

		/// <summary>
		/// Run and create a component of the given type
		/// </summary>
		/// <param name="requestor">Component that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		public object RunComponent(object requestor, Type type)
		{
			return RunComponent(requestor, type, CreateComponentInSeparateDomain);
		}

		/// <summary>
		/// Run and create a component of the given type, and optionally within a separate domain
		/// </summary>
		/// <param name="requestor">Component that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="inSeparateDomain">True to create the component in a separate domain from the call.</param>
		/// <returns></returns>
		public object RunComponent(object requestor, Type type, bool inSeparateDomain)
		{
			return RunComponent(requestor, type, inSeparateDomain, null);
		}

		/// <summary>
		/// Run and create a component of the given type, and optionally within a separate domain
		/// </summary>
		/// <param name="requestor">Component that is requesting the component.</param>
		/// <param name="type">Type of the component that will be created.</param>
		/// <param name="inSeparateDomain">True to create the component in a separate domain from the call.</param>
		/// <param name="name">Name given to the component.</param>
		/// <returns></returns>
		public object RunComponent(object requestor, Type type, bool inSeparateDomain, string name)
		{
			// The result is cast to IComponent and added to m_container whether or not it is
			// runnable. For a non-ITmExecutable, null is returned, but the component stays in the
			// container.
			object returnValue = CreateComponent(requestor, type, null, name, inSeparateDomain);
			m_container.Add((IComponent)returnValue);

			if (returnValue is ITmExecutable)
			{
				RunComponentHandler runComponent = new RunComponentHandler(ComponentRunner);
				runComponent.BeginInvoke(returnValue, null, null);
				return returnValue;
			}

			return null;
		}

		void ComponentRunner(object runnableComponent)
		{
			((ITmExecutable)runnableComponent).Run();
		}

		void ClearErrors()
		{
			// A new object replaces the old one rather than clearing it, so RefreshErrors reflects
			// only refreshes since this call.
			m_refreshErrors = new ComponentAdapter.ErrorInfo();
		}

		private delegate DataSet DataAdapterGetListHandler(out ComponentAdapter.ErrorInfo errors);

		#region DataViewChanging and DataViewChanged raised by ComponentManager and SensorRepository
		void AdapterRemoved(object sender, AdapterCollection<ComponentAdapter>.AdapterCollectionChangedEventArgs<ComponentAdapter> e)
		{
			e.Adapter.DataChanged -= ComponentAdapterDataChanged;
		}

		/// <summary>
		/// Adding or removing an adapter keeps its DataChanged subscription in step with the
		/// collection.
		/// </summary>
		void AdapterAdded(object sender, AdapterCollection<ComponentAdapter>.AdapterCollectionChangedEventArgs<ComponentAdapter> e)
		{
			e.Adapter.DataChanged += ComponentAdapterDataChanged;
		}

		void OnDataViewChanging()
		{
			if (DataViewChanging != null)
				DataViewChanging(this, new DataViewChangeEventArgs());
		}

		void OnDataViewChanged()
		{
			if (DataViewChanged != null)
				DataViewChanged(this, new DataViewChangeEventArgs());
		}

		/// <summary>
		/// Called when a repository has reported a change in data
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ComponentAdapterDataChanged(object sender, DataAdapterChangedEventArgs e)
		{
			// Change only traces. The table is updated by Create, Delete and Refresh.
			switch (e.Change)
			{
				case DataAdapterChangeType.Change:
					if (TmTraceSwitch.DataSwitch.TraceInfo)
						System.Diagnostics.Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, "Change File Watcher invoked."));
					break;

				case DataAdapterChangeType.Create:
					if (e.Data == null)
						return;
					OnDataViewChanging();
					lock (((System.Collections.ICollection)ListDataSet.DefaultViewManager).SyncRoot)
					{
						// Only keys not yet present are imported. An existing row with the same
						// AssemblyName and TypeName is kept as it is.
						foreach (DataRow row in e.Data.Tables[ComponentManager.ColumnNames.TableName].Rows)
						{
							object[] values = new object[] { row[ComponentManager.ColumnNames.AssemblyNameColumn], row[ComponentManager.ColumnNames.TypeNameColumn] };
							if (ListDataTable.Rows.Contains(values) == false)
								ListDataTable.ImportRow(row);
						}
					}
					OnDataViewChanged();
					break;

				case DataAdapterChangeType.Delete:
					OnDataViewChanging();
					lock (((System.Collections.ICollection)ListDataSet.DefaultViewManager).SyncRoot)
					{
						// For the file-system adapter, this filter names the CodeBase of the
						// deleted file.
						DataView oldRows = new DataView(ListDataTable, e.RowFilter, "", DataViewRowState.CurrentRows);
						while (oldRows.Count > 0)
							oldRows.Delete(0);
					}
					OnDataViewChanged();
					break;

				case DataAdapterChangeType.Refresh:
					// The sending adapter is refreshed asynchronously and forced.
					Refresh(sender as ComponentAdapter, true);
					break;
			}
		}
		#endregion
	}
}
