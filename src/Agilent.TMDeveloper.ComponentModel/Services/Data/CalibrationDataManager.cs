using System.Diagnostics;
using System.ComponentModel;
using System.ComponentModel.Design;

using Agilent.TMDeveloper.ComponentModel.Connections;
using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Utility;

using System;
using System.Collections;
using System.Data;
using System.Runtime.Remoting.Messaging;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// <para>
    ///     The <c>CalibrationDataManager</c> class implements the
    ///     <see cref="ICalibrationDataService"/> interface.
    /// </para>
    /// <inheritdoc select="[@name='CalibrationDataManager_Summary']/*" />
    /// <inheritdoc select="[@name='CalibrationDataManager_Remarks']/*" />
    /// <inheritdoc select="[@name='CalibrationDataManager_Examples']/*" />
    /// <inheritdoc select="[@name='CalibrationDataManager_SeeAlso']/*" />
    /// </summary>
    public class CalibrationDataManager : LibraryManager, ICalibrationDataService
    {
        #region Nested Classes

        /// <summary>
        /// The <see cref="ColumnNames"/> class specifies names of columns in the
        /// catalog's table.
        /// </summary>
        public class ColumnNames
        {
            internal const string AssemblyNameColumn  = "AssemblyName";
            internal const string ResourceKindColumn = "ResourceKind";
            internal const string SubjectOfCalibration  = "SubjectOfCalibration";
            internal const string TypeNameColumn      = "TypeName";
            public   const string UniqueIdColumn      = "UniqueIdentifier";
            /// <summary>
            /// Adapter and AdapterKey form the catalog's primary key. The catalog row filter names
            /// the Adapter column literally, so the two must match.
            /// </summary>
            public   const string Adapter             = "Adapter";
            public   const string AdapterKey          = "AdapterKey";
        }

        /// <summary>
        /// The <see cref="DataLoadEventArgs"/> class contains the event data for
        /// events associated with calibration data.
        /// </summary>
        public class DataLoadEventArgs
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="requestor">The component requesting load/save/invalidate of the calibration data</param>
            /// <param name="request">Initial value of the request member</param>
            public DataLoadEventArgs(object requestor, CalibrationDataRequest request)
            {
                m_requestor = requestor;
                Request = request;
                // Data starts null, so a pre-load handler supplies data only by setting it.
                Data = null;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="requestor">The component requesting load/save/invalidate of the calibration data</param>
            /// <param name="request">Initial value of the request member</param>
            /// <param name="calData">calibration data already identified for load/save/invalidate operation</param>
            public DataLoadEventArgs(object requestor, CalibrationDataRequest request, object calData)
            {
                m_requestor = requestor;
                Request = request;
                Data = calData;
            }

            /// <summary>
            /// Gets and sets the calibration data request for the data load. This member 
            /// can be changed by event handlers to request a different load.
            /// </summary>
            public CalibrationDataRequest Request { get; set; }

            /// <summary>
            /// Gets and sets the loaded calibration data. This member will be null
            /// until data is loaded, at which point is contains the loaded data. It can
            /// be set by event handlers to provide calibration data, which in this case
            /// will be used as-is, bypassing the retrieve mechanism.
            /// </summary>
            public object Data { get; set; }

            /// <summary>
            /// <para>
            ///     Gets whether the calibration data manager should retry the
            ///     calibration data request. This member can be set by event handlers to
            ///     request the minus 1 mechanism, which re-issues the request with the
            ///     timestamp decreased by one second.
            /// </para>
            /// <para>
            ///     If <c>Retry</c> is <c>true</c>, the manager will issue the request
            ///     again and signal the post load event.
            /// </para>
            /// </summary>
            public bool Retry { get; set; }

            /// <summary>
            /// Gets the component requestor (read-only).
            /// </summary>
            public object Requestor
            {
                get { return m_requestor; }
            }

            /// <summary>
            /// <para>
            ///     Holds the object that requested the CalibrationData
            /// </para>
            /// </summary>
            private readonly object m_requestor;
        }
        #endregion

        #region Fields

        private DataAdapterCollection<CalibrationDataAdapter> m_adapters;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CalibrationDataManager() : base(true)
        {
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public CalibrationDataManager(IServiceContainer serviceContainer) : base(true, serviceContainer)
        {
            Initialize();
        }

        /// <summary>
        /// Initialization code common to all constructors.
        /// </summary>
        private void Initialize()
        {
            // The catalog set must exist before the default adapter is added. Adding it hooks
            // CatalogChanged, and a catalog change merges into this set.
            ListDataSet = CreateFormattedDataSet();

            m_adapters = new DataAdapterCollection<CalibrationDataAdapter>(ServiceContainer);
            // The handlers are attached before the default adapter is added, so that adapter gets
            // its CatalogChanged handler too.
            m_adapters.AdapterAdded += AdapterAdded;
            m_adapters.AdapterRemoved += AdapterRemoved;
            m_adapters.Add(new CalibrationDataFileSystemAdapter(), "Default");

            if (ServiceContainer != null)
            {
                // Registered under both the interface and the concrete type, so callers can find
                // it by either.
                ServiceContainer.AddService(typeof(ICalibrationDataService), this);
                ServiceContainer.AddService(typeof(CalibrationDataManager), this);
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

        #region ICalibrationDataService Members

        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.GetData/*']" />
        /// </summary>
        public object GetData(object requestor, CalibrationDataRequest request)
        {
            return GetData(requestor, request, true);
        }
        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.GetData2/*']" />
        /// </summary>
        public object GetData(object requestor, CalibrationDataRequest request, bool throwException)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - data requested: {0}.", request));

            // Track actual exceptions that adapters may encounter.
            // When no match is found this information can be useful to communicate root cause/reason.
            Exception lastAdapterException = null;

            // request may change after OnDataPreLoad (if SubjectOfCalibration is a resource name)
            // retry till event handlers return false for Retry.
            bool retry = true;

            object data;
            // Pre-load handlers see the request as the caller gave it. They may replace the
            // request or supply the data themselves.
            OnDataPreLoad(requestor, ref request, out data);

            // Resolution turns a resource name, asset, connection, path or equipment object into a
            // string id. When that changes the request, pre-load is raised again so handlers act
            // on the resolved id. Data supplied by the first pass is then dropped, since the
            // second call starts from null.
            bool changed = ResolveSubjectOfCalibration(requestor, ref request);
            if (changed)
            {
                OnDataPreLoad(requestor, ref request, out data);
            }

            // Data from a pre-load handler is returned as is. No adapter is asked, no
            // CalibrationData type check is made and run info does not track it. Only the
            // requestor's DataComponents list gets it.
            if (data != null)
            {
                Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2, 
                    new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Verbose, 
                        "Calibration service - resource set through Pre request event"));
                if (requestor is TmComponent) ((ITmRuntime)requestor).DataComponents.Add(data as IComponent);
                return data;
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Verbose, 
                    "Calibration service - request after preload: {0}.", request));

            // Each pass asks the adapters in collection order and stops at the first non-null
            // result. A post-load handler may set Retry, for example after moving the request's
            // time stamp back one second. All adapters are then asked again with the changed
            // request. The loop ends only when no handler is attached or the handlers leave Retry
            // false.
            while (retry)
            {
                foreach (CalibrationDataAdapter adapter in Adapters)
                {
                    try
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2, 
                            new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Verbose, 
                                "Calibration service - attempting adapter: {0}.", adapter.AdapterName));
                        data = adapter.GetData(requestor, request);
                        if (data != null)
                        {
                            break;
                        }
                    }
                    catch (DataComponentNotFoundException ex)
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                            new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, 
                                "Adapter " + adapter.AdapterName + " did not find matching data. "));
                        // A not-found from one adapter only moves the search on to the next
                        // adapter. The last such exception is kept for the error raised when
                        // nothing matches.
                        lastAdapterException = ex;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                            new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, 
                                "Calibration service - data request errored. "));
                        // Any other adapter failure ends the whole request, and later adapters are
                        // not tried.
                        throw;
                    }
                }

                // Post-load handlers are raised on every pass, found or not, and may replace both
                // the data and the request.
                OnDataPostLoad(requestor, ref request, ref data, out retry);

                if (retry)
                {
                    Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2, 
                        new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Verbose, 
                            "Calibration service - retry - request is now: {0}.", request));
                }
                else
                {
                    // Null here means neither an adapter nor a post-load handler gave any data.
                    if (data == null)
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                            new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                                "Calibration service - data request found no match. "));
                        if (throwException)
                        {
                            // If only 1 adapter, throw the exception it had.  It can more accurately communicate
                            // root cause than "DataNotFoundException" which only implies no match was found.
                            // if no adapter exception occurred or if more then 1 adapter is present, use the
                            // original exception.
                            if ((Adapters.Count == 1) && (lastAdapterException != null))
                            {
                                throw lastAdapterException;
                            }
                            throw new DataComponentNotFoundException(
                                                String.Format(Resources.DataComponentDataNotFound), request);
                        }
                        // With throwException false a miss returns null, but a result that is not
                        // CalibrationData still throws.
                        return null;
                    }
                    else if (!(data is CalibrationData))
                    {
                        // Adapters and post-load handlers may hand back any object. The type is
                        // checked only once no retry is asked for.
                        throw new DataComponentSerializationException(
                            String.Format(Resources.DataComponentInvalidTypeFromAdapter,
                            data.GetType().FullName));
                    }
                }
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - data request succeeeded. "));

            // Only data found through the adapters reaches run info tracking.
            IRunInfoService runInfo = GetService(requestor, typeof(IRunInfoService)) as IRunInfoService;
            if (runInfo != null)
            {
                runInfo.TrackData(requestor, data);
            }

            if (requestor is TmComponent)
            {
                var tmComponent = requestor as ITmRuntime;
                tmComponent.DataComponents.Add(data as IComponent);
            }

            return data;
        }

        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.SetData/*']" />
        /// </summary>
        public void SetData(object requestor, object calibrationData, StorageFlags flags)
        {
            if (calibrationData == null)
            {
                throw new ArgumentNullException("calibrationData");
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - data save: {0}.", calibrationData.ToString()));

            // With any flag set the data must be CalibrationData, and stored data with the same
            // subject, label and type is invalidated first, through the invalidate events too.
            // That request carries DateTime.MinValue and a zero duration in place of a time stamp.
            // With StorageFlags.None any object goes to the adapters unchecked and nothing is
            // invalidated.
            if (flags != StorageFlags.None)
            {
                CalibrationData calData = calibrationData as CalibrationData;
                if (calData == null)
                {
                    throw new ArgumentException(
                        String.Format(Resources.Culture, Resources.DataComponentInvalidDataType, 
                            calibrationData.GetType(), typeof(CalibrationData)));
                }

                CalibrationDataRequest request = new CalibrationDataRequest(
                    calData.SubjectOfCalibration, calData.Label, calData.GetType(), 
                    DateTime.MinValue, TimeSpan.Zero);

                InvalidateData(requestor, request, flags);
            }

            // Adapters are tried in collection order. Unless CascadeWrites is set, the first one
            // that returns true is the only one written. If none returns true, the data is not
            // stored and no error is raised.
            foreach (CalibrationDataAdapter adapter in Adapters)
            {
                Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2, 
                    new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Verbose, 
                        "Calibration service - data save to adapter: {0}.", adapter.AdapterName));
                bool success = adapter.SetData(requestor, calibrationData, flags);
                if (success && !CascadeWrites)
                {
                    break;
                }
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - data save complete."));
        }
        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.InvalidateData/*']" />
        /// </summary>
        public void InvalidateData(object requestor, CalibrationDataRequest request, 
            StorageFlags flags)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - invalidate data: {0}.", request));

            // calRes starts null. Whatever pre-invalidate handlers put in Data is handed on to the
            // post-invalidate handlers. The adapters always get the request passed in, since
            // OnDataPreInvalidate takes back only Data.
            object calRes = null;
            OnDataPreInvalidate(requestor, ref request, ref calRes);

            // Every adapter is asked, not just the first that holds the data. An adapter that
            // reports no data is passed over.
            foreach (CalibrationDataAdapter adapter in Adapters)
            {
                try
                {
                    adapter.InvalidateData(requestor, request, flags);
                }
                catch (DataComponentNotFoundException)
                {
                    // no data found in cache entry
                    Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                        new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                            "Calibration service - invalidate data: adapter {0} reported no data.", 
                            adapter.AdapterName));
                }
            }

            OnDataPostInvalidate(requestor, ref request, ref calRes);
        }

        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.InvalidateData2/*']" />
        /// </summary>
        public void InvalidateData(object requestor, object calibrationData)
        {
            if (calibrationData == null)
            {
                throw new ArgumentNullException("calibrationData");
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - invalidate data: {0}.", calibrationData.ToString()));

            CalibrationData calData = calibrationData as CalibrationData;
            if (calData == null)
            {
                throw new ArgumentException(
                    String.Format(Resources.Culture, Resources.DataComponentInvalidDataType, 
                        calibrationData.GetType(), typeof(CalibrationData)));
            }


            // This request is built only for the invalidate events; the adapters are given the
            // data object itself.
            CalibrationDataRequest request =
                new CalibrationDataRequest(calData.SubjectOfCalibration, calData.Label, 
                                            calData.GetType(), DateTime.MinValue, TimeSpan.Zero);

            // Pre-invalidate handlers may replace the object, and the adapters then invalidate the
            // replacement.
            OnDataPreInvalidate(requestor, ref request, ref calibrationData);

            foreach (CalibrationDataAdapter adapter in Adapters)
            {
                try
                {
                    adapter.InvalidateData(requestor, calibrationData);
                }
                catch (DataComponentNotFoundException)
                {
                    // no data found in cache entry
                    Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                        new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                            "Calibration service - invalidate data: adapter {0} reported no data.", 
                            adapter.AdapterName));
                }
            }

            OnDataPostInvalidate(requestor, ref request, ref calibrationData);
        }

        #endregion

        #region ICalibrationDataService Members

        /// <summary>
        /// <inheritdoc select="[@name='ICalibrationDataService.GenerateSubjectOfCalibrationId/*']" />
        /// </summary>
        public string GenerateSubjectOfCalibrationId(object requestor, object subjectOfCalibration)
        {
            return InternalGenerateSubjectOfCalibrationId(requestor, subjectOfCalibration);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Invoke method <see cref="CalibrationDataAdapter.GetDataByKey"/> on a
        /// specific adapter.
        /// </summary>
        /// <param name="adapterName">The name of the adapter on which to invoke the method.</param>
        /// <param name="adapterDataKey">The key that identifies specific calibration data.</param>
        /// <param name="calDataType">
        ///     The Type that the returned calibration data must be (or derive from).
        /// </param>
        /// <returns>The specific calibration data.</returns>
        public object GetDataByKey(string adapterName, string adapterDataKey, Type calDataType)
        {
            // The indexer gives null for an unknown adapter name, which is reported as
            // ArgumentException.
            CalibrationDataAdapter adapter = m_adapters[adapterName];
            if (adapter == null)
            {
                throw new ArgumentException(
                    String.Format(Resources.DataComponentInvalidAdapterName, adapterName), adapterName);
            }

            Object calData = adapter.GetDataByKey(adapterDataKey, calDataType);
            return calData;
        }

        /// <summary>
        /// Invoke method <see cref="CalibrationDataAdapter.SetData"/> on a
        /// specific adapter.
        /// </summary>
        /// <param name="requestor">The component requesting the data retrieval.</param>
        /// <param name="calibrationData">The calibration data to store.</param>
        /// <param name="flags">Defines actions to take when storing the resource data.</param>
        /// <param name="adapterName">The name of the adapter on which to invoke the method.</param>
        public void SetData(object requestor, object calibrationData, StorageFlags flags, 
            string adapterName)
        {
            CalibrationDataAdapter adapter = m_adapters[adapterName];
            if (adapter == null)
            {
                throw new ArgumentException(
                    String.Format(Resources.DataComponentInvalidAdapterName, adapterName));
            }

            adapter.SetData(requestor, calibrationData, flags);
        }

        /// <summary>
        /// Invoke method <see cref="CalibrationDataAdapter.InvalidateDataByKey"/> on a
        /// specific adapter.
        /// </summary>
        /// <param name="adapterName">The name of the adapter on which to invoke the method.</param>
        /// <param name="adapterDataKey">The key that identifies specific calibration data.</param>
        public void InvalidateDataByKey(string adapterName, string adapterDataKey)
        {
            CalibrationDataAdapter adapter = m_adapters[adapterName];
            if (adapter == null)
            {
                throw new ArgumentException(
                    String.Format(Resources.Culture, 
                        Resources.DataComponentInvalidAdapterName, adapterName));
            }

            adapter.InvalidateDataByKey(adapterDataKey);
        }
        #endregion

        #region Delegates and Events

        // data view change events
        public event DataViewChangeEventHandler DataViewChanging;
        public event DataViewChangeEventHandler DataViewChanged;

        /// <summary>
        /// <para>
        ///     Represents the methods that handle calibration data load and invalidate events.
        /// </para>
        /// <inheritdoc select="[@name='CalibrationDataManager_DataPreLoad']/*" />
        /// </summary>
        public delegate void DataLoadEventHandler(object sender, DataLoadEventArgs e);

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_DataPreLoad']/*" />
        /// </summary>
        public event DataLoadEventHandler PreCalibrationDataLoad;

        /// <summary>
        /// <para>
        ///     Called when data is retrieved from an adapter.
        /// </para>
        /// <inheritdoc select="[@name='CalibrationDataManager_DataPostLoad']/*" />
        /// </summary>
        public event DataLoadEventHandler PostCalibrationDataLoad;

        /// <summary>
        /// <para>
        ///     Called before data is invalidated in the adapters.
        /// </para>
        /// <inheritdoc select="[@name='CalibrationDataManager_DataPreInvalidate']/*" />
        /// </summary>
        public event DataLoadEventHandler PreCalibrationDataInvalidate;

        /// <summary>
        /// <para>
        ///     Called after data is invalidated in the adapters.
        /// </para>
        /// <inheritdoc select="[@name='CalibrationDataManager_DataPostInvalidate']/*" />
        /// </summary>
        public event DataLoadEventHandler PostCalibrationDataInvalidate;
        #endregion

        #region Public Properties

        /// <summary>
        /// <para>
        ///     Gets or sets whether the write of calibration
        ///     data should be cascaded to other calibration data adapters? 
        /// </para>
        /// <para>
        ///     If this property is <c>true</c> the manager will attempt to write
        ///     calibration data to all calibration data adapters in the Adapters collection,
        ///     regardless of if the previous adapter succeeded. If this property is
        ///     <c>false</c>, the manager stops trying to write data after the first adapter
        ///     succeeded.
        /// </para>
        /// <para>Get:</para>
        /// <inheritdoc select="[@name='CalibrationDataManager_CascadeWrites']/Get/*" />
        /// <para>Set:</para>
        /// <inheritdoc select="[@name='CalibrationDataManager_CascadeWrites']/Set/*" />
        /// <para>Remarks:</para>
        /// <inheritdoc select="[@name='CalibrationDataManager_CascadeWrites']/Remarks/*" />
        /// </summary>
        [DefaultValue(false)]
        public bool CascadeWrites { get; set; }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_CreateView']/*" />
        /// </summary>
        public DataView CreateView()
        {
            return ListDataSet.DefaultViewManager.CreateDataView(ListDataTable);
        }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_Refresh']/*" />
        /// </summary>
        public void Refresh()
        {
            // The parameterless Refresh runs asynchronously.
            Refresh(true);
        }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_Refresh1']/*" />
        /// </summary>
        public void Refresh(bool async)
        {
            foreach (CalibrationDataAdapter adapter in m_adapters)
            {
                // A full refresh forces every adapter, where FastRefresh skips adapters whose
                // NeedsRefresh is false.
                RefreshInternal(adapter, async, true);
            }
        }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_FastRefresh']/*" />
        /// </summary>
        public void FastRefresh(bool async)
        {
            foreach (CalibrationDataAdapter adapter in m_adapters)
            {
                RefreshInternal(adapter, async, false);
            }
        }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_Refresh2']/*" />
        /// </summary>
        /// <param name="adapterName">The adapter name, specified in the adapters config file.</param>
        /// <param name="async">Whether the method is performed asynchrounously.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", 
            "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void Refresh(string adapterName, bool async)
        {
            if (m_adapters[adapterName] == null)
            {
                throw new ArgumentException(
                    String.Format(Resources.Culture, 
                        Resources.DataComponentInvalidAdapterName, adapterName));
            }

            RefreshInternal(m_adapters[adapterName], async, true);
        }
        #endregion

        #region Adapter Methods

        private void AdapterAdded(object sender, DataAdapterCollection<CalibrationDataAdapter>.AdapterCollectionChangedEventArgs<CalibrationDataAdapter> e)
        {
            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - adapter added: {0}.", e.Adapter.AdapterName));

            e.Adapter.CatalogChanged += AdapterCatalogChanged;
        }

        private void AdapterRemoved(object sender, DataAdapterCollection<CalibrationDataAdapter>.AdapterCollectionChangedEventArgs<CalibrationDataAdapter> e)
        {
            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - adapter removed: {0}.", e.Adapter.AdapterName));

            // Unhooked so a removed adapter no longer changes this catalog.
            e.Adapter.CatalogChanged -= AdapterCatalogChanged;
        }

        private void AdapterCatalogChanged(object caller, EventArgs args)
        {
            // An adapter that raises CatalogChanged on its own has its catalog merged at once, on
            // whatever thread raised the event.
            AdapterRefreshComplete(caller as CalibrationDataAdapter);
        }

        #endregion

        #region Utility

        /// <summary>
        /// Create a formatted Dataset for use in the manager.
        /// </summary>
        /// <returns>The formatted data set.</returns>
        public static DataSet CreateFormattedDataSet()
        {
            DataSet ds = new DataSet("CalibrationData");
            DataTable list = new DataTable("CalibrationDataList");
            ds.Tables.Add(list);

            list.Columns.Add(CreateColumn(ColumnNames.SubjectOfCalibration, typeof(string)));
            list.Columns.Add(CreateColumn("Label", typeof(string)));
            list.Columns.Add(CreateColumn("Description", typeof(string)));
            list.Columns.Add(CreateColumn("Version", typeof(string)));
            list.Columns.Add(CreateColumn("Agency", typeof(string)));
            list.Columns.Add(CreateColumn("Procedure", typeof(string)));
            list.Columns.Add(CreateColumn("ProcedureReference", typeof(string)));
            list.Columns.Add(CreateColumn("Reference", typeof(string)));
            list.Columns.Add(CreateColumn("TimeStamp", typeof(DateTime)));
            list.Columns.Add(CreateColumn("Expiration", typeof(DateTime)));
            list.Columns.Add(CreateColumn("Environment", typeof(EnvironmentalConditions)));
            list.Columns.Add(CreateColumn("UniqueIdentifier", typeof(Guid)));
            list.Columns.Add(CreateColumn("TraceabilityStatus", typeof(CalibrationDataTraceabilityStatus)));

            list.Columns.Add(CreateColumn(ColumnNames.TypeNameColumn, typeof(string)));
            list.Columns.Add(CreateColumn(ColumnNames.AssemblyNameColumn, typeof(string)));
            list.Columns.Add(CreateColumn("CodeBase", typeof(string)));

            list.Columns.Add(CreateColumn(ColumnNames.Adapter, typeof(string)));
            list.Columns.Add(CreateColumn(ColumnNames.AdapterKey, typeof(string)));
            list.Columns.Add(CreateColumn(ColumnNames.ResourceKindColumn, typeof(string)));
            // The cache column, named by m_cacheColumnName, may hold any object.
            list.Columns.Add(CreateColumn(m_cacheColumnName, typeof(object)));

            // Adapter and AdapterKey together form the key, so two adapters may use the same key.
            // A merge updates the row with the same pair instead of adding a second one.
            DataColumn[] primaryKey = new DataColumn[2];
            primaryKey[0] = list.Columns[ColumnNames.Adapter];
            primaryKey[1] = list.Columns[ColumnNames.AdapterKey];
            list.PrimaryKey = primaryKey;

            return ds;
        }
        #endregion

        #region LibraryManager Methods

        /// <summary>
        /// Returns <c>true</c> if any adapters in the manager are busy loading
        /// a catalog.
        /// </summary>
        /// <returns><c>true</c> if any adapters in the manager are busy.</returns>
        public bool IsBusy()
        {
            return m_adapters.IsBusy();
        }

        /// <summary>
        /// <inheritdoc select="[@name='CalibrationDataManager_Adapters']/*" />
        /// </summary>
        public AdapterCollection<CalibrationDataAdapter> Adapters
        {
            get { return m_adapters; }
        }
        #endregion

        #region LibraryManager Private Methods

        private void RefreshInternal(CalibrationDataAdapter adapter, 
            bool asynchronous, bool forcedRefresh)
        {
            if (!forcedRefresh && !adapter.NeedsRefresh)
            {
                return; // don't need to refresh
            }

            // When SetBusy refuses, a refresh of this adapter is already running and this call
            // does nothing.
            if (!m_adapters.SetBusy(adapter, !asynchronous))
            {
                return; // adapter busy
            }

            OnManagerRefreshing(new EventArgs());

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - refreshing catalog."));

            if (asynchronous)
            {
                // Refresh runs on a thread-pool thread here. The busy mark is cleared in
                // AdapterRefreshAsyncComplete, so the trace below is written before that refresh
                // ends.
                DataAdapterRefreshHandler callBack = new DataAdapterRefreshHandler(adapter.Refresh);
                callBack.BeginInvoke(AdapterRefreshAsyncComplete, adapter); 
            }
            else
            {
                // The busy mark is cleared only after the merge, so no second refresh of this
                // adapter starts while its rows are being merged.
                adapter.Refresh();
                AdapterRefreshComplete(adapter);
                m_adapters.ClearBusy(adapter);
            }

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, 
                    "Calibration service - refresh complete."));
        }

        /// <summary>
        /// Runs on the thread-pool thread when an asynchronous refresh ends. Results not from a
        /// DataAdapterRefreshHandler are ignored.
        /// </summary>
        private void AdapterRefreshAsyncComplete(IAsyncResult result)
        {
            AsyncResult aResult = result as AsyncResult;
            if (aResult == null)
                return;

            DataAdapterRefreshHandler callback = aResult.AsyncDelegate as DataAdapterRefreshHandler;
            if (callback == null)
                return;

            CalibrationDataAdapter adapter = result.AsyncState as CalibrationDataAdapter;

            try
            {
                // EndInvoke rethrows any exception from adapter.Refresh. On failure the catalog
                // keeps its old rows for this adapter, but the busy mark is still cleared so later
                // refreshes can run.
                callback.EndInvoke(result);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, 
                    new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, 
                        "Calibration service - refresh errored."));
                m_adapters.ClearBusy(adapter);
                return;
            }

            AdapterRefreshComplete(adapter);
            m_adapters.ClearBusy(adapter);
        }

        private void AdapterRefreshComplete(CalibrationDataAdapter adapter)
        {
            AddAdapterItemsToCatalog(adapter);
        }
        #endregion

        #region Helper Methods

        private void AddAdapterItemsToCatalog(CalibrationDataAdapter adapter)
        {
            DataSet ds = adapter.GetCatalog();
            // A null catalog leaves the list untouched and raises neither view event.
            if (ds == null)
                return;

            OnDataViewChanging();
            DataView view;
            // The catalog is rebuilt here from synchronous refreshes, from the thread-pool
            // callbacks of asynchronous ones and from CatalogChanged handlers. All edits of the
            // shared data set therefore happen under the view manager's sync root. The changing
            // and changed events are raised outside the lock.
            lock (((ICollection)ListDataSet.DefaultViewManager).SyncRoot)
            {
                // remove all entries that match the adapters name
                string filter = "Adapter = '" + (adapter.AdapterName ?? String.Empty).Replace("'", "''") + "'";

                // Rows of this adapter are removed before the merge, so entries gone from its
                // store also leave the catalog, while rows of other adapters stay. Apostrophes in
                // the name are doubled to keep the row filter a valid literal. A null name matches
                // rows whose Adapter value is empty.
                view = new DataView(ListDataTable, filter, "",
                    DataViewRowState.CurrentRows);
                // A deleted row drops out of a CurrentRows view, so deleting index 0 until the
                // view is empty removes every matching row. Deleting by a running index would skip
                // rows.
                while (view.Count > 0)
                {
                    view.Delete(0);
                }
                // Accepting here takes the deleted rows out of the table. The merge that follows
                // matches rows on the Adapter and AdapterKey key, so this adapter's rows come in
                // afresh and do not meet deleted rows with the same key. It also adds any columns
                // the adapter's catalog has beyond this table.
                view.Table.AcceptChanges();

                // merge in the new rows
                ListDataSet.Merge(ds, true, MissingSchemaAction.Add);
                DataSet modifiedRows = ListDataSet.GetChanges(DataRowState.Modified);

                if (modifiedRows != null)
                {
                    foreach (DataRow modifiedRow in modifiedRows.Tables[0].Rows)
                    {
                        DataRow currentPK = ds.Tables[0].Rows.Find(
                            new Object[] { modifiedRow["UniqueIdentifier"], modifiedRow["Adapter"] });
                    }
                }

                // After this the catalog has no pending row states, so the next refresh's
                // GetChanges sees only what its own merge modified.
                ListDataSet.AcceptChanges();

                // mark the dataset as ReadOnly
                foreach (DataColumn col in ListDataTable.Columns)
                {
                    // ReadOnly stops consumers of views from changing catalog values. It does not
                    // stop the row deletions done on the next refresh.
                    col.ReadOnly = true;
                }
            }
            OnDataViewChanged();
        }

        #region Private Event Methods

        private void OnDataViewChanging()
        {
            if (DataViewChanging != null)
            {
                DataViewChanging(this, new DataViewChangeEventArgs());
            }
        }

        private void OnDataViewChanged()
        {
            if (DataViewChanged != null)
            {
                DataViewChanged(this, new DataViewChangeEventArgs());
            }
        }

        private void OnDataPreLoad(object requestor, ref CalibrationDataRequest request, out object calibrationData)
        {
            // Without handlers no data is supplied and the request is left as it is.
            calibrationData = null;

            if (PreCalibrationDataLoad != null)
            {
                DataLoadEventArgs args = new DataLoadEventArgs(requestor, request);
                PreCalibrationDataLoad(this, args);
                request = args.Request;
                calibrationData = args.Data;
            }
        }

        private void OnDataPostLoad(object requestor, ref CalibrationDataRequest request, ref object calibrationData, 
            out bool retry)
        {
            // Without handlers no retry happens, and data and request stay as they are.
            retry = false;

            if (PostCalibrationDataLoad != null)
            {
                DataLoadEventArgs args = new DataLoadEventArgs(requestor, request, calibrationData);
                PostCalibrationDataLoad(this, args);
                retry = args.Retry;
                request = args.Request;
                calibrationData = args.Data;
            }
        }

        private void OnDataPreInvalidate(object requestor, ref CalibrationDataRequest request, ref object calibrationData)
        {
            // The args are built even with no handlers, so Data passes back unchanged. Only Data
            // is copied back, not Request.
            DataLoadEventArgs args = new DataLoadEventArgs(requestor, request);
            args.Data = calibrationData;

            if (PreCalibrationDataInvalidate != null)
            {
                PreCalibrationDataInvalidate(this, args);
            }

            calibrationData = args.Data;
        }

        private void OnDataPostInvalidate(object requestor, ref CalibrationDataRequest request, ref object calibrationData)
        {
            // Nothing from post-invalidate handlers flows back to the caller.
            if (PostCalibrationDataInvalidate != null)
            {
                DataLoadEventArgs args = new DataLoadEventArgs(requestor, request, calibrationData);
                PostCalibrationDataInvalidate(this, args);
            }
        }
        #endregion

        #region Subject Of Calibration methods

        private bool ResolveSubjectOfCalibration(object requestor, ref CalibrationDataRequest request)
        {
            // subject of calibration may need to be resolved by resource name service.
            string subjectOfCalibration = InternalGenerateSubjectOfCalibrationId(requestor, request.SubjectOfCalibration);
            // The request counts as changed only when the resolved id is not null and differs from
            // the subject taken as a string. A non-string subject that resolves to any id always
            // counts as changed. The new request keeps label, type, time stamp and duration. A
            // null id, such as from an array with an unresolvable element, leaves the request as
            // it was.
            if (((subjectOfCalibration != null) && (subjectOfCalibration != (request.SubjectOfCalibration as string))))
            {
                request = new CalibrationDataRequest(subjectOfCalibration, 
                    request.Label, request.Type, request.TimeStamp, request.Duration);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a subject of calibration into a string id, recursing until a string, manufacturer
        /// information or tracking identity is reached. A null subject gives null. The checks run
        /// in this order, so ManufacturerInformation and string win over the later type tests.
        /// </summary>
        private string InternalGenerateSubjectOfCalibrationId(object requestor, 
            object subjectOfCalibration)
        {
            if (subjectOfCalibration == null)
            {
                return null;
            }
    
            if (subjectOfCalibration is ManufacturerInformation)
            {
                return subjectOfCalibration.ToString();
            }

            if (subjectOfCalibration is string)
            {
                IResourceNameService resourceNameService = GetService(requestor, 
                    typeof(IResourceNameService)) as IResourceNameService;
                string subjectOfCalibrationStr = (string)subjectOfCalibration;
                if (resourceNameService != null)
                {
                    // Without a resource name service the string is used unresolved.
                    subjectOfCalibrationStr = 
                        resourceNameService.Resolve(ResourceKind.Any, requestor, 
                            (string) subjectOfCalibration);
                }

                // ID could have been a comma separated list(or more strings could have become list by dereferencing).
                // if that's the case, split it up to array of strings before sending it on for processing.
                if (!(subjectOfCalibrationStr.Equals(subjectOfCalibration)) && 
                    (subjectOfCalibrationStr.IndexOf(",") >= 0))
                {
                    // Only a string changed by resolution is split; a name given with commas and
                    // left unchanged is not. Pieces are not trimmed, so "A, B" gives "A" and " B".
                    // Each piece is resolved again and the ids are joined with semicolons.
                    string[] strCollection = subjectOfCalibrationStr.Split(new char[] { ',' });
                    return InternalGenerateSubjectOfCalibrationId(requestor, strCollection);
                }

                // A name known as an asset descriptor resolves to its manufacturer information.
                // Failing that, a connection name resolves to its connected path. Failing both,
                // the string itself is the id.
                IAssetDescriptorService descriptorService =
                    (IAssetDescriptorService)GetService(requestor, typeof(IAssetDescriptorService));
                if (descriptorService != null)
                {
                    AssetDescriptor assetDescriptor =
                        (AssetDescriptor)descriptorService.GetAssetDescriptor(requestor,
                        subjectOfCalibrationStr, typeof(AssetDescriptor), false);
                    if (assetDescriptor != null)
                    {
                        return InternalGenerateSubjectOfCalibrationId(requestor,
                            assetDescriptor.ManufacturerInformation);
                    }
                }

                IConnectionService connectionService =
                    (IConnectionService)GetService(requestor, typeof(IConnectionService));
                if (connectionService != null)
                {
                    ConnectionModule connModule =
                        (ConnectionModule)connectionService.GetConnection(requestor,
                        subjectOfCalibrationStr, typeof(ConnectionModule), false);
                    if (connModule != null)
                    {
                        return InternalGenerateSubjectOfCalibrationId(requestor, connModule.ConnectedPath);
                    }
                }

                return subjectOfCalibrationStr;
            }

            if (subjectOfCalibration.GetType().IsArray)
            {
                // Elements are resolved in turn, and one null element makes the whole id null.
                // Repeated ids are kept once in first-seen order, with i counting them. For
                // example ["x", "y", "x"] gives "x;y", and an empty array gives an empty string.
                string[] SoCCollection = new string[((Array)subjectOfCalibration).Length];
                int i = 0;
                foreach (object soc in ((Array)subjectOfCalibration))
                {
                    string str = InternalGenerateSubjectOfCalibrationId(requestor, soc);
                    if (str == null)
                    {
                        return null;
                    }
                    else
                    {
                        if (Array.IndexOf(SoCCollection, str) < 0)
                        {
                            SoCCollection[i++] = str;
                        }
                    }
                }
                // Joining only i entries leaves out the unused null slots at the end.
                return String.Join(@";", SoCCollection, 0, i);
            }

            if (subjectOfCalibration is AssetDescriptor)
            {
                return InternalGenerateSubjectOfCalibrationId(requestor, 
                    ((AssetDescriptor)subjectOfCalibration).ManufacturerInformation);
            }

            if (subjectOfCalibration is EquipmentTrackingInformation)
            {
                return ((EquipmentTrackingInformation)subjectOfCalibration).TrackingIdentity;
            }

            if (subjectOfCalibration is ConnectionModule)
            {
                return InternalGenerateSubjectOfCalibrationId(requestor, 
                    ((ConnectionModule)subjectOfCalibration).ConnectedPath);
            }

            if (subjectOfCalibration is Path)
            {
                // A path resolves to the assets of its active path elements, which are resolved in
                // turn.
                return InternalGenerateSubjectOfCalibrationId(requestor, 
                    ((Path)subjectOfCalibration).GetActivePathElements().GetAllAssets());
            }

            // Any other object is identified by the equipment manager when one is available. An
            // unidentified object falls back to its ToString.
            EquipmentManager equipDB = (EquipmentManager)GetService(requestor, 
                typeof(EquipmentManager));
            if (equipDB != null)
            {
                string equipId = equipDB.IdentifyObject(subjectOfCalibration);
                if (equipId != null)
                {
                    return InternalGenerateSubjectOfCalibrationId(requestor, equipId);
                }
            }

            return subjectOfCalibration.ToString();
        }
        #endregion
        #endregion
    }
}
