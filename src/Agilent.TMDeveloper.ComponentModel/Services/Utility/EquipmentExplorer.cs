/*
 * Acts as the equipment tool window, linking an EquipmentExplorerControl to the EquipmentManager,
 * ComponentManager and TmDesignerSupportService taken from the service container. Initialize
 * registers the explorer as a service, fetches those collaborators, creates the control and hooks
 * their events; most internal methods simply delegate to the equipment manager. The refresh
 * methods rebuild the task list from adapter errors, and the manager's operation, data and DOM
 * events are re-raised as this class's own events or turned into view updates. A busy flag is set
 * between the component manager's DataViewChanging and DataViewChanged events, and type pickers
 * wait for it to clear before using that manager. Selecting an item turns it into a TmToolboxItem
 * handed to the designer service.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Metadata;
using Agilent.TMFramework.ComponentModel.Resource;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    #region EquipmentExplorer
    /// <summary>
    /// Tool window that displays the equipment components and configurations.
    /// </summary>
    public class EquipmentExplorer : TmExplorer
    {
        /// <summary>
        /// Fixed identifier returned by ToolWindowGuid for this tool window.
        /// </summary>
        public static readonly Guid EquipmentToolWindowGuid = new Guid(
            "{0456BD8B-BB96-49e5-A36E-74C44A5FD669}");

        #region Fields

        /// <summary>
        /// Fetched once in Initialize, where its refresh and data view events are hooked;
        /// RefreshComponentManager and the type pickers use this field.
        /// </summary>
        private ComponentManager m_ComponentManager;
        /// <summary>
        /// Set true in DataViewChanging and false in DataViewChanged; GetComponentManager waits
        /// while it is true.
        /// </summary>
        private bool m_ComponentManagerIsBusy;
        private EquipmentExplorerControl m_control;
        /// <summary />
        private TmDesignerSupportService m_designerService;

        /// <summary>
        /// Starts at the same 140 given by DefaultValue on DetailRegionHeight, and Initialize
        /// copies it into the control when the control is created.
        /// </summary>
        private int m_detailRegionHeight = 140;

        /// <summary />
        private EquipmentManager m_StnMgr;

        #endregion

        #region Public Events

        /// <summary />
        public event EventHandler ExternalDataChanged;

        /// <summary />
        public event OperationStartedHandler OperationStarted;
        /// <summary />
        public event EventHandler OperationCompleted;
        /// <summary />
        public event EventHandler OperationCancelled;

        /// <summary />
        public event DataViewChangeEventHandler ComponentManagerChanging;
        /// <summary />
        public event DataViewChangeEventHandler ComponentManagerChanged;

        #endregion

        #region Constructors and Initialization

        /// <summary>
        /// Creates an instance of an EquipmentExplorer.
        /// </summary>
        public EquipmentExplorer()
        {
            // Initialize runs after the base constructor, so its service lookups and AddService go
            // through whatever container the base class has set up.
            Initialize();
        }

        /// <summary />
        public EquipmentExplorer(IServiceContainer services) : base(services)
        {
            Initialize();
        }

        /// <summary />
        [Browsable(false)]
        public ComponentManager ComponentManager
        {
            // Read through the equipment manager, not from the m_ComponentManager field that this
            // class hooks and refreshes.
            get { return m_StnMgr.ComponentManager; }
        }

        /// <summary />
        public override Control ExplorerControl
        {
            get { return m_control; }
        }

        internal string[] DriverTechnologyNames
        {
            get { return m_StnMgr.DriverTechnologyNames; }
        }

        protected override string TaskListPrefix
        {
            get { return "T&M Equipment: "; }
        }

        protected override string TaskListAdvice
        {
            get { return " (See also T&M Logging.)"; }
        }

        [DefaultValue(140)]
        [Browsable(false)]
        public int DetailRegionHeight
        {
            get { return m_detailRegionHeight; }
            set
            {
                // Clamped to at least 20: setting 5 stores 20, while setting 300 stores 300.
                // Before the control exists only the field changes, and Initialize applies it
                // later.
                m_detailRegionHeight = Math.Max(20, value);
                if (m_control != null)
                    m_control.DetailRegionHeight = m_detailRegionHeight;
            }
        }

        #endregion

        #region Public Interface

        /// <summary />
        public void SelectItem(object item)
        {
            // Without a designer service this does nothing. A null item gives a null toolbox item,
            // which is still passed on with this explorer as the sender, unlike ClearItem.
            if (m_designerService != null)
            {
                ToolboxItem toolboxItem = CreateToolboxItem(item);
                m_designerService.SetSelectedToolboxItem(this, toolboxItem);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows a modal picker over the manager's asset descriptor types and returns the chosen
        /// holder, or null if the dialog ends with anything but OK.
        /// </summary>
        internal TypeHolder ChooseAssetDescriptorType()
        {
            TypeHolder[] holders = m_StnMgr.GetAssetDescriptorTypes();

            TypePickerDialog dlg = new TypePickerDialog();
            dlg.TechnologyName = "AssetDescriptor";
            // GetComponentManager can block here until a running data view change has finished.
            dlg.ComponentManager = GetComponentManager();
            dlg.DriverTypes = holders;
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.SelectedDriverType;

            return null;
        }

        internal TypeHolder[] GetPlausibleAssetTypes(AssetInfo assetInfo)
        {
            return m_StnMgr.GetPlausibleAssetTypes(assetInfo);
        }

        internal void AddAssetDescriptorHolder(AssetInfo assetInfo, TypeInformation assetType)
        {
            m_StnMgr.AddAssetDescriptorHolder(assetInfo, assetType);
        }

        internal TypeHolder GetTypeHolder(TypeInformation typeInformation)
        {
            return m_StnMgr.GetTypeHolder(typeInformation);
        }

        /// <summary>
        /// Same flow as ChooseAssetDescriptorType, but the list and the dialog's technology name
        /// come from the given technology.
        /// </summary>
        internal TypeHolder ChooseDriverType(string technologyName)
        {
            TypeHolder[] holders = m_StnMgr.GetDriverTypes(technologyName);

            TypePickerDialog dlg = new TypePickerDialog();
            dlg.TechnologyName = technologyName;
            dlg.ComponentManager = GetComponentManager();
            dlg.DriverTypes = holders;
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.SelectedDriverType;

            return null;
        }

        internal TypeHolder[] GetPlausibleDriverTypes(AssetInfo assetInfo)
        {
            return m_StnMgr.GetPlausibleDriverTypes(assetInfo);
        }

        internal void Remove(AssetDescriptorHolder item)
        {
            m_StnMgr.Remove(item);
        }

        internal void Remove(AssetInfo item)
        {
            m_StnMgr.Remove(item);
        }

        internal void Remove(DriverSessionInfo item)
        {
            m_StnMgr.Remove(item);
        }

        internal void AddAssetInfo(ConfigurationInfo configurationInfo)
        {
            m_StnMgr.AddAssetInfo(configurationInfo);
        }

        /// <summary>
        /// A ServiceException is shown to the user and then swallowed, so callers see no failure;
        /// any other exception type propagates.
        /// </summary>
        internal void AddSessionInfo(AssetInfo assetInfo, TypeInformation driverType)
        {
            try
            {
                m_StnMgr.AddSessionInfo(assetInfo, driverType);
            }
            catch (ServiceException x)
            {
                MessageBox.Show(x.Message, "Add Session Configuration Failed.", MessageBoxButtons.OK, MessageBoxIcon.Question);
            }
        }

        internal void SetDriverSessionConfigurationIcons(
            Type sessionType,
            out Bitmap sessionIcon,
            out Bitmap sessionErrorIcon)
        {
            m_StnMgr.SetDriverSessionConfigurationIcons(
                sessionType,
                out sessionIcon,
                out sessionErrorIcon);
        }

        internal void Close(ConfigurationInfo configurationInfo)
        {
            m_StnMgr.Close(configurationInfo);
        }

        internal ConfigurationInfo GetConfiguration(EquipmentConfigurationAdapter adapter)
        {
            return m_StnMgr.Dom.GetConfiguration(adapter);
        }

        /// <summary>
        /// Clears the task list before refreshing so stale errors do not remain. After RefreshAll,
        /// each configuration's adapter errors are added. Any exception becomes a single task list
        /// error, and the finally block updates the task list on both success and failure.
        /// </summary>
        internal void RefreshConfigurations(bool throwExceptions)
        {
            try
            {
                ClearTaskList();

                m_StnMgr.RefreshAll(throwExceptions);

                foreach (ConfigurationInfo info in m_StnMgr.Dom.Configurations)
                {
                    this.AddErrors(info.Adapter.GetErrors());
                }
            }
            catch (Exception x)
            {
                AddError(x);
            }
            finally
            {
                UpdateTaskList();
            }
        }

        /// <summary>
        /// Traces the exception when the station switch allows errors (Initialize sets it to
        /// Error). The result stays Abort unless IUIService answers; without that service a dialog
        /// reports the missing service, not the original exception.
        /// </summary>
        private DialogResult ReportError(Exception ex)
        {
            DialogResult result = DialogResult.Abort;

            if (TmTraceSwitch.StationSwitch.TraceError)
                Trace.Write(new TmTraceEntry(
                    this,
                    TmTraceSwitch.StationSwitch,
                    TmTraceLevel.Error,
                    ex));

            IUIService uis = GetService(typeof(IUIService)) as IUIService;
            if (uis != null)
            {
                result = uis.ShowError(this, ex);
            }
            else
            {
                ArgumentNullException argEx = new ArgumentNullException("IUIService", "Unable to obtain the IUIService interface.");
                ThreadExceptionDialog dlg = new ThreadExceptionDialog(argEx);
                dlg.ShowDialog(m_control);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as RefreshConfigurations, limited to one configuration's adapter and always
        /// refreshed with false, so only that adapter's errors are listed.
        /// </summary>
        internal void RefreshConfiguration(ConfigurationInfo configurationInfo)
        {
            try
            {
                ClearTaskList();

                m_StnMgr.Refresh(configurationInfo.Adapter, false);

                this.AddErrors(configurationInfo.Adapter.GetErrors());
            }
            catch (Exception x)
            {
                AddError(x);
            }
            finally
            {
                UpdateTaskList();
            }
        }

        /// <summary>
        /// Retries the save for as long as the error dialog returns Retry; any other answer,
        /// including the Abort from the fallback path in ReportError, ends the loop without saving.
        /// </summary>
        internal void SaveConfiguration(ConfigurationInfo configurationInfo)
        {
            bool retry = true;

            // Design note: keep saving while the user chooses Retry in the error dialog.
            while (retry)
            {
                try
                {
                    m_StnMgr.Save(configurationInfo.Adapter as EquipmentConfigurationReadWriteAdapter, true);
                    retry = false;
                }
                catch (Exception ex)
                {
                    retry = (ReportError(ex) == DialogResult.Retry);
                }
            }
        }

        #endregion

        #region Data Updating

        /// <summary />
        public void RefreshComponentManager()
        {
            // Does nothing until the component manager has been obtained; otherwise the control is
            // put into its refreshing state before FastRefresh starts.
            if (m_ComponentManager != null)
            {
                m_control.TransitionToRefreshing();
                m_ComponentManager.FastRefresh(true);
            }
        }

        /// <summary />
        public bool IsFindInstrumentsOperationInProgress()
        {
            // Returns false instead of throwing when no equipment manager is present.
            return (m_StnMgr != null && m_StnMgr.FindInstrumentsOperationInProgress);
        }

        /// <summary />
        public bool IsQueryOperationInProgress()
        {
            return (m_StnMgr != null && m_StnMgr.QueryIdentityOperationInProgress);
        }

        /// <summary />
        public bool IsComponentManagerBusy()
        {
            // Asks the manager's own IsBusy; the m_ComponentManagerIsBusy flag set by the data
            // view events is not consulted here.
            return (m_ComponentManager != null && m_ComponentManager.IsBusy());
        }

        /// <summary />
        public void FindInstruments(ConfigurationInfo configInfo, string expression)
        {
            m_StnMgr.FindInstruments(configInfo, expression);
        }

        /// <summary />
        public void CancelFindInstruments()
        {
            m_StnMgr.CancelFindInstruments();
        }

        /// <summary />
        public void CancelQueryIdentity()
        {
            m_StnMgr.CancelQueryIdentity();
        }

        /// <summary />
        public void ParseQueryUpdateAsset(AssetInfo asset)
        {
            m_StnMgr.ParseQueryUpdateAsset(asset);
        }

        /// <summary />
        public void QueryIdentity(AssetInfo[] assets, VisaAddress[] visaResourceNames, bool update)
        {
            m_StnMgr.QueryIdentity(assets, visaResourceNames, update);
        }

        #endregion

        #region Private Methods

        /// <summary />
        public void ClearItem()
        {
            // Clears the designer's selected toolbox item by passing null for both the sender and
            // the item.
            if (m_designerService != null)
                m_designerService.SetSelectedToolboxItem(null, null);
        }

        public override Guid ToolWindowGuid
        {
            get { return EquipmentExplorer.EquipmentToolWindowGuid; }
        }

        /// <summary>
        /// Passes this explorer's control to the base ShowExplorer overload.
        /// </summary>
        public override void ShowExplorer()
        {
            // Show this tool window
            base.ShowExplorer(m_control);
        }

        private void Initialize()
        {
            this.GetService(typeof(LoggingExplorer));
            // ReportError checks this switch before tracing, so error-level entries are written
            // from here on.
            TmTraceSwitch.StationSwitch.Level = TmTraceLevel.Error;

            // The EquipmentExplorer adds itself as a service
            AddService(typeof(EquipmentExplorer), this);

            // Get the component manager and hook its events
            if (m_ComponentManager == null)
            {
                // Handlers are attached only when the field is first set, so they are not added a
                // second time.
                m_ComponentManager = (ComponentManager)GetService(typeof(ComponentManager));
                m_ComponentManager.ManagerRefreshing += new EventHandler(m_ComponentManager_ManagerRefreshing);
                m_ComponentManager.DataViewChanging += new DataViewChangeEventHandler(this.m_ComponentManager_DataViewChanging);
                m_ComponentManager.DataViewChanged += new DataViewChangeEventHandler(this.m_ComponentManager_DataViewChanged);
            }

            if (m_StnMgr == null)
            {
                m_StnMgr = (EquipmentManager)this.Services.GetService(typeof(EquipmentManager));
                m_StnMgr.SaveDiscardDecisionNeeded += new SaveDiscardEventHandler(m_StnMgr_SaveDiscardDecisionNeeded);
            }

            if (m_designerService == null)
            {
                m_designerService = (TmDesignerSupportService)this.Services.GetService(typeof(TmDesignerSupportService));
            }

            if (m_control == null)
            {
                // The control gets a reference back to this explorer; its Load event triggers the
                // first refresh of the component manager and configurations.
                m_control = new EquipmentExplorerControl(this);
                m_control.DetailRegionHeight = m_detailRegionHeight;
                m_control.Load += new EventHandler(m_control_Load);
            }

            // These handlers sit outside the null-check block above, so they are attached on each
            // Initialize call where a manager is present.
            if (m_StnMgr != null)
            {
                m_StnMgr.AdapterDataChanged += new EventHandler(this.m_StnMgr_AdapterDataChanged);
                m_StnMgr.DomChanged += new EventHandler(this.DomChangedHandler);
                m_StnMgr.OperationStarted += new OperationStartedHandler(this.OperationStartedHandler);
                m_StnMgr.OperationCompleted += new EventHandler(this.OperationCompletedHandler);
                m_StnMgr.OperationCancelled += new EventHandler(this.OperationCancelledHandler);
            }
        }

        /// <summary />
        private Bitmap GetItemBitmap(Type itemType)
        {
            // Chooses an embedded bitmap by item type, testing AssetDescriptor before
            // DriverSessionConfiguration. With no matching type or no resource stream it falls
            // back to the base GetBitmap.
            string prefix = "Agilent.TMDeveloper.ComponentModel.Services.Explorers.Bitmaps.";
            Bitmap bm = null;
            string fullResName = string.Empty;

            if (typeof(AssetDescriptor).IsAssignableFrom(itemType))
                fullResName = prefix + "assetdescriptor.bmp";

            else if (typeof(DriverSessionConfiguration).IsAssignableFrom(itemType))
                fullResName = prefix + "sessionconfiguration.bmp";

            if (fullResName.Length > 0)
            {
                Stream stream = this.GetType().Assembly.GetManifestResourceStream(fullResName);
                if (stream != null)
                {
                    bm = new Bitmap(stream);
                    if (bm != null)
                        return bm;
                }
            }

            bm = GetBitmap();

            return bm;
        }

        /// <summary />
        private TmToolboxItem CreateToolboxItem(object item)
        {
            // An item of a type not handled below yields a toolbox item with only the defaults set
            // here.
            if (item == null)
                return null;

            TmToolboxItem toolboxItem = new TmToolboxItem();
            toolboxItem.SupportsITmExecutable = false;
            toolboxItem.Category = string.Empty;

            if (item is AssetDescriptorHolder)
            {
                AssetDescriptorHolder holder = (AssetDescriptorHolder)item;
                toolboxItem.AcquisitionName = holder.AssetInfo.AcquisitionName;
                toolboxItem.Description = holder.AssetInfo.ManufacturerInformation.Description;

                // When the descriptor type is missing or empty, System.Object is used so the
                // toolbox item still names a type; the Object branch uses FullName, while the
                // other branch uses the assembly-qualified name.
                if (holder.AssetDescriptorType == null || holder.AssetDescriptorType == TypeInformation.Empty)
                {
                    toolboxItem.AssemblyName = typeof(Object).Assembly.GetName();
                    toolboxItem.TypeName = typeof(Object).FullName;
                    toolboxItem.DisplayName = typeof(Object).Name;
                }
                else
                {
                    toolboxItem.AssemblyName = holder.AssetDescriptorType.ToAssemblyName();
                    toolboxItem.DisplayName = holder.AssetDescriptorType.Name;
                    toolboxItem.TypeName = holder.AssetDescriptorType.AssemblyQualifiedName;
                }
                toolboxItem.ResourceKind = ResourceKind.AssetDescriptor;
                toolboxItem.IsAResource = true;
            }
            else if (item is DriverSessionInfo)
            {
                DriverSessionInfo sessionInfo = (DriverSessionInfo)item;

                toolboxItem.AcquisitionName = sessionInfo.AcquisitionName;
                toolboxItem.Description = sessionInfo.DriverSessionConfiguration.Description;
                // Same Object fallback as for asset descriptors, applied to the session
                // configuration's driver type.
                if (sessionInfo.DriverSessionConfiguration.DriverType == null || sessionInfo.DriverSessionConfiguration.DriverType == TypeInformation.Empty)
                {
                    toolboxItem.AssemblyName = typeof(Object).Assembly.GetName();
                    toolboxItem.TypeName = typeof(Object).FullName;
                    toolboxItem.DisplayName = typeof(Object).Name;
                }
                else
                {
                    toolboxItem.AssemblyName = sessionInfo.DriverSessionConfiguration.DriverType.ToAssemblyName();
                    toolboxItem.TypeName = sessionInfo.DriverSessionConfiguration.DriverType.AssemblyQualifiedName;
                    toolboxItem.DisplayName = sessionInfo.DriverSessionConfiguration.DriverType.Name;
                }
                toolboxItem.ResourceKind = ResourceKind.DriverSession;
                toolboxItem.IsAResource = true;
            }
            else if (item is DriverSelection)
            {
                // Uses the selection's own DriverType rather than the session configuration's, and
                // applies no empty-type fallback.
                DriverSelection selection = (DriverSelection)item;
                toolboxItem.AcquisitionName = selection.DriverSessionInfo.AcquisitionName;
                toolboxItem.Description = selection.DriverSessionInfo.DriverSessionConfiguration.Description;
                toolboxItem.AssemblyName = selection.DriverType.ToAssemblyName();
                toolboxItem.DisplayName = selection.DriverType.Name;
                toolboxItem.TypeName = selection.DriverType.AssemblyQualifiedName;
                toolboxItem.ResourceKind = ResourceKind.DriverSession;
                toolboxItem.IsAResource = true;
            }

            return toolboxItem;
        }

        /// <summary />
        private void DomChangedHandler(object sender, EventArgs e)
        {
            // Any DOM change from the equipment manager rebuilds the control's view.
            UpdateView();
        }

        /// <summary />
        private void OperationStartedHandler(object sender, OperationEventArgs e)
        {
            // Re-raised with this explorer as the sender, passing the original arguments through.
            if (this.OperationStarted != null)
                OperationStarted(this, e);
        }

        /// <summary />
        private void OperationCompletedHandler(object sender, EventArgs e)
        {
            if (this.OperationCompleted != null)
                OperationCompleted(this, EventArgs.Empty);
        }

        /// <summary />
        private void OperationCancelledHandler(object sender, EventArgs e)
        {
            if (this.OperationCancelled != null)
                OperationCancelled(this, EventArgs.Empty);
        }

        private void m_StnMgr_AdapterDataChanged(object sender, EventArgs e)
        {
            // Unlike the operation events, the manager's original sender is kept when this event
            // is re-raised.
            if (ExternalDataChanged != null)
                ExternalDataChanged(sender, e);
        }

        private void m_ComponentManager_DataViewChanging(object sender, DataViewChangeEventArgs e)
        {
            // The busy flag is set before subscribers are notified, so a picker opened from a
            // handler waits until the change completes.
            m_ComponentManagerIsBusy = true;
            if (ComponentManagerChanging != null)
                ComponentManagerChanging(sender, e);
        }

        private void m_ComponentManager_DataViewChanged(object sender, DataViewChangeEventArgs e)
        {
            m_ComponentManagerIsBusy = false;
            if (ComponentManagerChanged != null)
                ComponentManagerChanged(sender, e);
        }

        /// <summary>
        /// Polls every 100 ms on the calling thread until DataViewChanged clears the busy flag.
        /// </summary>
        private ComponentManager GetComponentManager()
        {
            while (m_ComponentManagerIsBusy)
                Thread.Sleep(100);

            return m_ComponentManager;
        }

        internal void UpdateView()
        {
            // Rebuilds the view from the equipment manager's DOM once the control exists; called
            // for each DomChanged event.
            if (m_control != null)
            {
                // Set the view to the configuration.
                m_control.SetView(m_StnMgr.Dom);
            }
        }

        /// <summary>
        /// First load refreshes the component manager, then the configurations with throwExceptions
        /// false, so failures appear in the task list rather than as exceptions.
        /// </summary>
        private void m_control_Load(object sender, EventArgs e)
        {
            RefreshComponentManager();
            RefreshConfigurations(false);
        }

        private void m_ComponentManager_ManagerRefreshing(object sender, EventArgs e)
        {
            if (m_control != null)
            {
                m_control.TransitionToRefreshing();
            }
        }

        #endregion

        /// <summary>
        /// Yes sets the answer to Save. No leaves e.Answer unchanged, so the raiser's existing
        /// value decides what happens. The message box has no owner window.
        /// </summary>
        private void m_StnMgr_SaveDiscardDecisionNeeded(object sender, SaveDiscardEventArgs e)
        {
            ConfigurationInfo cb = e.Configuration;
            string msg = string.Format(CultureInfo.CurrentCulture,
                "The equipment configuration, {0}, has not been saved. Would you like to save it? (If No, your changes will be lost)",
                cb.Name);
            string cap = "T&M Equipment";
            if (MessageBox.Show(null, msg, cap, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                e.Answer = SaveDiscardDecision.Save;
            }
        }
    }

    #endregion
}
