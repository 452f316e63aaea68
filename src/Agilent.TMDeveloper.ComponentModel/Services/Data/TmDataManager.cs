using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Threading;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// The TM data manager: keeps a catalog of the data component instances (driving data and
    /// other resources) its adapters store, and creates, edits, validates, stores and removes
    /// those instances through them.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The manager starts with a <see cref="TmDataFileSystemAdapter"/> named "Default".
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class TmDataManager : LibraryManager, ITmDataService, IDrivingDataService
    {
        #region Nested Classes

        /// <summary>
        /// Names a data instance to validate: its adapter, its key in the adapter and the type it
        /// must load as.
        /// </summary>
        public class AdapterKeyPair
        {
            private readonly string m_adapter;
            private readonly string m_adapterSpecificKey;
            private readonly Type m_type;

            /// <summary>
            /// Creates the name of a data instance to validate.
            /// </summary>
            /// <param name="adapter">The name of the adapter holding the instance.</param>
            /// <param name="adapterSpecificKey">The key of the instance in the adapter.</param>
            /// <param name="type">The type the instance must load as; null if it is not known.</param>
            public AdapterKeyPair(string adapter, string adapterSpecificKey, Type type)
            {
                m_adapter = adapter;
                m_adapterSpecificKey = adapterSpecificKey;
                m_type = type;
            }

            /// <summary>
            /// Gets the name of the adapter holding the instance.
            /// </summary>
            public string Adapter
            {
                get { return m_adapter; }
            }

            /// <summary>
            /// Gets the key of the instance in the adapter.
            /// </summary>
            public string AdapterSpecificKey
            {
                get { return m_adapterSpecificKey; }
            }

            /// <summary>
            /// Gets the type the instance must load as.
            /// </summary>
            public Type Type
            {
                get { return m_type; }
            }
        }

        /// <summary>
        /// Names a data instance just created, and the editor to open it with.
        /// </summary>
        public class DataInfo
        {
            private readonly string m_adapter;
            private readonly string m_adapterSpecificKey;
            private readonly string m_launchEditor;

            /// <summary>
            /// Creates the name of a data instance just created.
            /// </summary>
            /// <param name="adapter">The name of the adapter holding the instance.</param>
            /// <param name="adapterSpecificKey">The key of the instance in the adapter.</param>
            /// <param name="launchEditor">The name of the editor to open the instance with.</param>
            public DataInfo(string adapter, string adapterSpecificKey, string launchEditor)
            {
                m_adapter = adapter;
                m_adapterSpecificKey = adapterSpecificKey;
                m_launchEditor = launchEditor;
            }

            /// <summary>
            /// Gets the name of the adapter holding the instance.
            /// </summary>
            public string Adapter
            {
                get { return m_adapter; }
            }

            /// <summary>
            /// Gets the key of the instance in the adapter.
            /// </summary>
            public string AdapterSpecificKey
            {
                get { return m_adapterSpecificKey; }
            }

            /// <summary>
            /// Gets the name of the editor to open the instance with.
            /// </summary>
            public string LaunchEditor
            {
                get { return m_launchEditor; }
            }
        }

        #endregion

        #region Fields

        private DataAdapterCollection<TmDataAdapter> m_adapters;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public TmDataManager(IServiceContainer serviceContainer) : base(false, serviceContainer)
        {
            ListDataSet = CreateFormattedDataSet();

            m_adapters = new DataAdapterCollection<TmDataAdapter>(ServiceContainer);
            m_adapters.AdapterAdded += AdapterAdded;
            m_adapters.AdapterRemoved += AdapterRemoved;
            m_adapters.Add(new TmDataFileSystemAdapter(), "Default");

            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(ITmDataService), this);
                ServiceContainer.AddService(typeof(IDrivingDataService), this);
                ServiceContainer.AddService(typeof(TmDataManager), this);
            }
        }

        #endregion

        #region Finalization

        /// <summary>
        /// Releases unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing">Whether or not unmanged resources should be disposed of as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_adapters != null))
            {
                m_adapters.AdapterAdded -= AdapterAdded;
                m_adapters.AdapterRemoved -= AdapterRemoved;
                m_adapters.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the catalog has changed.
        /// </summary>
        public event DataViewChangeEventHandler DataViewChanged;

        /// <summary>
        /// Occurs when the validation of a data instance completes.
        /// </summary>
        public event ValidationCompleteHandler ValidationComplete;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the adapters through which the manager stores data instances.
        /// </summary>
        public AdapterCollection<TmDataAdapter> Adapters
        {
            get { return m_adapters; }
        }

        #endregion

        #region Catalog

        /// <summary>
        /// Creates a view of the catalog: one row per data instance.
        /// </summary>
        /// <returns>The view.</returns>
        public DataView CreateView()
        {
            return ListDataSet.DefaultViewManager.CreateDataView(ListDataTable);
        }

        /// <summary>
        /// Returns <c>true</c> if any adapters in the manager are busy loading a catalog.
        /// </summary>
        /// <returns><c>true</c> if any adapters in the manager are busy.</returns>
        public bool IsBusy()
        {
            return m_adapters.IsBusy();
        }

        /// <summary>
        /// Rebuilds the catalog from every adapter.
        /// </summary>
        /// <param name="async">Whether the adapters refresh on other threads.</param>
        public void Refresh(bool async)
        {
            foreach (TmDataAdapter adapter in m_adapters)
            {
                RefreshInternal(adapter, async, true);
            }
        }

        /// <summary>
        /// Rebuilds the catalog from the adapters that need it.
        /// </summary>
        /// <param name="async">Whether the adapters refresh on other threads.</param>
        public void FastRefresh(bool async)
        {
            foreach (TmDataAdapter adapter in m_adapters)
            {
                RefreshInternal(adapter, async, false);
            }
        }

        /// <summary>
        /// Create a formatted Dataset for use in the manager.
        /// </summary>
        /// <returns>The formatted data set.</returns>
        public static DataSet CreateFormattedDataSet()
        {
            DataSet ds = new DataSet("TmData");
            DataTable list = new DataTable("TmDataList");
            ds.Tables.Add(list);

            list.Columns.Add(CreateColumn("TypeName", typeof(string)));
            list.Columns.Add(CreateColumn("AssemblyName", typeof(string)));
            list.Columns.Add(CreateColumn("ResourceKind", typeof(string)));
            list.Columns.Add(CreateColumn("Identifier", typeof(string)));
            list.Columns.Add(CreateColumn("Adapter", typeof(string)));
            list.Columns.Add(CreateColumn("AdapterKey", typeof(string)));
            list.Columns.Add(CreateColumn("CodeBase", typeof(string)));
            list.Columns.Add(CreateColumn("Description", typeof(string)));
            list.Columns.Add(CreateColumn("Version", typeof(string)));
            list.Columns.Add(CreateColumn("DataSource", typeof(string)));

            list.PrimaryKey = new DataColumn[] { list.Columns["Adapter"], list.Columns["AdapterKey"] };

            return ds;
        }

        #endregion

        #region Data Instances

        /// <summary>
        /// Lets the user create a new instance of a type in one of the adapters that can store it:
        /// the "Create Driving Data Instance" dialog offers the adapters and takes the instance's
        /// name and description.
        /// </summary>
        /// <param name="requestor">The component asking for the instance.</param>
        /// <param name="type">The type of the instance.</param>
        /// <returns>The new instance's adapter and key and the editor to open it with; null if the user cancelled.</returns>
        public DataInfo CreateData(object requestor, Type type)
        {
            ArrayList infos = new ArrayList();
            foreach (TmDataAdapter adapter in m_adapters)
            {
                TmDataAdapter.InstanceDataInfo info = adapter.CreateInstanceDataInfo(type);
                if (info != null)
                {
                    infos.Add(info);
                }
            }

            if (infos.Count == 0)
            {
                throw new DataComponentSerializationException(
                    "No data adapter can store instances of " + type + ".");
            }

            using (CreatePersistedInstanceForm form = new CreatePersistedInstanceForm())
            {
                form.Initialize(type, null, (TmDataAdapter.InstanceDataInfo[])infos.ToArray(typeof(TmDataAdapter.InstanceDataInfo)));

                IUIService uis = GetService(requestor, typeof(IUIService)) as IUIService;
                if (uis != null)
                {
                    uis.ShowDialog(requestor, form);
                }
                else
                {
                    form.ShowDialog();
                }

                if (!form.Edit)
                {
                    return null;
                }

                TmDataAdapter.InstanceDataInfo newInfo = form.NewDataInfo;
                string key = newInfo.Adapter.CreateData(requestor, type, newInfo);
                string[] editors = newInfo.Adapter.GetEditorsSupported(key);

                return new DataInfo(newInfo.Adapter.AdapterName, key, (editors.Length > 0) ? editors[0] : null);
            }
        }

        /// <summary>
        /// Lets the user edit an instance with one of its adapter's editors.
        /// </summary>
        /// <param name="requestor">The component asking for the edit.</param>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        /// <param name="editor">The name of the editor, one of <see cref="GetEditorsSupported"/>.</param>
        public void EditData(object requestor, string adapterName, string adapterDataKey, string editor)
        {
            GetAdapter(adapterName).EditData(requestor, adapterDataKey, editor);
        }

        /// <summary>
        /// Returns the names of the editors with which an instance can be edited; "Internal"
        /// names the table editor.
        /// </summary>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        /// <returns>The editor names.</returns>
        public string[] GetEditorsSupported(string adapterName, string adapterDataKey)
        {
            return GetAdapter(adapterName).GetEditorsSupported(adapterDataKey);
        }

        /// <summary>
        /// Loads the instance stored under a key of an adapter.
        /// </summary>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        /// <param name="type">The type the instance must be (or derive from).</param>
        /// <returns>The instance.</returns>
        public object GetDataByKey(string adapterName, string adapterDataKey, Type type)
        {
            return GetAdapter(adapterName).GetDataByKey(adapterDataKey, type);
        }

        /// <summary>
        /// Stores an instance under an existing key of an adapter.
        /// </summary>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        /// <param name="data">The instance.</param>
        public void SetDataByKey(string adapterName, string adapterDataKey, object data)
        {
            GetAdapter(adapterName).SetDataByKey(adapterDataKey, data);
        }

        /// <summary>
        /// Removes the instance stored under a key of an adapter.
        /// </summary>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        public void RemoveDataByKey(string adapterName, string adapterDataKey)
        {
            GetAdapter(adapterName).RemoveDataByKey(adapterDataKey);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validates instances on another thread, raising <see cref="ValidationComplete"/> for each.
        /// </summary>
        /// <param name="requestor">The component asking for the validation.</param>
        /// <param name="adapterKeyPairs">The instances, as <see cref="AdapterKeyPair"/> objects.</param>
        public void ValidateData(object requestor, ICollection adapterKeyPairs)
        {
            AdapterKeyPair[] pairs = new AdapterKeyPair[adapterKeyPairs.Count];
            adapterKeyPairs.CopyTo(pairs, 0);

            ThreadPool.QueueUserWorkItem(delegate
            {
                foreach (AdapterKeyPair pair in pairs)
                {
                    ValidateData(requestor, pair.Adapter, pair.AdapterSpecificKey, pair.Type);
                }
            });
        }

        /// <summary>
        /// Validates an instance: it is valid if it loads as the type, invalid if it does not,
        /// and indeterminate if the type is not known. Raises <see cref="ValidationComplete"/>.
        /// </summary>
        /// <param name="requestor">The component asking for the validation.</param>
        /// <param name="adapterName">The name of the adapter holding the instance.</param>
        /// <param name="adapterDataKey">The key of the instance in the adapter.</param>
        /// <param name="type">The type the instance must load as.</param>
        /// <returns>The result of the validation.</returns>
        public ValidationData ValidateData(object requestor, string adapterName, string adapterDataKey, Type type)
        {
            ValidationDataStatus status = ValidationDataStatus.Indeterminate;
            if (type != null)
            {
                try
                {
                    GetDataByKey(adapterName, adapterDataKey, type);
                    status = ValidationDataStatus.Valid;
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo,
                        new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex,
                            "Data instance {0} of adapter {1} is not valid.", adapterDataKey, adapterName));
                    status = ValidationDataStatus.Invalid;
                }
            }

            ValidationData validationData = new ValidationData(adapterName, adapterDataKey,
                (type == null) ? null : type.AssemblyQualifiedName, status);

            if (ValidationComplete != null)
            {
                ValidationComplete(this, new ValidationCompleteArgs(validationData));
            }
            return validationData;
        }

        #endregion

        #region Private Methods

        private TmDataAdapter GetAdapter(string adapterName)
        {
            TmDataAdapter adapter = m_adapters[adapterName];
            if (adapter == null)
            {
                throw new ArgumentException("There is no data adapter named '" + adapterName + "'.", "adapterName");
            }
            return adapter;
        }

        private void AdapterAdded(object sender, DataAdapterCollection<TmDataAdapter>.AdapterCollectionChangedEventArgs<TmDataAdapter> e)
        {
            e.Adapter.CatalogChanged += AdapterCatalogChanged;
        }

        private void AdapterRemoved(object sender, DataAdapterCollection<TmDataAdapter>.AdapterCollectionChangedEventArgs<TmDataAdapter> e)
        {
            e.Adapter.CatalogChanged -= AdapterCatalogChanged;
        }

        private void AdapterCatalogChanged(object caller, EventArgs args)
        {
            AddAdapterItemsToCatalog(caller as TmDataAdapter);
        }

        private void RefreshInternal(TmDataAdapter adapter, bool asynchronous, bool forcedRefresh)
        {
            if (!forcedRefresh && !adapter.NeedsRefresh)
            {
                return;
            }

            if (!m_adapters.SetBusy(adapter, !asynchronous))
            {
                return;
            }

            OnManagerRefreshing(new EventArgs());

            if (asynchronous)
            {
                DataAdapterRefreshHandler callBack = new DataAdapterRefreshHandler(adapter.Refresh);
                callBack.BeginInvoke(AdapterRefreshAsyncComplete, adapter);
            }
            else
            {
                try
                {
                    adapter.Refresh();
                    AddAdapterItemsToCatalog(adapter);
                }
                finally
                {
                    m_adapters.ClearBusy(adapter);
                }
            }
        }

        private void AdapterRefreshAsyncComplete(IAsyncResult result)
        {
            DataAdapterRefreshHandler callback = (DataAdapterRefreshHandler)((AsyncResult)result).AsyncDelegate;
            TmDataAdapter adapter = (TmDataAdapter)result.AsyncState;
            try
            {
                callback.EndInvoke(result);
                AddAdapterItemsToCatalog(adapter);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceError,
                    new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Error, ex,
                        "Refreshing data adapter {0} failed.", adapter.AdapterName));
            }
            finally
            {
                m_adapters.ClearBusy(adapter);
            }
        }

        private void AddAdapterItemsToCatalog(TmDataAdapter adapter)
        {
            DataSet ds = adapter.GetCatalog();
            if (ds == null)
            {
                return;
            }

            lock (((ICollection)ListDataSet.DefaultViewManager).SyncRoot)
            {
                DataView view = new DataView(ListDataTable,
                    "Adapter = '" + (adapter.AdapterName ?? String.Empty).Replace("'", "''") + "'", "",
                    DataViewRowState.CurrentRows);
                while (view.Count > 0)
                {
                    view.Delete(0);
                }
                ListDataSet.Merge(ds, false, MissingSchemaAction.Ignore);
                ListDataSet.AcceptChanges();
            }

            if (DataViewChanged != null)
            {
                DataViewChanged(this, new DataViewChangeEventArgs());
            }
        }

        #endregion
    }
}
