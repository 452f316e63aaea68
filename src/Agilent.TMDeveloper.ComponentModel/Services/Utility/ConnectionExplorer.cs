/*
 * Presents connection modules and resources in a tool window and turns the user's pick into a
 * toolbox item for the designer. Construction wires the explorer to a required component manager,
 * an optional data manager and an optional designer support service, then creates the control
 * whose Load event performs the first refresh. Data-change events from either manager rebuild two
 * views: a catalog of components filtered to the ConnectionModule category, used for type and
 * interface lookups, and a resource view handed to the control with the current filter parameters.
 * Selection, filter requests and item-used notifications pass between the control and the designer
 * service through this class.
 */
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    public class ConnectionExplorer : TmExplorer
    {
        public static readonly Guid ConnectionToolWindowGuid = new Guid("{5562DF09-2C43-4721-A386-8DD1EC2D1F9B}");

        /// <summary>
        /// Component catalog view; null until SetCatalog runs from the control's Load or a
        /// data-change event, so GetInterfaces and GetClass need it set first.
        /// </summary>
        private DataView m_componentCatalog = null;
        private Agilent.TMDeveloper.ComponentModel.Services.Data.ComponentManager m_componentManager = null;

        private ConnectionExplorerControl m_control = null;
        private TmDesignerSupportService m_designerService = null;
        private ConnectionFilterParameters m_filterParameters = null;
        private Agilent.TMDeveloper.ComponentModel.Services.Data.TmDataManager m_tmDataManager = null;
        /// <summary>
        /// Evaluates to ResourceKind = 'Resource', because concatenating the enum value inserts its
        /// name; applied to every view passed to the control.
        /// </summary>
        private readonly string m_resourceKindFilter = "ResourceKind = '" + ResourceKind.Resource + "'";
        /// <summary>
        /// Base filter of the catalog; the lookups below narrow it temporarily and put it back in
        /// their finally blocks.
        /// </summary>
        private string m_componentFilter = "Category = 'ConnectionModule'";

        public ConnectionExplorer()
        {
            Initialize();
        }

        public ConnectionExplorer(IServiceContainer services)
            : base(services)
        {
            Initialize();
        }

        #region Public methods

        public override Control ExplorerControl
        {
            get { return m_control; }
        }

        public override System.Guid ToolWindowGuid
        {
            get { return ConnectionToolWindowGuid; }
        }

        #endregion

        #region Private methods

        private void Initialize()
        {
            // Registers this instance so other code can resolve the explorer by its type from the
            // same container.
            AddService(typeof(ConnectionExplorer), this);

            #region Set m_componentManager and listen for DataViewChange
            // The component manager is mandatory and construction fails with an exception without
            // it, whereas the data manager and designer service below are optional and only leave
            // their features inactive when absent.
            if (m_componentManager == null)
            {
                m_componentManager = (Agilent.TMDeveloper.ComponentModel.Services.Data.ComponentManager)Services.GetService(typeof(Agilent.TMDeveloper.ComponentModel.Services.Data.ComponentManager));

                if (m_componentManager == null)
                {
                    throw new Exception(Properties.Resources.ComponentManagerNotAvailable);
                }

                m_componentManager.DataViewChanged += DataViewChanged;
                m_componentManager.ManagerRefreshing += ManagerRefreshing;
            }
            #endregion

            #region Set m_tmDataManager and listen for DataViewChange
            if (m_tmDataManager == null)
            {
                m_tmDataManager = (Agilent.TMDeveloper.ComponentModel.Services.Data.TmDataManager)GetService(typeof(Agilent.TMDeveloper.ComponentModel.Services.Data.TmDataManager));

                if (m_tmDataManager != null)
                {
                    m_tmDataManager.DataViewChanged += DataViewChanged;
                    m_tmDataManager.ManagerRefreshing += ManagerRefreshing;
                }
            }
            #endregion

            #region Set m_designerService if accessible
            if (m_designerService == null)
            {
                m_designerService = (TmDesignerSupportService)Services.GetService(typeof(TmDesignerSupportService));

                if (m_designerService != null)
                {
                    // Starts with the filter the designer service already holds; later
                    // FilterRequest events reread it.
                    m_filterParameters = m_designerService.ConnectionFilterParameters;
                    m_designerService.SelectedItemUsed += SelectedItemUsed;
                    m_designerService.FilterRequest += m_designerService_FilterRequest;
                }
            }
            #endregion

            #region Create connection explorer control
            if (m_control == null)
            {
                // Created last, after the services are wired; its Load handler performs the first
                // refresh.
                m_control = new ConnectionExplorerControl(this);
                m_control.Load += m_control_Load;
            }
            #endregion
        }

        public override void ShowExplorer()
        {
            ShowExplorer(m_control);
        }

        public bool IsBusy()
        {
            // The component manager needs no null check here because Initialize throws when it is
            // missing.
            return ((m_tmDataManager != null && m_tmDataManager.IsBusy()) ||
                    m_componentManager.IsBusy());
        }

        private void SetControlView()
        {
            // Nothing is shown until the control has a window handle and a data manager exists;
            // otherwise the call does nothing and a later Load or data change fills the view.
            if (m_control != null && m_control.IsHandleCreated && m_tmDataManager != null)
            {
                DataView view = m_tmDataManager.CreateView();
                view.RowFilter = m_resourceKindFilter;

                m_control.SetView(view, m_filterParameters);
            }
        }

        internal void SelectItem(ConnectionExplorerControl.ComponentView componentView)
        {
            // A null view means the selection was cleared, so the designer's selected toolbox item
            // is cleared too.
            if (componentView == null)
            {
                ClearItem();
                return;
            }

            if (m_designerService != null)
            {
                ToolboxItem item = CreateToolboxItem(componentView);
                // Passing this explorer as the owner lets SelectedItemUsed recognize later
                // notifications that concern its own item.
                m_designerService.SetSelectedToolboxItem(this, item);
            }
        }

        internal void ClearItem()
        {
            if (m_designerService != null)
            {
                m_designerService.SetSelectedToolboxItem(null, null);
            }
        }

        private TmToolboxItem CreateToolboxItem(ConnectionExplorerControl.ComponentView componentView)
        {
            TmToolboxItem item = new TmToolboxItem();
            string typename = string.Empty;

            #region Variables
            if (componentView != null)
            {
                typename = componentView.TypeName;

                item.SetAssemblyName(componentView.CodeBase, componentView.AssemblyName);
                item.TypeName = typename;
                item.DisplayName = GetName(typename);
                item.SupportsITmExecutable = componentView.SupportsITmExcutable;
                item.Category = componentView.Category;
                item.AcquisitionName = componentView.AcquisitionName;

                string kindRaw = componentView.ResourceKind;

                // A null or empty kind compares at or below the empty string, so the item is not a
                // resource; any other text must name a ResourceKind member, case ignored, or
                // Enum.Parse throws an ArgumentException that reaches the caller.
                if(string.Compare(kindRaw, string.Empty) <= 0)
                    item.IsAResource = false;
                else
                {
                    item.IsAResource = true;
                    item.ResourceKind = (ResourceKind)Enum.Parse(typeof(ResourceKind), kindRaw, true);
                }

            }

            // Refresh the bitmap so we have one in case it was changed.
            item.Bitmap = GetBitmap();
            #endregion

            return item;
        }

        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so a type name can sit inside a quoted RowFilter literal, e.g.
            // a'b becomes a''b; null passes through unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        #endregion

        #region Event handlers

        private void ManagerRefreshing(object sender, EventArgs e)
        {
            if (m_control != null)
            {
                m_control.TransitionToRefreshingState();
            }
        }

        private void DataViewChanged(object sender, Data.DataViewChangeEventArgs e)
        {
            // Either manager raising this rebuilds both the catalog and the control view,
            // whichever one changed.
            SetCatalog();
            SetControlView();
        }

        private void m_control_Load(object sender, EventArgs e)
        {
            // The component manager is refreshed unconditionally, the data manager only when it
            // was found.
            m_componentManager.FastRefresh(true);
            if (m_tmDataManager != null)
                m_tmDataManager.FastRefresh(true);

            SetCatalog();
            SetControlView();
        }

        private void SetCatalog()
        {
            m_componentCatalog = m_componentManager.CreateView();

            lock (m_componentCatalog)
            {
                m_componentCatalog.RowFilter = m_componentFilter;
            }
        }

        private void SelectedItemUsed(object sender, TmDesignerSupportServiceEventArgs e)
        {
            // Ignores notifications about items selected from other explorers.
            if (e.TmExplorer == this)
            {
                if (m_control != null && m_control.IsHandleCreated)
                {
                    m_control.ClearSelection();
                }
            }
        }

        internal DataRowView[] GetInterfaces(string typename)
        {
            string[] interfaces = new string[0];
            System.Collections.ArrayList rows = new System.Collections.ArrayList();

            // Locking the view manager's sync root keeps GetInterfaces and GetClass from
            // interleaving their temporary RowFilter changes on the shared catalog.
            lock (((System.Collections.ICollection)m_componentCatalog.DataViewManager).SyncRoot)
            {
                try
                {
                    // First finds the class row by its type name within the connection module
                    // category.
                    m_componentCatalog.RowFilter = m_componentFilter + " AND TypeName LIKE '" + EscapeFilterValue(typename) + "'";

                    if (m_componentCatalog.Count > 0)
                    {
                        DataRowView row = m_componentCatalog[0];
                        // Only the first matching row's Interfaces column is used.
                        interfaces = ComponentExplorer.Parse((string)row["Interfaces"]);

                        foreach (string interf in interfaces)
                        {
                            // Each interface is looked up across the whole catalog, without the
                            // category filter, and every matching row is collected; an interface
                            // with no row adds nothing.
                            m_componentCatalog.RowFilter = "TypeName LIKE '" + EscapeFilterValue(ComponentExplorer.ParseFullName(interf)) + "'";

                            foreach (DataRowView subrow in m_componentCatalog)
                            {
                                rows.Add(subrow);
                            }
                        }


                    }
                }
                catch { }
                finally
                {
                    // Restoring the base filter leaves the catalog in its normal state even when
                    // parsing or filtering throws, in which case the rows gathered so far are
                    // returned.
                    m_componentCatalog.RowFilter = m_componentFilter;
                }
            }

            return (DataRowView[])rows.ToArray(typeof(DataRowView));
        }

        internal DataRowView GetClass(string typename)
        {
            lock (((System.Collections.ICollection)m_componentCatalog.DataViewManager).SyncRoot)
            {
                // While the component manager is busy the lookup is skipped and null is returned
                // instead of reading the catalog mid-refresh.
                if (!m_componentManager.IsBusy())
                {
                    try
                    {
                        m_componentCatalog.RowFilter = m_componentFilter + " AND TypeName LIKE '" + EscapeFilterValue(typename) + "'";

                        if (m_componentCatalog.Count > 0)
                        {
                            // The row is taken before the finally block resets the filter; null
                            // results when nothing matches or the filter throws.
                            return m_componentCatalog[0];
                        }
                    }
                    catch { }
                    finally
                    {
                        m_componentCatalog.RowFilter = m_componentFilter;
                    }
                }
            }

            return null;
        }

        internal void RefreshManager()
        {
            m_componentManager.FastRefresh(true);
            // The component catalog gets a fast refresh while the data manager gets a full
            // Refresh.
            m_tmDataManager.Refresh(true);
        }

        private void m_designerService_ClearFilterRequest(object sender, EventArgs e)
        {
            ClearFilter();
        }

        private void m_designerService_FilterRequest(object sender, EventArgs e)
        {
            // Rereads the parameters from the designer service and reapplies them to the control.
            m_filterParameters = m_designerService.ConnectionFilterParameters;
            SetControlView();
        }

        /// <summary>
        /// Removes the filter on the explorer control.
        /// </summary>
        public void ClearFilter()
        {
            // Already unfiltered, so the view is not rebuilt.
            if (m_filterParameters == null)
                return;

            m_filterParameters = null;
            SetControlView();
        }

        /// <summary>
        /// Sets the filter on the explorer control.
        /// </summary>
        /// <param name="filter"></param>
        public void SetFilter(ConnectionFilterParameters filter)
        {
            // Unlike ClearFilter, always rebuilds the view, even when the filter is null or
            // unchanged.
            m_filterParameters = filter;
            SetControlView();
        }


        #endregion
    }
}
