using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{

	/// <summary>
	/// A service that gets access to instrument drivers and handles connections to instruments.
	/// </summary>
	public class EquipmentManager 
		:Agilent.TMFramework.ComponentModel.Services.Utility.TmServiceComponent, 
		Agilent.TMFramework.ComponentModel.Services.Station.IAssetDescriptorService,
		Agilent.TMFramework.ComponentModel.Services.Station.IAssetInformationService,
		Agilent.TMFramework.ComponentModel.Services.Station.IEquipmentService,
		Agilent.TMFramework.ComponentModel.Services.Station.IDriverSessionService,
		Agilent.TMFramework.ComponentModel.Services.Utility.IConnectionService,
        Agilent.TMFramework.ComponentModel.Services.Utility.IDriverAnalysisService
	{
		/// <summary>
		/// Separator used to build asset descriptor keys of the form "&lt;type full
		/// name&gt;&amp;&amp;&lt;asset name&gt;". A descriptor of type N.Dmm for asset Dmm1 gets
		/// the key "N.Dmm&amp;&amp;Dmm1". CreateComponent gives the descriptor that key as its site
		/// name, FindCachedAssetDescriptor matches on the "&amp;&amp;&lt;asset name&gt;" suffix,
		/// and Remove(AssetDescriptorHolder) rebuilds the same key to find the descriptor to drop.
		/// </summary>
		internal const string AssetKeySeparator = "&&";

        #region Events

        /// <summary>
        /// Occurs when a decision about saving equipment configuration changes is needed
        /// </summary>
        public event SaveDiscardEventHandler SaveDiscardDecisionNeeded;
		/// <summary>
		/// Raised by ClosingSave once for each dirty read-write configuration. A handler sets
		/// Answer on the args, and ClosingSave saves only when Answer equals
		/// SaveDiscardDecision.Save. With no subscriber, Answer keeps whatever value
		/// SaveDiscardEventArgs was constructed with.
		/// </summary>
		private void OnSaveDiscardDecisionNeeded(SaveDiscardEventArgs e)
		{
			if (SaveDiscardDecisionNeeded != null)
			{
				SaveDiscardDecisionNeeded(this, e);
			}
		}

		/// <summary>
		/// Forwards the DataChanged event from an Equipment Configuration Adapter
		/// to the consumer of the EquipmentManager.
		/// </summary>
		public event EventHandler AdapterDataChanged;
		/// <summary>
		/// Subscribed to each adapter's DataChanged in AdapterAdded. It re-raises with the original
		/// sender, so consumers receive the adapter that changed, not this service.
		/// </summary>
		private void adapter_DataChanged(object sender , EventArgs e)
		{
			if (AdapterDataChanged != null)
			{
				AdapterDataChanged(sender ,e);
			}
		}

		/// <summary>
		/// Runs when an adapter leaves EquipmentConfigurationAdapters. The handler detaches from
		/// the adapter first, so a late DataChanged from it is no longer forwarded. It then drops
		/// the adapter's configuration from the Dom.
		/// </summary>
		private void AdapterRemoved(object sender , AdapterCollection<EquipmentConfigurationAdapter>.AdapterCollectionChangedEventArgs<EquipmentConfigurationAdapter> e)
		{
			// Unsubscribe from the adapter's DataChanged event when
			// the adapter is no longer being used as an equipment configuration source.
			e.Adapter.DataChanged -= new EventHandler(adapter_DataChanged);

			// The match is recorded and removed only after the loop, so Dom.Configurations is not
			// changed while it is being enumerated. Only the first configuration bound to the
			// adapter is removed.
			ConfigurationInfo removeConfigInfo=null;
			// Remove the configuration associated with the specified adapter.
			foreach (ConfigurationInfo config in Dom.Configurations)
			{
				if (config.Adapter==e.Adapter)
				{
					removeConfigInfo=config;
					break;
				}
			}
			if (removeConfigInfo!=null)
			{
				Dom.Configurations.Remove(removeConfigInfo);				
			}
		}

		/// <summary>
		/// Runs when an adapter joins EquipmentConfigurationAdapters. It creates a
		/// ConfigurationInfo only if the Dom has none for this adapter, so re-adding an adapter
		/// does not duplicate its configuration. It then subscribes to the adapter's DataChanged so
		/// changes are forwarded through AdapterDataChanged.
		/// </summary>
		private void AdapterAdded(object sender , AdapterCollection<EquipmentConfigurationAdapter>.AdapterCollectionChangedEventArgs<EquipmentConfigurationAdapter> e)
		{
			if (Dom.GetConfiguration(e.Adapter)==null)
			{
				Dom.CreateConfigurationInfo(e.Adapter);
			}
			e.Adapter.DataChanged += new EventHandler(adapter_DataChanged);
		}

		/// <summary>
		/// Occurs when the Station Manager Dom changes through the commitment of a transaction.
		/// </summary>
		public event EventHandler DomChanged;

		/// <summary>
		/// Subscribed to m_Dom.Changed in Initialize and detached in Dispose. It re-raises the
		/// change as DomChanged with this service as sender.
		/// </summary>
		private void DomChangedHandler(object sender, EventArgs e)
		{
			OnDomChanged();
		}

		private void OnDomChanged()
		{
			if (DomChanged!=null)
				DomChanged(this,EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when an asynchronous query or find instruments operation is started 
		/// for an implementer of <see cref="Agilent.TMFramework.ComponentModel.Services.Station.IEquipmentService"/>.
		/// </summary>
		public event OperationStartedHandler OperationStarted;
		/// <summary>
		/// Occurs when an asynchronous query or find instruments operation is completed 
		/// for an implementer of <see cref="Agilent.TMFramework.ComponentModel.Services.Station.IEquipmentService"/>.
		/// </summary>
		public event EventHandler OperationCompleted;
		/// <summary>
		/// Occurs when an asynchronous query or find instruments operation is cancelled 
		/// for an implementer of <see cref="Agilent.TMFramework.ComponentModel.Services.Station.IEquipmentService"/>.
		/// </summary>
		public event EventHandler OperationCancelled;

		/// <summary>
		/// Sets m_QueryOperation to Started before raising the event. QueryCallback applies results
		/// only while the state is still Started, so a cancel that arrives before the callback
		/// discards the results. The Activity argument tells subscribers which operation started,
		/// because OperationCompleted and OperationCancelled are shared by both operations and
		/// carry no such detail.
		/// </summary>
		private void OnQueryOperationStarted()
		{
			m_QueryOperation=Operation.Started;
			if (OperationStarted!=null)
			{
				OperationStarted(this,new OperationEventArgs(Activity.QueryIdentity));
			}
		}

		/// <summary>
		/// Always the last step of QueryCallback, reached even after a cancel. A cancelled query
		/// therefore raises OperationCancelled and later OperationCompleted, and the state ends as
		/// Completed.
		/// </summary>
		private void OnQueryOperationCompleted()
		{
			m_QueryOperation=Operation.Completed;
			if (OperationCompleted!=null)
			{
				OperationCompleted(this,EventArgs.Empty);
			}
		}
		/// <summary>
		/// Called from CancelQueryIdentity only. Once the state is Cancelled, QueryCallback skips
		/// UpdateQueryResponse, so the Dom is left untouched by that query.
		/// </summary>
		private void OnQueryOperationCancelled()
		{
			m_QueryOperation=Operation.Cancelled;
			if (OperationCancelled!=null)
			{
				OperationCancelled(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// Same protocol as the query operation, but it tracks m_FindInstrumentsOperation.
		/// FindInstrumentsCallback writes discovered resources into the configuration only while
		/// this state is Started.
		/// </summary>
		private void OnFindInstrumentsOperationStarted()
		{
			m_FindInstrumentsOperation=Operation.Started;
			if (OperationStarted!=null)
			{
				OperationStarted(this,new OperationEventArgs(Activity.FindInstruments));
			}
		}
		/// <summary>
		/// Raised at the end of FindInstrumentsCallback on every path, including after a cancel, a
		/// failed EndInvoke or a null result.
		/// </summary>
		private void OnFindInstrumentsOperationCompleted()
		{
			m_FindInstrumentsOperation=Operation.Completed;
			if (OperationCompleted!=null)
			{
				OperationCompleted(this,EventArgs.Empty);
			}
		}
		/// <summary>
		/// Called from CancelFindInstruments. The background search keeps running, but its result
		/// is no longer applied because the state is no longer Started.
		/// </summary>
		private void OnFindInstrumentsOperationCancelled()
		{
			m_FindInstrumentsOperation=Operation.Cancelled;
			if (OperationCancelled!=null)
			{
				OperationCancelled(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs prior to attempting to acquire an asset descriptor type.
		/// </summary>
		public event ResourceRequestEventHandler PreAssetDescriptorAcquisition;
		/// <summary>
		/// Occurs after attempting to acquire an asset descriptor.
		/// </summary>
		public event ResourceRequestEventHandler PostAssetDescriptorAcquisition;

		/// <summary>
		/// Occurs prior to attempting to acquire a session configuration.
		/// </summary>
		public event ResourceRequestEventHandler PreSessionConfigurationAcquisition;
		/// <summary>
		/// Occurs after attempting to acquire a session configuration.
		/// </summary>
		public event ResourceRequestEventHandler PostSessionConfigurationAcquisition;

		/// <summary>
		/// Occurs prior to attempting to acquire a driver.
		/// </summary>
		public event ResourceRequestEventHandler PreDriverAcquisition;
		/// <summary>
		/// Occurs after attempting to acquire a driver.
		/// </summary>
		public event ResourceRequestEventHandler PostDriverAcquisition;

		/// <summary>
		/// Occurs prior to reporting a failure establishing the connection to a resource.
		/// </summary>
		public event ConnectionFailedRequestEventHandler PreConnectionFailedRequest;
		/// <summary>
		/// Occurs after to reporting a failure establishing the connection to a resource.
		/// </summary>
		public event ConnectionFailedRequestEventHandler PostConnectionFailedRequest;

		/// <summary>
		/// Occurs prior to attempting to get a connection for a resource.
		/// </summary>
		public event ResourceRequestEventHandler PreConnectionAcquisition;
		/// <summary>
		/// Occurs after attempting to get a connection for a resource.
		/// </summary>
		public event ResourceRequestEventHandler PostConnectionAcquisition;

		#endregion

        #region private fields

        /// <summary>
        /// Read by GetAllowDirtyConfigurationSourceChange, which may instead ask the user when
        /// EnablePromptOnConfigurationSourceChange is also true.
        /// </summary>
        bool m_AllowDirtyConfigurationSourceChange = true;
		bool m_AutoSave = true;
		/// <summary>
		/// Maps each DriverSessionConfiguration to the driver created for it. GetDriverImpl adds an
		/// entry only when the technology adapter allows caching and the key is not yet present.
		/// DisposeDriver removes the entry whose value is the disposed driver.
		/// </summary>
		Hashtable m_DriverCache = new Hashtable();
		/// <summary>
		/// Tracks the current find-instruments run. The paired IAsyncResult is kept so
		/// CancelFindInstruments can close its wait handle.
		/// </summary>
		Operation m_FindInstrumentsOperation; 
		IAsyncResult m_AsyncFindInstrumentsResult;
		/// <summary>
		/// Tracks the current identity query. The paired IAsyncResult is kept so
		/// CancelQueryIdentity can close its wait handle.
		/// </summary>
		Operation m_QueryOperation; 
		IAsyncResult m_AsyncQueryResult;
		/// <summary>
		/// Shared DataView over the component manager's data. It is created on first use and
		/// replaced whenever the component manager reports DataViewChanged. GetAssetDescriptorTypes
		/// and GetDriverTypes both set its RowFilter before reading it.
		/// </summary>
		DataView m_ComponentDataView=null;
		Data.ComponentManager m_ComponentManager=null;
		/// <summary>
		/// True between the component manager's DataViewChanging and DataViewChanged events.
		/// GetComponentManager polls this flag and waits until it clears.
		/// </summary>
		bool m_ComponentManagerIsBusy=false;
		AdapterCollection<EquipmentConfigurationAdapter> m_ConfigurationAdapters; //EquipmentConfigurationAdapters
		/// <summary>
		/// Set through the ConnectionProvider property. Every IConnectionService member delegates
		/// to it and reports ConnectionProviderNotSet when it is null.
		/// </summary>
		IConnectionService m_connectionProvider=null;
		StnDom m_Dom; 
		bool m_IsInitialized=false;
		/// <summary>
		/// Holds the connection provider adapter under the key "ConnectionProvider". The setter
		/// replaces any existing entry under that key, so at most one provider is held there.
		/// </summary>
		AdapterCollection<ServiceAdapter> m_MiscAdapters; 	// ConnectionProvider
		PolicyData m_PolicyData; //Policies
		AdapterCollection<DriverTechnologyAdapter> m_TechnologyAdapters; //DriverTechnologyAdapters
		/// <summary>
		/// Owns every asset descriptor created by GetAssetDescriptorImpl. Each descriptor is sited
		/// under its "type&amp;&amp;name" key. ClearAssetDescriptorCache,
		/// Remove(AssetDescriptorHolder) and Dispose empty this container.
		/// </summary>
		TmContainer m_AssetDescriptorContainer;
		/// <summary>
		/// Default error mode for the overloads that take no throwException argument. It is exposed
		/// as EnableServiceExceptions and reset to true by Initialize.
		/// </summary>
		bool m_ThrowException=true;
		/// <summary>
		/// Shell service resolved lazily by GetTmShell; it is looked up again on each call while it
		/// is still null.
		/// </summary>
		ITmShell m_TmShell=null;
        /// <summary>
        /// Sessions created for IDriverAnalysisService callers, keyed by the session object and
        /// mapped to the driver type they were built for. Lookups scan for a matching acquisition
        /// name and driver type, so each (name, type) pair has at most one session until
        /// ClearProperties removes it.
        /// </summary>
        private readonly Dictionary<DriverSessionInfo, Type> m_driverSessions=new Dictionary<DriverSessionInfo, Type>();
        #endregion
        #region public properties

        /// <summary>
        /// Creates a new instance of the EquipmentManager
        /// </summary>
        public EquipmentManager():base()
		{
			// Initialize throws when no Data.ComponentManager service can be obtained, so
			// construction fails without one.
			Initialize();
		}

		/// <summary>
		/// Creates a new instance of the EquipmentManager and specifies the parent Service Container.
		/// </summary>
		/// <param name="serviceContainer">The container in which the service is hosted.</param>
		public EquipmentManager(IServiceContainer serviceContainer) : base(serviceContainer) 
		{
			// The container passed here becomes ServiceContainer, which Initialize registers this
			// instance into under every service type it implements.
			Initialize();
		}

		/// <summary>
		/// Controls whether data is automatically reloaded when data in an external store changes,
		/// but the in-memory equipment configuration has not yet been saved.
		/// </summary>
		[Description("Controls whether data is automatically reloaded when data in an external store changes, but the in-memory equipment configuration has not yet been saved.")]
		[DefaultValue(true)]
		public bool AllowDirtyConfigurationSourceChange
		{
			get
			{
				return m_AllowDirtyConfigurationSourceChange;
			}
			set
			{
				m_AllowDirtyConfigurationSourceChange = value;
			}
		}


		/// <summary>
		/// Controls whether the user is prompted when in-memory equipment
		/// configuration has not yet been saved, but data in an external
		/// store is changed.
		/// </summary>
		[Description("Controls whether the user is prompted when in-memory equipment configuration has not yet been saved, but data in an external store is changed.")]
		[DefaultValue(false)]
		public bool EnablePromptOnConfigurationSourceChange{get;set;}

        /// <summary>
		/// Enables exceptions occurring during use of service interfaces.
		/// </summary>
		[Description("Enables exceptions occurring during use of service interfaces.")]
		[DefaultValue(true)]
		public bool EnableServiceExceptions
		{
			// Backs m_ThrowException. It is the error mode of Refresh(adapter), Save(adapter), the
			// three-argument GetAssetDescriptor and GetSessionConfiguration. The GetDriver and
			// GetConnection overloads without a flag pass true instead of this value.
			get
			{
				return m_ThrowException;
			}
			set
			{
				m_ThrowException = value;
			}
		}


        /// <summary>
        /// A collection of policies that determine how the  
        /// station has been set up and is being used.
        /// </summary>
        public PolicyData Policies
        {
            get
            {
                // PolicyData is built lazily on first access and owned by this service.
                if (m_PolicyData == null)
                {
                    m_PolicyData = CreatePolicies();
                }
                return m_PolicyData;
            }
        } 
        /// <summary>
        /// The Equipment Configuration Dom.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StnDom Dom
		{
			get
			{
				return m_Dom;
			}
		}

        /// <summary>
        /// A collection of configurations that define the data source.
        /// </summary>
        [Browsable(false)]
        public AdapterCollection<EquipmentConfigurationAdapter> EquipmentConfigurationAdapters
		{
			get
			{
                // Initialize reads this property to subscribe to AdapterAdded and AdapterRemoved,
                // so the collection already exists once construction finishes.
                if (m_ConfigurationAdapters == null)
                    m_ConfigurationAdapters = new AdapterCollection<EquipmentConfigurationAdapter>(ServiceContainer);
				return m_ConfigurationAdapters;
			}
		}
        /// <summary>
        /// A connection provider accessed through an adapter
        /// that determines whether access to resources occurs over Visa TCP/IP, GPIB, or VXI.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
		public Agilent.TMFramework.ComponentModel.Services.Utility.ServiceAdapter ConnectionProvider
		{
			get
			{
				// Returns null when the stored provider is not a ServiceAdapter.
				return (m_connectionProvider as Agilent.TMFramework.ComponentModel.Services.Utility.ServiceAdapter) ;
			}

			set
			{
				// The stored provider is the value cast to IConnectionService. A value that does
				// not implement it leaves m_connectionProvider null, and the connection members
				// then treat the provider as not set.
				m_connectionProvider = value as IConnectionService;
				// Replacing the adapter under the same key keeps a single provider in
				// m_MiscAdapters, so the collection's lifetime management applies only to the
				// current provider.
				if (m_MiscAdapters["ConnectionProvider"] != null) 
				{ 
					m_MiscAdapters.Remove(m_MiscAdapters["ConnectionProvider"]); 
				}
				m_MiscAdapters.Add(m_connectionProvider as Agilent.TMFramework.ComponentModel.Services.Utility.ServiceAdapter, "ConnectionProvider");
			}
		}

		/// <summary>
		/// <para>A Driver Technology is an implementation of a programming API.</para>
		/// A collection of Driver Technology Adapters.
		/// Each adapter defines how to discover candidate driver types associated
		/// with a driver technology and encapsulates driver technology specific logic
		/// for management of driver lifetime.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AdapterCollection<DriverTechnologyAdapter> DriverTechnologyAdapters
		{
			get 
			{
				// Throws UninitializedServiceException after Dispose, because Dispose clears
				// m_IsInitialized.
				VerifyIsInitialized();
				try
				{
                    if (m_TechnologyAdapters == null)
                        m_TechnologyAdapters = new AdapterCollection<DriverTechnologyAdapter>(ServiceContainer);
					return m_TechnologyAdapters;
				}
				catch (Exception e)
				{
					// Failures are traced to the asset switch and then rethrown unchanged.
					Debug.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Error, e.Message));
					throw;
				}
			}			
		}

		/// <summary>
		/// Indicates whether the equipment service automatically saves
		/// equipment configurations that have changed but have not
		/// been serialized when a project builds in Visual Studio.
		/// </summary>
		[Description("Indicates whether the equipment service automatically saves equipment configurations that have changed but have not been serialized when a project builds in Visual Studio.")]
		[DefaultValue(true)]
		public bool AutoSave
		{
			get
			{
				return m_AutoSave;
			}
			set
			{
				m_AutoSave = value;
			}
		}
		#endregion

		#region public methods

        /// <summary>
        /// Refreshes an equipment configuration adapter from the configuration data contained 
        /// in the Dom of this StnMgr service.
        /// </summary>
        /// <param name="adapter">The adapter to be serialized.</param>
        public void Refresh(EquipmentConfigurationAdapter adapter)
		{
			// Uses the service-wide EnableServiceExceptions setting as the error mode.
			Refresh(adapter, m_ThrowException);
		}

		/// <summary>
		/// Refreshes all equipment configuration adapters in the EquipmentConfigurationAdapters collection.
		/// This operation refreshes all the adapters managed by this instance of the EquipmentManager
		/// from the configuration data contained in the Dom of this StnMgr service.
		/// </summary>
		/// <param name="throwException">Whether to throw an exception if one of the adapters fail.</param>
		public void RefreshAll(bool throwException)
		{
			// Each adapter is refreshed in its own lock and Dom transaction. With throwException
			// true, the first failure stops the loop and later adapters are not refreshed.
			foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
			{
				Refresh(adapter, throwException);
			}
		}

		/// <summary>
		/// Saves the equipment configuration data held by an equipment configuration adapter.
		/// </summary>
		/// <param name="adapter">The adapter to serialize.</param>
		/// <remarks>After the data is serialized, the adapter dirty flag is reset.</remarks>
		public void Save(EquipmentConfigurationReadWriteAdapter adapter)
		{
			Save(adapter, m_ThrowException);
		}

		/// <summary>
		/// Saves all equipment configurations held by each of the equipment configuration adapters
		/// contained in the service's EquipmentConfigurationAdapters collection.
		/// </summary>
		/// <param name="throwException">Whether to throw an exception if one of the equipment configurations is not serialized.</param>
		public void SaveAll(bool throwException)
		{
			// Read-only adapters are skipped because only EquipmentConfigurationReadWriteAdapter
			// can be saved. With throwException true, a failing save stops the loop.
			foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
			{
				if (adapter is EquipmentConfigurationReadWriteAdapter)
				{
					Save((EquipmentConfigurationReadWriteAdapter)adapter, throwException);
				}
			}
		}

        /// <summary>
        /// Removes all drivers from the cache. 
        /// Disposes all drivers created by the EquipmentManager or any of its driver technology adapters.
        /// </summary>
        public void ClearDriverCache() 
        {
            VerifyIsInitialized();
            try
            {
                // ---Note: The following code ensures that drivers added in the 
                // dispose attempt are not iterated.
                Hashtable session_driver_Table = new Hashtable();
                // The snapshot is needed because DisposeDriver removes entries from m_DriverCache,
                // which would break enumeration of the live table.
                foreach (DictionaryEntry session_driver_Entry in m_DriverCache)
                {
                    session_driver_Table.Add(session_driver_Entry.Key, session_driver_Entry.Value);
                }

                // Dispose all the drivers.
                foreach (DictionaryEntry session_driver_Entry in session_driver_Table)
                {
                    // DisposeDriver removes a cache entry only when some technology adapter
                    // supports the driver's type. Drivers no adapter supports stay in the table
                    // until the Clear below drops them without disposing them.
                    DisposeDriver(session_driver_Entry.Value);
                }

                // Clear the current data.
                m_DriverCache.Clear();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes all asset descriptors from the cache.  Disposes all asset descriptors.
        /// </summary>
        public void ClearAssetDescriptorCache()
        {
            // An empty container returns early, so nothing is copied.
            if (m_AssetDescriptorContainer.Components.Count == 0)
                return;

            // The components are copied to an array first because Remove changes the Components
            // collection being walked. Each component is removed before being disposed, so the
            // container never holds a disposed descriptor.
            IComponent[] comps = new IComponent[m_AssetDescriptorContainer.Components.Count];
            m_AssetDescriptorContainer.Components.CopyTo(comps, 0);
            foreach (IComponent comp in comps)
            {
                m_AssetDescriptorContainer.Remove(comp);
                comp.Dispose();
            }
        }

		/// <summary>
        /// Disposes the driver associated with the specified DriverSessionConfiguration.
		/// </summary>
		public void DisposeDriver(DriverSessionConfiguration session) 
		{
			// The Hashtable indexer returns null for an unknown session, and DisposeDriver(null)
			// returns at once, so an uncached session is a no-op. A null session makes the
			// Hashtable indexer throw ArgumentNullException.
			DisposeDriver(m_DriverCache[session]);
		}

		/// <summary>
		/// Disposes the specified driver.
		/// All TM instrument driver object should be disposed
		/// prior to local variable disposal.
		/// </summary>
		/// <param name="driver">The driver instance to dispose.</param>
		public void DisposeDriver(object driver ) 
		{
			// Every technology adapter whose IsDriverTypeSupported accepts the driver's type is
			// asked to dispose it. The cache key is found by reference identity before the adapter
			// call and removed afterwards. If no adapter supports the type, the driver is neither
			// disposed nor removed from the cache.
			VerifyIsInitialized();
			try
			{
				if (driver == null) { return;}

				Type driverType = driver.GetType();
				foreach (DriverTechnologyAdapter tec in DriverTechnologyAdapters)
				{
					if (tec.IsDriverTypeSupported(driverType))
					{
						DriverSessionConfiguration key=null;
						// entry.Value and driver are typed object, so == compares references. An
						// equal but distinct driver instance is not matched.
						foreach (DictionaryEntry entry in m_DriverCache)
						{
							if (entry.Value==driver)
							{
								key=(entry.Key as DriverSessionConfiguration);
								break;
							}
						}
						tec.DisposeDriver(driver, driverType);
						if (key!=null)
						{
							m_DriverCache.Remove(key);
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Error, e.Message));
				throw;
			}
		}

		/// <summary>
		/// Saves equipment configurations held by any adapters that have pending changes to their underlying store.
		/// Note that the adapters that are saved are those with the dirty flag set, which is set when an adapter
		/// has changes that are pending commitment to the underlying store. The user is not queried in this method.
		/// </summary>
		public void AutoSaveAll()
		{
			// Does nothing when AutoSave is false. Only read-write adapters whose
			// ConfigurationInfo reports IsDirty are saved. The throwException flag is false, so a
			// failed save is traced rather than thrown, and no SaveDiscardDecisionNeeded event is
			// raised.
			if (m_AutoSave)
			{
				foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
				{
					if (adapter is EquipmentConfigurationReadWriteAdapter)
					{
						ConfigurationInfo configInfo=Dom.GetConfiguration(adapter);
						if (configInfo.IsDirty)
						{
							Save((EquipmentConfigurationReadWriteAdapter)adapter, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines if there are updated equipment configurations not yet saved.
		/// When a configuration is dirty, this method asks the consumer
		/// through the SaveDiscardDecisionNeeded event whether to save or discard it,
		/// and saves the configuration when the answer is save.
		/// </summary>
		public void ClosingSave()
		{
			// Holds the service lock for the whole pass, so it cannot interleave with the Dom
			// updates in UpdateQueryResponse, Refresh or UpdateConfiguration. Adapters that have
			// no configuration in the Dom are skipped. Saves use throwException false. Dispose
			// calls this method.
			lock (this)
			{
				foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
				{
					if (adapter is EquipmentConfigurationReadWriteAdapter)
					{
						ConfigurationInfo configInfo=Dom.GetConfiguration(adapter);
						if (configInfo!=null)
						{
							if (configInfo.IsDirty)
							{			
								SaveDiscardEventArgs saveDiscardArgs=new SaveDiscardEventArgs(configInfo);
								OnSaveDiscardDecisionNeeded(saveDiscardArgs);
								if (saveDiscardArgs.Answer == SaveDiscardDecision.Save)
								{
									Save((EquipmentConfigurationReadWriteAdapter)adapter, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets a string identifier for the specified driver session configuration or driver.
		/// </summary>
        /// <param name="obj">An instance of DriverSessionConfiguration, or a driver.</param>
		/// <returns>The object's acquisition name.</returns>
		public string IdentifyObject(object obj )
		{
			// A session configuration is named by searching the Dom for the session that holds
			// that exact instance, so a configuration not in the Dom yields null. Any other object
			// is looked up by reference among cached drivers, and the owning session configuration
			// is named recursively. A driver that is not cached yields null.
			if (obj is DriverSessionConfiguration)
			{
				return GetSessionName(obj as DriverSessionConfiguration);
			}
			foreach (DictionaryEntry entry in DriverCache)
			{
				if (object.ReferenceEquals(entry.Value, obj))
				{
					return this.IdentifyObject(entry.Key);
				}
			}
			return null;
		}
		#endregion
		
		#region internal properties
		/// <summary>
		/// True only between OnFindInstrumentsOperationStarted and the matching Completed or
		/// Cancelled.
		/// </summary>
		internal bool FindInstrumentsOperationInProgress
		{
			get
			{
				return (m_FindInstrumentsOperation==Operation.Started );
			}
		}
		/// <summary>
		/// True only between OnQueryOperationStarted and the matching Completed or Cancelled.
		/// </summary>
		internal bool QueryIdentityOperationInProgress
		{
			get
			{
				return (m_QueryOperation==Operation.Started );
			}
		}
		internal Data.ComponentManager ComponentManager
		{
			get
			{
				// May block while the component manager is rebuilding its data view; see
				// GetComponentManager.
				return GetComponentManager();
			}
		}
		#endregion

		#region internal methods
		/// <summary>
		/// Carries one query run back from the delegate thread to QueryCallback. QueryResponses,
		/// QueryStatuses and QueryExceptions are parallel to Assets and ResourceNames, so index i
		/// in each refers to the same instrument.
		/// </summary>
		private class QueryIdentityResult
		{
			public AssetInfo[] Assets;
			public VisaAddress[] ResourceNames;
			public string[] QueryResponses;
			public bool Update;
			public QueryStatus[] QueryStatuses;
			public Exception[] QueryExceptions;
			public QueryIdentityResult()
			{
				Assets=null;
				ResourceNames=null;
				QueryResponses=null;
				Update=false;
				QueryStatuses=null;	
				QueryExceptions=null;
			}
		}
		/// <summary>
		/// Signature used for the asynchronous BeginInvoke and EndInvoke pair between QueryIdentity
		/// and QueryCallback.
		/// </summary>
		private delegate QueryIdentityResult QueryIdentityHandler(AssetInfo[] assets, VisaAddress[] resourceNames, bool update);

		/// <summary>
		/// Runs on a thread-pool thread started by QueryIdentity. A null input array returns a
		/// result whose arrays are null, and UpdateQueryResponse ignores such a result. Unequal
		/// lengths throw, and EndInvoke in QueryCallback then rethrows the error, where it is
		/// traced. Entries with a null asset or null resource name are skipped and keep default
		/// status and a null response.
		/// </summary>
		private QueryIdentityResult DoQuery(AssetInfo[] assets, VisaAddress[] resourceNames, bool update)
		{
			QueryIdentityResult result=new QueryIdentityResult();
			if ((assets==null) || (resourceNames==null))
			{
				return result;
			}
			if (assets.Length != resourceNames.Length) 
			{
				throw new ArgumentException("Arguments must have same length: Assets and resourceNames");
			}
			result.Update=update;
			result.Assets=assets;
			result.ResourceNames=resourceNames;
			result.QueryResponses = new string[assets.Length];
			result.QueryStatuses = new QueryStatus[assets.Length];
			result.QueryExceptions = new Exception[assets.Length];

			for (int i=0; i<assets.Length; i++)
			{
				AssetInfo asset=assets[i];
				VisaAddress resourceName=resourceNames[i];
				if ((asset!=null) && (resourceName!=null))
				{
					VisaIO session=null;
					try
					{
						// Only GPIB, VXI, LAN and USB addresses are queried. Other interface types
						// fall to default, which leaves that entry's status at its default and its
						// response null.
						switch (resourceName.InterfaceType)
						{
							case VisaAddressType.Gpib:
							case VisaAddressType.Vxi:
							case VisaAddressType.Lan:
							case VisaAddressType.Usb:
                                // Each resource gets at most two attempts with a 3000 ms timeout.
                                // After a first failure the thread sleeps 3000 ms and retries. A
                                // second failure is rethrown to the outer catch, which marks the
                                // entry Failed. In the worst case one instrument costs two
                                // timeouts plus the three-second pause, and the instruments are
                                // queried one after another.
                                bool queryCompleted = false;
                                int queryCount = 0;
                                int timeout = 3000; //milliseconds.

                                while ((queryCompleted == false) && (queryCount < 2))
                                {
                                    try
                                    {
                                        session = new VisaIO(resourceName.ResourceName, false, timeout);
                                        // The standard identification query; its comma-separated
                                        // reply is later split by ParseQueryResponse.
                                        session.Write("*IDN?");
                                        result.QueryResponses[i] = session.Read();
                                        queryCompleted = true;
                                    }
                                    catch (Exception )
                                    {
                                        queryCompleted = false;
                                        if (queryCount > 0)
                                        {
                                            throw;
                                        }
                                        System.Threading.Thread.Sleep( timeout );
                                    }
                                    finally
                                    {
                                        queryCount++;
                                        // The session is disposed after every attempt, whether the
                                        // attempt succeeded or failed.
                                        if (session != null)
                                            session.Dispose();
                                    }
                                }

                                // Reached only when the retry loop ends without throwing, which
                                // happens only after a successful read.
                                result.QueryStatuses[i] = QueryStatus.Success;
								result.QueryExceptions[i] = null;
								break;
							default:
								break;
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
						// A failure is recorded for this entry only, and the loop goes on to the
						// remaining instruments.
						result.QueryStatuses[i]=QueryStatus.Failed;
						result.QueryExceptions[i]=ex;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The arguments are checked on the calling thread, so a length mismatch throws to the
		/// caller instead of being lost on the background thread. Null arrays return without
		/// starting anything and without raising OperationStarted.
		/// </summary>
		internal void QueryIdentity(AssetInfo[] assets , VisaAddress[] resourceNames, bool update)
		{
			if ((assets==null) || (resourceNames==null))
			{
				return;
			}

			if (assets.Length != resourceNames.Length) 
			{
				throw new ArgumentException("Arguments must have same length: assets, resourceNames");
			}

			OnQueryOperationStarted();
			QueryIdentityHandler queryHandler = new QueryIdentityHandler(this.DoQuery);
			// The IAsyncResult is kept so CancelQueryIdentity can close its wait handle. Results
			// arrive in QueryCallback on a pool thread.
			m_AsyncQueryResult = queryHandler.BeginInvoke(assets, resourceNames, update, new AsyncCallback(this.QueryCallback), null);
		}

		/// <summary>
		/// Cancellation closes the wait handle and flips the state. It does not stop DoQuery.
		/// QueryCallback later sees a state other than Started, skips the Dom update and still
		/// raises OperationCompleted.
		/// </summary>
		internal void CancelQueryIdentity()
		{
			if (m_AsyncQueryResult!=null)
			{
				if (m_AsyncQueryResult.AsyncWaitHandle!=null)
				{
					m_AsyncQueryResult.AsyncWaitHandle.Close();
				}
				OnQueryOperationCancelled();
			}
		}

		/// <summary>
		/// Applies one query run to the Dom under the service lock and inside one Dom transaction.
		/// For each asset: a non-empty response replaces the manufacturer information when Update
		/// is set. The status is copied when the queried address equals the asset's detected
		/// address. The response is copied to every session whose configured address matches.
		/// Finally every asset recomputes its status. Exceptions are traced, and EndTransaction
		/// runs regardless.
		/// </summary>
		private void UpdateQueryResponse(QueryIdentityResult queryResult)
		{
			if (queryResult==null) {return;}
			AssetInfo[] assets=queryResult.Assets;
			VisaAddress[] resourceNames=queryResult.ResourceNames;
			string[] queryResponses=queryResult.QueryResponses;
			QueryStatus[] queryStatuses=queryResult.QueryStatuses;
			Exception[] queryExceptions=queryResult.QueryExceptions;
			bool update=queryResult.Update;
			// Results without responses, such as those DoQuery returns for null inputs, are
			// ignored.
			if (assets==null || queryResponses==null || assets.Length!=queryResponses.Length)
			{
				return;
			}
			lock (this)
			{
				try
				{
					m_Dom.BeginTransaction();
					int index;
					for (index=0; index<assets.Length; index=index+1)
					{
						AssetInfo assetInfo=assets[index];
						VisaAddress resourceName=resourceNames[index];
						string queryResponse=queryResponses[index];
						QueryStatus queryStatus=queryStatuses[index];
						Exception queryException=queryExceptions[index];
						if (assetInfo!=null)
						{
							// string.Compare against the empty string is greater than zero only
							// for a non-null, non-empty response, so a null response from a
							// skipped or failed entry never triggers parsing.
							if (string.Compare(queryResponse, string.Empty)>0)
							{
								if (update)
								{
									ManufacturerInformation manuInfo=ParseQueryResponse(assetInfo, queryResponse);
									if (manuInfo!=null)
									{
										assetInfo.ManufacturerInformation=manuInfo;
									}
								}
							}

							VisaAddress detectedResourceName=assetInfo.DetectedVisaResourceName;
							// Status and exception are copied only when the queried resource is
							// the asset's detected resource. A query sent to a session's own
							// address updates only that session below.
							if ((resourceName!=null) &&
								(resourceName.Equals(detectedResourceName))
								)
							{
								assetInfo.QueryResponse=queryResponse;
								assetInfo.QueryException=queryException;
								assetInfo.QueryStatus=queryStatus;
								// Failed maps to CommunicationError and Success maps to Detected.
								// Any other status, such as the default left by a skipped
								// interface type, leaves DetectedStatus unchanged.
								if (queryStatus==QueryStatus.Failed)
								{
									assetInfo.DetectedStatus=DetectedStatus.CommunicationError;
								}
								else
								{
									if (queryStatus==QueryStatus.Success)
									{
										assetInfo.DetectedStatus=DetectedStatus.Detected;
									}
								}
							}

							// Sessions with no configuration, or with an address different from
							// the queried one, keep their previous query data.
							foreach (DriverSessionInfo driver in assetInfo.Sessions)
							{
								VisaAddress visaAddr=null;
								if (driver.DriverSessionConfiguration!=null)
								{
									visaAddr=driver.DriverSessionConfiguration.VisaResourceName;
								}
								if ((visaAddr!=null) &&
									(visaAddr.Equals(resourceName))
									)
								{
									driver.QueryResponse=queryResponse;
									driver.QueryException=queryException;
									driver.QueryStatus=queryStatus;
								}
							}
						}
					}
					// Every asset is asked to UpdateStatus after all entries have been written, so
					// each status reflects the whole run.
					foreach (AssetInfo assetInfo in assets)
					{
						assetInfo.UpdateStatus();
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
				}
				finally
				{
					m_Dom.EndTransaction();
				}
			}
		}

		/// <summary>
		/// Runs on the pool thread when DoQuery finishes. Results are written only if the query is
		/// still Started, which drops results after a cancel. OperationCompleted is raised on every
		/// path, including the two early returns and the finally block.
		/// </summary>
		private void QueryCallback(IAsyncResult iar)
		{
			AsyncResult asyncResult=iar as AsyncResult;
			if (asyncResult==null) 
			{
				// only a no-op, do not throw an exception
				// since there is no user code to catch it
				OnQueryOperationCompleted();
				return;
			}
			EquipmentManager.QueryIdentityHandler handler=asyncResult.AsyncDelegate as EquipmentManager.QueryIdentityHandler;
			if (handler==null) 
			{
				// only a no-op, do not throw an exception
				// since there is no user code to catch it
				OnQueryOperationCompleted();
				return;
			}
			QueryIdentityResult queryInfo=null;
			try
			{
				// EndInvoke rethrows any exception DoQuery threw, such as the length mismatch. The
				// catch below traces it.
				queryInfo=handler.EndInvoke(iar);
				if (queryInfo!=null)
				{
					if (m_QueryOperation==Operation.Started)
					{
						UpdateQueryResponse(queryInfo);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
			}
			finally
			{
				OnQueryOperationCompleted();
			}

		}

		/// <summary>
		/// Returned by DoFindInstruments: the configuration name to update and the parsed addresses
		/// that were found.
		/// </summary>
		private class FindInstrumentsResult
		{
			public string ConfigInfoName;
			public VisaAddress[] ResourceNames;
		}
		private delegate FindInstrumentsResult FindInstrumentsHandler(string configName, string expression);

		/// <summary>
		/// Only the configuration's name is handed to the background thread.
		/// FindInstrumentsCallback looks the configuration up again by name, so a configuration
		/// removed in the meantime is simply not updated. A null configuration returns without
		/// raising OperationStarted.
		/// </summary>
		internal void FindInstruments(ConfigurationInfo configuration, string expression)
		{
			if (configuration==null) {return;}
			OnFindInstrumentsOperationStarted();
			FindInstrumentsHandler findInstrumentsHandler=new FindInstrumentsHandler(this.DoFindInstruments);
		    m_AsyncFindInstrumentsResult = findInstrumentsHandler.BeginInvoke(configuration.Name, expression, new AsyncCallback(this.FindInstrumentsCallback), null);
		}

		/// <summary>
		/// Mirrors QueryCallback. EndInvoke failures are traced and leave result null. A null
		/// result only completes the operation. Discovered addresses are merged into the
		/// configuration only while the operation is still Started.
		/// </summary>
		private void FindInstrumentsCallback(IAsyncResult iar)
		{
			AsyncResult asyncResult=iar as AsyncResult;
			if (asyncResult==null) 
			{
				// only a no-op, do not throw an exception
				// since there is no user code to catch it
				OnFindInstrumentsOperationCompleted();
				return;
			}
			EquipmentManager.FindInstrumentsHandler handler=asyncResult.AsyncDelegate as EquipmentManager.FindInstrumentsHandler;
			if (handler==null) 
			{
				// only a no-op, do not throw an exception
				// since there is no user code to catch it
				OnFindInstrumentsOperationCompleted();
				return;
			}
			FindInstrumentsResult result=null;
			try
			{
				result = handler.EndInvoke(iar);
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
			}
			if (result==null) 
			{
				OnFindInstrumentsOperationCompleted();
				return;
			}
			if (m_FindInstrumentsOperation==Operation.Started)
			{
				UpdateConfiguration(result.ConfigInfoName, result.ResourceNames);
			}
			OnFindInstrumentsOperationCompleted();
		}

		/// <summary>
		/// Closes the wait handle and marks the operation Cancelled without stopping the search.
		/// Its result is dropped in FindInstrumentsCallback.
		/// </summary>
		internal void CancelFindInstruments()
		{
			if (m_AsyncFindInstrumentsResult!=null)
			{
				if (m_AsyncFindInstrumentsResult.AsyncWaitHandle!=null)
				{
					m_AsyncFindInstrumentsResult.AsyncWaitHandle.Close();
				}
				OnFindInstrumentsOperationCancelled();
			}
		}

		/// <summary>
		/// Attempts to create a manufacturer information instance associated with the
		/// asset and its current query response that was received as a query result.
		/// </summary>
		internal void ParseQueryUpdateAsset(AssetInfo asset)
		{
			if (asset==null) 
			{
				return;
			}
			ManufacturerInformation manuInfo=null;
			manuInfo=ParseQueryResponse(asset, asset.QueryResponse);
			lock (this)
			{
				try
				{
					m_Dom.BeginTransaction();
					if (manuInfo!=null)
					{
						asset.ManufacturerInformation=manuInfo;
					}
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, e.Message));
				}
				finally
				{
					m_Dom.EndTransaction();
				}
			}
		}
		/// <summary>
		/// Creates manufacturer information instance from an asset target and a query response
		/// that was previously received.
		/// </summary>
		internal ManufacturerInformation ParseQueryResponse(AssetInfo asset, string queryResponse)
		{
			// A null or empty response returns null. Otherwise the response is split on commas and
			// each part is trimmed: "Maker, M100 ,S7, 1.2" gives Manufacturer "Maker", Model
			// "M100", Serial "S7" and FirmwareVersion "1.2". Missing parts stay empty, and parts
			// after the fourth are ignored. An empty Model yields null, so the caller keeps the
			// existing information.
			ManufacturerInformation manuInfo=null;
			if (string.Compare(queryResponse, string.Empty)>0)
			{
				string tokenMan=string.Empty;
				string tokenModel=string.Empty;
				string tokenSerial=string.Empty;
				string tokenFirmwareVersion=string.Empty;
				// Reference TMF spec:
				// Query response values have the form:
				//       "<Manufacturer>,<Model>,<Serial>,<FirmwareVersion>"
				string[] tokens=queryResponse.Split(',');
				if (tokens.Length >0) {tokenMan=tokens[0].Trim();}
				if (tokens.Length >1) {tokenModel=tokens[1].Trim();}
				if (tokens.Length >2) {tokenSerial=tokens[2].Trim();}
				if (tokens.Length >3) {tokenFirmwareVersion=tokens[3].Trim();}
				TypeConverter typeConv=TypeDescriptor.GetConverter(asset.ManufacturerInformation);
				if (typeConv==null || tokenModel.Length==0) 
				{
					return null;
				}
				// All current property values of the asset's ManufacturerInformation are copied
				// into the table before the four parsed fields are overwritten. Properties outside
				// those four therefore carry over into the new instance, which the type converter
				// builds from the table.
				PropertyDescriptorCollection propDescColl=typeConv.GetProperties(asset.ManufacturerInformation);
				Hashtable props=new Hashtable();
				foreach (PropertyDescriptor propDesc in propDescColl)
				{
					props.Add(propDesc.Name, propDesc.GetValue(asset.ManufacturerInformation));
				}
				props["Manufacturer"]=tokenMan;
				props["Model"]=tokenModel;
				props["Serial"]=tokenSerial;
				props["FirmwareVersion"]=tokenFirmwareVersion;
				manuInfo=(ManufacturerInformation)typeConv.CreateInstance(props);
			}
			return manuInfo;
		}

		/// <summary>
		/// Runs on a pool thread started by FindInstruments. Resource names that do not parse as
		/// VisaAddress are left out of the result.
		/// </summary>
		private FindInstrumentsResult DoFindInstruments(string configName, string expression)
		{
			FindInstrumentsResult result=new FindInstrumentsResult();
			result.ConfigInfoName=configName;
			ArrayList resourceNames=FindVisaResourceNames(expression);
			result.ConfigInfoName=configName;
			result.ResourceNames=(VisaAddress[])resourceNames.ToArray(typeof(VisaAddress));
			return result;
		}
		private ArrayList FindVisaResourceNames(string expr)
		{
			ArrayList arrList=new ArrayList();
			// The finder is disposed when the search ends. A null result from FindResources yields
			// an empty list. Names for which VisaAddress.TryParse returns null are skipped.
			using (TMFramework.InstrumentIO.Discovery.InstrumentFinder finder = new TMFramework.InstrumentIO.Discovery.InstrumentFinder())
			{
				string[] rNames=finder.FindResources(expr);
				if (rNames!=null)
				{
                    VisaAddress visaAddress;
                    foreach (string resourceName in rNames)
                    {
                        visaAddress = VisaAddress.TryParse(resourceName);
                        if (visaAddress != null)
                        {
                            arrList.Add(visaAddress);
                        }
                    }
	            }
			}
			return arrList;
		}

		/// <summary>
		/// Merges discovered addresses into one configuration under the lock and in a Dom
		/// transaction. An address equal to an asset's detected address marks that asset Detected.
		/// Otherwise, an address equal to a session's configured address marks the asset Detected
		/// and records the address as detected. Otherwise a new asset is created for it. Example:
		/// asset A with a session at X and finds X and Y: A becomes Detected at X, and a new asset
		/// is added for Y.
		/// </summary>
		private void UpdateConfiguration(string configInfoName, VisaAddress[] resourceNames)
		{
			try
			{
				lock (this)
				{
					m_Dom.BeginTransaction();
					ConfigurationInfo config=m_Dom.Configurations[configInfoName];
					// An unknown configuration name returns early. The finally still ends the
					// transaction opened above.
					if (config==null) {return;}
					foreach (VisaAddress vr in resourceNames)
					{
						if (vr!=null)
						{
							VisaAddress rName=null;
							bool visaAddrFound=false;
							foreach (AssetInfo info in config.Assets)
							{
								if (vr.Equals(info.DetectedVisaResourceName))
								{
									info.DetectedStatus=DetectedStatus.Detected;
									visaAddrFound=true;
									break;
								}
								// The break inside this session loop leaves only the session loop.
								// The visaAddrFound check after it also ends the asset loop, so
								// each address is attributed to at most one asset.
								foreach (DriverSessionInfo driverInfo in info.Sessions)
								{
									if (driverInfo.DriverSessionConfiguration!=null)
									{
										rName=driverInfo.DriverSessionConfiguration.VisaResourceName;
										if (vr.Equals(rName))
										{
											info.DetectedStatus=DetectedStatus.Detected;
											info.DetectedVisaResourceName=vr;
											visaAddrFound=true;
											break;
										}
									}
								}
								if (visaAddrFound) {break;}
							}
							if (!visaAddrFound)
							{
								AssetInfo newInfo=m_Dom.CreateAssetInfo(config, typeof(AssetInfo));
								newInfo.DetectedVisaResourceName=vr;
								newInfo.DetectedStatus=DetectedStatus.Detected;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
			}
			finally
			{
				m_Dom.EndTransaction();
			}
		}

		internal string[] DriverTechnologyNames
		{
			// Flattens the technology names reported by every analyzer of every technology
			// adapter. Duplicates are kept. The field is read directly, without the initialization
			// check that DriverTechnologyAdapters performs.
			get
			{
				ArrayList driverTechnologyNames = new ArrayList();
				foreach (DriverTechnologyAdapter driverTechnologyAdapter in m_TechnologyAdapters)
				{
					foreach (Data.DriverTypeAnalyzer driverAnalyzer in driverTechnologyAdapter.DriverAnalyzers)
					{
						driverTechnologyNames.AddRange(driverAnalyzer.GetTechnologyNames());
					}
				}
				return (string[])driverTechnologyNames.ToArray(typeof(string));
			}
		}

		internal bool GetAllowDirtyConfigurationSourceChange()
		{
			// The user is asked only when both AllowDirtyConfigurationSourceChange and
			// EnablePromptOnConfigurationSourceChange are true. Answering Yes allows the dirty
			// configuration to be discarded and No refuses it. In every other case the stored flag
			// is returned without a prompt.
			if ((AllowDirtyConfigurationSourceChange==true) && (this.EnablePromptOnConfigurationSourceChange==true))
			{
				IUIService uiService=GetService(typeof(IUIService)) as IUIService;
				DialogResult result=uiService.ShowMessage(this, "The Equipment Configuration data has not been saved. Do you want to Discard the current changes?", "T&M Equipment", MessageBoxButtons.YesNo);
				if (result==DialogResult.Yes)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return AllowDirtyConfigurationSourceChange;
			}
		}

		internal void Close(ConfigurationInfo configurationInfo)
		{
			// Marks the configuration inactive inside a Dom transaction under the service lock.
			// EndTransaction runs even if setting Activated throws.
			lock (this)
			{
				try
				{
					m_Dom.BeginTransaction();
					configurationInfo.Activated=false;
				}
				finally
				{
					m_Dom.EndTransaction();
				}
			}
		}
		private ITmShell GetTmShell()
		{
			if (m_TmShell==null)
			{
				m_TmShell=GetService(typeof(ITmShell)) as ITmShell;
			}
			return m_TmShell;
		}
		/// <summary>
		/// Resolves through the shell's GetType by assembly-qualified name. Returns null when no
		/// ITmShell service is available.
		/// </summary>
		internal Type ResolveType(TypeInformation typeInfo)
		{
			Type retVal=null;
			ITmShell tmShell = GetTmShell();
			if(tmShell!= null)
			{
					retVal= tmShell.GetType(typeInfo.AssemblyQualifiedName); 
			}
			return retVal;
		}
		internal void SetDriverSessionConfigurationIcons(Type sessionType, out Bitmap sessionIcon, out Bitmap sessionErrorIcon)
		{
			sessionIcon=null;
			sessionErrorIcon=null;
			// Only the first adapter that supports the session type supplies the icons. Both icons
			// stay null when no adapter supports it.
			foreach(DriverTechnologyAdapter driverTechnologyAdapter in DriverTechnologyAdapters)
			{
				if (driverTechnologyAdapter.IsDriverSessionTypeSupported(sessionType))
				{
					driverTechnologyAdapter.SetDriverSessionConfigurationIcons(sessionType, out sessionIcon, out sessionErrorIcon);
					break;
				}
			}
		}
		#endregion
		
		#region public methods
        /// <summary>
        /// Refreshes an equipment configuration adapter from the configuration data contained 
        /// in the Dom of this StnMgr service.
        /// </summary>
        /// <param name="adapter">The adapter to be serialized.</param>
        /// <param name="throwException">Whether to throw an exception if the adapter is not deserialized.</param>
        public void Refresh(EquipmentConfigurationAdapter adapter, bool throwException)
		{
			// A null adapter is ignored. The refresh runs under the service lock and inside a Dom
			// transaction, so Dom listeners see the reload as one change. With throwException
			// true, failures are traced as errors and rethrown. Otherwise they are traced as
			// warnings and swallowed. The transaction is ended in every case.
			if (adapter==null) { return; }
			string tempMessage;
			lock (this)
			{
				try
				{
					m_Dom.BeginTransaction();
					adapter.Refresh(throwException);
				} 
				catch (Exception e) 
				{
					tempMessage = string.Empty;
					if (throwException==false) {tempMessage="Caught and ignored exception";}
					if (throwException) 
					{
						if (TmTraceSwitch.StationSwitch.TraceError)
						{
							Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, e, tempMessage));
						}
						throw;
					}
					if (TmTraceSwitch.StationSwitch.TraceWarning)
					{
						Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e, tempMessage));
					}
				}
				finally
				{
					m_Dom.EndTransaction();
				}
			}
		}

		/// <summary>
		/// Saves the equipment configuration data held by an equipment configuration adapter.
		/// </summary>
		/// <param name="adapter">The adapter to serialize.</param>
		/// <param name="throwException">Whether to throw an exception if the equipment configuration adapter is not serialized.</param>
		/// <remarks>After the data is serialized, the adapter dirty flag is reset.</remarks>
		public void Save(EquipmentConfigurationReadWriteAdapter adapter, bool throwException)
		{
			// A non-null adapter saves itself, and any exception from adapter.Save reaches the
			// caller unchanged. Only a null adapter is handled here: it yields a ServiceException
			// wrapping ArgumentNullException, which is thrown or only traced depending on
			// throwException.
			if (adapter!=null)
			{
				adapter.Save(throwException);
				return;
			}

			Exception exception=new ServiceException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.ArgumentUnexpectedlyNull, "adapter"), new ArgumentNullException());
			string tempMessage = string.Empty;
			if (throwException==false) {tempMessage="Caught and ignored exception";}
			if (throwException) 
			{
				if (TmTraceSwitch.StationSwitch.TraceError)
				{
					Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, exception, tempMessage));
				}
				throw exception;
			}
			if (TmTraceSwitch.StationSwitch.TraceWarning)
			{
				Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, exception, tempMessage));
			}
		}
		#endregion

		#region internal methods
		internal void ConfigurationRemoved(ConfigurationInfo configuration) 
		{
            // Currently, no special implementation necessary
			// for the equipment service.
		}

		internal void ConfigurationAdded(ConfigurationInfo configuration) 
		{
            // Currently, no special implementation necessary
			// for the equipment service.
		}
		internal TypeHolder[] GetAssetDescriptorTypes()
		{
			// Filters the shared data view to asset descriptor rows. Setting RowFilter changes the
			// view that GetDriverTypes also filters, so each reader sets its own filter
			// immediately before enumerating. A DBNull Interfaces column becomes an empty string,
			// and asset descriptors carry no technology data.
			DataView dv=GetComponentDataView();string filter=string.Format("{0} = '{1}' AND {2} = '{3}'", "ResourceKind", ResourceKind.AssetDescriptor, "Category", "AssetDescriptor");
			dv.RowFilter=filter;
			ArrayList assetDescriptorTypes=new ArrayList();
			foreach (DataRowView dataRow in dv)
			{
				string category=(string)dataRow["Category"];
				string typeName=(string)dataRow["TypeName"];
				string assemName=(string)dataRow["AssemblyName"];
				string codeBase=(string)dataRow["CodeBase"];
				TypeInformation typeInfo=new TypeInformation(typeName, assemName, codeBase);
				object val=dataRow["Interfaces"];
				if (val!=null && !(val is DBNull))
				{
					assetDescriptorTypes.Add(new TypeHolder(category, string.Empty, typeInfo, (string)val));
				}
				else
				{
					assetDescriptorTypes.Add(new TypeHolder(category, string.Empty, typeInfo, string.Empty));
				}
			}
			return (TypeHolder[])assetDescriptorTypes.ToArray(typeof(TypeHolder));
		}
		/// <summary>
		/// The base AssetDescriptor type always comes first in the result. Without a model, only
		/// that entry is returned. Otherwise the model minus its last character is used as a
		/// case-insensitive regular expression against each asset descriptor type name. Example:
		/// model "XY100" becomes the pattern "XY10", which matches a type named "Xy10Descriptor". A
		/// one-character model leaves an empty pattern and returns only the base entry.
		/// </summary>
		internal TypeHolder[] GetPlausibleAssetTypes(AssetInfo assetInfo)
		{
			ArrayList assetDescriptorTypes=new ArrayList();
			assetDescriptorTypes.Add(new TypeHolder(string.Empty, string.Empty, new TypeInformation(typeof(AssetDescriptor)), string.Empty));
			string assetModel=string.Empty;
			if (assetInfo.ManufacturerInformation==null) {return (TypeHolder[])assetDescriptorTypes.ToArray(typeof(TypeHolder));}
			// string.Compare against the empty string is at most zero only for null or empty, so a
			// missing model returns just the base entry.
			if (string.Compare(assetInfo.ManufacturerInformation.Model, string.Empty)<=0) {return (TypeHolder[])assetDescriptorTypes.ToArray(typeof(TypeHolder));}
			assetModel=assetInfo.ManufacturerInformation.Model;
			assetModel=assetModel.Substring(0, (assetModel.Length-1));
			if (assetModel.Length==0) {return (TypeHolder[])assetDescriptorTypes.ToArray(typeof(TypeHolder));}
			TypeHolder[] typeHolders=GetAssetDescriptorTypes();
			foreach (TypeHolder typeHolder in typeHolders)
			{
				if (typeHolder.Type!=null)
				{
					TypeInformation typeInfo=typeHolder.Type as TypeInformation;
					string typeInfoName=typeInfo.Name;
					// The trimmed model is a regular expression pattern, so any regex
					// metacharacters in a model take effect as syntax.
					if (Regex.IsMatch(typeInfoName, assetModel, RegexOptions.IgnoreCase))
					{
						assetDescriptorTypes.Add(typeHolder);
					}
				}
			}
			return (TypeHolder[])assetDescriptorTypes.ToArray(typeof(TypeHolder));
		}
		/// <summary>
		/// Null arguments are ignored. Creation runs inside a Dom transaction without the service
		/// lock. Failures are only traced, so the caller cannot tell whether the holder was added.
		/// </summary>
		internal void AddAssetDescriptorHolder(AssetInfo assetInfo, TypeInformation assetType)
		{
			if (assetInfo==null) {return;}
			if (assetType==null) {return;}
			try
			{
				m_Dom.BeginTransaction();
				m_Dom.CreateAssetDescriptorHolder(assetInfo, assetType);
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
			}
			finally
			{
				m_Dom.EndTransaction();
			}
		}
		internal TypeHolder[] GetPlausibleDriverTypes(AssetInfo assetInfo)
		{
			// Returns an empty array when the asset or its manufacturer information is missing.
			// Otherwise each analyzer checks the driver types registered under each of its own
			// technology names and keeps those it judges a plausible match. A type accepted by
			// several analyzers appears once for each.
			ArrayList driverTypes=new ArrayList();
			if (assetInfo!=null && assetInfo.ManufacturerInformation!=null)
			{
				foreach (DriverTechnologyAdapter driverTechnologyAdapter in m_TechnologyAdapters)
				{
					foreach (Data.DriverTypeAnalyzer analyzer in driverTechnologyAdapter.DriverAnalyzers)
					{
						foreach (string technologyName in analyzer.GetTechnologyNames())
						{
							ArrayList typeHolders=new ArrayList();
							typeHolders.AddRange(GetDriverTypes(technologyName));
							foreach (TypeHolder typeHolder in typeHolders)
							{
								if (analyzer.IsPlausibleMatch(typeHolder.Type, assetInfo))
								{
									driverTypes.Add(typeHolder);
								}
							}
						}
					}
				}
			}
			return (TypeHolder[])driverTypes.ToArray(typeof(TypeHolder));
		}
		internal void Remove(AssetDescriptorHolder holder)
		{
			// Rebuilds the "type&&acquisition name" key from the holder and compares it with a key
			// built from each descriptor's runtime type and AssetName. A matching descriptor is
			// removed from the container but not disposed. The holder is removed from its asset
			// whether or not a descriptor matched.
			string holderAssetDescriptorType=holder.AssetDescriptorType.FullName;
			string holderAcquisitionName=holder.AssetInfo.AcquisitionName;
			string holderKey=string.Format("{0}{1}{2}", holderAssetDescriptorType, AssetKeySeparator, holderAcquisitionName);
			AssetDescriptor removingAssetDesc=null;
			foreach (AssetDescriptor desc in m_AssetDescriptorContainer.Components)
			{
				string descAssetDescriptorType=desc.GetType().FullName;
				string descAssetName=desc.AssetName;
				string descKey=string.Format("{0}{1}{2}", descAssetDescriptorType, AssetKeySeparator, descAssetName);
				if (descKey==holderKey)
				{
					removingAssetDesc=desc;
					break;
				}
			}
			if (removingAssetDesc!=null)
			{
				m_AssetDescriptorContainer.Remove(removingAssetDesc);
			}
			holder.AssetInfo.AssetDescriptorHolders.Remove(holder);
		}
		internal void Remove(AssetInfo assetInfo)
		{
            try
            {
                // Everything runs in one Dom transaction, so removing the holders and the asset is
                // seen as one change.
                m_Dom.BeginTransaction();

                // Holders are copied first because Remove(holder) deletes them from
                // assetInfo.AssetDescriptorHolders, which would break the enumeration.
                ArrayList holders = new ArrayList();
			    foreach (AssetDescriptorHolder holder in assetInfo.AssetDescriptorHolders)
			    {
                    holders.Add(holder);
				}
			    foreach (AssetDescriptorHolder holder in holders)
			    {
				    Remove(holder);
			    }

                assetInfo.ConfigurationInfo.Assets.Remove(assetInfo);
            }
            finally
            {
                m_Dom.EndTransaction();
            }
        }

		internal void Remove(DriverSessionInfo session)
		{
			// No Dom transaction is opened here, unlike the other Remove overloads.
			session.AssetInfo.Sessions.Remove(session);
		}
		internal void AddAssetInfo(ConfigurationInfo configurationInfo)
		{
			// Creates a plain AssetInfo in the configuration inside a Dom transaction. Failures
			// are traced and then rethrown.
			try
			{
				m_Dom.BeginTransaction();
				m_Dom.CreateAssetInfo(configurationInfo, typeof(AssetInfo));
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(TmTraceSwitch.AssetSwitch.TraceInfo, new TmTraceEntry(this, TmTraceSwitch.AssetSwitch, TmTraceLevel.Info, ex.Message));
				throw;
			}
			finally
			{
				m_Dom.EndTransaction();
			}
		}
		/// <summary>
		/// Null arguments are ignored. The session's address is the asset's detected address, else
		/// the first session that has a configured address, else empty. Technology adapters are
		/// tried in order: an adapter that throws is traced and skipped, and the first non-null
		/// configuration wins. No configuration from any adapter throws ServiceException. The Dom
		/// insert runs in a transaction, and its failures are only traced.
		/// </summary>
		internal void AddSessionInfo(AssetInfo assetInfo, TypeInformation driverType)
		{
			if (assetInfo==null) {return;}
			if (driverType==null) {return;}
			DriverSessionConfiguration session=null;
			if (driverType!=null)
			{
				foreach (DriverTechnologyAdapter adapter in DriverTechnologyAdapters)
				{
					try
					{
						string visaResourceName=string.Empty;
						if (assetInfo.DetectedVisaResourceName!=null)
						{
							visaResourceName=assetInfo.DetectedVisaResourceName.ResourceName;
						}
						else
						{
							foreach (DriverSessionInfo driverInfo in assetInfo.Sessions)
							{
								if (driverInfo.DriverSessionConfiguration.VisaResourceName!=null)
								{
									visaResourceName=driverInfo.DriverSessionConfiguration.VisaResourceName.ResourceName;
									break;
								}
							}
						}
						// The matching TypeHolder supplies the technology data that was registered
						// with the driver type. An unregistered type passes an empty string.
						TypeHolder typeHolder=GetTypeHolder(driverType);
						string technologyData=typeHolder!=null ? typeHolder.TechnologyData : string.Empty;
						session=adapter.CreateSessionConfiguration(technologyData, driverType, visaResourceName, assetInfo);
						if (session!=null)
						{
							break;
						}
					}
					catch (Exception e)
					{
						if (TmTraceSwitch.StationSwitch.TraceWarning)
						{
							Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e, "Caught and ignored an exception: while attempting to create a SessionConfiguration on the Driver Technology Adapter, " + adapter.AdapterName + "."));
						}
					}
				}
			}
			if (session==null)
			{
				Exception ex=new ServiceException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.DriverTypeToSessionConfigurationMatchFailed, driverType==null ? string.Empty : driverType.AssemblyQualifiedName));
				if (TmTraceSwitch.StationSwitch.TraceError)
				{
					Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex, "Unable to create a DriverSessionConfiguration object while attempting to add a new session."));
				}
				throw ex;
			}
			try
			{
				m_Dom.BeginTransaction();
				DriverSessionInfo sessionInfo = m_Dom.CreateSessionInfo(assetInfo, typeof(DriverSessionInfo));
				sessionInfo.DriverSessionConfiguration=session;
			}
			catch (Exception e)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e, "Caught and ignored an exception: while attempting to create a SessionConfiguration in the DOM of the Equipment Service."));
				}
			}
			finally
			{
				m_Dom.EndTransaction();
			}
		}
		internal TypeHolder GetTypeHolder(TypeInformation typeInformation)
		{
			// Linear search over every technology name and its registered driver types. The first
			// holder whose Type equals typeInformation wins, and null means the type is not
			// registered.
			foreach(string technologyName in this.DriverTechnologyNames)
			{
				foreach (TypeHolder holder in this.GetDriverTypes(technologyName))
				{
					if (holder.Type.Equals(typeInformation))
					{
						return holder;
					}
				}	
			}
			return null;
		}
		internal TypeHolder[] GetDriverTypes(string technologyName)
		{
			// Single quotes are doubled so the name forms a valid RowFilter string literal: "a'b"
			// becomes "a''b". A null name stays null.
			string filterTechnologyName = technologyName == null ? null : technologyName.Replace("'", "''");
			DataView dv=GetComponentDataView();string filter=string.Format("{0} = '{1}' AND {2} = '{3}'", "ResourceKind", ResourceKind.DriverType, "Category", filterTechnologyName);
			dv.RowFilter=filter;
			ArrayList driverTypes=new ArrayList();
			foreach (DataRowView dataRow in dv)
			{
				string category=(string)dataRow["Category"];
				// The technology data column is optional. When the table lacks it, every holder
				// gets empty technology data.
				string technologyData=dv.Table.Columns.Contains(Data.DriverTypeAnalyzer.TechnologyDataColumnName) ? (string)dataRow[Data.DriverTypeAnalyzer.TechnologyDataColumnName] : string.Empty;
				string typeName=(string)dataRow["TypeName"];
				string assemName=(string)dataRow["AssemblyName"];
				string codeBase=(string)dataRow["CodeBase"];
				TypeInformation typeInfo=new TypeInformation(typeName, assemName, codeBase);
				object val=dataRow["Interfaces"];
				if (val!=null && !(val is DBNull))
				{
					driverTypes.Add(new TypeHolder(category, technologyData, typeInfo, (string)val));
				}
				else
				{
					driverTypes.Add(new TypeHolder(category, technologyData, typeInfo, string.Empty));
				}
			}
			return (TypeHolder[])driverTypes.ToArray(typeof(TypeHolder));
		}
		internal Data.DriverTypeAnalyzer GetDriverTypeAnalyzer(string technologyName)
		{
			// Returns the first analyzer offered by any technology adapter whose own technology
			// names include technologyName exactly, with a case-sensitive ==. An analyzer returned
			// for a name it does not list is ignored.
			foreach (DriverTechnologyAdapter adapter in m_TechnologyAdapters)
			{
				Data.DriverTypeAnalyzer driverAnalyzer=adapter.GetTypeAnalyzer(technologyName);
				if (driverAnalyzer != null)
				{
					foreach (string technologyDataName in driverAnalyzer.GetTechnologyNames())
					{
						if (technologyDataName == technologyName)
							return driverAnalyzer;
					}
				}
			}
			return null;
		}
		#endregion
		
		#region protected methods
		protected override void Dispose(bool disposing)
		{
			// Event handlers are detached first, so teardown does not fire DomChanged or refresh
			// the data view. ClosingSave runs while the adapters and Dom still exist.
			// ClearDriverCache runs before the technology adapters are disposed, because disposal
			// goes through them, and while m_IsInitialized is still true, which its initialization
			// check requires. Clearing m_IsInitialized last makes later driver members throw
			// UninitializedServiceException.
			if(disposing)
			{
				if (m_Dom!=null)
				{
					m_Dom.Changed -= new EventHandler(this.DomChangedHandler);
				}
                if(m_ComponentManager!=null)
				{
					m_ComponentManager.DataViewChanging -= new Data.DataViewChangeEventHandler(m_ComponentManager_DataViewChanging);
					m_ComponentManager.DataViewChanged -= new Data.DataViewChangeEventHandler(m_ComponentManager_DataViewChanged);
				}				
                
				// When the designer is unloaded and the service is disposed,
				// save modified configurations that have not been saved.
				this.ClosingSave();

				ClearDriverCache();

				if (m_AssetDescriptorContainer != null) { m_AssetDescriptorContainer.Dispose(); }
				if (m_ConfigurationAdapters != null) { m_ConfigurationAdapters.Dispose(); }
				if (m_MiscAdapters != null) { m_MiscAdapters.Dispose(); }
				if (m_TechnologyAdapters != null) { m_TechnologyAdapters.Dispose(); }
				base.Dispose(disposing);
			}		
			m_IsInitialized=false;
		}
		#endregion

		#region private methods
		private void Initialize()
		{
			m_FindInstrumentsOperation=Operation.NotStarted;
			m_QueryOperation=Operation.NotStarted;
			// Resets the error mode to throwing on every construction.
			m_ThrowException = true;
            // The component manager is mandatory. Its change events drive the busy flag and the
            // shared data view, so construction throws when the service is missing.
            if (m_ComponentManager == null)
            {
                m_ComponentManager = GetService(typeof(Data.ComponentManager)) as Data.ComponentManager;
                if (m_ComponentManager == null)
                {
                    throw new Exception("Unable to obtain the ComponentManager.");
                }
				m_ComponentManager.DataViewChanging += new Data.DataViewChangeEventHandler(m_ComponentManager_DataViewChanging);
				m_ComponentManager.DataViewChanged += new Data.DataViewChangeEventHandler(m_ComponentManager_DataViewChanged);
            }
			// Without a service container the instance is not registered and can be used only
			// through direct references.
			if (ServiceContainer != null)
			{
				ServiceContainer.AddService(typeof (EquipmentManager), this);
				ServiceContainer.AddService(typeof (Agilent.TMFramework.ComponentModel.Services.Station.IEquipmentService), this);
				ServiceContainer.AddService(typeof (Agilent.TMFramework.ComponentModel.Services.Station.IDriverSessionService), this);
				ServiceContainer.AddService(typeof (Agilent.TMFramework.ComponentModel.Services.Station.IAssetDescriptorService), this);
				ServiceContainer.AddService(typeof (Agilent.TMFramework.ComponentModel.Services.Station.IAssetInformationService), this);
				ServiceContainer.AddService(typeof (Agilent.TMFramework.ComponentModel.Services.Utility.IConnectionService), this);
                ServiceContainer.AddService(typeof(Agilent.TMFramework.ComponentModel.Services.Utility.IDriverAnalysisService), this);
			}
			m_AssetDescriptorContainer=new TmContainer(ServiceContainer);
			m_TechnologyAdapters=new AdapterCollection<DriverTechnologyAdapter>(ServiceContainer);
			m_MiscAdapters=new AdapterCollection<ServiceAdapter>(ServiceContainer);
			// The adapter collection events are subscribed before any adapter can be added, so
			// every adapter added later gets a ConfigurationInfo and DataChanged forwarding.
			this.EquipmentConfigurationAdapters.AdapterAdded +=   new Agilent.TMFramework.ComponentModel.Services.Utility.AdapterCollection<EquipmentConfigurationAdapter>.AdapterCollectionChangedEventHandler(this.AdapterAdded);
			EquipmentConfigurationAdapters.AdapterRemoved += new AdapterCollection<EquipmentConfigurationAdapter>.AdapterCollectionChangedEventHandler(this.AdapterRemoved);
			// The Dom is built with this service as its owner, and its Changed event is forwarded
			// as DomChanged. m_IsInitialized is set only after everything else succeeds, so a
			// failed Initialize leaves the initialization checks failing.
			m_Dom=new StnDom(this);
			m_Dom.Changed+=new EventHandler(this.DomChangedHandler); 
			m_IsInitialized=true;
		}

		private void m_ComponentManager_DataViewChanging(object sender, Data.DataViewChangeEventArgs e)
		{
			m_ComponentManagerIsBusy = true;
		}

		/// <summary>
		/// Clears the busy flag and replaces the shared view, so later filters run against the new
		/// data.
		/// </summary>
		private void m_ComponentManager_DataViewChanged(object sender, Data.DataViewChangeEventArgs e)
		{
			m_ComponentManagerIsBusy=false;
			m_ComponentDataView=m_ComponentManager.CreateView();
		}
		/// <summary>
		/// The view is created once and reused. Callers mutate its RowFilter, so it is not a stable
		/// snapshot across calls.
		/// </summary>
		private DataView GetComponentDataView()
		{
			if (m_ComponentDataView==null)
			{
				m_ComponentDataView=m_ComponentManager.CreateView();
			}
			return m_ComponentDataView;
		}
		private Data.ComponentManager GetComponentManager()
		{
			// Polls every 100 ms with no time limit. The wait ends only when DataViewChanged
			// clears the flag.
			while (m_ComponentManagerIsBusy==true)
			{
				System.Threading.Thread.Sleep(100);
			}
			return m_ComponentManager;
		}

        private PolicyData CreatePolicies()
        {
            return new PolicyData(this);
        }

        /// <summary>
        /// Builds a temporary PolicyData owned by the service provider to enumerate policy
        /// descriptors, without an EquipmentManager instance.
        /// </summary>
        public static PropertyDescriptorCollection GetAllPolicies(IServiceProvider sp)
        {
            return PolicyData.GetAllPolicies(new EquipmentManager.PolicyData(sp));
        }

		private IDictionary DriverCache
		{
			// m_DriverCache starts non-null, so lazy creation matters only if the field is ever
			// set to null.
			get
			{
				if (m_DriverCache == null)
				{
					m_DriverCache = new Hashtable();
				}
				return m_DriverCache;
			}
		}

		private void VerifyIsInitialized()
		{
			if (!m_IsInitialized)
			{
				string tempMessage=string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.UninitializedUsage, GetType());
				throw new UninitializedServiceException(tempMessage);
			}
		}

		/// <summary>
		/// Handlers may rewrite the failure message and the disable-ignore flag. The new values
		/// flow back through the ref arguments. With no subscriber, both stay unchanged.
		/// </summary>
		private void OnPreConnectionFailed(object requestor, ref string failMessage, ref bool disableIgnore)
		{
			if (PreConnectionFailedRequest != null)
			{
				ConnectionFailedRequestEventArgs args = new ConnectionFailedRequestEventArgs(requestor, failMessage, disableIgnore);
				PreConnectionFailedRequest(this, args);
				failMessage = args.FailMessage;
				disableIgnore = args.DisableIgnore;
			}
		}

		/// <summary>
		/// With no subscriber, retry is false, so the caller calls the provider only once.
		/// </summary>
		private void OnPostConnectionFailed(object requestor, string failMessage, bool disableIgnore, out bool retry)
		{
			retry = false;
			if (PostConnectionFailedRequest != null)
			{
				ConnectionFailedRequestEventArgs args = new ConnectionFailedRequestEventArgs(requestor, failMessage, disableIgnore);
				PostConnectionFailedRequest(this, args);
				retry = args.Retry;
			}
		}

		/// <summary>
		/// A handler may supply the connection outright, which makes GetConnection return it
		/// without calling the provider, and may rename the identifier. With no subscriber, the
		/// connection is null.
		/// </summary>
		private void OnConnectionPreAcquisition(object requestor, Type connectionType, ref string identifer, out object connection)
		{
			connection = null;
			if (PreConnectionAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, identifer, connectionType);
				PreConnectionAcquisition(this, args);
				identifer = args.ResourceIdentifier;
				connection = args.Resource;
			}
		}

		/// <summary>
		/// A handler may replace the connection, rename the identifier and request another pass.
		/// Retry is false when nobody subscribes.
		/// </summary>
		private void OnConnectionPostAcquisition(object requestor, Type connectionType, ref string identifer, ref object connection, out bool retry)
		{
			retry = false;
			if (PostConnectionAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, identifer, connectionType, connection);
				PostConnectionAcquisition(this, args);
				retry = args.Retry;
				identifer = args.ResourceIdentifier;
				connection = args.Resource;
			}
		}

		/// <summary>
		/// Unlike the other Pre helpers, changes a handler makes to the acquisition name are not
		/// passed back. Only a supplied driver comes out.
		/// </summary>
		private void OnDriverPreAcquisition(object requestor, string acquisitionName, Type driverType, DriverSessionConfiguration sessionConfiguration, out object driver)
		{
			driver = null;
			if (PreDriverAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, acquisitionName, driverType, sessionConfiguration, driver);
				PreDriverAcquisition(this, args);
				driver = args.Resource;
			}
		}

		/// <summary>
		/// A handler may swap the driver or set Retry. GetDriverImpl disposes a newly created
		/// driver before retrying, but it does not dispose a cached one.
		/// </summary>
		private void OnDriverPostAcquisition(object requestor, string acquisitionName, Type driverType, DriverSessionConfiguration sessionConfiguration, ref object driver, out bool retry)
		{
			retry = false;
			if (PostDriverAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, acquisitionName, driverType, sessionConfiguration, driver);
				PostDriverAcquisition(this, args);
				retry = args.Retry;
				driver = args.Resource;
			}
		}

		/// <summary>
		/// A handler that returns a configuration short-circuits the lookup in
		/// GetSessionConfigurationImpl, and a renamed session name flows back to that method. A
		/// resource that is not a DriverSessionConfiguration becomes null through the as cast.
		/// </summary>
		private void OnSessionConfigurationPreAcquisition(object requestor, ref string sessionName, out DriverSessionConfiguration sessionConfiguration)
		{
			sessionConfiguration = null;
			if (PreSessionConfigurationAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, sessionName, typeof(DriverSessionConfiguration), sessionConfiguration);
				PreSessionConfigurationAcquisition(this, args);
				sessionName = args.ResourceIdentifier;
				sessionConfiguration = args.Resource as DriverSessionConfiguration;
			}
		}

		/// <summary>
		/// A handler may rename the session, replace or clear the configuration, or set Retry to
		/// repeat the resolve-and-find loop with the new name.
		/// </summary>
		private void OnSessionConfigurationPostAcquisition(object requestor, ref string sessionName, ref DriverSessionConfiguration sessionConfiguration, out bool retry)
		{
			retry = false;
			if (PostSessionConfigurationAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, sessionName, typeof(DriverSessionConfiguration), sessionConfiguration);
				PostSessionConfigurationAcquisition(this, args);
				retry = args.Retry;
				sessionName = args.ResourceIdentifier;
				sessionConfiguration = args.Resource as DriverSessionConfiguration;
			}
		}

		/// <summary>
		/// A handler may supply the asset descriptor outright and rename the requested identifier.
		/// A resource that is not an AssetDescriptor becomes null through the as cast.
		/// </summary>
		private void OnAssetPreAcquisition(object requestor, Type assetDescriptorType, ref string identifer, out AssetDescriptor assetDescriptor)
		{
			assetDescriptor = null;
			if (PreAssetDescriptorAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, identifer, assetDescriptorType);
				PreAssetDescriptorAcquisition(this, args);
				identifer = args.ResourceIdentifier;
				assetDescriptor = args.Resource as AssetDescriptor;
			}
		}

		/// <summary>
		/// Post-acquisition hook for asset descriptors. The rewritten name becomes the next nameKey
		/// when Retry is set.
		/// </summary>
		private void OnAssetPostAcquisition(object requestor, Type assetDescriptorType, ref string identifer, ref AssetDescriptor assetDescriptor, out bool retry)
		{
			retry = false;
			if (PostAssetDescriptorAcquisition != null)
			{
				ResourceRequestEventArgs args = new ResourceRequestEventArgs(requestor, identifer, assetDescriptorType, assetDescriptor);
				PostAssetDescriptorAcquisition(this, args);
				retry = args.Retry;
				identifer = args.ResourceIdentifier;
				assetDescriptor = args.Resource as AssetDescriptor;
			}
		}

		/// <summary>
		/// The name is first resolved as an asset descriptor. If the resolver returns it unchanged,
		/// it is resolved again as a driver type. The resolved name is returned only when an asset
		/// with that name exists in the Dom. Otherwise the error lists every configuration adapter
		/// as "[adapterName=A, adapterType=T], [adapterName=B, adapterType=U]". The error is
		/// thrown, or traced with null returned, depending on throwException. A null assetName
		/// skips resolution and goes straight to the error.
		/// </summary>
		private string ResolveAssetDescriptorName(object requestor, string assetName, Type expectedType, bool throwException)
		{
			VerifyIsInitialized();
			IResourceNameService redirector = base.GetService(requestor, typeof(IResourceNameService)) as IResourceNameService;
			string resolvedName = assetName;
			AssetInfo info = null;
			if (assetName != null)
			{
				if (redirector != null)
				{
					resolvedName = redirector.Resolve(ResourceKind.AssetDescriptor, requestor, assetName);
					if (resolvedName.Equals(assetName))
					{
						resolvedName = redirector.Resolve(ResourceKind.DriverType, requestor, assetName);
					}
				}
				info = FindAssetInfo(resolvedName);
			}
			if (info != null)
			{
				return resolvedName;
			}

			string searchedAdapters = string.Empty;
			foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
			{
				if (searchedAdapters.Length > 0)
				{
					searchedAdapters = string.Format("{0}, [adapterName={1}, adapterType={2}]", searchedAdapters, adapter.AdapterName, adapter.GetType().Name);
				}
				else
				{
					searchedAdapters = string.Format("[adapterName={0}, adapterType={1}]", adapter.AdapterName, adapter.GetType().Name);
				}
			}
			string requestorName = requestor == null ? "unknown" : requestor.ToString();
			string tempMessage = string.Format("Unable to find an asset configuration or a driver session configuration that matches the requested name, '{0}', for the expected resource type, {1}. The requestor is: {2}. The following equipment configurations were searched: {3}.", assetName, expectedType, requestorName, searchedAdapters);
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, tempMessage));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, tempMessage));
			}
			throw new AssetResourceAcquisitionException(tempMessage);
		}

		/// <summary>
		/// Null or empty names return null. The first pass matches site names ending in
		/// "&amp;&amp;&lt;name&gt;" whose runtime type equals expectedType exactly. The second
		/// accepts any instance of expectedType. Example: for name Dmm1 the suffix is
		/// "&amp;&amp;Dmm1", so "N.T&amp;&amp;Dmm1" matches, while "N.T&amp;&amp;XDmm1" does not,
		/// because the separator must directly precede the name.
		/// </summary>
		private object FindCachedAssetDescriptor(string assetName, Type expectedType)
		{
			if (string.Compare(assetName, string.Empty) <= 0)
			{
				return null;
			}
			string keySuffix = string.Format("{0}{1}", AssetKeySeparator, assetName);
			foreach (AssetDescriptor desc in m_AssetDescriptorContainer.Components)
			{
				if (desc.Site != null && desc.Site.Name != null && desc.Site.Name.EndsWith(keySuffix) && expectedType.Equals(desc.GetType()))
				{
					return desc;
				}
			}
			foreach (AssetDescriptor desc in m_AssetDescriptorContainer.Components)
			{
				if (desc.Site != null && desc.Site.Name != null && desc.Site.Name.EndsWith(keySuffix) && expectedType.IsInstanceOfType(desc))
				{
					return desc;
				}
			}
			return null;
		}

		private AssetInfo FindAssetInfo(string acquisitionName)
		{
			// Configurations are searched in Dom order, and the first one holding an asset under
			// this name wins.
			AssetInfo info = null;
			foreach (ConfigurationInfo config in Dom.Configurations)
			{
				info = config.Assets[acquisitionName];
				if (info != null)
				{
					break;
				}
			}
			return info;
		}

		private string GetSessionName(DriverSessionConfiguration target)
		{
			// Matches by reference identity, so an equal but distinct configuration instance
			// yields null.
			foreach (ConfigurationInfo config in Dom.Configurations)
			{
				foreach (AssetInfo info in config.Assets)
				{
					foreach (DriverSessionInfo session in info.Sessions)
					{
						if (object.ReferenceEquals(session.DriverSessionConfiguration, target))
						{
							return session.AcquisitionName;
						}
					}
				}
			}
			return null;
		}

		private void InitializeAssetDescriptor(object requestor, string assetName, AssetDescriptor assetDescriptor, bool throwException)
		{
			// The throwException argument is not consulted. A null descriptor and any failure
			// inside Initialize both throw, the latter wrapped in
			// AssetResourceAcquisitionException.
			VerifyIsInitialized();
			if (assetDescriptor == null)
			{
				throw new NullReferenceException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.ArgumentUnexpectedlyNull, "assetDescriptor"));
			}
			try
			{
				assetDescriptor.Initialize(assetName);
			}
			catch (Exception e)
			{
				throw new AssetResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.AssetInitialization, e);
			}
		}

		/// <summary>
		/// Returns object so callers can write "return Handle...(...)": with throwException false
		/// it traces a warning and returns null as the caller's result, otherwise it traces an
		/// error and throws.
		/// </summary>
		private static object HandleMissingTechnologyAdapter(DriverSessionConfiguration sessionConfiguration, bool throwException)
		{
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, "Unable to locate an instrument driver technology adapter suitable for creating the driver type, " + sessionConfiguration.DriverType.AssemblyQualifiedName + ". An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, "Unable to locate an instrument driver technology adapter suitable for creating the driver type, " + sessionConfiguration.DriverType.AssemblyQualifiedName + ". An exception was thrown."));
			}
			throw new InstrumentDriverTechnologyAdapterException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.InstrumentDriverTechnologyAdapter, sessionConfiguration.DriverType.AssemblyQualifiedName, sessionConfiguration));
		}

		/// <summary>
		/// The inner exception, which may be null, becomes the thrown exception's cause so the
		/// original type-load failure stays visible.
		/// </summary>
		private static object HandleDriverTypeLoadError(DriverSessionConfiguration sessionConfiguration, Exception inner, bool throwException)
		{
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "A type load failed while trying to load the instrument driver type, " + sessionConfiguration.DriverType.AssemblyQualifiedName + ", specified in the session configuration. An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "A type load failed while trying to load the instrument driver type, " + sessionConfiguration.DriverType.AssemblyQualifiedName + ", specified in the session configuration."));
			}
			throw new SessionConfigurationSpecifiedDriverTypeException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.InstrumentDriverTypeLoad, sessionConfiguration.DriverType.AssemblyQualifiedName), inner);
		}

		/// <summary>
		/// A null session configuration gets its own message, because the other messages read its
		/// DriverType and VisaResourceName.
		/// </summary>
		private static object HandleInstrumentAcquisitionError(DriverSessionConfiguration sessionConfiguration, Exception inner, bool throwException)
		{
			if (sessionConfiguration == null)
			{
				if (!throwException)
				{
					if (TmTraceSwitch.StationSwitch.TraceWarning)
					{
						Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "Failed to instantiate instrument driver and the session configuration is null. An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
					}
					return null;
				}
				if (TmTraceSwitch.StationSwitch.TraceError)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "Failed to instantiate instrument driver and the session configuration is null."));
				}
				throw new InstrumentResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.InstrumentDriverInstantiationNullSessionConfiguration), inner);
			}
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "Failed to instantiate instrument driver type " + sessionConfiguration.DriverType.AssemblyQualifiedName + ", VISA resource name, " + sessionConfiguration.VisaResourceName + ". An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "Failed to instantiate instrument driver type " + sessionConfiguration.DriverType.AssemblyQualifiedName + ", VISA resource name, " + sessionConfiguration.VisaResourceName + "."));
			}
			Exception ex = new InstrumentResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.InstrumentDriverInstantiation, sessionConfiguration.DriverType.AssemblyQualifiedName, sessionConfiguration.VisaResourceName), inner);
			throw ex;
		}

		/// <summary>
		/// The message omits the type when expectedType is null and includes it otherwise.
		/// </summary>
		private static object HandleAssetNameNotFound(string nameKey, Type expectedType, Exception inner, bool throwException)
		{
			if (expectedType == null)
			{
				if (!throwException)
				{
					if (TmTraceSwitch.StationSwitch.TraceWarning)
					{
						Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "Failed to find an equipment configuration for the asset with logical name, " + nameKey + ". An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
					}
					return null;
				}
				if (TmTraceSwitch.StationSwitch.TraceError)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "Failed to find an equipment configuration for the asset with logical name, " + nameKey + "."));
				}
				throw new AssetResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.AssetNameNotFoundNullExpectedType, nameKey), inner);
			}
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "Failed to find an equipment configuration for the asset with logical name, " + nameKey + ", and type, " + expectedType + ". An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "Failed to find an equipment configuration for the asset with logical name, " + nameKey + ", and type, " + expectedType + "."));
			}
			throw new AssetResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.AssetNameNotFound, nameKey, expectedType), inner);
		}

		private static object HandleAssetInstantiationError(string nameKey, Type expectedType, Exception inner, bool throwException)
		{
			if (!throwException)
			{
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, inner, "Failed to instantiate asset descriptor with logical name, " + nameKey + ", and type, " + expectedType + ". An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
				}
				return null;
			}
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, inner, "Failed to instantiate asset descriptor with logical name, " + nameKey + ", and type, " + expectedType + "."));
			}
			throw new AssetResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.AssetInstantiationError, nameKey, expectedType), inner);
		}
		#endregion

        #region Policy Data classes
        /// <summary>
        /// A data structure to hold policies of the station
        /// </summary>
        public class PolicyData : TMDeveloper.ComponentModel.Utility.PolicyData
        {
            /// <summary>
            /// Policy values are read through the base class by property name. Each getter casts
            /// the result to string, so a stored non-string value makes the getter throw
            /// InvalidCastException.
            /// </summary>
            public PolicyData(object owner)
                : base(owner)
            {
            }


            #region Policy Keys
            ///<summary>
            ///The full name of the entity where the equipment operated.
            ///</summary>
            [System.ComponentModel.Description("The name of the entity performing tests, for example, \"ACME Test Lab, Inc.\".")]
            [TMDeveloper.ComponentModel.Utility.PolicyKey("Station.Entity")]
            [DefaultValue("")]
            public string Entity
            {
                get
                {
                    return (string)GetPolicy("Entity");
                }
            }

            ///<summary>
            ///The name of the process center where this particular equipment is operated.
            ///</summary>
            [System.ComponentModel.Description("The name of the process center where tests are run.")]
            [TMDeveloper.ComponentModel.Utility.PolicyKey("Station.ProcessCenter")]
            [DefaultValue("")]
            public string ProcessCenter
            {
                get
                {
                    return (string)GetPolicy("ProcessCenter");
                }
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// The asset information members look names up directly in the Dom, without the
        /// resource-name redirection used by ResolveClientResourceName.
        /// </summary>
        bool IAssetInformationService.Contains(string name)
        {
            if (this.FindAssetInfo(name) != null)
            {
                return true;
            }
            return false;
        }

        CalibrationStatus IAssetInformationService.GetCalibrationStatus(string name)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                return info.CalibrationStatus;
            }
            return null;
        }

        /// <summary>
        /// The setters return false when no asset has the name. They assign directly, without a Dom
        /// transaction or the service lock.
        /// </summary>
        bool IAssetInformationService.SetCalibrationStatus(string name, CalibrationStatus calibrationStatus)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                info.CalibrationStatus = calibrationStatus;
                return true;
            }
            return false;
        }

        ManufacturerInformation IAssetInformationService.GetManufacturerInformation(string name)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                return info.ManufacturerInformation;
            }
            return null;
        }

        bool IAssetInformationService.SetManufacturerInformation(string name, ManufacturerInformation manufacturerInformation)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                info.ManufacturerInformation = manufacturerInformation;
                return true;
            }
            return false;
        }

        EnvironmentalConditions IAssetInformationService.GetEnvironmentalConditions(string name)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                return info.EnvironmentalConditions;
            }
            return null;
        }

        bool IAssetInformationService.SetEnvironmentalConditions(string name, EnvironmentalConditions environmentalConditions)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                info.EnvironmentalConditions = environmentalConditions;
                return true;
            }
            return false;
        }

        EquipmentTrackingInformation IAssetInformationService.GetTrackingInformation(string name)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                return info.TrackingInformation;
            }
            return null;
        }

        bool IAssetInformationService.SetTrackingInformation(string name, EquipmentTrackingInformation trackingInformation)
        {
            AssetInfo info = FindAssetInfo(name);
            if (info != null)
            {
                info.TrackingInformation = trackingInformation;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same two-step resolution as ResolveAssetDescriptorName: first as an asset descriptor,
        /// then as a driver type if the name did not change. No existence check is made here.
        /// Without an IResourceNameService it throws ArgumentNullException.
        /// </summary>
        string IAssetInformationService.ResolveClientResourceName(object requestor, string acquisitionName)
        {
            IResourceNameService service = base.GetService(requestor, typeof(IResourceNameService)) as IResourceNameService;
            if (service != null)
            {
                string newName = service.Resolve(ResourceKind.AssetDescriptor, requestor, acquisitionName);
                if (newName.Equals(acquisitionName))
                {
                    newName = service.Resolve(ResourceKind.DriverType, requestor, acquisitionName);
                }
                return newName;				
            }
            else
            {
                throw new ArgumentNullException("IResourceNameService", "Unable to acquire service.");
            }
        }

        object IAssetDescriptorService.GetAssetDescriptor(object requestor, string nameKey, Type expectedType)
        {
            // Uses the service-wide EnableServiceExceptions setting as the error mode.
            return GetAssetDescriptorImpl(requestor, nameKey, expectedType, m_ThrowException);
        }

        object IAssetDescriptorService.GetAssetDescriptor(object requestor, string nameKey, Type expectedType, bool throwException)
        {
            return GetAssetDescriptorImpl(requestor, nameKey, expectedType, throwException);
        }

        /// <summary>
        /// A null descriptor passes. A descriptor not assignable to expectedType either throws
        /// AssetResourceAcquisitionException or is only traced, and the descriptor is still
        /// returned to the caller.
        /// </summary>
        private void CheckAssetDescriptorType(Type expectedType, object assetDescriptor, bool throwException)
        {
            if (assetDescriptor != null)
            {
                if (!expectedType.IsAssignableFrom(assetDescriptor.GetType()))
                {
                    Exception ex = new AssetResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.AssetTypeError, assetDescriptor.GetType(), expectedType));
                    string tempMessage = string.Empty;
                    if (throwException == false) { tempMessage = "Exception caught and ignored: " + ex.Message; }
                    if (throwException)
                    {
                        if (TmTraceSwitch.StationSwitch.TraceError)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex, tempMessage));
                        }
                        throw ex;
                    }
                    if (TmTraceSwitch.StationSwitch.TraceWarning)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex, tempMessage));
                    }
                }
            }
        }

		/// <param name="requestor">The object that is requesting an asset.</param>
		/// <param name="nameKey">The logical name or acquisition name of the asset descriptor to be acquired.</param>
		/// <param name="expectedType">The data type of the instance returned by the asset descriptor interface acquisition - if the acquisition of the asset fails.</param>
		/// <param name="throwException">Whether to throw an exception if asset descriptor acquisition fails.</param>
		private object GetAssetDescriptorImpl(object requestor, string nameKey , Type expectedType, bool throwException)
		{
			AssetDescriptor assetDescriptor=null;
			bool retry=true;
			// A descriptor supplied by the Pre handler is type-checked and returned at once, with
			// no Post event and no run tracking.
			this.OnAssetPreAcquisition(requestor, expectedType, ref nameKey, out assetDescriptor);

			if (assetDescriptor != null)
			{
				CheckAssetDescriptorType(expectedType, assetDescriptor, throwException);
				return assetDescriptor;
			}
			
			// The component service is fetched once before the retry loop but checked for null
			// only when a new descriptor has to be created.
			IComponentService compService=(IComponentService) GetService(requestor, typeof(IComponentService));
			try
			{
				// Each pass resolves the name, reuses a cached descriptor when expectedType is
				// given, or otherwise creates one of the type chosen from the asset's descriptor
				// holders. The Post handler can then replace the result or set retry, which
				// repeats the pass with the name it returns.
				while (retry==true)
				{
					string assetName=ResolveAssetDescriptorName(requestor, nameKey, expectedType, throwException);
					// An empty or null name comes back from ResolveAssetDescriptorName only when
					// throwException is false and no asset was found. The Post handler then sees
					// the original key and a null descriptor, so it can supply one or retry.
					if (string.Compare(assetName, string.Empty)>0)
					{
						if (expectedType!=null)
						{
							assetDescriptor=this.FindCachedAssetDescriptor(assetName, expectedType) as AssetDescriptor;
						}
						if (assetDescriptor==null)
						{
							Type assetDescriptorType=null;
							Type actualAssetDescriptorType=null;
							AssetInfo info=FindAssetInfo(assetName);
							if (info!=null)
							{
								// Picks the first holder type that resolves, is not abstract and
								// is assignable to expectedType. When expectedType is null, any
								// concrete type qualifies. Holder types that do not resolve are
								// skipped.
								foreach (AssetDescriptorHolder assetTypeAssetInfo in info.AssetDescriptorHolders)
								{
									assetDescriptorType=assetTypeAssetInfo.AssetDescriptorType.ResolveToType(false, false);
									if (assetDescriptorType!=null && !assetDescriptorType.IsAbstract)
									{
										if (expectedType==null || (expectedType!=null && expectedType.IsAssignableFrom(assetDescriptorType)))
										{
											actualAssetDescriptorType=assetDescriptorType;
											break;
										}
									}
								}
							}
							else
							{
								if (expectedType==null)
								{
									Exception ex=new ArgumentNullException("expectedType");
									if (throwException==true)
									{
										if (TmTraceSwitch.StationSwitch.TraceError)
										{
											Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
										}
										throw ex;
									}
									if (TmTraceSwitch.StationSwitch.TraceWarning)
									{
										Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex));
									}
									return null;
								}
							}
							// At least one holder type resolved, but none fit. Example:
							// expectedType IDmm and a holder that resolves only to Scope give
							// AssetTypeIncorrect. assetDescriptorType is the last type examined,
							// which is what the message reports.
							if (assetDescriptorType!=null && actualAssetDescriptorType==null)
							{
								Exception ex=new AssetException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.AssetTypeIncorrect, assetDescriptorType, expectedType));
								if (throwException==true)
								{
									if (TmTraceSwitch.StationSwitch.TraceError)
									{
										Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
									}
									throw ex;
								}
								if (TmTraceSwitch.StationSwitch.TraceWarning)
								{
									Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex));
								}
								return null;
							}
							else if (assetDescriptorType==null && expectedType==null)
							{
								Exception ex=new ArgumentNullException("expectedType");
								if (throwException==true)
								{
									if (TmTraceSwitch.StationSwitch.TraceError)
									{
										Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
									}
									throw ex;
								}
								if (TmTraceSwitch.StationSwitch.TraceWarning)
								{
									Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex));
								}
								return null;
							}
							// With no usable holder, expectedType itself is instantiated, so it
							// must then be a creatable type.
							if (assetDescriptorType!=null)
							{
								actualAssetDescriptorType=assetDescriptorType;
							}
							else
							{
								actualAssetDescriptorType=expectedType;
							}
							if (compService==null)
							{
								throw new InvalidOperationException("Failed to acquire the ComponentService.");
							}
							// The site name is built from expectedType when it is given and from
							// the created type otherwise. Example: expectedType Ns.IDmm and asset
							// Dmm1 give "Ns.IDmm&&Dmm1", which FindCachedAssetDescriptor matches
							// by suffix on later requests.
							string holderKey=string.Format("{0}{1}{2}", (expectedType ?? actualAssetDescriptorType).FullName, AssetKeySeparator, assetName);
							//---Workaround-- need to wrap CreateInstance with try-catch to get custom exception support (and
							//               keep the same as used elsewhere in this file.
							try
							{
								assetDescriptor = (AssetDescriptor) compService.CreateComponent(null,
									actualAssetDescriptorType,
									m_AssetDescriptorContainer,
									holderKey);
							}
							catch (Exception ex)
							{
								HandleAssetDescriptorAcquisitionException(throwException, assetName, actualAssetDescriptorType, ex);
							}

							string locatorRoot = TMDeveloper.ComponentModel.Utility.LocatorManipulator.LocatorRoot;
							string locatorSeparatorString =  TMDeveloper.ComponentModel.Utility.LocatorManipulator.LocatorSeparator.ToString();
							// The locator has the form
							// "<root><sep>Station<sep>AssetDescriptor<sep><holderKey>", which
							// places the descriptor under the station's asset descriptor branch.
							assetDescriptor.Locator = string.Format("{0}{1}{2}{1}{3}{1}{4}", locatorRoot, locatorSeparatorString, "Station", "AssetDescriptor", holderKey);
							this.InitializeAssetDescriptor(requestor, assetName, assetDescriptor, throwException);
						}

						// A reused cached descriptor is checked against expectedType here as well.
						// A newly created one is checked here too.
						if (expectedType!=null)
						{
							this.CheckAssetDescriptorType(expectedType, assetDescriptor, throwException);
						}
					}
					else
					{
						assetName=nameKey;
					}

					// The name the handler returns becomes nameKey, so a retry resolves the
					// redirected name.
					this.OnAssetPostAcquisition(requestor, expectedType, ref assetName, ref assetDescriptor, out retry);
					nameKey = assetName;
				} //end while
			}
			catch (Exception e)
			{
				// Any failure in the loop is wrapped in AssetResourceAcquisitionException. It is
				// thrown when throwException is true and only traced otherwise.
				HandleAssetDescriptorAcquisitionException(throwException, nameKey, expectedType, e);
			}
			// A loop that ends without a descriptor is reported the same way: thrown, or traced
			// with null returned.
			if (assetDescriptor==null)
			{
				HandleAssetDescriptorAcquisitionException(throwException, nameKey, expectedType, null);
			}
			// The delivered descriptor is registered with the run-information service when one is
			// available.
			IRunInfoService runService = base.GetService(requestor, typeof(IRunInfoService)) as IRunInfoService;
			if (runService != null)
			{
				runService.TrackEquipment(requestor, assetDescriptor);
			}
			return assetDescriptor;
		}

        private static void HandleAssetDescriptorAcquisitionException(bool throwException, string assetName, Type assetDescriptorType, Exception inner)
        {
            // This message is formatted with the current culture, unlike the other resource
            // messages here, which pass the resources' Culture.
            Exception ex = new AssetResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.AssetInstantiationError, assetName, assetDescriptorType), inner);
            string tempMessage = string.Empty;
            if (throwException == false) { tempMessage = "Exception caught and ignored: " + ex.Message + ". The function will return a null pointer and not throw an exception"; }
            if (throwException)
            {
                if (TmTraceSwitch.StationSwitch.TraceError)
                {
                    Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex, tempMessage));
                }
                throw ex;
            }
            if (TmTraceSwitch.StationSwitch.TraceWarning)
            {
                Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex, tempMessage));
            }
        }

        object IConnectionService.GetConnection(object requestor, string connectionName, Type connectionType, bool throwException)
        {
            object connection = null;
            // A connection supplied by the Pre handler is returned at once, without the provider,
            // the Post event or run tracking.
            this.OnConnectionPreAcquisition(requestor, connectionType, ref connectionName, out connection);

            if (connection != null)
            {
                return connection;
            }

            bool retry = true;
            IResourceNameService redirector = GetService(requestor, typeof(IResourceNameService)) as IResourceNameService;

            string tempName = connectionName;
            try
            {
                while (retry == true)
                {
                    if (redirector != null)
                    {
                        // Each pass redirects from the original connectionName, so a name the Post
                        // handler changed is kept only when no redirector is present.
                        tempName = redirector.Resolve(ResourceKind.ConnectionProvider, requestor, connectionName);
                    }

                    if (!tempName.Equals(connectionName))
                    {
                        Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceInfo2, new TmTraceEntry(null, TmTraceSwitch.StationSwitch, 
                            TmTraceLevel.Verbose, "Connection service - for the connection name, {0}, "
                            + "using the redirected name, {1} to get the connection object.", connectionName, tempName));
                    }

                    // The provider receives the caller's throwException, so it may throw or return
                    // null on its own failures.
                    if (m_connectionProvider != null)
                    {
                        connection = m_connectionProvider.GetConnection(requestor, tempName, connectionType, throwException);
                    }
                    else
                    {
                        if (throwException)
                        {
                            throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
                        }
                        else
                        {
                            Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceWarning, new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, 
                                "The connection provider is not set on the station manager. "
                                + "The function will return a null pointer and not throw an exception"));
                            return null;
                        }
                    }

                    this.OnConnectionPostAcquisition(requestor, connectionType, ref tempName, ref connection, out retry);

                    // No connection and no retry request from the Post handler is a failure: it
                    // throws ConnectionResourceAcquisitionException or returns null. A retry
                    // request repeats the pass even when a connection was obtained.
                    if (retry == false && connection == null)
                    {
                        if (throwException)
                        {
                            throw new ConnectionResourceAcquisitionException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionObjectNotFound, connectionName));
                        }
                        else
                        {
                            Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceWarning, new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, "The connection object related to connection identifier "
                                + connectionName + "could not be found. The function will return a null pointer and not throw an exception"));
                            return null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (throwException)
                {
                    throw;
                }
                else
                {
                    Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceWarning, new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, "The connection object for the conneciton identifier "
                        + connectionName + "could not be found. An exception was thrown. The function will return a null pointer and not propogate the thrown exception"));
                    return null;
                }
            }


            IRunInfoService runService = GetService(requestor, typeof(IRunInfoService)) as IRunInfoService;
            if (runService != null)
            {
                runService.TrackConnection(requestor, connection);
            }
            return connection;
        }

        object IConnectionService.GetConnection(object requestor, string connectionName, Type connectionType)
        {
            // This overload always throws on failure, regardless of EnableServiceExceptions.
            return ((IConnectionService)this).GetConnection(requestor, connectionName, connectionType, true);
        }

        void IConnectionService.ConnectionFailed(object requestor, string failMessage, bool disableIgnore)
        {
            // This overload forwards straight to the provider and raises neither the Pre nor the
            // Post connection-failed event.
            if (m_connectionProvider != null)
            {
				m_connectionProvider.ConnectionFailed(requestor, failMessage, disableIgnore);
            }
            else
            {
                throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
            }
        }

        void IConnectionService.ConnectionFailed(object requestor)
        {
            string tempFailMessage = string.Empty;
            bool tempDisableIgnore = false;
            // The Pre handler may change the message and disable-ignore flag, but those values
            // reach only the Post handler. The provider's single-argument ConnectionFailed is
            // called on each pass until the Post handler stops requesting a retry.
            this.OnPreConnectionFailed(requestor, ref tempFailMessage, ref tempDisableIgnore);

            bool retry = true;
            while (retry == true)
            {
                if (m_connectionProvider != null)
                {
					m_connectionProvider.ConnectionFailed(requestor);
				}
                else
                {
                    throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
                }

                this.OnPostConnectionFailed(requestor, tempFailMessage, tempDisableIgnore, out retry);
            }
        }

		void IConnectionService.Initialize(object requestor, string initialStateName)
		{
			// Forwards directly to the provider, with no Pre or Post events, and throws when no
			// provider is set.
			if (m_connectionProvider != null)
			{
				m_connectionProvider.Initialize(requestor, initialStateName);
			}
			else
			{
				throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
			}
		}

        void IConnectionService.ChangeToState(object requestor, string stateName)
        {
            object connection = null;
            // Reuses the connection acquisition events with a null type. The Pre handler can
            // rename the state, but a connection it supplies does not skip the provider call. The
            // provider is asked to change state again while the Post handler sets Retry.
            this.OnConnectionPreAcquisition(requestor, null, ref stateName, out connection);

            bool retry = true;
            while (retry == true)
            {
                if (m_connectionProvider != null)
                {
                    m_connectionProvider.ChangeToState(requestor, stateName);
                }
                else
                {
                    throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
                }

                this.OnConnectionPostAcquisition(requestor, null, ref stateName, ref connection, out retry);
            }
        }

        /// <summary>
        /// Subscriptions go straight to the provider. With no provider set, adding or removing a
        /// handler throws NullReferenceException.
        /// </summary>
        event ConnectionStatusChangeEventHandler IConnectionService.StatusChanged
        {
            add
            {
                m_connectionProvider.StatusChanged += value;
            }
            remove
            {
                m_connectionProvider.StatusChanged -= value;
            }
        }

		void IConnectionService.Prompt(object requestor, string promptName)
		{
			object connection=null;
			// Same event protocol as ChangeToState: the prompt name may be rewritten, and the
			// provider is prompted again while the Post handler requests a retry.
			OnConnectionPreAcquisition(requestor, null, ref promptName, out connection);
			bool retry=true;
			while (retry == true) 
			{
				if (m_connectionProvider != null)
				{
					m_connectionProvider.Prompt(requestor, promptName);
				}
				else
				{
					throw new ConnectionResourceAcquisitionException(TMDeveloper.ComponentModel.Services.Properties.Resources.ConnectionProviderNotSet);
				}
				this.OnConnectionPostAcquisition(requestor, null, ref promptName, ref connection, out retry);
			}
		}

		DriverSessionConfiguration IDriverSessionService.GetSessionConfiguration(object requestor, string sessionName)
        {
            AssetInfo tempAssetInfo = null;
            string tempSessionName = string.Empty;
            // Uses EnableServiceExceptions as the error mode. The resolved asset and redirected
            // name are discarded.
            return this.GetSessionConfigurationImpl(requestor, sessionName, out tempAssetInfo, out tempSessionName, m_ThrowException);
        }

        object IDriverSessionService.GetDriver(object requestor, DriverSessionConfiguration sessionConfiguration, Type expectedType)
        {
            // Passes no asset info and an empty acquisition name. GetDriverImpl looks the asset up
            // from the configuration only when a technology adapter is found. Failures always
            // throw.
            return this.GetDriverImpl(requestor, null, sessionConfiguration, string.Empty, expectedType, true );
        }

		/// <param name="requestor">The object that is requesting a driver, or null (Nothing) to specify that no requestor information is available.</param>
        /// <param name="sessionConfiguration">The session configuration associated with the driver to be obtained.</param>
		/// <param name="expectedType">The data type of the instance returned by the driver interface acquisition.</param>
		/// <param name="throwException">Whether to throw an exception if driver acquisition fails.</param>
		object IDriverSessionService.GetDriver(object requestor, DriverSessionConfiguration sessionConfiguration, Type expectedType, bool throwException)
		{
			return this.GetDriverImpl(requestor, null, sessionConfiguration, string.Empty, expectedType, throwException);
		}
		
        /// <summary>
        /// Obtains access to an instrument driver for the specified session name.
        /// </summary>
        /// <param name="requestor">The object that is requesting a driver, or null (Nothing) to specify that no requestor information is available.</param>
        /// <param name="sessionName">The driver session name.</param>
        /// <param name="expectedType">The data type of the instance returned by the driver interface acquisition.</param>
        /// <returns>A reference to an instance of an instrument driver of the type specified in <see paramref="expectedType"/>.</returns>
        object IDriverSessionService.GetDriver(object requestor, string sessionName, Type expectedType)
        {
            // Delegates with throwException true, ignoring EnableServiceExceptions.
            return ((IDriverSessionService)this).GetDriver(requestor, sessionName, expectedType, true);
        }

        /// <param name="requestor">The object that is requesting a driver, or null (Nothing) to specify that no requestor information is available.</param>
        /// <param name="sessionName">The driver session name.</param>
		/// <param name="expectedType">The data type of the instance returned by the driver interface acquisition.</param>
		/// <param name="throwException">Whether to throw an exception if driver acquisition fails.</param>
		object IDriverSessionService.GetDriver(object requestor, string sessionName, Type expectedType, bool throwException)
		{
			AssetInfo tempAssetInfo = null;
			string tempSessionName = string.Empty;
			DriverSessionConfiguration sessionConfiguration=null;
			// The configuration is resolved first, together with its asset and redirected name.
			// Both are passed on, so GetDriverImpl need not search for the asset again.
			sessionConfiguration = this.GetSessionConfigurationImpl(requestor, sessionName, out tempAssetInfo, out tempSessionName, throwException);
			// Reached only when throwException is false, because the lookup throws its own
			// exception otherwise. The null is reported once more and then returned.
			if (sessionConfiguration==null)
			{
				string tempMessage=string.Empty;
				tempMessage=string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.SessionConfigurationIsNull, sessionName);
				Exception ex=new ArgumentNullException(tempMessage);
				if (throwException) 
				{
					if (TmTraceSwitch.StationSwitch.TraceError)
					{
						Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
					}
					throw ex;
				}
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex));
				}
				return null;
			}
			
			return GetDriverImpl(requestor, tempAssetInfo, sessionConfiguration, tempSessionName, expectedType, throwException);
		}

		/// <summary>
		/// A null driver passes. An unassignable driver either throws InstrumentDriverTypeException
		/// or is traced as ignored, and the driver is still returned.
		/// </summary>
		private void CheckDriverType(Type expectedType, object driver, bool throwException)
		{
			if (driver!=null)
			{
				if (!expectedType.IsAssignableFrom(driver.GetType()))
				{
					Exception ex=new InstrumentDriverTypeException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.InstrumentDriverType, driver.GetType().AssemblyQualifiedName));
					if (throwException)
					{
						if (TmTraceSwitch.StationSwitch.TraceError)
						{
							Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
						}
						throw ex;
					}
					if (TmTraceSwitch.StationSwitch.TraceWarning)
					{
						Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex, "Exception ignored."));
					}
				}
			}
		}

        /// <summary>
        /// Obtains driver for the specified driver session configuration.
        /// </summary>
        /// <param name="requestor">The object that is requesting a driver, or null (Nothing) to specify that no requestor information is available.</param>
        /// <param name="assetInfo">The asset info for the equipment being asked for.</param>
        /// <param name="sessionConfiguration">The driver session configuration.</param>
        ///  <param name="acquisitionName">The requested acquisition name.</param>
        ///	<param name="expectedType">The data type of the instance returned by the driver interface acquisition.</param>
		///	<param name="throwException">Whether to throw an exception if driver interface acquisition fails.</param>
		private object GetDriverImpl(object requestor, AssetInfo assetInfo, DriverSessionConfiguration sessionConfiguration, string acquisitionName, Type expectedType, bool throwException)
		{
			// A null expectedType throws ArgumentNullException even when throwException is false.
			if (expectedType==null) 
			{
				string tempMessage=string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.ArgumentUnexpectedlyNull, "expectedType");
				throw new ArgumentNullException(tempMessage);
			}
			if (sessionConfiguration==null)
			{
				string tempMessage=string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.Culture, TMDeveloper.ComponentModel.Services.Properties.Resources.SessionConfigurationIsNull, acquisitionName);
				Exception ex=new ArgumentNullException(tempMessage);
				if (throwException) 
				{
					if (TmTraceSwitch.StationSwitch.TraceError)
					{
						Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex));
					}
					throw ex;
				}
				if (TmTraceSwitch.StationSwitch.TraceWarning)
				{
					Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex));
				}
				return null;
			}

            object driver = null;
            // A driver supplied by the Pre handler is type-checked and returned at once, bypassing
            // the cache and the Post event.
            this.OnDriverPreAcquisition(requestor, acquisitionName, expectedType, sessionConfiguration, out driver);

            if (driver != null)
            {
                this.CheckDriverType(expectedType, driver, throwException);
                return driver;
            }
            bool retry = true;

            // On a cache hit, the Post handler decides. Without a retry the cached driver is
            // returned. With a retry a new driver is created, and the cached entry is kept because
            // the add below skips keys already present.
            driver = DriverCache[sessionConfiguration];
            if (driver != null)
            {
                this.OnDriverPostAcquisition(requestor, acquisitionName, expectedType, sessionConfiguration, ref driver, out retry);
                if (retry == false)
                {
                    this.CheckDriverType(expectedType, driver, throwException);
                    return driver;
                }
            }

            bool throwFinalError = false;
            Type driverType = null;
            while (retry == true)
            {
                // A configuration without a driver type name falls back to expectedType. Otherwise
                // the name is loaded with Type.GetType, then through the type information's own
                // resolver. As a last resort expectedType is used when its assembly-qualified name
                // equals the configured one.
                if (sessionConfiguration.DriverType == null || string.Compare(sessionConfiguration.DriverType.AssemblyQualifiedName, string.Empty) <= 0)
                {
                    driverType = expectedType;
                }
                else
                {
                    try
                    {
                        driverType = Type.GetType(sessionConfiguration.DriverType.AssemblyQualifiedName, true);
                        if (driverType == null)
                        {
                            return EquipmentManager.HandleDriverTypeLoadError(sessionConfiguration, null, throwException);
                        }
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            driverType = sessionConfiguration.DriverType.ResolveToType(true, true);
                            if (driverType == null)
                            {
                                return EquipmentManager.HandleDriverTypeLoadError(sessionConfiguration, e, throwException);
                            }
                        }
                        catch (Exception e1)
                        {
                            if (driverType == null
                                && expectedType.AssemblyQualifiedName.Equals(sessionConfiguration.DriverType.AssemblyQualifiedName)
                                )
                            {
                                driverType = expectedType;
                            }
                            else
                            {
                                return HandleDriverTypeLoadError(sessionConfiguration, e1, throwException);
                            }
                        }
                    }
                }
                // Adapters are tried in collection order, and only the first one that supports the
                // type creates the driver, because every path out of this branch ends the loop or
                // returns.
                foreach (DriverTechnologyAdapter technology in DriverTechnologyAdapters)
                {
                    if (technology.IsDriverTypeSupported(driverType))
                    {
                        // The asset info is found through the session that owns this exact
                        // configuration instance. A configuration not in the Dom leaves it null.
                        if (assetInfo == null)
                        {
                            string sessionName = this.GetSessionName(sessionConfiguration);
                            if (sessionName != null)
                            {
                                assetInfo = FindAssetInfo(sessionName);
                            }
                        }
						Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceInfo, 
							string.Format("GetDriverImpl: acquisition name={0}, driver type={1}, expected type={2}, assetInfo.AcquisitionName={3}",new object[]{acquisitionName, driverType, expectedType, assetInfo==null ? "assetInfo is <null>" : assetInfo.AcquisitionName}));
                        driver = technology.CreateDriver(sessionConfiguration, driverType, assetInfo, throwException);
						Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceInfo, 
							string.Format("GetDriverImpl: driver is {0}", driver==null ? "<null>" : driver.GetType().ToString()));
                        // Set once a supporting adapter has been found. This skips the
                        // missing-adapter error after the loop.
                        throwFinalError = true;
                        if (driver != null)
                        {
                            // Only the first driver created for a configuration is cached. Later
                            // drivers for the same key are returned without being cached.
                            if (technology.CanCacheDriver(sessionConfiguration))
                            {
                                if (!DriverCache.Contains(sessionConfiguration))
                                    DriverCache.Add(sessionConfiguration, driver);
                            }

                            // No retry, or a handler that cleared the driver, ends the loop and
                            // returns the current value after the type check. On a retry the new
                            // driver is disposed, which also removes it from the cache if it was
                            // added, and the while loop creates another one.
                            this.OnDriverPostAcquisition(requestor, acquisitionName, expectedType, sessionConfiguration, ref driver, out retry);
                            if (retry == false || driver == null)
                            {
                                break;
                            }
                            DisposeDriver(driver);
                            break;
                        }
                        else
                        {
                            return EquipmentManager.HandleInstrumentAcquisitionError(sessionConfiguration, null, throwException);
                        }
                    }
                }
                if (!throwFinalError)
                {
                    return EquipmentManager.HandleMissingTechnologyAdapter(sessionConfiguration, throwException);
                }
            }

            this.CheckDriverType(expectedType, driver, throwException);
            return driver;
        }

        private DriverSessionConfiguration GetSessionConfigurationImpl(object requestor, string sessionName, out AssetInfo assetInfo, out string redirectedSessionName, bool throwException)
        {
            DriverSessionConfiguration driverSessionConfiguration = null;
			// Both out values are set before anything can throw, so the catch block's return of
			// null leaves them defined.
			assetInfo = null;
			redirectedSessionName=sessionName;
            this.OnSessionConfigurationPreAcquisition(requestor, ref sessionName, out driverSessionConfiguration);
            try
            {
                // A preAcquisition handler provided a preexisting
                // session configuration.
                if (driverSessionConfiguration != null)
                {
					assetInfo = this.FindAssetInfo(sessionName);
                    redirectedSessionName = sessionName;
                    return driverSessionConfiguration;
                }

                bool retry = true;
                IResourceNameService redirector = base.GetService(requestor, typeof(IResourceNameService)) as IResourceNameService;

                while (retry)
                {
                    redirectedSessionName = sessionName;
					if (redirector != null)
					{
						// Session names are redirected as driver-type resources. The same resolved
						// name is then used to find the asset and to index that asset's sessions.
						redirectedSessionName = redirector.Resolve(ResourceKind.DriverType, requestor, sessionName);
					}
					System.Diagnostics.Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceInfo, string.Format("GetSessionConfigurationImpl: sessionName={0}, actualName (from resource name service)={1}", sessionName, redirectedSessionName));
					assetInfo = FindAssetInfo(redirectedSessionName);
					driverSessionConfiguration=null;
					if ((assetInfo != null) && (assetInfo.Sessions != null) && (assetInfo.Sessions[redirectedSessionName] != null))
					{
						driverSessionConfiguration = assetInfo.Sessions[redirectedSessionName].DriverSessionConfiguration;
					}
					string prevAcquisitionName=redirectedSessionName;

                    this.OnSessionConfigurationPostAcquisition(requestor, ref redirectedSessionName, ref driverSessionConfiguration, out retry);

					// When the Post handler renames the session, the asset is looked up again so
					// the asset returned matches the final name.
					if (!redirectedSessionName.Equals(prevAcquisitionName))
					{
						assetInfo = FindAssetInfo(redirectedSessionName);
					}
                    sessionName = redirectedSessionName;
                }

                // The failure message names each adapter and, for file adapters, the decoded file
                // location. Example: "Adapter named, 'A'; Adapter named, 'B', file location,
                // <dir>". With no adapters the text says so.
                if (driverSessionConfiguration == null)
                {
                    string adapterNames = null;
                    foreach (EquipmentConfigurationAdapter adapter in EquipmentConfigurationAdapters)
                    {
                        adapterNames = adapterNames == null ? string.Format("Adapter named, '{0}'", adapter.AdapterName) : string.Format("{0}; Adapter named, '{1}'", adapterNames, adapter.AdapterName);
                        if (adapter is EquipmentConfigurationFileAdapter)
                        {
                            adapterNames = string.Format("{0}, file location, {1}", adapterNames, TMDeveloper.ComponentModel.Services.Utility.CommonDirectories.DecodeDirectoryName(((EquipmentConfigurationFileAdapter)adapter).EquipmentConfigurationFile));
                        }
                    }
                    if (adapterNames == null)
                    {
                        adapterNames = "There are no EquipmentConfigurationAdapters";
                    }
                    string tempMessage = string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.MissingSessionConfiguration, sessionName, adapterNames);
                    if (!throwException)
                    {
                        if (TmTraceSwitch.StationSwitch.TraceWarning)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, tempMessage + "The 'throwException' argument was false, so an exception will not be thrown. Instead, the function will return a null pointer."));
                        }
                        return null;
                    }
                    if (TmTraceSwitch.StationSwitch.TraceError)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, tempMessage));
                    }
                    throw new SessionConfigurationNotFoundException(string.Format(TMDeveloper.ComponentModel.Services.Properties.Resources.MissingSessionConfiguration, sessionName, adapterNames));
                }


                IRunInfoService runService = base.GetService(requestor, typeof(IRunInfoService)) as IRunInfoService;
                if (runService != null)
                {
                    // The session name, not the configuration, is registered with the
                    // run-information service.
                    runService.TrackEquipment(requestor, sessionName);
                }
                return driverSessionConfiguration;
            }
            catch (Exception e)
            {
                if (throwException)
                {
                    if (TmTraceSwitch.StationSwitch.TraceError)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, e));
                    }
                    throw;
                }
                if (TmTraceSwitch.StationSwitch.TraceWarning)
                {
                    Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e));
                }
                return null;
            }
        }

        bool IDriverAnalysisService.IsDriverTypeSupported(object requestor, Type driverType)
        {
            // True when any technology adapter supports the type. The collection getter throws
            // after Dispose.
            foreach(DriverTechnologyAdapter technology in DriverTechnologyAdapters)
            {
                if (technology.IsDriverTypeSupported(driverType))
                    return true;
            }

            return false;
        }

        object IDriverAnalysisService.SerializeConfiguration(object requestor, TMDeveloper.ComponentModel.Utility.ResourceDescriptor resource, Type driverType)
        {
            // Only the first adapter supporting the type is used. The session for this acquisition
            // name and driver type is reused if it exists in m_driverSessions. Otherwise it is
            // created with empty technology data and address and no asset, stored, and returned.
            // An unsupported type throws InstrumentDriverTechnologyAdapterException.
            foreach (DriverTechnologyAdapter technology in DriverTechnologyAdapters)
            {
				if (technology.IsDriverTypeSupported(driverType))
				{
                    var sessionInfo = m_driverSessions.FirstOrDefault(sessionInfoType => (sessionInfoType.Key.AcquisitionName == resource.AcquisitionName) && sessionInfoType.Value.Equals(driverType)).Key;
                    if (sessionInfo == null)
                    {
                        sessionInfo = new DriverSessionInfo();
                        sessionInfo.Initialize(null, resource.AcquisitionName);
                        sessionInfo.DriverSessionConfiguration = technology.CreateSessionConfiguration(String.Empty, new TypeInformation(driverType), string.Empty, null);
                        m_driverSessions.Add(sessionInfo, driverType);
                    }
					return sessionInfo;
				}
            }
            throw new InstrumentDriverTechnologyAdapterException();
        }

        IEnumerable<TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor> IDriverAnalysisService.GetConfigurableProperties(object requestor, TMDeveloper.ComponentModel.Utility.ResourceDescriptor resource, Type driverType)
        {
			// Shares the same get-or-create session as SerializeConfiguration, so property values
			// set through SetValue show up in the serialized session.
			foreach (DriverTechnologyAdapter technology in DriverTechnologyAdapters)
			{
				if (technology.IsDriverTypeSupported(driverType))
				{
					List<TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor> configurablePropertyDescriptorList = new List<TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor>();
                    var sessionInfo = m_driverSessions.FirstOrDefault(sessionInfoType => (sessionInfoType.Key.AcquisitionName == resource.AcquisitionName) && sessionInfoType.Value.Equals(driverType)).Key;
                    if (sessionInfo == null)
                    {
                        sessionInfo = new DriverSessionInfo();
                        sessionInfo.Initialize(null, resource.AcquisitionName);
                        sessionInfo.DriverSessionConfiguration = technology.CreateSessionConfiguration(String.Empty, new TypeInformation(driverType), string.Empty, null);
                        m_driverSessions.Add(sessionInfo, driverType);
                    }
                    DriverSessionInfo info = sessionInfo;

					// Only properties carrying UserDefinedAttribute(true) are exposed. Each one is
					// wrapped with the resource, requestor, session and driver type so later
					// GetValue and SetValue calls can find the same session.
					foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(info, new Attribute[] { new UserDefinedAttribute(true) }))
					{
						configurablePropertyDescriptorList.Add(TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor.CreateResourcePropertyDescriptor(resource, propertyDescriptor, info, requestor, info, propertyDescriptor.ComponentType.AssemblyQualifiedName, driverType));
					}
					return configurablePropertyDescriptorList.AsEnumerable();
				}
			}
			throw new InstrumentDriverTechnologyAdapterException();
        }

        void IDriverAnalysisService.ClearProperties(object requestor, TMDeveloper.ComponentModel.Utility.ResourceDescriptor resource, Type driverType)
        {
            // Removing the session makes the next SerializeConfiguration or
            // GetConfigurableProperties call build a fresh one with default values.
            var sessionInfo = m_driverSessions.FirstOrDefault(sessionInfoType => (sessionInfoType.Key.AcquisitionName == resource.AcquisitionName) && sessionInfoType.Value.Equals(driverType)).Key;
            if (sessionInfo != null)
            {
                m_driverSessions.Remove(sessionInfo);
            }
        }

        object IDriverAnalysisService.GetValue(object requestor, TMDeveloper.ComponentModel.Utility.ResourceDescriptor resource, Type driverType, TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor property)
        {
            // Throws InstrumentDriverTechnologyAdapterException when no session has been created
            // yet for this name and type.
            var sessionInfo = m_driverSessions.FirstOrDefault(sessionInfoType => (sessionInfoType.Key.AcquisitionName == resource.AcquisitionName) && sessionInfoType.Value.Equals(driverType)).Key;
            if (sessionInfo != null)
            {
                return property.GetValue(sessionInfo);
            }
            throw new InstrumentDriverTechnologyAdapterException();
        }

        void IDriverAnalysisService.SetValue(object component, TMDeveloper.ComponentModel.Utility.ResourceDescriptor resource, Type driverType, TMDeveloper.ComponentModel.Utility.ConfigurablePropertyDescriptor propertyDescriptor, object value)
        {
            // A missing session is ignored silently, unlike GetValue. A value whose type differs
            // from the property type is converted first. Example: the string "5" for an int
            // property goes through the property's converter. A null value is passed through
            // unconverted.
            var sessionInfo = m_driverSessions.FirstOrDefault(sessionInfoType => (sessionInfoType.Key.AcquisitionName == resource.AcquisitionName) && sessionInfoType.Value.Equals(driverType)).Key;
            if (sessionInfo != null)
            {
                if (propertyDescriptor.Converter != null && value!=null && !value.GetType().Equals(propertyDescriptor.PropertyType))
                {
                    value = propertyDescriptor.Converter.ConvertFrom(value);
                }

                propertyDescriptor.SetValue(sessionInfo, value, driverType);
            }
        }
	}
}
