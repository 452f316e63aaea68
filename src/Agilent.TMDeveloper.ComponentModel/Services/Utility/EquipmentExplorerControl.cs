/*
 * Shows station equipment configurations as a tree of configurations, assets, asset descriptors,
 * driver sessions and driver type or interface entries, and turns toolbar buttons, context menus,
 * keys, double-clicks and drags into calls on the EquipmentExplorer given to the constructor.
 * Every redraw goes through SetView, which marshals onto the control's thread, where
 * SetViewInternal snapshots each node's visual state, clears and rebuilds the nodes, then
 * reapplies the snapshot by matching tags or labels. Selection flows through UpdateSelection,
 * which records m_SelectedNode, publishes the node's object to the selection service and picks the
 * context menu whose handlers later read that node. Long operations report back through the
 * explorer's started, cancelled and completed events, which toggle buttons and drive three busy
 * monitors. Changes made to a store outside the control raise a prompt that can lead to a reload.
 */
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.InstrumentIO;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Implements ITmSelectionServiceUser so a host can hand it a selection service; until one is
    /// set, UpdateSelection still selects nodes and prepares menus but publishes nothing. Most
    /// handlers use m_EquipmentExplorer directly, so a fully working control needs the constructor
    /// that takes an explorer.
    /// </summary>
    [ToolboxBitmap(typeof(EquipmentExplorerControl))]
    internal class EquipmentExplorerControl : UserControl, ITmSelectionServiceUser
    {
        #region Fields

        private readonly int m_CleanConfigInfoImageIndex;
        /// <summary>
        /// Model and operation engine behind the tree. It is null only with the parameterless
        /// constructor, and then Initialize skips every event subscription and busy-delegate
        /// hookup.
        /// </summary>
        private readonly EquipmentExplorer m_EquipmentExplorer;
        private MenuItem addAssetDescriptorMenuItem;
        private MenuItem addAssetInfoMenuItem;
        private MenuItem addDriverSelectionToDesignerMenuItem;
        private MenuItem addInstrumentSessionMenuItem;
        private MenuItem addSessionToDesignerMenuItem;
        private MenuItem AllMenuItem;
        /// <summary>
        /// Image index for accessory assets; GetAssetImageIndex also returns it for a null asset or
        /// any asset that is not an instrument.
        /// </summary>
        private readonly int m_AccessoryImageIndex = 10;
        /// <summary>
        /// Search expression and label for the all-ports scope; FindInstruments falls back to this
        /// pair whenever it is given a null or empty label or expression.
        /// </summary>
        private readonly string m_AllIoExpression = "?*INSTR";
        private readonly string m_AllIoLabel = "Find instruments connected to all I/O ports";
        private MenuItem AsrlMenuItem;
        /// <summary>
        /// Each scope has an expression, passed to the explorer's FindInstruments, and a label,
        /// shown as the Find button's tool tip; the menu items copy both into the current-scope
        /// fields.
        /// </summary>
        private readonly string m_AsrlExpression = "ASRL[0-9]*::?*INSTR";
        private readonly string m_AsrlLabel = "Find configured ASRL (asynchronous serial) ports";

        private MenuItem assetApplyQueryResponseMenuItem;
        private MenuItem assetDescriptorAddToDesignerMenuItem;
        /// <summary>
        /// Handler delegates stored once by Initialize, so every submenu item built at run time by
        /// SetDriverTypeMenuItems and SetAssetDescriptorTypeMenuItems attaches the same handler
        /// instance.
        /// </summary>
        private EventHandler AssetDescriptorBrowseMenu_ClickHandler;
        private MenuItem assetDescriptorDeleteMenuItem;
        /// <summary>
        /// Context menus are not attached to tree nodes; SetContextMenu assigns one of them to the
        /// control itself each time a node is selected.
        /// </summary>
        private ContextMenu assetDescriptorMenu;
        private MenuItem assetDescriptorMenuDeleteSeparatorMenuItem;
        private readonly int m_AssetDescriptorImageIndex = 5;
        private EventHandler AssetDescriptorTypeMenu_ClickHandler;
        private ContextMenu assetMenu;
        private MenuItem assetMenuDeleteSeparatorMenuItem;
        private MenuItem assetQueryMenuItem;
        /// <summary>
        /// Base texts for the asset query items. SetAssetQueryMenuItems resets the items to these
        /// before appending an " at &lt;address&gt;" suffix, so reopening the menu never stacks
        /// suffixes, and SetSessionQueryMenuItems reuses them for the session menu.
        /// </summary>
        private readonly string m_AssetQueryAndUpdateMenuItemText = "Query and &Update ManufacturerInformation";
        private MenuItem assetQueryUpdateMenuItem;
        private readonly string m_AssetQueryNoUpdateMenuItemText = "&Query Identity";
        private MenuItem assetSendIdnNoUpdateMenuItem;
        /// <summary>
        /// Maps each Add Asset Descriptor submenu label to its TypeHolder.
        /// SetAssetDescriptorTypeMenuItems clears and refills it whenever an asset node is
        /// selected, and SetAssetDescriptorType reads it back by the clicked item's text.
        /// </summary>
        private readonly Hashtable m_AssetTypes = new Hashtable();
        private ImageList buttonImages;
        private ToolBarButton cancelButton;
        private readonly int m_ClassImageIndex = 6;
        /// <summary>
        /// Polls the component manager's IsBusy delegate to animate the status progress bar; its
        /// BusyCycleEnd event restores the tree and toolbar that TransitionToRefreshing disabled.
        /// </summary>
        private BusyManagerMonitor componentMgrBusyMonitor;
        private IContainer components;
        private MenuItem configQueryMenuItem;
        private MenuItem configQueryUpdateMenuItem;
        private MenuItem configScanIoMenuItem;
        private ContextMenu configurationMenu;
        private MenuItem deleteAssetMenuItem;
        private MenuItem deleteSessionMenuItem;
        /// <summary>
        /// Image for a configuration with unsaved changes; SetViewInternal picks between this and
        /// the clean image on every rebuild from IsDirty.
        /// </summary>
        private readonly int m_DirtyConfigInfoImageIndex = 1;
        private ContextMenu driverSelectionMenu;
        /// <summary>
        /// Animates the Find button while the explorer reports a find operation in progress;
        /// started by OperationStarted_Handler.
        /// </summary>
        private BusyManagerMonitor findInstrumentsBusyMonitor;
        private ToolBarButton findInstrumentsButton;
        /// <summary>
        /// Maps Add Instrument Driver submenu labels, including any category-and-tab prefix, to
        /// TypeHolders, so SetDriverType can resolve a click from the item's text alone.
        /// </summary>
        private readonly Hashtable m_DriverTypes = new Hashtable();
        private EventHandler DriverTechnologyMenu_ClickHandler;
        private readonly string m_gpibAndGpibVxiExpression = "GPIB?*INSTR";
        private readonly string m_gpibAndGpibVxiLabel = "Find instruments connected to GPIB and all GPIB-VXI ports";
        private MenuItem GpibAndGpibVxiMenuItem;
        private readonly string m_gpibExpression = "GPIB[0-9]*::?*INSTR";
        private readonly string m_gpibLabel = "Find instruments connected to GPIB ports";
        private MenuItem GpibMenuItem;
        private readonly string m_gpibVxiExpression = "GPIB-VXI?*INSTR";
        private readonly string m_gpibVxiLabel = "Find instruments connected to GPIB-VXI ports";
        private MenuItem GpibVxiMenuItem;
        private readonly int m_InstrumentDetectedImageIndex = 4;
        private readonly int m_InstrumentIoErrorImageIndex = 3;
        private readonly int m_InstrumentUndetectedImageIndex = 2;
        private ContextMenu interfaceContextMenu;
        private readonly int m_InterfaceImageIndex = 7;
        private ToolBarButton launchAceButton;
        private MenuItem launchAceMenuItem;
        private ContextMenu launchAppContextMenu;
        private MenuItem launchInteractiveIoMenuItem;
        private MenuItem launchIoMonitorMenuItem;
        private ToolBarButton launchSeparatorButton;
        private MenuItem launchVisaAssistantMenuItem;
        /// <summary>
        /// Activity of the most recently started operation, recorded by OperationStarted_Handler;
        /// the Cancel button uses it to choose which explorer cancel call to make.
        /// </summary>
        private Station.Activity m_CurrentActivity;
        /// <summary>
        /// Last node expanded in the tree; treeView1_DoubleClick treats a double-click on this same
        /// node as an expand gesture and adds nothing to the designer.
        /// </summary>
        private TreeNode m_ExpandedNode;
        /// <summary>
        /// Current find scope: the expression that the Find button and the configuration menu's
        /// Find item send, and the label shown as the Find button's tool tip. Initialize starts it
        /// at GPIB and each scope menu item replaces it.
        /// </summary>
        private string m_FindInstrumentsExpression;
        private string m_FindInstrumentsLabel;
        /// <summary>
        /// Tag mode matches saved and rebuilt nodes by object reference, Text mode by recomputed
        /// label. The Load handler and RefreshConfiguration switch to Text, and every
        /// SetViewInternal switches back to Tag after its restore step.
        /// </summary>
        private NodeCompareType m_NodeCompareType;
        /// <summary>
        /// Snapshot of every node's visual state, in pre-order, taken at the start of each rebuild
        /// and searched by FindNode while restoring.
        /// </summary>
        private readonly ArrayList m_PreviousNodeStates = new ArrayList();
        /// <summary>
        /// Last query choice made from the query dropdown; a plain click on the query button
        /// repeats it. Starts as query-and-update-all, matching the initial tool tip.
        /// </summary>
        private QueryAction m_QueryAction = QueryAction.QueryUpdateAll;
        private readonly string m_QueryNoUpdateAllToolTip = "Query Identity of All Instruments, no Update";
        private readonly string m_QueryUpdateAllToolTip = "Query Identity and Update All Instruments";
        /// <summary>
        /// Node recorded by the last UpdateSelection, or by RestoreVisualState when a saved state
        /// was selected; the delete, add-driver and add-descriptor handlers read its Tag.
        /// </summary>
        private TreeNode m_SelectedNode;
        /// <summary>
        /// Generic session images; the error image sits at the plain image plus one, the same
        /// offset SetViewInternal uses for icon pairs added at run time, so 8 maps to 9.
        /// </summary>
        private readonly int m_SessionErrImageIndex = 9;
        /// <summary>
        /// Caches the tree image index for each driver session configuration type, so each type's
        /// icons are requested and appended once; entries persist across rebuilds along with
        /// m_TreeImageList.
        /// </summary>
        private Hashtable m_SessionImageIndices;
        private readonly int m_SessionImageIndex = 8;
        private ITmSelectionService m_tmSelectionService;
        /// <summary>
        /// Run-time copy of treeNodeImages that the tree actually uses; session icons are appended
        /// here, leaving the designer-built list as loaded.
        /// </summary>
        private ImageList m_TreeImageList;
        private readonly string m_UsbExpression = "USB[0-9]*::?*INSTR";
        private readonly string m_UsbLabel = "Find instruments connected to USB ports";
        private MenuItem menuItem1;
        private Panel panel1;
        private BusyManagerMonitor queryIdentityBusyMonitor;
        private ContextMenu queryIdentityContextMenu;
        private MenuItem queryNoUpdateAllMenuItem;
        private MenuItem querySessionNoUpdateMenuItem;
        private MenuItem querySessionUpdateMenuItem;
        private MenuItem queryUpdateAllMenuItem;
        private ToolBarButton refreshButton;
        private MenuItem refreshConfigurationMenuItem;
        private ToolBarButton saveButton;
        private MenuItem saveConfigurationMenuItem;
        private MenuItem sendIdnUpdateMenuItem;
        private ContextMenu sessionMenu;
        private MenuItem sessionMenuDeleteSeparatorMenuItem;
        private MenuItem sessionSendIdnNoUpdateMenuItem;
        private MenuItem sessionSendIdnUpdateMenuItem;
        private StatusProgressCombo statusProgressCombo1;
        private ToolBar toolBar1;
        private ToolBarButton toolBarFindInstrumentsSeparator;
        private ImageList treeNodeImages;
        private TreeView treeView1;
        private MenuItem UsbMenuItem;
        private readonly string m_VxiExpression = "?*VXI[0-9]*::?*INSTR";
        private readonly string m_VxiLabel = "Find instruments connected to VXI ports";
        private MenuItem VxiMenuItem;
        private ToolBarButton idQueryButton;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the UI with no explorer attached; Initialize then skips all explorer-dependent
        /// hookups.
        /// </summary>
        public EquipmentExplorerControl()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// The explorer is stored before Initialize runs, because Initialize subscribes to its
        /// events and reads its busy delegates.
        /// </summary>
        public EquipmentExplorerControl(EquipmentExplorer equipmentExplorer)
        {
            m_EquipmentExplorer = equipmentExplorer;

            // InitializeComponent must run first, since Initialize reads the buttons, status
            // combo, busy monitors and image list it creates.
            InitializeComponent();
            Initialize();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Exposes the tree's height; reads 0 and ignores writes when the tree does not exist.
        /// </summary>
        public int DetailRegionHeight
        {
            get
            {
                if (treeView1 != null)
                {
                    return treeView1.Height;
                }
                return 0;
            }
            set
            {
                if (treeView1 != null)
                {
                    treeView1.Height = value;
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Rule CompareNode applies when matching a saved TreeNodeVisualState to a newly built
        /// node.
        /// </summary>
        internal enum NodeCompareType
        {
            Text,
            Tag
        }

        /// <summary>
        /// Scope of an identity query and whether the response updates manufacturer information;
        /// only QueryUpdateSelected and QueryUpdateAll make isUpdate true in QueryIdentity.
        /// </summary>
        internal enum QueryAction
        {
            QueryUpdateSelected,
            QueryNoUpdateSelected,
            QueryUpdateAll,
            QueryNoUpdateAll
        }

        #region Delegates

        /// <summary>
        /// Delegate shapes for Control.Invoke, so the setter methods below can run on the thread
        /// that owns each control.
        /// </summary>
        private delegate void SetStatusTextState(string text);

        private delegate void SetToolBarEnabledState(bool state);

        private delegate void SetTreeViewEnabledState(bool state);

        /// <summary>
        /// Matches SetViewInternal, so SetView can marshal the rebuild onto the control's thread.
        /// </summary>
        private delegate void SetViewInvoker(Station.StnDom dom);

        #endregion Delegates

        #region Methods

        /// <summary>
        /// Completes construction after InitializeComponent: sets the default find scope, caches
        /// menu handlers, subscribes to explorer events, gives each busy monitor an indicator and a
        /// poll delegate, and consolidates node images. The indicators need the buttons and status
        /// combo to exist, and the tree is handed m_TreeImageList only after the copy holds the
        /// base images.
        /// </summary>
        private void Initialize()
        {
            m_FindInstrumentsLabel = m_gpibLabel;
            m_FindInstrumentsExpression = m_gpibExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;

            DriverTechnologyMenu_ClickHandler = DriverTechnologyMenu_Click;
            AssetDescriptorTypeMenu_ClickHandler = AssetDescriptorTypeMenu_Click;
            AssetDescriptorBrowseMenu_ClickHandler = AssetDescriptorBrowseMenu_Click;
            // Tag comparison is the default; the Load handler later switches to Text so the first
            // rebuild after loading matches nodes by label.
            m_NodeCompareType = NodeCompareType.Tag;
            if (m_EquipmentExplorer != null)
            {
                // Dispose removes these same handlers; otherwise the explorer's event lists would
                // keep referring to this control after it is gone.
                m_EquipmentExplorer.ExternalDataChanged += m_EquipmentExplorer_ExternalDataChanged;
                m_EquipmentExplorer.OperationStarted += OperationStarted_Handler;
                m_EquipmentExplorer.OperationCancelled += OperationCancelled_Handler;
                m_EquipmentExplorer.OperationCompleted += OperationCompleted_Handler;
                m_EquipmentExplorer.ComponentManagerChanged += m_EquipmentExplorer_ComponentManagerChanged;
            }

            // Progress-bar indicator for the component manager monitor, advancing one step per
            // tick.
            ProgressBarBusyIndicator pbi = new ProgressBarBusyIndicator();
            pbi.StatusProgressCombo = statusProgressCombo1;
            pbi.ParentControl = statusProgressCombo1.Parent;
            pbi.Step = 1;
            componentMgrBusyMonitor.BusyCycleEnd += componentManagerBusyCycle_End;
            componentMgrBusyMonitor.Indicator = pbi;
            // This 125 ms interval replaces the 250 ms set in InitializeComponent, because it is
            // assigned later.
            componentMgrBusyMonitor.TimerInterval = 125;
            if (m_EquipmentExplorer != null)
            {
                componentMgrBusyMonitor.SetBusyDelegate(m_EquipmentExplorer.ComponentManager.IsBusy);
            }

            ToolBarButtonBusyIndicator btnBusyIndFind = new ToolBarButtonBusyIndicator();
            // Frames 0 to 3 of buttonImages animate the Find button; frame 0 is also the button's
            // resting image.
            btnBusyIndFind.ImageIndices = new int[]{0, 1, 2, 3};
            btnBusyIndFind.Button = findInstrumentsButton;
            btnBusyIndFind.ParentControl = findInstrumentsButton.Parent;
            findInstrumentsBusyMonitor.Indicator = btnBusyIndFind;
            if (m_EquipmentExplorer != null)
            {
                findInstrumentsBusyMonitor.SetBusyDelegate(m_EquipmentExplorer.IsFindInstrumentsOperationInProgress);
            }

            ToolBarButtonBusyIndicator btnBusyIndIdn = new ToolBarButtonBusyIndicator();
            // Frames 7 to 10 animate the query button, starting from its resting image 7.
            btnBusyIndIdn.ImageIndices = new int[]{7, 8, 9, 10};
            btnBusyIndIdn.Button = idQueryButton;
            btnBusyIndIdn.ParentControl = idQueryButton.Parent;
            queryIdentityBusyMonitor.Indicator = btnBusyIndIdn;
            if (m_EquipmentExplorer != null)
            {
                queryIdentityBusyMonitor.SetBusyDelegate(m_EquipmentExplorer.IsQueryOperationInProgress);
            }

            // Brings the query tool tip in line with the initial m_QueryAction,
            // query-and-update-all.
            UpdateQueryButtonToolTipText(null);

            // consolidate the tree's image list:

            m_SessionImageIndices = new Hashtable();

            // Created in the components container, so it is disposed with the other components.
            m_TreeImageList = new ImageList(components);
            m_TreeImageList.ImageSize = new Size(16, 16);
            m_TreeImageList.TransparentColor = Color.Transparent;
            // Images are copied in order, so each keeps its index, for example index 4 stays 4,
            // and the image index constants in the fields remain valid for the copy.
            foreach (Image image in treeNodeImages.Images)
            {
                m_TreeImageList.Images.Add(image);
            }
            treeView1.ImageList = m_TreeImageList;
        }

        /// <summary>
        /// Unsubscribes from the explorer whether or not disposing is true, then disposes the
        /// components container, which holds the image lists and busy monitors, only on the
        /// disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_EquipmentExplorer != null)
            {
                m_EquipmentExplorer.OperationStarted -= OperationStarted_Handler;
                m_EquipmentExplorer.OperationCancelled -= OperationCancelled_Handler;
                m_EquipmentExplorer.OperationCompleted -= OperationCompleted_Handler;
                m_EquipmentExplorer.ExternalDataChanged -= m_EquipmentExplorer_ExternalDataChanged;
                m_EquipmentExplorer.ComponentManagerChanged -= m_EquipmentExplorer_ComponentManagerChanged;
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the tree, toolbar, status combo, context menus and busy monitors, wires every
        /// event handler, and loads both image lists from the resources. Controls go into panel1 as
        /// tree, toolbar, status combo; WinForms docks the last-added control first, so the status
        /// bar takes the bottom edge, the toolbar the top, and the Fill tree the remaining space.
        /// The tree's image list set here is replaced by m_TreeImageList in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ResourceManager resources = new ResourceManager(typeof(EquipmentExplorerControl));
            panel1 = new Panel();
            treeView1 = new TreeView();
            treeNodeImages = new ImageList(components);
            toolBar1 = new ToolBar();
            refreshButton = new ToolBarButton();
            saveButton = new ToolBarButton();
            toolBarFindInstrumentsSeparator = new ToolBarButton();
            findInstrumentsButton = new ToolBarButton();
            interfaceContextMenu = new ContextMenu();
            GpibMenuItem = new MenuItem();
            GpibVxiMenuItem = new MenuItem();
            GpibAndGpibVxiMenuItem = new MenuItem();
            VxiMenuItem = new MenuItem();
            UsbMenuItem = new MenuItem();
            AsrlMenuItem = new MenuItem();
            menuItem1 = new MenuItem();
            AllMenuItem = new MenuItem();
            idQueryButton = new ToolBarButton();
            queryIdentityContextMenu = new ContextMenu();
            queryUpdateAllMenuItem = new MenuItem();
            queryNoUpdateAllMenuItem = new MenuItem();
            cancelButton = new ToolBarButton();
            launchSeparatorButton = new ToolBarButton();
            launchAceButton = new ToolBarButton();
            launchAppContextMenu = new ContextMenu();
            launchAceMenuItem = new MenuItem();
            launchVisaAssistantMenuItem = new MenuItem();
            launchInteractiveIoMenuItem = new MenuItem();
            launchIoMonitorMenuItem = new MenuItem();
            buttonImages = new ImageList(components);
            statusProgressCombo1 = new StatusProgressCombo();
            sessionMenu = new ContextMenu();
            querySessionUpdateMenuItem = new MenuItem();
            sessionSendIdnUpdateMenuItem = new MenuItem();
            querySessionNoUpdateMenuItem = new MenuItem();
            sessionSendIdnNoUpdateMenuItem = new MenuItem();
            addSessionToDesignerMenuItem = new MenuItem();
            sessionMenuDeleteSeparatorMenuItem = new MenuItem();
            deleteSessionMenuItem = new MenuItem();
            configurationMenu = new ContextMenu();
            refreshConfigurationMenuItem = new MenuItem();
            saveConfigurationMenuItem = new MenuItem();
            configScanIoMenuItem = new MenuItem();
            addAssetInfoMenuItem = new MenuItem();
            configQueryUpdateMenuItem = new MenuItem();
            configQueryMenuItem = new MenuItem();
            findInstrumentsBusyMonitor = new BusyManagerMonitor(components);
            queryIdentityBusyMonitor = new BusyManagerMonitor(components);
            componentMgrBusyMonitor = new BusyManagerMonitor(components);
            assetMenu = new ContextMenu();
            addInstrumentSessionMenuItem = new MenuItem();
            addAssetDescriptorMenuItem = new MenuItem();
            assetQueryUpdateMenuItem = new MenuItem();
            sendIdnUpdateMenuItem = new MenuItem();
            assetQueryMenuItem = new MenuItem();
            assetSendIdnNoUpdateMenuItem = new MenuItem();
            assetApplyQueryResponseMenuItem = new MenuItem();
            assetMenuDeleteSeparatorMenuItem = new MenuItem();
            deleteAssetMenuItem = new MenuItem();
            assetDescriptorMenu = new ContextMenu();
            assetDescriptorAddToDesignerMenuItem = new MenuItem();
            assetDescriptorMenuDeleteSeparatorMenuItem = new MenuItem();
            assetDescriptorDeleteMenuItem = new MenuItem();
            driverSelectionMenu = new ContextMenu();
            addDriverSelectionToDesignerMenuItem = new MenuItem();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            //
            panel1.Controls.Add(treeView1);
            panel1.Controls.Add(toolBar1);
            panel1.Controls.Add(statusProgressCombo1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(200, 416);
            panel1.TabIndex = 0;
            // 
            // treeView1
            //
            treeView1.BorderStyle = BorderStyle.FixedSingle;
            treeView1.Dock = DockStyle.Fill;
            treeView1.ImageList = treeNodeImages;
            treeView1.Location = new Point(0, 28);
            treeView1.Name = "treeView1";
            treeView1.Size = new Size(200, 366);
            treeView1.TabIndex = 1;
            treeView1.MouseDown += treeView1_MouseDown;
            treeView1.AfterExpand += treeView1_AfterExpand;
            treeView1.Click += treeView1_Click;
            treeView1.KeyUp += treeView1_KeyUp;
            treeView1.DoubleClick += treeView1_DoubleClick;
            treeView1.AfterSelect += treeView1_AfterSelect;
            treeView1.ItemDrag += treeView1_ItemDrag;
            // 
            // treeNodeImages
            //
            treeNodeImages.ImageSize = new Size(16, 16);
            treeNodeImages.ImageStream = (ImageListStreamer)resources.GetObject("treeNodeImages.ImageStream");
            treeNodeImages.TransparentColor = Color.Transparent;
            // 
            // toolBar1
            //
            toolBar1.Appearance = ToolBarAppearance.Flat;
            toolBar1.Buttons.AddRange(new[]{refreshButton, saveButton, toolBarFindInstrumentsSeparator, findInstrumentsButton, idQueryButton, cancelButton, launchSeparatorButton, launchAceButton});
            toolBar1.DropDownArrows = true;
            toolBar1.ImageList = buttonImages;
            toolBar1.Location = new Point(0, 0);
            toolBar1.Name = "toolBar1";
            toolBar1.ShowToolTips = true;
            toolBar1.Size = new Size(200, 28);
            toolBar1.TabIndex = 0;
            toolBar1.TextAlign = ToolBarTextAlign.Right;
            toolBar1.ButtonClick += toolBar1_ButtonClick;
            // 
            // refreshButton
            //
            refreshButton.ImageIndex = 5;
            refreshButton.Tag = "";
            refreshButton.ToolTipText = "Reload Selected Configuration";
            // 
            // saveButton
            //
            saveButton.ImageIndex = 4;
            saveButton.ToolTipText = "Save Selected Configuration";
            // 
            // toolBarFindInstrumentsSeparator
            //
            toolBarFindInstrumentsSeparator.Style = ToolBarButtonStyle.Separator;
            // 
            // findInstrumentsButton
            //
            findInstrumentsButton.DropDownMenu = interfaceContextMenu;
            findInstrumentsButton.ImageIndex = 0;
            findInstrumentsButton.Style = ToolBarButtonStyle.DropDownButton;
            findInstrumentsButton.Tag = "";
            findInstrumentsButton.ToolTipText = "Find instruments connected to all configured I/O ports";
            // 
            // interfaceContextMenu
            //
            interfaceContextMenu.MenuItems.AddRange(new[]{GpibMenuItem, GpibVxiMenuItem, GpibAndGpibVxiMenuItem, VxiMenuItem, UsbMenuItem, AsrlMenuItem, menuItem1, AllMenuItem});
            // 
            // GpibMenuItem
            // 
            GpibMenuItem.Index = 0;
            GpibMenuItem.Text = "GPIB";
            GpibMenuItem.Click += gpibMenuItem_Click;
            // 
            // GpibVxiMenuItem
            // 
            GpibVxiMenuItem.Index = 1;
            GpibVxiMenuItem.Text = "GPIB-VXI";
            GpibVxiMenuItem.Click += GpibVxiMenuItem_Click;
            // 
            // GpibAndGpibVxiMenuItem
            // 
            GpibAndGpibVxiMenuItem.Index = 2;
            GpibAndGpibVxiMenuItem.Text = "GPIB and GPIB-VXI";
            GpibAndGpibVxiMenuItem.Click += GpibAndGpibVxiMenuItem_Click;
            // 
            // VxiMenuItem
            // 
            VxiMenuItem.Index = 3;
            VxiMenuItem.Text = "VXI";
            VxiMenuItem.Click += VxiMenuItem_Click;
            // 
            // UsbMenuItem
            // 
            UsbMenuItem.Index = 4;
            UsbMenuItem.Text = "USB";
            UsbMenuItem.Click += UsbMenuItem_Click;
            // 
            // AsrlMenuItem
            // 
            AsrlMenuItem.Index = 5;
            AsrlMenuItem.Text = "ASRL";
            AsrlMenuItem.Click += AsrlMenuItem_Click;
            // 
            // menuItem1
            // 
            menuItem1.Index = 6;
            menuItem1.Text = "-";
            // 
            // AllMenuItem
            // 
            AllMenuItem.Index = 7;
            AllMenuItem.Text = "All";
            AllMenuItem.Click += AllMenuItem_Click;
            // 
            // idQueryButton
            //
            idQueryButton.DropDownMenu = queryIdentityContextMenu;
            idQueryButton.ImageIndex = 7;
            idQueryButton.Style = ToolBarButtonStyle.DropDownButton;
            idQueryButton.ToolTipText = "Query ID (send *IDN?, read response) and Update Manufacturer Information of All Instruments";
            // 
            // queryIdentityContextMenu
            //
            queryIdentityContextMenu.MenuItems.AddRange(new[]{queryUpdateAllMenuItem, queryNoUpdateAllMenuItem});
            // 
            // queryUpdateAllMenuItem
            // 
            queryUpdateAllMenuItem.Index = 0;
            queryUpdateAllMenuItem.Text = "Query and &Update All";
            queryUpdateAllMenuItem.Click += queryUpdateAllMenuItem_Click;
            // 
            // queryNoUpdateAllMenuItem
            // 
            queryNoUpdateAllMenuItem.Index = 1;
            queryNoUpdateAllMenuItem.Text = "&Query All, no Update";
            queryNoUpdateAllMenuItem.Click += queryNoUpdateAllMenuItem_Click;
            // 
            // cancelButton
            //
            cancelButton.Enabled = false;
            cancelButton.ImageIndex = 6;
            cancelButton.Tag = "";
            cancelButton.ToolTipText = "Cancel the Find or Query operation";
            // 
            // launchSeparatorButton
            //
            launchSeparatorButton.Style = ToolBarButtonStyle.Separator;
            // 
            // launchAceButton
            //
            launchAceButton.DropDownMenu = launchAppContextMenu;
            launchAceButton.ImageIndex = 11;
            launchAceButton.Style = ToolBarButtonStyle.DropDownButton;
            launchAceButton.ToolTipText = "Launch Agilent I/O Applications";
            // 
            // launchAppContextMenu
            //
            launchAppContextMenu.MenuItems.AddRange(new[]{launchAceMenuItem, launchVisaAssistantMenuItem, launchInteractiveIoMenuItem, launchIoMonitorMenuItem});
            // 
            // launchAceMenuItem
            // 
            launchAceMenuItem.Index = 0;
            launchAceMenuItem.Text = "Agilent IO Connection Expert";
            launchAceMenuItem.Click += launchAceMenuItem_Click;
            // 
            // launchVisaAssistantMenuItem
            // 
            launchVisaAssistantMenuItem.Index = 1;
            launchVisaAssistantMenuItem.Text = "Agilent VISA Assistant";
            launchVisaAssistantMenuItem.Click += launchVisaAssistantMenuItem_Click;
            // 
            // launchInteractiveIoMenuItem
            // 
            launchInteractiveIoMenuItem.Index = 2;
            launchInteractiveIoMenuItem.Text = "Agilent Interactive IO";
            launchInteractiveIoMenuItem.Click += launchInteractiveIoMenuItem_Click;
            // 
            // launchIoMonitorMenuItem
            // 
            launchIoMonitorMenuItem.Index = 3;
            launchIoMonitorMenuItem.Text = "Agilent IO Monitor";
            launchIoMonitorMenuItem.Click += launchIoMonitorMenuItem_Click;
            // 
            // buttonImages
            //
            buttonImages.ImageSize = new Size(16, 16);
            buttonImages.ImageStream = (ImageListStreamer)resources.GetObject("buttonImages.ImageStream");
            buttonImages.TransparentColor = Color.Transparent;
            // 
            // statusProgressCombo1
            //
            statusProgressCombo1.Dock = DockStyle.Bottom;
            statusProgressCombo1.Location = new Point(0, 394);
            statusProgressCombo1.Max = 100;
            statusProgressCombo1.Min = 0;
            statusProgressCombo1.Name = "statusProgressCombo1";
            statusProgressCombo1.Size = new Size(200, 22);
            statusProgressCombo1.StatusText = "Ready";
            statusProgressCombo1.Step = 10;
            statusProgressCombo1.TabIndex = 2;
            statusProgressCombo1.Value = 0;
            // 
            // sessionMenu
            //
            sessionMenu.MenuItems.AddRange(new[]{querySessionUpdateMenuItem, querySessionNoUpdateMenuItem, addSessionToDesignerMenuItem, sessionMenuDeleteSeparatorMenuItem, deleteSessionMenuItem});
            // 
            // querySessionUpdateMenuItem
            // 
            querySessionUpdateMenuItem.Index = 0;
            querySessionUpdateMenuItem.MenuItems.AddRange(new[]{sessionSendIdnUpdateMenuItem});
            querySessionUpdateMenuItem.Text = "Query and &Update";
            // 
            // sessionSendIdnUpdateMenuItem
            // 
            sessionSendIdnUpdateMenuItem.Index = 0;
            sessionSendIdnUpdateMenuItem.Text = "send *IDN?, read response";
            sessionSendIdnUpdateMenuItem.Click += sessionSendIdnUpdateMenuItem_Click;
            // 
            // querySessionNoUpdateMenuItem
            // 
            querySessionNoUpdateMenuItem.Index = 1;
            querySessionNoUpdateMenuItem.MenuItems.AddRange(new[]{sessionSendIdnNoUpdateMenuItem});
            querySessionNoUpdateMenuItem.Text = "Query Only";
            // 
            // sessionSendIdnNoUpdateMenuItem
            // 
            sessionSendIdnNoUpdateMenuItem.Index = 0;
            sessionSendIdnNoUpdateMenuItem.Text = "send *IDN?, read response";
            sessionSendIdnNoUpdateMenuItem.Click += sessionSendIdnNoUpdateMenuItem_Click;
            // 
            // addSessionToDesignerMenuItem
            // 
            addSessionToDesignerMenuItem.Index = 2;
            addSessionToDesignerMenuItem.Text = "Add to Desi&gner";
            addSessionToDesignerMenuItem.Click += addSessionToDesignerMenuItem_Click;
            // 
            // sessionMenuDeleteSeparatorMenuItem
            // 
            sessionMenuDeleteSeparatorMenuItem.Index = 3;
            sessionMenuDeleteSeparatorMenuItem.Text = "-";
            // 
            // deleteSessionMenuItem
            // 
            deleteSessionMenuItem.Index = 4;
            deleteSessionMenuItem.Shortcut = Shortcut.Del;
            deleteSessionMenuItem.Text = "&Delete";
            deleteSessionMenuItem.Click += deleteSessionMenuItem_Click;
            // 
            // configurationMenu
            //
            configurationMenu.MenuItems.AddRange(new[]{refreshConfigurationMenuItem, saveConfigurationMenuItem, configScanIoMenuItem, addAssetInfoMenuItem, configQueryUpdateMenuItem, configQueryMenuItem});
            // 
            // refreshConfigurationMenuItem
            // 
            refreshConfigurationMenuItem.Index = 0;
            refreshConfigurationMenuItem.Text = "&Reload";
            refreshConfigurationMenuItem.Click += refreshConfigurationMenuItem_Click;
            // 
            // saveConfigurationMenuItem
            // 
            saveConfigurationMenuItem.Index = 1;
            saveConfigurationMenuItem.Text = "&Save";
            saveConfigurationMenuItem.Click += saveConfigurationMenuItem_Click;
            // 
            // configScanIoMenuItem
            // 
            configScanIoMenuItem.Index = 2;
            configScanIoMenuItem.Text = "&Find Instruments";
            configScanIoMenuItem.Click += configScanIoMenuItem_Click;
            // 
            // addAssetInfoMenuItem
            // 
            addAssetInfoMenuItem.Index = 3;
            addAssetInfoMenuItem.Text = "&Add Equipment";
            addAssetInfoMenuItem.Click += addAssetInfoMenuItem_Click;
            // 
            // configQueryUpdateMenuItem
            // 
            configQueryUpdateMenuItem.Index = 4;
            configQueryUpdateMenuItem.Text = "Query Identity and &Update Instruments";
            configQueryUpdateMenuItem.Click += configQueryUpdateMenuItem_Click;
            // 
            // configQueryMenuItem
            // 
            configQueryMenuItem.Index = 5;
            configQueryMenuItem.Text = "&Query Identity of Instruments";
            configQueryMenuItem.Click += configQueryMenuItem_Click;
            // 
            // findInstrumentsBusyMonitor
            //
            findInstrumentsBusyMonitor.Indicator = null;
            findInstrumentsBusyMonitor.TimerInterval = 350;
            // 
            // queryIdentityBusyMonitor
            //
            queryIdentityBusyMonitor.Indicator = null;
            queryIdentityBusyMonitor.TimerInterval = 350;
            // 
            // componentMgrBusyMonitor
            //
            componentMgrBusyMonitor.Indicator = null;
            componentMgrBusyMonitor.TimerInterval = 250;
            // 
            // assetMenu
            //
            assetMenu.MenuItems.AddRange(new[]{addInstrumentSessionMenuItem, addAssetDescriptorMenuItem, assetQueryUpdateMenuItem, assetQueryMenuItem, assetApplyQueryResponseMenuItem, assetMenuDeleteSeparatorMenuItem, deleteAssetMenuItem});
            // 
            // addInstrumentSessionMenuItem
            //
            addInstrumentSessionMenuItem.Index = 0;
            addInstrumentSessionMenuItem.Text = "Add &Instrument Driver";
            addInstrumentSessionMenuItem.Click += DriverTechnologyMenu_Click;
            // 
            // addAssetDescriptorMenuItem
            //
            addAssetDescriptorMenuItem.Index = 1;
            addAssetDescriptorMenuItem.Text = "Add &Asset Descriptor";
            addAssetDescriptorMenuItem.Click += AssetDescriptorTypeMenu_Click;
            // 
            // assetQueryUpdateMenuItem
            // 
            assetQueryUpdateMenuItem.Index = 2;
            assetQueryUpdateMenuItem.MenuItems.AddRange(new[]{sendIdnUpdateMenuItem});
            assetQueryUpdateMenuItem.Text = "Query and &Update ManufacturerInformation";
            // 
            // sendIdnUpdateMenuItem
            // 
            sendIdnUpdateMenuItem.Index = 0;
            sendIdnUpdateMenuItem.Text = "send *IDN?, read respnose";
            sendIdnUpdateMenuItem.Click += assetSendIdnUpdateMenuItem_Click;
            // 
            // assetQueryMenuItem
            // 
            assetQueryMenuItem.Index = 3;
            assetQueryMenuItem.MenuItems.AddRange(new[]{assetSendIdnNoUpdateMenuItem});
            assetQueryMenuItem.Text = "&Query Identity";
            // 
            // assetSendIdnNoUpdateMenuItem
            // 
            assetSendIdnNoUpdateMenuItem.Index = 0;
            assetSendIdnNoUpdateMenuItem.Text = "send *IDN?, read response";
            assetSendIdnNoUpdateMenuItem.Click += assetSendIdnNoUpdateMenuItem_Click;
            // 
            // assetApplyQueryResponseMenuItem
            // 
            assetApplyQueryResponseMenuItem.Index = 4;
            assetApplyQueryResponseMenuItem.Text = "Apply QueryResponse to &ManufacturerInformation";
            assetApplyQueryResponseMenuItem.Click += assetApplyQueryResponseMenuItem_Click;
            // 
            // assetMenuDeleteSeparatorMenuItem
            // 
            assetMenuDeleteSeparatorMenuItem.Index = 5;
            assetMenuDeleteSeparatorMenuItem.Text = "-";
            // 
            // deleteAssetMenuItem
            // 
            deleteAssetMenuItem.Index = 6;
            deleteAssetMenuItem.Shortcut = Shortcut.Del;
            deleteAssetMenuItem.Text = "&Delete";
            deleteAssetMenuItem.Click += deleteAssetMenuItem_Click;
            // 
            // assetDescriptorMenu
            //
            assetDescriptorMenu.MenuItems.AddRange(new[]{assetDescriptorAddToDesignerMenuItem, assetDescriptorMenuDeleteSeparatorMenuItem, assetDescriptorDeleteMenuItem});
            // 
            // assetDescriptorAddToDesignerMenuItem
            // 
            assetDescriptorAddToDesignerMenuItem.Index = 0;
            assetDescriptorAddToDesignerMenuItem.Text = "Add to Designer";
            assetDescriptorAddToDesignerMenuItem.Click += assetDescriptorAddToDesignerMenuItem_Click;
            // 
            // assetDescriptorMenuDeleteSeparatorMenuItem
            // 
            assetDescriptorMenuDeleteSeparatorMenuItem.Index = 1;
            assetDescriptorMenuDeleteSeparatorMenuItem.Text = "-";
            // 
            // assetDescriptorDeleteMenuItem
            // 
            assetDescriptorDeleteMenuItem.Index = 2;
            assetDescriptorDeleteMenuItem.Shortcut = Shortcut.Del;
            assetDescriptorDeleteMenuItem.Text = "Delete";
            assetDescriptorDeleteMenuItem.Click += assetDescriptorDeleteMenuItem_Click;
            // 
            // driverSelectionMenu
            //
            driverSelectionMenu.MenuItems.AddRange(new[]{addDriverSelectionToDesignerMenuItem});
            // 
            // addDriverSelectionToDesignerMenuItem
            //
            addDriverSelectionToDesignerMenuItem.Index = 0;
            addDriverSelectionToDesignerMenuItem.Text = "Add to Designer";
            addDriverSelectionToDesignerMenuItem.Click += addDriverSelectionToDesignerMenuItem_Click;
            // 
            // EquipmentExplorerControl
            //
            Controls.Add(panel1);
            Name = "EquipmentExplorerControl";
            Size = new Size(200, 416);
            Load += EquipmentExplorerControl_Load;
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Receives the host's selection service; a null service just stops UpdateSelection from
        /// publishing.
        /// </summary>
        void ITmSelectionServiceUser.SetSelectionService(ITmSelectionService selectionService)
        {
            m_tmSelectionService = selectionService;
        }

        /// <summary>
        /// Entry point for redrawing the tree from any thread: Invoke runs SetViewInternal on the
        /// control's thread and blocks until it returns. Before the handle exists the call does
        /// nothing, so a view pushed too early is dropped until the next SetView. Any exception,
        /// including one from the rebuild itself, is traced as a station warning and not rethrown.
        /// </summary>
        public void SetView(Station.StnDom dom)
        {
            try
            {
                SetViewInvoker setView = SetViewInternal;
                if (IsHandleCreated)
                {
                    Invoke(setView, new object[]{dom});
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(TmTraceSwitch.StationSwitch.TraceWarning, new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e, "In Equipment Explorer, exception ignored."));
            }
        }

        /// <summary>
        /// Starts instrument discovery for the configuration owning the selected node, first saving
        /// the scope so the Find button and tool tip repeat it. Without a resolvable configuration
        /// the user is asked to select one and nothing is searched.
        /// </summary>
        private void FindInstruments(string label, string expression)
        {
            Station.ConfigurationInfo config = GetConfiguration();
            if (config == null)
            {
                MessageBox.Show("Please select a configuration to update before performing Find Instruments.");
                return;
            }

            // string.Compare gives 0 for an empty string, a negative value for null against empty,
            // and a positive value for any non-empty string, so this tests null-or-empty; for
            // example a label of "" yields 0 and takes the all-ports fallback.
            if (string.Compare(label, string.Empty) <= 0 || string.Compare(expression, string.Empty) <= 0)
            {
                m_FindInstrumentsExpression = m_AllIoExpression;
                m_FindInstrumentsLabel = m_AllIoLabel;
            }
            else
            {
                m_FindInstrumentsExpression = expression;
                m_FindInstrumentsLabel = label;
            }
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;

            if (m_EquipmentExplorer != null)
            {
                // After the explorer starts the search, the configuration's first asset is
                // scrolled into view when a node with that exact object as Tag exists.
                m_EquipmentExplorer.FindInstruments(config, m_FindInstrumentsExpression);
                if (config.Assets.Count > 0)
                {
                    TreeNode selectThis = FindNodeMatchingTag(treeView1.Nodes, config.Assets[0]);
                    if (selectThis != null)
                    {
                        selectThis.EnsureVisible();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the configuration a command acts on: session, asset and descriptor nodes lead
        /// to it through their AssetInfo, and a configuration node is used as is. With nothing
        /// selected it falls back to the root only when exactly one node is shown; with no
        /// selection and zero or several roots, or with a driver type or interface node selected,
        /// it returns null.
        /// </summary>
        private Station.ConfigurationInfo GetConfiguration()
        {
            Station.ConfigurationInfo config = null;

            TreeNode currentNode = treeView1.SelectedNode;
            if (currentNode != null)
            {
                if (currentNode.Tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(currentNode.Tag.GetType()))
                {
                    config = ((Station.DriverSessionInfo) currentNode.Tag).AssetInfo.ConfigurationInfo;
                }
                else if (currentNode.Tag != null && typeof(Station.AssetInfo).IsAssignableFrom(currentNode.Tag.GetType()))
                {
                    config = ((Station.AssetInfo) currentNode.Tag).ConfigurationInfo;
                }
                else if (currentNode.Tag != null && typeof(Station.ConfigurationInfo).IsAssignableFrom(currentNode.Tag.GetType()))
                {
                    config = (Station.ConfigurationInfo) currentNode.Tag;
                }
                else if (currentNode.Tag != null && typeof(Station.AssetDescriptorHolder).IsAssignableFrom(currentNode.Tag.GetType()))
                {
                    config = ((Station.AssetDescriptorHolder) currentNode.Tag).AssetInfo.ConfigurationInfo;
                }
            }
            else if (treeView1.Nodes.Count == 1)
            {
                // The `as` cast yields null when the lone root's Tag is not a ConfigurationInfo.
                config = treeView1.Nodes[0].Tag as Station.ConfigurationInfo;
            }

            return config;
        }

        /// <summary>
        /// Once loaded, switches to Text comparison so the first rebuild matches saved nodes by
        /// label, and enables the toolbar and tree.
        /// </summary>
        private void EquipmentExplorerControl_Load(object sender, EventArgs e)
        {
            m_NodeCompareType = NodeCompareType.Text;
            toolBar1.Enabled = true;
            treeView1.Enabled = true;
        }

        /// <summary>
        /// Starts the executable at path; when no file is there, the user may browse for one. Any
        /// answer but Yes to the prompt, or cancelling the file dialog, returns without launching.
        /// The dialog opens in Program Files and accepts one .exe.
        /// </summary>
        private void LaunchApp(string name, string path)
        {
            if (!File.Exists(path))
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Multiselect = false;
                dlg.Filter = "Executables (.exe)|*.exe";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                // prompt for the location since it wasn't found in the default locations:
                if (MessageBox.Show(string.Format("The {0} application was not found. Would you like to browse for it?", name), "", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
                {
                    return;
                }

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Multiselect is off, so FileNames holds the single chosen file.
                path = dlg.FileNames[0];
            }

            // The browsed path is not stored here; each later launch asks CommonDirectories for
            // the default path again.
            Process.Start(path);
        }

        /// <summary>
        /// Each Launch helper resolves its tool's default path and passes a display name that
        /// LaunchApp uses only in its not-found prompt.
        /// </summary>
        private void LaunchVisaAssistant()
        {
            string path = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.VisaAssistant);
            LaunchApp("Agilent VISA Assistant", path);
        }

        private void LaunchAce()
        {
            string path = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.ConnectionExpert);
            LaunchApp("Agilent IO Connection Expert", path);
        }

        private void LaunchInteractiveIO()
        {
            string path = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.InteractiveIo);
            LaunchApp("Agilent InteractiveIO", path);
        }

        private void LaunchIOMonitor()
        {
            string path = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.IoMonitor);
            LaunchApp("Agilent IOMonitor", path);
        }

        /// <summary>
        /// Dispatches toolbar clicks by button identity. Save saves the resolved configuration;
        /// Reload asks before discarding changes; Find repeats the current scope; Cancel stops the
        /// operation last recorded by OperationStarted_Handler; the query button repeats the last
        /// dropdown choice. A click on a separator matches no branch.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (ReferenceEquals(e.Button, saveButton))
            {
                Station.ConfigurationInfo configuration = GetConfiguration();
                if (configuration != null)
                {
                    SaveConfiguration(configuration);
                }
            }
            else if (ReferenceEquals(e.Button, refreshButton))
            {
                Station.ConfigurationInfo configuration = GetConfiguration();
                if (configuration != null)
                {
                    string questionText = string.Format("Do you want to discard unsaved changes to {0}?", configuration.Name);
                    string caption = "T&M Equipment";
                    // A clean configuration is not reloaded from this button; only a dirty one is,
                    // after the user answers Yes.
                    if (configuration.IsDirty)
                    {
                        // No is the default button, so pressing Enter keeps the unsaved changes.
                        DialogResult answer = MessageBox.Show(this, questionText, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (answer == DialogResult.Yes)
                        {
                            RefreshConfiguration(configuration);
                        }
                    }
                }
            }
            else if (ReferenceEquals(e.Button, findInstrumentsButton))
            {
                FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
            }
            else if (ReferenceEquals(e.Button, cancelButton))
            {
                if (m_EquipmentExplorer != null)
                {
                    // Only find and identity query activities have a cancel call; for any other
                    // recorded activity the click does nothing.
                    switch (m_CurrentActivity)
                    {
                        case Station.Activity.FindInstruments:
                            m_EquipmentExplorer.CancelFindInstruments();
                            break;
                        case Station.Activity.QueryIdentity:
                            m_EquipmentExplorer.CancelQueryIdentity();
                            break;
                    }
                }
            }
            else if (ReferenceEquals(e.Button, launchAceButton))
            {
                LaunchAce();
            }
            else if (ReferenceEquals(e.Button, idQueryButton))
            {
                UpdateQueryButtonToolTipText(null);
                // The All actions go through the collection overload, which queries every
                // queryable asset under the selected configuration; the Selected actions query
                // only the selected node.
                if (m_QueryAction == QueryAction.QueryUpdateAll || m_QueryAction == QueryAction.QueryNoUpdateAll)
                {
                    QueryIdentity(treeView1.Nodes, m_QueryAction);
                }
                else
                {
                    QueryIdentity(treeView1.SelectedNode, m_QueryAction);
                }
            }
        }

        /// <summary>
        /// Setter targets for the Invoke calls in UpdateControlStates.
        /// </summary>
        private void SetTreeViewEnabled(bool state)
        {
            treeView1.Enabled = state;
        }

        private void SetToolBarEnabled(bool state)
        {
            toolBar1.Enabled = state;
        }

        private void SetStatusText(string text)
        {
            statusProgressCombo1.StatusText = text;
        }

        /// <summary>
        /// Runs when the component manager stops reporting busy: re-enables the tree and toolbar
        /// that TransitionToRefreshing disabled, sets the status text back to Ready, and sets the
        /// indicator's ShowUpdates to true.
        /// </summary>
        private void componentManagerBusyCycle_End(object sender, EventArgs e)
        {
            UpdateControlStates(true, true, "Ready");
            componentMgrBusyMonitor.Indicator.ShowUpdates = true;
        }

        /// <summary>
        /// Records the activity for the Cancel button and blocks the other long operation: a find
        /// disables the query button and animates Find, while any other activity disables Find and
        /// animates the query button. Cancel is enabled in both cases.
        /// </summary>
        private void OperationStarted_Handler(object sender, Station.OperationEventArgs e)
        {
            m_CurrentActivity = e.Activity;

            if (e.Activity == Station.Activity.FindInstruments)
            {
                idQueryButton.Enabled = false;
                findInstrumentsBusyMonitor.BeginBusyCycle();
            }
            else
            {
                findInstrumentsButton.Enabled = false;
                queryIdentityBusyMonitor.BeginBusyCycle();
            }
            cancelButton.Enabled = true;
        }

        /// <summary>
        /// Cancellation and completion restore the same state: both operation buttons enabled and
        /// Cancel disabled.
        /// </summary>
        private void OperationCancelled_Handler(object sender, EventArgs e)
        {
            findInstrumentsButton.Enabled = true;
            idQueryButton.Enabled = true;
            cancelButton.Enabled = false;
        }

        private void OperationCompleted_Handler(object sender, EventArgs e)
        {
            findInstrumentsButton.Enabled = true;
            idQueryButton.Enabled = true;
            cancelButton.Enabled = false;
        }

        /// <summary>
        /// Every selection change, by mouse or keyboard, passes through UpdateSelection.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateSelection(e.Node);
        }

        private void treeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (m_SelectedNode != null)
            {
                treeView1.SelectedNode = m_SelectedNode;
            }
        }

        /// <summary>
        /// Reasserts the node recorded by UpdateSelection after a click on the tree.
        /// </summary>
        private void treeView1_Click(object sender, EventArgs e)
        {
            if (m_SelectedNode != null)
            {
                treeView1.SelectedNode = m_SelectedNode;
            }
        }

        /// <summary>
        /// Selects the node under the pointer on any mouse button, so a right-click moves the
        /// selection and prepares the matching context menu before it opens. A press on empty space
        /// gives null, which UpdateSelection ignores.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = treeView1.GetNodeAt(e.X, e.Y);
            UpdateSelection(node);
        }

        /// <summary>
        /// The delete handlers act on m_SelectedNode; the `as` cast passes null to Remove when its
        /// Tag is of another type.
        /// </summary>
        private void assetDescriptorDeleteMenuItem_Click(object sender, EventArgs e)
        {
            Station.AssetDescriptorHolder assetDescriptorHolder = m_SelectedNode.Tag as Station.AssetDescriptorHolder;
            m_EquipmentExplorer.Remove(assetDescriptorHolder);
        }

        private void deleteSessionMenuItem_Click(object sender, EventArgs e)
        {
            Station.DriverSessionInfo driverSessionInfo = m_SelectedNode.Tag as Station.DriverSessionInfo;
            m_EquipmentExplorer.Remove(driverSessionInfo);
        }

        private void deleteAssetMenuItem_Click(object sender, EventArgs e)
        {
            Station.AssetInfo asset = m_SelectedNode.Tag as Station.AssetInfo;
            m_EquipmentExplorer.Remove(asset);
        }

        /// <summary>
        /// Each scope item stores its label and expression and updates the tool tip, then searches
        /// at once; FindInstruments stores the same pair again before searching.
        /// </summary>
        private void gpibMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_gpibLabel;
            m_FindInstrumentsExpression = m_gpibExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void GpibVxiMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_gpibVxiLabel;
            m_FindInstrumentsExpression = m_gpibVxiExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void GpibAndGpibVxiMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_gpibAndGpibVxiLabel;
            m_FindInstrumentsExpression = m_gpibAndGpibVxiExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void VxiMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_VxiLabel;
            m_FindInstrumentsExpression = m_VxiExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void UsbMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_UsbLabel;
            m_FindInstrumentsExpression = m_UsbExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void AsrlMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_AsrlLabel;
            m_FindInstrumentsExpression = m_AsrlExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void AllMenuItem_Click(object sender, EventArgs e)
        {
            m_FindInstrumentsLabel = m_AllIoLabel;
            m_FindInstrumentsExpression = m_AllIoExpression;
            findInstrumentsButton.ToolTipText = m_FindInstrumentsLabel;
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        /// <summary>
        /// Adds a new asset to the configuration resolved from the selection; without one nothing
        /// happens.
        /// </summary>
        private void addAssetInfoMenuItem_Click(object sender, EventArgs e)
        {
            Station.ConfigurationInfo configInfo = GetConfiguration();
            if (configInfo != null)
            {
                m_EquipmentExplorer.AddAssetInfo(configInfo);
            }
        }

        /// <summary>
        /// Starts a drag only for descriptor, driver type or interface, and session nodes, and only
        /// when the designer support service has a TmToolboxItem selected. The dragged data comes
        /// from that toolbox item, not from the node's Tag. MouseDown has already made the pressed
        /// node the SelectedNode tested here.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (sender is TreeView && ((TreeView) sender).SelectedNode != null)
            {
                TreeNode node = ((TreeView) sender).SelectedNode;
                if (node.Tag != null)
                {
                    if (typeof(Station.AssetDescriptorHolder).IsAssignableFrom(node.Tag.GetType()) ||
                        typeof(DriverSelection).IsAssignableFrom(node.Tag.GetType()) ||
                        typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
                    {
                        TmDesignerSupportService tss = m_EquipmentExplorer.TmDesignerSupportService;
                        if (tss != null)
                        {
                            TmToolboxItem item = tss.GetSelectedToolboxItem() as TmToolboxItem;
                            if (item != null)
                            {
                                DoDragDrop(tss.CreateDataObject(item), DragDropEffects.All);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the designer support service's selected toolbox item on the active designer's
        /// root component, for the same three node kinds that can be dragged. A missing selection,
        /// an unsupported tag, no designer event service, no support service or no active designer
        /// all make it return without action.
        /// </summary>
        private void AddToDesigner()
        {
            if (treeView1.SelectedNode == null)
            {
                return;
            }

            if (treeView1.SelectedNode.Tag != null)
            {

                if (typeof(Station.AssetDescriptorHolder).IsAssignableFrom(treeView1.SelectedNode.Tag.GetType()) ||
                    typeof(Station.DriverSessionInfo).IsAssignableFrom(treeView1.SelectedNode.Tag.GetType()) ||
                    typeof(DriverSelection).IsAssignableFrom(treeView1.SelectedNode.Tag.GetType()))
                {
                    TmDesignerSupportService tss = m_EquipmentExplorer.TmDesignerSupportService;
                    // The setting is added once; later calls find the key and leave the existing
                    // value in place.
                    if (tss != null && ! tss.Settings.Contains("PropertyName"))
                    {
                        tss.Settings.Add("PropertyName", "From Equipment Explorer Control");
                    }

                    IDesignerEventService dset = (IDesignerEventService) m_EquipmentExplorer.GetService(typeof(IDesignerEventService));
                    if (dset != null && tss != null)
                    {
                        IDesignerHost host = dset.ActiveDesigner;
                        if (host != null)
                        {
                            // ToolPicked asks the root component's designer, as an IToolboxUser,
                            // to create the picked tool on its design surface.
                            IToolboxUser user = host.GetDesigner(host.RootComponent)
                                                as IToolboxUser;
                            user.ToolPicked(tss.GetSelectedToolboxItem());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the selected node is the last node expanded, the double-click is taken as the
        /// gesture that expanded it, and nothing is added to the designer.
        /// </summary>
        private void treeView1_DoubleClick(object sender, EventArgs e)
        {
            if (! ReferenceEquals(m_ExpandedNode, treeView1.SelectedNode))
            {
                AddToDesigner();
            }
        }

        /// <summary>
        /// The three Add to Designer menu items all call AddToDesigner, which checks the node's tag
        /// type itself.
        /// </summary>
        private void assetDescriptorAddToDesignerMenuItem_Click(object sender, EventArgs e)
        {
            AddToDesigner();
        }

        private void addSessionToDesignerMenuItem_Click(object sender, EventArgs e)
        {
            AddToDesigner();
        }

        private void addDriverSelectionToDesignerMenuItem_Click(object sender, EventArgs e)
        {
            AddToDesigner();
        }

        private void queryNoUpdateMenuItem_Click(object sender, EventArgs e)
        {
            m_QueryAction = QueryAction.QueryNoUpdateSelected;
            if (treeView1.SelectedNode != null)
            {
                UpdateQueryButtonToolTipText(treeView1.SelectedNode.Tag as Station.AssetInfo);
            }
            QueryIdentity(treeView1.SelectedNode, m_QueryAction);
        }

        private void queryAndUpdateMenuItem_Click(object sender, EventArgs e)
        {
            m_QueryAction = QueryAction.QueryUpdateSelected;
            if (treeView1.SelectedNode != null)
            {
                UpdateQueryButtonToolTipText(treeView1.SelectedNode.Tag as Station.AssetInfo);
            }
            QueryIdentity(treeView1.SelectedNode, m_QueryAction);
        }

        /// <summary>
        /// Feeds the expand test in treeView1_DoubleClick.
        /// </summary>
        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            m_ExpandedNode = e.Node;
        }

        /// <summary>
        /// Stores the choice so the query button repeats it, refreshes the tool tip, then queries
        /// every queryable asset under the selected configuration.
        /// </summary>
        private void queryUpdateAllMenuItem_Click(object sender, EventArgs e)
        {
            m_QueryAction = QueryAction.QueryUpdateAll;
            if (treeView1.SelectedNode != null)
            {
                UpdateQueryButtonToolTipText(treeView1.SelectedNode.Tag as Station.AssetInfo);
            }
            QueryIdentity(treeView1.Nodes, m_QueryAction);
        }

        private void queryNoUpdateAllMenuItem_Click(object sender, EventArgs e)
        {
            m_QueryAction = QueryAction.QueryNoUpdateAll;
            if (treeView1.SelectedNode != null)
            {
                UpdateQueryButtonToolTipText(treeView1.SelectedNode.Tag as Station.AssetInfo);
            }
            QueryIdentity(treeView1.Nodes, m_QueryAction);
        }

        /// <summary>
        /// Adds at most one entry to two parallel lists: the asset behind node and the address to
        /// query it at. An asset node uses GetQueryAddress, while session and driver type or
        /// interface nodes use their session's configured address. A node with no tag, another tag
        /// type or no address adds nothing. An address already listed, compared by Equals, is
        /// skipped, so two sessions of one asset at the same address give one entry and the lists
        /// keep equal length.
        /// </summary>
        private void BuildAssetList(TreeNode node, ArrayList assets,
                                    ArrayList resourceNames)
        {
            if (node == null || node.Tag == null)
            {
                return;
            }
            Station.AssetInfo asset = null;
            VisaAddress qrsc = null;
            if (typeof(Station.AssetInfo).IsAssignableFrom(node.Tag.GetType()))
            {
                asset = (Station.AssetInfo) node.Tag;
                qrsc = GetQueryAddress(asset);
            }
            else if (typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
            {
                asset = ((Station.DriverSessionInfo) node.Tag).AssetInfo;
                DriverSessionConfiguration dsc = ((Station.DriverSessionInfo) node.Tag).DriverSessionConfiguration;
                if (dsc != null)
                {
                    qrsc = dsc.VisaResourceName;
                }
            }
            else if(typeof(DriverSelection).IsAssignableFrom(node.Tag.GetType()))
            {
                DriverSelection driverSelection = (DriverSelection) node.Tag;
                asset = driverSelection.DriverSessionInfo.AssetInfo;
                DriverSessionConfiguration dsc = driverSelection.DriverSessionInfo.DriverSessionConfiguration;
                if (dsc != null)
                {
                    qrsc = dsc.VisaResourceName;
                }
            }
            if (asset == null || qrsc == null)
            {
                return;
            }
            if (!resourceNames.Contains(qrsc))
            {
                assets.Add(asset);
                resourceNames.Add(qrsc);
            }
        }

        /// <summary>
        /// Walks the collection depth-first, each node before its children, so every descendant is
        /// offered to the single-node overload.
        /// </summary>
        private void BuildAssetList(TreeNodeCollection nodes, ArrayList assetList, ArrayList nameList)
        {
            foreach (TreeNode subNode in nodes)
            {
                BuildAssetList(subNode, assetList, nameList);
                BuildAssetList(subNode.Nodes, assetList, nameList);
            }
        }

        /// <summary>
        /// The session and asset query items query only the selected node with a fixed update
        /// choice and leave m_QueryAction unchanged.
        /// </summary>
        private void sessionSendIdnNoUpdateMenuItem_Click(object sender, EventArgs e)
        {
            QueryIdentity(treeView1.SelectedNode, QueryAction.QueryNoUpdateSelected);
        }

        private void sessionSendIdnUpdateMenuItem_Click(object sender, EventArgs e)
        {
            QueryIdentity(treeView1.SelectedNode, QueryAction.QueryUpdateSelected);
        }

        private void assetSendIdnNoUpdateMenuItem_Click(object sender, EventArgs e)
        {
            QueryIdentity(treeView1.SelectedNode, QueryAction.QueryNoUpdateSelected);
        }

        private void assetSendIdnUpdateMenuItem_Click(object sender, EventArgs e)
        {
            QueryIdentity(treeView1.SelectedNode, QueryAction.QueryUpdateSelected);
        }

        /// <summary>
        /// Queries every queryable asset under the configuration node of the current selection.
        /// Nothing runs when that node is not found or no asset yields an address.
        /// </summary>
        private void QueryIdentity(TreeNodeCollection nodes, QueryAction updateAction)
        {
            TreeNode configNode = FindNodeMatchingTag(treeView1.Nodes, GetConfiguration());
            if (configNode == null)
            {
                return;
            }

            // grab all assets that hold a session:

            ArrayList arrList = new ArrayList();
            ArrayList nameList = new ArrayList();
            // Starting from the configuration node's children reaches assets, sessions and driver
            // type nodes; the address check in BuildAssetList keeps one entry per address.
            BuildAssetList(configNode.Nodes, arrList, nameList);

            // Unequal counts would pair assets with the wrong addresses, so the query is abandoned
            // in that case.
            if (arrList.Count == 0 || arrList.Count != nameList.Count)
            {
                return;
            }

            // convert from array lists to a typed array list:

            VisaAddress[] resourceNames = (VisaAddress[]) nameList.ToArray(typeof(VisaAddress));
            // ToArray with an element type keeps the order, so index i of assets pairs with index
            // i of resourceNames. isUpdate is then true only for QueryUpdateAll and
            // QueryUpdateSelected: QueryNoUpdateAll fails the first test and QueryNoUpdateSelected
            // the second.
            Station.AssetInfo[] assets = (Station.AssetInfo[]) arrList.ToArray(typeof(Station.AssetInfo));

            // determine whether to update or not update the query information:

            bool isUpdate = updateAction != QueryAction.QueryNoUpdateAll && (!(updateAction == QueryAction.QueryNoUpdateSelected));

            // do the query update operation:

            m_EquipmentExplorer.QueryIdentity(assets, resourceNames, isUpdate);
            // After starting the query, scrolls to the first queried asset's node inside the
            // configuration.
            if (assets.Length > 0)
            {
                TreeNode scrollTo = FindNodeMatchingTag(configNode.Nodes, assets[0]);
                scrollTo.EnsureVisible();
            }
        }

        /// <summary>
        /// The configuration menu's Reload and Save pass the resolved configuration straight to the
        /// explorer, without the dirty check and prompt that the toolbar's Reload uses.
        /// </summary>
        private void refreshConfigurationMenuItem_Click(object sender, EventArgs e)
        {
            Station.ConfigurationInfo config = GetConfiguration();
            m_EquipmentExplorer.RefreshConfiguration(config);
        }

        private void saveConfigurationMenuItem_Click(object sender, EventArgs e)
        {
            Station.ConfigurationInfo config = GetConfiguration();
            m_EquipmentExplorer.SaveConfiguration(config);
        }

        private void closeConfigurationMenuItem_Click(object sender, EventArgs e)
        {
            Station.ConfigurationInfo config = GetConfiguration();
            m_EquipmentExplorer.Close(config);
        }

        /// <summary>
        /// Applies the selected asset's stored query response to its manufacturer information;
        /// SetAssetQueryMenuItems enables this item only when a response is present.
        /// </summary>
        private void assetApplyQueryResponseMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null && treeView1.SelectedNode.Tag != null && 
                typeof(Station.AssetInfo).IsAssignableFrom(treeView1.SelectedNode.Tag.GetType()))
            {
                Station.AssetInfo asset = (Station.AssetInfo) treeView1.SelectedNode.Tag;
                m_EquipmentExplorer.ParseQueryUpdateAsset(asset);
            }
        }

        private void launchAceMenuItem_Click(object sender, EventArgs e)
        {
            LaunchAce();
        }

        private void launchVisaAssistantMenuItem_Click(object sender, EventArgs e)
        {
            LaunchVisaAssistant();
        }

        private void launchInteractiveIoMenuItem_Click(object sender, EventArgs e)
        {
            LaunchInteractiveIO();
        }

        private void launchIoMonitorMenuItem_Click(object sender, EventArgs e)
        {
            LaunchIOMonitor();
        }

        /// <summary>
        /// Repeats the current find scope, as the Find toolbar button does.
        /// </summary>
        private void configScanIoMenuItem_Click(object sender, EventArgs e)
        {
            FindInstruments(m_FindInstrumentsLabel, m_FindInstrumentsExpression);
        }

        private void configQueryUpdateMenuItem_Click(object sender, EventArgs e)
        {
            // to apply to all almost all instruments we pass the TreeView's nodes to the method.

            if (treeView1.Nodes.Count > 0)
            {
                // SetContextMenu enables these query items only when the configuration holds at
                // least one instrument.
                QueryIdentity(treeView1.Nodes, QueryAction.QueryUpdateAll);
            }
        }

        private void configQueryMenuItem_Click(object sender, EventArgs e)
        {
            // to apply to all almost all instruments we pass the TreeView's nodes to the method.

            if (treeView1.Nodes.Count > 0)
            {
                QueryIdentity(treeView1.Nodes, QueryAction.QueryNoUpdateAll);
            }
        }

        /*
            Builds a list of assets for use by the query routines:	
        */

        private void QueryIdentity(TreeNode node, QueryAction updateAction)
        {
            // Only this node is examined, not its children: an asset node queries the asset, and a
            // session or driver type node queries through its session's address.
            ArrayList arrList = new ArrayList();
            ArrayList nameList = new ArrayList();
            BuildAssetList(node, arrList, nameList);
            // isUpdate follows the same rule as in the collection overload.
            if (arrList.Count > 0 && arrList.Count == nameList.Count)
            {
                Station.AssetInfo[] assets = (Station.AssetInfo[]) arrList.ToArray(typeof(Station.AssetInfo));
                VisaAddress[] resourceNames = (VisaAddress[]) nameList.ToArray(typeof(VisaAddress));
                bool isUpdate = updateAction != QueryAction.QueryNoUpdateAll && (! (updateAction == QueryAction.QueryNoUpdateSelected));
                m_EquipmentExplorer.QueryIdentity(assets, resourceNames, isUpdate);
            }
        }

        /// <summary>
        /// Handles a store change reported by an EquipmentConfigurationAdapter sender: a clean
        /// configuration is reloaded without asking, a dirty one only after the user confirms in
        /// the dialog. Senders of any other type are ignored.
        /// </summary>
        private void m_EquipmentExplorer_ExternalDataChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                // A file watcher raises this on a pool thread: prompt and refresh on the control's thread, as SetView does.
                Invoke(new EventHandler(m_EquipmentExplorer_ExternalDataChanged), new object[]{sender, e});
                return;
            }

            Station.EquipmentConfigurationAdapter adapter = sender as Station.EquipmentConfigurationAdapter;
            if (adapter != null)
            {
                bool refreshStore = false;
                Station.ConfigurationInfo cinfo = m_EquipmentExplorer.GetConfiguration(adapter);
                AcceptMergeDialog dlg = new AcceptMergeDialog();
                dlg.Title = string.Format("T&M Equipment");

                // The dialog's confirm action reads Merge when the adapter can merge on refresh
                // and Accept otherwise.
                if (adapter.IsRefreshMergeSupported)
                {
                    dlg.MergeAcceptAction = MergeAcceptAction.Merge;
                }
                else
                {
                    dlg.MergeAcceptAction = MergeAcceptAction.Accept;
                }

                if ( ! cinfo.IsDirty)
                {
                    // can stay quiet because there isn't any unsaved data lurking about:
                    refreshStore = true;
                }
                else
                {
                    string store = adapter.AdapterName;
                    // A file adapter is named by its file path in the message; other adapters by
                    // their adapter name.
                    if (adapter is Station.EquipmentConfigurationFileAdapter)
                    {
                        store = ((Station.EquipmentConfigurationFileAdapter) adapter).EquipmentConfigurationFile;
                    }

                    // prompt for a refresh while warning that unsaved changes will be obscured by doing so:
                    string phraseA = string.Format("The data in the external store, {0}, has been modified outside of T&M Equipment Explorer.", store);
                    string phraseB = string.Format("Choose whether to Accept or Ignore data modified outside of T&M Equipment Explorer.", store);
                    string phraseC = string.Format("Choose whether to Merge changes with externally modified data or to Ignore it.", store);
                    string[] lines = null;

                    // The four branches cover each combination of refresh-merge and save-merge
                    // support, each with its own explanation of what accepting or ignoring does
                    // and its own closing question; the last dialog is 20 pixels shorter.
                    if (! adapter.IsRefreshMergeSupported && ! adapter.IsSaveMergeSupported)
                    {
                        string phraseD = string.Format("If you choose Accept, a Refresh operation will be performed on the store and unsaved changes will be lost.", store);
                        string phraseE = string.Format("If you Ignore these updates, unsaved changes will be retained; however, a subsequent Save operation will overwrite the updates made outside of T&M Equipment Explorer.", store);
                        lines = new string[]{phraseA, string.Empty, phraseD, string.Empty, phraseE, string.Empty, string.Empty, phraseB};
                        dlg.Size = new Size(528, 240);
                        dlg.Lines = lines;
                    }
                    else if (adapter.IsRefreshMergeSupported && ! adapter.IsSaveMergeSupported)
                    {
                        string phraseD = string.Format("If you choose Merge, updates from the store and unsaved changes will be merged immediately.", store);
                        string phraseE = string.Format("If you Ignore these updates unsaved changes will be retained, but the updates made outside of T&M Equipment Explorer will be lost the next time you perform a Save operation on {0}.", store);
                        lines = new string[]{phraseA, string.Empty, phraseD, string.Empty, phraseE, string.Empty, string.Empty, phraseC};
                        dlg.Size = new Size(528, 240);
                        dlg.Lines = lines;
                    }
                    else if (! adapter.IsRefreshMergeSupported && adapter.IsSaveMergeSupported)
                    {
                        string phraseD = string.Format("If you choose Accept, a Refresh operation will be performed on {0} and unsaved changes will be lost.", store);
                        string phraseE = string.Format("You can safely Ignore these changes at this time; however, the next time you perform a Save operation on {0} unsaved changes will be merged with the data modified outside of T&M Equipment Explorer.", store);
                        lines = new string[]{phraseA, string.Empty, phraseD, phraseE, string.Empty, phraseB};
                        dlg.Size = new Size(528, 240);
                        dlg.Lines = lines;
                    }
                    else if (adapter.IsRefreshMergeSupported && adapter.IsSaveMergeSupported)
                    {
                        string phraseD = string.Format("If you choose Merge, updates from the store and unsaved changes will be merged immediately.");
                        string phraseE = string.Format("You can safely Ignore these changes at this time; the next time you perform a Save operation on {0} unsaved changes will be merged with the data modified outside of T&M Equipment Explorer.", store);
                        lines = new string[]{phraseA, string.Empty, phraseD, phraseE, string.Empty, phraseC};
                        dlg.Size = new Size(528, 220);
                        dlg.Lines = lines;
                    }

                    // OK stands for Accept or Merge; any other result keeps the unsaved data and
                    // leaves the store unreloaded.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        refreshStore = true;
                    }
                }
					
                if (refreshStore)
                {
                    // tell the adapter to ask its store for newly-modified data:
                    m_EquipmentExplorer.RefreshConfiguration(cinfo);
                }
            }
        }

        /// <summary>
        /// Sets tree and toolbar enablement and the status text from any thread. Each control is
        /// checked on its own: off-thread updates go through Invoke, which blocks until done, and
        /// are skipped while that control has no handle; on-thread updates apply directly.
        /// </summary>
        private void UpdateControlStates(bool treeViewState, bool toolBarState, string statusText)
        {
            if (treeView1.InvokeRequired)
            {
                SetTreeViewEnabledState invoker = SetTreeViewEnabled;
                if (treeView1.IsHandleCreated)
                {
                    treeView1.Invoke(invoker, new object[]{treeViewState});
                }
            }
            else
            {
                treeView1.Enabled = treeViewState;
            }

            if (toolBar1.InvokeRequired)
            {
                SetToolBarEnabledState invoker = SetToolBarEnabled;
                if (toolBar1.IsHandleCreated)
                {
                    toolBar1.Invoke(invoker, new object[]{toolBarState});
                }
            }
            else
            {
                toolBar1.Enabled = toolBarState;
            }

            if (statusProgressCombo1.InvokeRequired)
            {
                SetStatusTextState invoker = SetStatusText;
                if (statusProgressCombo1.IsHandleCreated)
                {
                    statusProgressCombo1.Invoke(invoker, new object[]{statusText});
                }
            }
            else
            {
                statusProgressCombo1.StatusText = statusText;
            }
        }

        internal void TransitionToRefreshing()
        {
            // The tree and toolbar stay disabled until componentManagerBusyCycle_End re-enables
            // them when the busy cycle ends.
            UpdateControlStates(false, false, "Busy...");
			
            // Call BeginInvoke to make sure this gets done after the component manager actually 
            // changes to the "busy" state, it needs to be after that to do any good.

            if (IsHandleCreated)
            {
                // BeginInvoke needs a window handle, so before one exists the busy cycle is not
                // started from here.
                BeginInvoke(new MethodInvoker(componentMgrBusyMonitor.BeginBusyCycle));
            }
        }

        /// <summary>
        /// Any component manager change asks the explorer to update the view.
        /// </summary>
        private void m_EquipmentExplorer_ComponentManagerChanged(object sender, Data.DataViewChangeEventArgs e)
        {
            m_EquipmentExplorer.UpdateView();
        }

        #region	Methods that Save/Restore Visual State

        /// <summary>
        /// Read-only snapshot of one node's text, visibility, expansion, selection and tag, taken
        /// before a rebuild and matched to new nodes by CompareNode. A null node leaves the flags
        /// false and the text and tag null.
        /// </summary>
        internal class TreeNodeVisualState
        {
            private readonly bool m_IsExpanded;
            private readonly bool m_IsSelected;
            private readonly bool m_IsVisible;
            private readonly object m_Tag;
            private readonly string m_Text;

            public TreeNodeVisualState(TreeNode node)
            {
                if (node != null)
                {
                    m_Text = node.Text;
                    m_IsVisible = node.IsVisible;
                    m_IsExpanded = node.IsExpanded;
                    m_IsSelected = node.IsSelected;
                    m_Tag = node.Tag;
                }
            }

            #region Properties

            public string Text
            {
                get
                {
                    return m_Text;
                }
            }

            public bool IsVisible
            {
                get
                {
                    return m_IsVisible;
                }
            }

            public bool IsExpanded
            {
                get
                {
                    return m_IsExpanded;
                }
            }

            public bool IsSelected
            {
                get
                {
                    return m_IsSelected;
                }
            }

            public object Tag
            {
                get
                {
                    return m_Tag;
                }
            }

            #endregion Properties

            /// <summary>
            /// Reapplies only visibility and expansion; selection is applied by RestoreVisualState,
            /// and a saved collapsed state does not collapse the target.
            /// </summary>
            public void CopyStateToNode(TreeNode node)
            {
                if (node == null)
                {
                    return;
                }

                if (IsVisible)
                {
                    node.EnsureVisible();
                }

                if (IsExpanded)
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// States are appended in pre-order, so when several match, FindNode returns the one
        /// earliest in the old tree.
        /// </summary>
        private void SaveVisualState(TreeNode node)
        {
            m_PreviousNodeStates.Add(new TreeNodeVisualState(node));
        }

        private void SaveVisualState(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                SaveVisualState(node);
                SaveVisualState(node.Nodes);
            }
        }

        /// <summary>
        /// Clears the previous snapshot before recording the whole tree, so states never accumulate
        /// across rebuilds.
        /// </summary>
        private void SaveVisualState()
        {
            m_PreviousNodeStates.Clear();
            SaveVisualState(treeView1.Nodes);
        }

        /// <summary>
        /// Applies the saved state matched to target. A configuration not yet Activated is
        /// collapsed and gets no saved state, though the collection overload still visits its
        /// children. A matched state marked selected makes target the selected node; an unmatched
        /// asset, session or descriptor node is treated as new and scrolled into view.
        /// </summary>
        private void RestoreVisualState(TreeNode target)
        {
            // if this is a new configuration, don't expand it until it's recognized by equipment explorer:

            if (target.Tag is Station.ConfigurationInfo && ! (((Station.ConfigurationInfo)target.Tag).Activated))
            {
                target.Collapse();
                return;
            }

            // if we currently have explicit state info about this node, apply it to the target

            TreeNodeVisualState state = FindNode(target);
            if (state != null)
            {
                state.CopyStateToNode(target);
                if (state.IsSelected)
                {
                    m_SelectedNode = target;
                    treeView1.SelectedNode = target;
                }
            }
            else if (target != null && target.Tag != null)
            {
                bool ensureVisible = false;

                if (typeof(Station.AssetInfo).IsAssignableFrom(target.Tag.GetType()))
                {
                    // guard against selecting an asset that has been removed:
                    AssetInfo a = (AssetInfo) target.Tag;
                    ConfigurationInfo c = a.ConfigurationInfo;
                    ensureVisible = true;
                }
                else if (typeof(Station.DriverSessionInfo).IsAssignableFrom(target.Tag.GetType()))
                {
                    // guard against selecting an asset that has been removed:
                    AssetInfo a = ((Station.DriverSessionInfo) target.Tag).AssetInfo;
                    ConfigurationInfo c = a.ConfigurationInfo;						
                    ensureVisible = true;
                }
                else if (typeof(Station.AssetDescriptorHolder).IsAssignableFrom(target.Tag.GetType()))
                {
                    // guard against selecting an asset that has been removed:
                    AssetInfo a = ((Station.AssetDescriptorHolder) target.Tag).AssetInfo;
                    ConfigurationInfo c = a.ConfigurationInfo;
                    ensureVisible = true;
                }

                if (ensureVisible)
                {
                    target.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// Visits each parent before its children, so a parent is handled before any child is
        /// scrolled into view.
        /// </summary>
        private void RestoreVisualState(TreeNodeCollection targetNodes)
        {
            foreach (TreeNode node in targetNodes)
            {
                RestoreVisualState(node);
                RestoreVisualState(node.Nodes);
            }
        }

        #endregion Methods that Save/Restore Visual State

        #region Methods that Help Manage the Tree View Nodes

        /// <summary>
        /// Depth-first search for the first node whose Tag is the same object reference, since ==
        /// on object compares references; equal-valued but distinct objects do not match. A null
        /// tag returns null at once instead of matching untagged nodes.
        /// </summary>
        private TreeNode FindNodeMatchingTag(TreeNodeCollection nodes, object tag)
        {
            if (tag == null)
            {
                return null;
            }

            foreach (TreeNode node in nodes)
            {
                if (node.Tag == tag)
                {
                    return node;
                }

                TreeNode foundNode = FindNodeMatchingTag(node.Nodes, tag);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan over all saved states, so a rebuild performs roughly saved-states times
        /// new-nodes comparisons.
        /// </summary>
        private TreeNodeVisualState FindNode(TreeNode target)
        {
            foreach (TreeNodeVisualState state in m_PreviousNodeStates)
            {
                if (CompareNode(state, target))
                {
                    return state;
                }
            }

            return null;
        }

        private string MakeResourceNameLabel(string vrn)
        {
            /*
            Note: This function is a workaround to a VISA-Assistant List issue having to do with
            VISA Specification 3.0's ability to have multiple resource names for each instrument.
            The routine is called with string inputs of two types: ?!0-9!?*INSTR and ?!0-9!?*::?!0-9!?*::INSTR

            Case 1 (?&!0-9!&?*INSTR) For example: GPIB0::INSTR or USB0::INSTR
              * 0-9 multiple occurances of numbers 0 thru 9 are not allowed in the pattern (only one occurance)
              * INSTR is required at the very end of the string (no extensions allowed!)
              * Returns the resource name unchanged

            Case 2 (?&!0-9!&?*::?!0-9!?*::INSTR) For example: GPIB0::XX::INSTR or USB0::XX::0xZZZZ::YY::INSTR
              * :: exactly two occurances must be present one after 0-9 occurance and the other right before INSTR
              * INSTR is required at the very end of the string (no extensions allowed!)
              * Returns a substring with precisely the desired result
            */

            if (vrn == null)
            {
                // Null becomes empty so callers can test Length.
                return string.Empty;
            }

            // For "GPIB0::22::INSTR", i is 5 and q is 9, so the result is "GPIB0::22";
            // "GPIB0::INSTR" gives i = q = 5 and comes back unchanged, as does any text without
            // "::", where both are -1. With more separators everything before the last one is
            // kept, so "USB0::1::2::3::INSTR" becomes "USB0::1::2::3".
            int i = vrn.IndexOf("::");
            int q = vrn.LastIndexOf("::");

            //  Case 1:
            if (i == q)
            {
                return vrn;
            }

            //	Case 2:
            if (q >= 0)
            {
                vrn = vrn.Substring(0, q);
            }

            return vrn;
        }

        /// <summary>
        /// Configuration nodes show the configuration's name; CompareNode recomputes this same text
        /// in Text mode.
        /// </summary>
        private string MakeLabel(Station.ConfigurationInfo configInfo)
        {
            return configInfo.Name;
        }

        /// <summary>
        /// True when some session's address differs from the first session's address. Sessions
        /// without a configuration are skipped; an asset with no sessions, or whose first session
        /// has no configuration or address, counts as false.
        /// </summary>
        private bool HasMultipleResourceNames(Station.AssetInfo asset)
        {
            if (asset == null)
            {
                return false;
            }

            if (asset.Sessions.Count == 0)
            {
                return false;
            }

            if (asset.Sessions[0].DriverSessionConfiguration == null)
            {
                return false;
            }

            VisaAddress compareAgainst = asset.Sessions[0].DriverSessionConfiguration.VisaResourceName;
            if (compareAgainst == null)
            {
                return false;
            }

            for (int i = 0; i < asset.Sessions.Count; i++)
            {
                if (asset.Sessions[i].DriverSessionConfiguration != null)
                {
                    if (!compareAgainst.Equals(asset.Sessions[i].DriverSessionConfiguration.VisaResourceName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private string MakeLabel(Station.AssetInfo assetInfo)
        {
            string	nodeName = string.Empty;
            string	model = string.Empty;

            if (assetInfo == null)
            {
                return string.Empty;
            }

            nodeName = assetInfo.AcquisitionName;

            if (assetInfo.ManufacturerInformation != null)
            {
                model = assetInfo.ManufacturerInformation.Model;
            }

            string	resourceName = string.Empty;

            if (assetInfo.DetectedVisaResourceName != null)
            {
                resourceName = assetInfo.DetectedVisaResourceName.ResourceName;
            }
            resourceName = MakeResourceNameLabel(resourceName);

            string todoPortion = string.Empty;
            if (assetInfo.Sessions.Count == 0 && assetInfo.DetectedVisaResourceName != null)
            {
                todoPortion = " <TODO: Add Driver>";
            }

            if (resourceName.Length == 0 && model.Length == 0)
            {
                nodeName = string.Format("{0}{1}", nodeName, todoPortion);
            }
            else if (resourceName.Length == 0 && model.Length != 0)
            {
                nodeName = string.Format("{0}, {1}{2}", nodeName, model, todoPortion);
            }
            else if (resourceName.Length != 0 && model.Length == 0)
            {
                nodeName = string.Format("{0}, {1}{2}", nodeName, resourceName, todoPortion);
            }
            else
            {
                nodeName = string.Format("{0}, {1}, {2}{3}", nodeName, model, resourceName, todoPortion);
            }

            return nodeName;			
        }

        /// <summary>
        /// Descriptor nodes show the descriptor type's short name.
        /// </summary>
        private string MakeLabel(Station.AssetDescriptorHolder assetHolder)
        {
            return assetHolder.AssetDescriptorType.Name;
        }

        /// <summary>
        /// Builds "name  (driver, address)" with two spaces before the parenthesis, dropping
        /// whichever part is missing and the parentheses when both are. For example session S1 with
        /// driver type D at USB0::1::2::INSTR gives "S1  (D, USB0::1::2)".
        /// </summary>
        private string MakeLabel(Station.DriverSessionInfo sessionInfo)
        {
            if (sessionInfo == null)
            {
                return string.Empty;
            }

            string nodeName = sessionInfo.AcquisitionName;
            string driverName = string.Empty;

            if (sessionInfo.DriverSessionConfiguration != null && sessionInfo.DriverSessionConfiguration.DriverType != null)
            {
                driverName = sessionInfo.DriverSessionConfiguration.DriverType.Name;
            }

            string resourceName = string.Empty;
            if (sessionInfo.DriverSessionConfiguration != null && sessionInfo.DriverSessionConfiguration.VisaResourceName != null)
            {
                resourceName = sessionInfo.DriverSessionConfiguration.VisaResourceName.ResourceName;
            }
            resourceName = MakeResourceNameLabel(resourceName);

            if (driverName.Length == 0 && resourceName.Length == 0)
            {
                return nodeName;
            }
            if (driverName.Length == 0 && resourceName.Length != 0)
            {
                return string.Format("{0}  ({1})", nodeName, resourceName);
            }
            if (driverName.Length != 0 && resourceName.Length == 0)
            {
                return string.Format("{0}  ({1})", nodeName, driverName);
            }
            return string.Format("{0}  ({1}, {2})", nodeName, driverName, resourceName);
        }

        /// <summary>
        /// Driver type and interface nodes show the DriverSelection's own Text.
        /// </summary>
        private string MakeLabel(DriverSelection driverSelection)
        {
            return driverSelection.Text;
        }

        /// <summary>
        /// Tag mode matches only the same object reference. Text mode recomputes the node's label
        /// from its current tag and compares it with the saved text, for configuration, asset and
        /// session nodes only; descriptor and driver type nodes never match in Text mode. For
        /// example an asset saved as "Scope1, GPIB0::7" no longer matches once a query sets model
        /// M1, since its label becomes "Scope1, M1, GPIB0::7".
        /// </summary>
        private bool CompareNode(TreeNodeVisualState state, TreeNode node)
        {
            if (state == null || node == null)
            {
                return false;
            }

            if (m_NodeCompareType == NodeCompareType.Tag)
            {
                return state.Tag == node.Tag;
            }

            if (m_NodeCompareType == NodeCompareType.Text)
            {
                string nodeLabel = state.Text;

                if (node.Tag != null && typeof(Station.ConfigurationInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    return nodeLabel.Equals(MakeLabel((Station.ConfigurationInfo) node.Tag));
                }

                if (node.Tag != null && typeof(Station.AssetInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    return nodeLabel.Equals(MakeLabel((Station.AssetInfo) node.Tag));
                }

                if (node.Tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    return nodeLabel.Equals(MakeLabel((Station.DriverSessionInfo) node.Tag));
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the asset icon in this order: accessory (10) for null or non-instrument assets,
        /// then I/O error (3), detected (4), and otherwise undetected (2).
        /// </summary>
        private int GetAssetImageIndex(Station.AssetInfo asset)
        {
            if (asset == null || ! asset.IsInstrument)
            {
                return m_AccessoryImageIndex;
            }

            if (asset.DetectedStatus == Station.DetectedStatus.CommunicationError)
            {
                return m_InstrumentIoErrorImageIndex;
            }

            if (asset.DetectedStatus == Station.DetectedStatus.Detected)
            {
                return m_InstrumentDetectedImageIndex;
            }
        
            return m_InstrumentUndetectedImageIndex;
        }

        /// <summary>
        /// Rebuilds the whole tree from dom between BeginUpdate and EndUpdate, so the tree repaints
        /// once and EndUpdate runs even when building throws. The old nodes' states and top node
        /// are captured before Clear; the new nodes are built configuration by configuration;
        /// states are restored only after every node is in the tree, because restoring selects and
        /// scrolls nodes that must already be attached.
        /// </summary>
        private void SetViewInternal(Station.StnDom dom)
        {
            treeView1.BeginUpdate();
            try
            {
                // save state:

                SaveVisualState();

                // Remembered so the same object's node, found by tag, can be scrolled back into
                // view after the rebuild.
                TreeNode top = treeView1.TopNode;

                // clear old data:

                treeView1.Nodes.Clear();
                // The query-all items start disabled and are re-enabled as soon as any instrument
                // asset is added.
                queryNoUpdateAllMenuItem.Enabled = false;
                queryUpdateAllMenuItem.Enabled = false;

                // render new data:

                foreach (Station.ConfigurationInfo configurationInfo in dom.Configurations)
                {
                    TreeNode configTreeNode = new TreeNode(MakeLabel(configurationInfo));
                    if (configurationInfo.IsDirty)
                    {
                        // The configuration icon tracks IsDirty at rebuild time; it changes only
                        // on the next rebuild.
                        configTreeNode.ImageIndex = m_DirtyConfigInfoImageIndex;
                    }
                    else
                    {
                        configTreeNode.ImageIndex = m_CleanConfigInfoImageIndex;
                    }
                    configTreeNode.SelectedImageIndex = configTreeNode.ImageIndex;
                    configTreeNode.Tag = configurationInfo;

                    foreach (Station.AssetInfo assetInfo in configurationInfo.Assets)
                    {
                        TreeNode assetTreeNode = new TreeNode(MakeLabel(assetInfo));
                        assetTreeNode.Tag = assetInfo;
                        assetTreeNode.ImageIndex = GetAssetImageIndex(assetInfo);
                        assetTreeNode.SelectedImageIndex = assetTreeNode.ImageIndex;
						
                        // One instrument in any configuration is enough to enable both query-all
                        // items.
                        if (assetInfo.IsInstrument)
                        {
                            queryNoUpdateAllMenuItem.Enabled = true;
                            queryUpdateAllMenuItem.Enabled = true;
                        }

                        // Descriptor nodes are added before session nodes, so they appear first
                        // under each asset.
                        foreach (Station.AssetDescriptorHolder holder in assetInfo.AssetDescriptorHolders)
                        {
                            TreeNode assetDescriptorNode = new TreeNode(MakeLabel(holder));
                            assetDescriptorNode.Tag = holder;
                            assetDescriptorNode.ImageIndex = m_AssetDescriptorImageIndex;
                            assetDescriptorNode.SelectedImageIndex = m_AssetDescriptorImageIndex;

                            assetTreeNode.Nodes.Add(assetDescriptorNode);
                        }

                        foreach (Station.DriverSessionInfo sessionInfo in assetInfo.Sessions)
                        {
                            TreeNode driverSessionNode = new TreeNode(MakeLabel(sessionInfo));
                            driverSessionNode.Tag = sessionInfo;
                            // A value of -1 means no image chosen; a session without a
                            // configuration or driver type skips the block below, and its node
                            // keeps the tree's default image.
                            int driverImageIndex = -1;
                            int driverHasErrImageIndex = -1;

                            if (sessionInfo.DriverSessionConfiguration != null && sessionInfo.DriverSessionConfiguration.DriverType != null)
                            {
                                // Icons are requested once per configuration type. When an
                                // instrument icon exists, it and the simulator icon, or the
                                // instrument icon again, are appended as a pair, so the second
                                // image sits at base + 1: if the list held 11 images, the pair
                                // lands at 11 and 12. Without an instrument icon the type maps to
                                // 8, whose + 1 is the generic error image 9.
                                if (! m_SessionImageIndices.ContainsKey(sessionInfo.DriverSessionConfiguration.GetType()))
                                {
                                    // do icon updates

                                    Bitmap asInstrument = null;
                                    Bitmap asSimulator = null;
                                    m_EquipmentExplorer.SetDriverSessionConfigurationIcons(sessionInfo.DriverSessionConfiguration.GetType(), out asInstrument, out asSimulator);

                                    if (asInstrument != null)
                                    {
                                        driverImageIndex = m_TreeImageList.Images.Add(asInstrument, Color.Transparent);
                                        m_SessionImageIndices.Add(sessionInfo.DriverSessionConfiguration.GetType(), driverImageIndex);

                                        if (asSimulator != null)
                                        {
                                            m_TreeImageList.Images.Add(asSimulator, Color.Transparent);
                                        }
                                        else
                                        {
                                            m_TreeImageList.Images.Add(asInstrument, Color.Transparent);
                                        }
                                    }
                                    else
                                    {
                                        m_SessionImageIndices.Add(sessionInfo.DriverSessionConfiguration.GetType(), m_SessionImageIndex);
                                    }
                                }

                                if (m_SessionImageIndices.ContainsKey(sessionInfo.DriverSessionConfiguration.GetType()))
                                {
                                    driverImageIndex = ((int) m_SessionImageIndices[sessionInfo.DriverSessionConfiguration.GetType()]);
                                    driverHasErrImageIndex = driverImageIndex + 1;
                                }
                                else
                                {
                                    driverImageIndex = m_SessionImageIndex;
                                    driverHasErrImageIndex = m_SessionErrImageIndex;
                                }

                                // A session whose query failed shows the second image of its pair.
                                if (sessionInfo.QueryStatus == Station.QueryStatus.Failed)
                                {
                                    driverSessionNode.ImageIndex = driverHasErrImageIndex;
                                }
                                else
                                {
                                    driverSessionNode.ImageIndex = driverImageIndex;
                                }

                                driverSessionNode.SelectedImageIndex = driverSessionNode.ImageIndex;

                                // add interfaces supported by the driver to the tree:

                                ArrayList choices = new ArrayList();
                                // Each interface the driver type exposes becomes a DriverSelection
                                // flagged as an interface; Sort orders them by DriverSelection's
                                // own comparison.
                                Station.TypeHolder driverTypeHolder = m_EquipmentExplorer.GetTypeHolder(sessionInfo.DriverSessionConfiguration.DriverType);
                                if (driverTypeHolder != null)
                                {
                                    foreach (Agilent.TMDeveloper.ComponentModel.Utility.TypeInformation typeInfo in driverTypeHolder.Interfaces)
                                    {
                                        choices.Add(new DriverSelection(sessionInfo, typeInfo, true));
                                    }
                                }
                                choices.Sort();

                                // add the driver type to the tree:

                                ArrayList tempList = new ArrayList();
                                // The driver class node is added only when at least one interface
                                // exists, and always ahead of the sorted interfaces.
                                if (choices.Count > 0)
                                {
                                    DriverSelection classItem = new DriverSelection(sessionInfo, sessionInfo.DriverSessionConfiguration.DriverType, false);
                                    TreeNode typeChildNode = new TreeNode(MakeLabel(classItem));
                                    typeChildNode.Tag = classItem;
                                    typeChildNode.ImageIndex = m_ClassImageIndex;
                                    typeChildNode.SelectedImageIndex = m_ClassImageIndex;
                                    tempList.Add(typeChildNode);
                                }

                                foreach (DriverSelection item in choices)
                                {
                                    TreeNode child = new TreeNode(MakeLabel(item));
                                    child.Tag = item;
                                    if (item.IsInterface)
                                    {
                                        child.ImageIndex = m_InterfaceImageIndex;
                                        child.SelectedImageIndex = m_InterfaceImageIndex;
                                    }
                                    else
                                    {
                                        child.ImageIndex = m_ClassImageIndex;
                                        child.SelectedImageIndex = m_ClassImageIndex;
                                    }
                                    tempList.Add(child);                                    
                                }

                                // All type and interface nodes are attached to the session node in
                                // one call, in the order built above.
                                driverSessionNode.Nodes.AddRange((TreeNode[]) tempList.ToArray(typeof(TreeNode)));
                            }
                            assetTreeNode.Nodes.Add(driverSessionNode);
                        }
                        configTreeNode.Nodes.Add(assetTreeNode);
                    }
                    // The configuration node is attached only after its whole subtree is built.
                    treeView1.Nodes.Add(configTreeNode);
                }

                // restore state:

                RestoreVisualState(treeView1.Nodes);

                // The old top node is detached, but its Tag still identifies the object whose new
                // node should be scrolled back into view.
                if (top != null)
                {
                    TreeNode ensureThis = FindNodeMatchingTag(treeView1.Nodes, top.Tag);
                    if (ensureThis != null)
                    {
                        ensureThis.EnsureVisible();
                    }
                }

                // do all new-style comparisons after letting the dust settle from the refresh operation

                m_NodeCompareType = NodeCompareType.Tag;
            }
            finally
            {
                treeView1.EndUpdate();
            }
        }

        private void SaveConfiguration(Station.ConfigurationInfo configurationInfo)
        {
            m_EquipmentExplorer.SaveConfiguration(configurationInfo);
        }

        /// <summary>
        /// Text mode lets the next restore match nodes by label even if the reload replaces the tag
        /// objects with new instances; the following rebuild resets the mode to Tag.
        /// </summary>
        private void RefreshConfiguration(Station.ConfigurationInfo configurationInfo)
        {
            // do old-style comparison in the RestoreVisualState() call that will follow:

            m_NodeCompareType = NodeCompareType.Text;
            m_EquipmentExplorer.RefreshConfiguration(configurationInfo);
        }

        /// <summary>
        /// Turns a click on a driver submenu item into a new session on the selected asset. Text
        /// found in m_DriverTypes names a known plausible type; otherwise the text is matched
        /// against "Select &lt;technology&gt;..." labels and the user picks a type from that
        /// technology. When neither yields a type, as when the picker returns null, no session is
        /// added.
        /// </summary>
        private void SetDriverType(MenuItem menuPick)
        {
            if (menuPick == null)
            {
                return;
            }

            Station.TypeHolder driverType = null;

            // search our collection of types discovered under a specific driver technology.

            if (m_DriverTypes.Contains(menuPick.Text))
            {
                driverType = m_DriverTypes[menuPick.Text] as Station.TypeHolder;
            }

            // the driver type was not found;
            // determine which driver technology the menu pick text selects and fire the choose type dialog event.

            if (driverType == null)
            {
                foreach (string driverTechnology in m_EquipmentExplorer.DriverTechnologyNames)
                {
                    // MakeTechnologyLabel applies the same ampersand doubling used when the item
                    // was built, so matching texts compare equal.
                    if (MakeTechnologyLabel(driverTechnology).Equals(menuPick.Text))
                    {
                        driverType = m_EquipmentExplorer.ChooseDriverType(driverTechnology);
                        break;
                    }
                }
            }

            if (driverType != null)
            {
                m_EquipmentExplorer.AddSessionInfo(m_SelectedNode.Tag as Station.AssetInfo, driverType.Type);
            }
        }

        /// <summary>
        /// Looks up the clicked label in m_AssetTypes, filled when the asset's menu was prepared,
        /// and adds that descriptor type to the selected asset.
        /// </summary>
        private void SetAssetDescriptorType(MenuItem menuPick)
        {
            if (menuPick == null)
            {
                return;
            }

            Station.TypeHolder assetDescriptorType = null;

            // search our collection of types to see if the type is already known.

            if (m_AssetTypes.Contains(menuPick.Text))
            {
                assetDescriptorType = m_AssetTypes[menuPick.Text] as Station.TypeHolder;
            }

            m_EquipmentExplorer.AddAssetDescriptorHolder(m_SelectedNode.Tag as Station.AssetInfo, assetDescriptorType.Type);
        }

        #endregion Methods that Help Manage the Tree View Nodes

        #region Click event handlers for DriverTech and Add Driver Session menu items

        private void AssetDescriptorTypeMenu_Click(object sender, EventArgs e)
        {
            SetAssetDescriptorType((MenuItem) sender);
        }	

        /// <summary>
        /// Lets the user pick any descriptor type; a null result, as from a cancelled picker, adds
        /// nothing.
        /// </summary>
        private void AssetDescriptorBrowseMenu_Click(object sender, EventArgs e)
        {
            Station.TypeHolder assetDescriptorType = m_EquipmentExplorer.ChooseAssetDescriptorType();
            if (assetDescriptorType != null)
            {
                m_EquipmentExplorer.AddAssetDescriptorHolder(m_SelectedNode.Tag as Station.AssetInfo, assetDescriptorType.Type);
            }
        }

        /// <summary>
        /// The sender is the clicked MenuItem, whose text identifies the driver type or technology.
        /// </summary>
        private void DriverTechnologyMenu_Click(object sender, EventArgs e)
        {
            SetDriverType((MenuItem) sender);
        }

        #endregion Click event handlers for DriverTech and Add Driver Session menu items

        /// <summary>
        /// On Delete with a node selected, asset, session and descriptor nodes leave the tree at
        /// once, and the explorer is then asked to remove the object. Configuration and driver type
        /// or interface nodes stay in the tree and, having no Remove branch below, change nothing.
        /// </summary>
        private void treeView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && sender is TreeView && ((TreeView)sender).SelectedNode != null)
            {
                TreeNode currentNode = ((TreeView)sender).SelectedNode;

                // remove the selected node from the control's list of nodes if it is not a configuration:

                if (currentNode.Tag != null && !typeof(Station.ConfigurationInfo).IsAssignableFrom(currentNode.Tag.GetType()) && 
                    !typeof(DriverSelection).IsAssignableFrom(currentNode.Tag.GetType()))
                {
                    treeView1.Nodes.Remove(currentNode);
                }

                /* 
                    Note: Removing the element from Equipment Explorer will cause the ExternalDataChanged 
                    event to be fired and the ConfigurationInfo will be refreshed onto the equipment explorer control.
                */

                object tag = currentNode.Tag;
                // The tag is read from the node object itself, which still holds it after leaving
                // the tree.
                if (tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(tag.GetType()))
                {
                    m_EquipmentExplorer.Remove(tag as Station.DriverSessionInfo);
                }
                else if (tag != null && typeof(Station.AssetInfo).IsAssignableFrom(tag.GetType()))
                {
                    m_EquipmentExplorer.Remove(tag as Station.AssetInfo);
                }
                else if (tag != null && typeof(Station.AssetDescriptorHolder).IsAssignableFrom(tag.GetType()))
                {
                    m_EquipmentExplorer.Remove(tag as Station.AssetDescriptorHolder);
                }
            }
        }

        private bool HasResourceName(Station.AssetInfo asset)
        {
            bool qualifies = asset.DetectedVisaResourceName != null;
            foreach (Station.DriverSessionInfo session in asset.Sessions)
            {
                if (session.DriverSessionConfiguration != null && session.DriverSessionConfiguration.VisaResourceName != null)
                {
                    qualifies = true;
                }
            }
            return qualifies;
        }

        /// <summary>
        /// Prefers the detected address; otherwise uses the first session's configured address, but
        /// only when every session agrees on one address. For example an undetected asset with
        /// sessions at GPIB0::5::INSTR and GPIB0::6::INSTR yields null, and BuildAssetList then
        /// skips it.
        /// </summary>
        private VisaAddress GetQueryAddress(AssetInfo asset)
        {
            if (asset == null)
            {
                return null;
            }

            VisaAddress qrsc = asset.DetectedVisaResourceName;

            if (qrsc == null && ! HasMultipleResourceNames(asset) && 
                asset.Sessions.Count > 0 && 
                 asset.Sessions[0].DriverSessionConfiguration != null)
            {
                qrsc = asset.Sessions[0].DriverSessionConfiguration.VisaResourceName;
            }

            return qrsc;
        }

        /// <summary>
        /// Prepares the session menu: both query items are enabled only for a session with a
        /// configured address whose interface type is not a PXI or VXI servant. Their texts are
        /// reset to the plain asset query texts each time.
        /// </summary>
        private void SetSessionQueryMenuItems(TreeNode node, IDesignerHost host)
        {
            querySessionNoUpdateMenuItem.Text = m_AssetQueryNoUpdateMenuItemText;
            querySessionUpdateMenuItem.Text = m_AssetQueryAndUpdateMenuItemText;
            querySessionUpdateMenuItem.Enabled = false;
			
            if (node.Tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
            {
                Station.DriverSessionInfo driverSessionInfo = (Station.DriverSessionInfo) node.Tag;
                querySessionUpdateMenuItem.Enabled = false;

                VisaAddress resourceName = null;
                if (driverSessionInfo.DriverSessionConfiguration != null)
                {
                    resourceName = driverSessionInfo.DriverSessionConfiguration.VisaResourceName;
                }

                if (resourceName != null)
                {
                    // Overrides the value SetContextMenu set: with an address the active designer
                    // host decides, without one the item is disabled.
                    addSessionToDesignerMenuItem.Enabled = host != null;
                    switch(resourceName.InterfaceType)
                    {
                        case VisaAddressType.PXIServant:
                        case VisaAddressType.VXIServant:
                            querySessionUpdateMenuItem.Enabled = false;
                            break;
                        default:
                            querySessionUpdateMenuItem.Enabled = true;
                            break;
                    }
                }
                else
                {
                    addSessionToDesignerMenuItem.Enabled = false;				
                }
                // The query-only item mirrors the query-and-update item.
                querySessionNoUpdateMenuItem.Enabled = querySessionUpdateMenuItem.Enabled;
            }
        }

        /// <summary>
        /// Prepares the asset menu's query items: they are enabled only when GetQueryAddress finds
        /// an address that is not a servant, and then read " at &lt;short address&gt;", for example
        /// "&amp;Query Identity at GPIB0::7".
        /// </summary>
        private void SetAssetQueryMenuItems(TreeNode node)
        {
            if (node.Tag != null && typeof(Station.AssetInfo).IsAssignableFrom(node.Tag.GetType()))
			{
				// We are storing the menu item text back for titling, because we don't want 
				// to print the entire object path every time we change the text, we want to
				// append the path on to the menu item text. However, the menu-item text is not
				// copy-constructible so we need to use simple strings in those places where
				// the we're not going to use the entire string in a FORMAT statement.

                assetQueryUpdateMenuItem.Text = m_AssetQueryAndUpdateMenuItemText;
                assetQueryMenuItem.Text = m_AssetQueryNoUpdateMenuItemText;
                assetQueryMenuItem.Enabled = false;
                assetQueryUpdateMenuItem.Enabled = false;

                Station.AssetInfo asset = (Station.AssetInfo) node.Tag;

                // set the text and enable state of the apply command:

                if (String.Compare(asset.QueryResponse, String.Empty) <= 0)
				{
                    // A null or empty QueryResponse compares at or below empty, so Apply stays
                    // disabled until a response has been stored.
                    assetApplyQueryResponseMenuItem.Text = "Apply QueryResponse to ManufacturerInformation";
                    assetApplyQueryResponseMenuItem.Enabled = false;
				}
				else
				{
                    assetApplyQueryResponseMenuItem.Text = string.Format("Apply QueryResponse to ManufacturerInformation");
                    assetApplyQueryResponseMenuItem.Enabled = true;
				}
								
                // The same address that BuildAssetList would query, so the menu text shows where a
                // query would go.
                VisaAddress qrsc = GetQueryAddress(asset);

                if (qrsc != null)
                {
                    switch(qrsc.InterfaceType)
                    {
                        case VisaAddressType.PXIServant:
                        case VisaAddressType.VXIServant:
                            assetQueryMenuItem.Enabled = false;
                            assetQueryUpdateMenuItem.Enabled = false;
                            break;
                        default:
                            assetQueryMenuItem.Enabled = true;
                            assetQueryUpdateMenuItem.Enabled = true;
                            assetQueryMenuItem.Text = string.Format("{0} at {1}", m_AssetQueryNoUpdateMenuItemText, MakeResourceNameLabel(qrsc.ResourceName));
                            assetQueryUpdateMenuItem.Text = string.Format("{0} at {1}", m_AssetQueryAndUpdateMenuItemText, MakeResourceNameLabel(qrsc.ResourceName));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Add Asset Descriptor submenu from the asset's plausible types: one item per
        /// type label, a separator when any exist, then a final browse item. Labels must be
        /// distinct, since Hashtable.Add throws on a key already present.
        /// </summary>
        private void SetAssetDescriptorTypeMenuItems(TreeNode node)
        {
            m_AssetTypes.Clear();

            MenuItem item;
            Station.TypeHolder[] holders = m_EquipmentExplorer.GetPlausibleAssetTypes(node.Tag as Station.AssetInfo);
            addAssetDescriptorMenuItem.MenuItems.Clear();

            string assetDescriptorLabel;
            foreach (Station.TypeHolder assetDescriptorHolder in holders)
            {
                assetDescriptorLabel = assetDescriptorHolder.Type.Name;
                if (assetDescriptorLabel == "AssetDescriptor")
                {
                    // The following naming exception is being done to avoid a conflict between the
                    // Menu Accelerator of the BUTTON element and one of the menu items. Menu items
                    // cannot be named the same thing as a button can or it causes the menu accelerator
                    // to become confused as to what to select when it is pressed. Therefore, we need
                    // to rename this equipment explorer element to avoid trouble.

                    assetDescriptorLabel = "Generic Asset Descriptor";
                }
                m_AssetTypes.Add(assetDescriptorLabel, assetDescriptorHolder);
                // Clicks reach SetAssetDescriptorType through the shared handler, which finds the
                // type by this item's text.
                item = new MenuItem(MenuMerge.Add, 0, Shortcut.None, assetDescriptorLabel, AssetDescriptorTypeMenu_ClickHandler, null, null, null);
                addAssetDescriptorMenuItem.MenuItems.Add(item);
            }

            if (addAssetDescriptorMenuItem.MenuItems.Count > 0)
            {
                item = new MenuItem();
                item.Text = "-";
                addAssetDescriptorMenuItem.MenuItems.Add(item);
            }
			
            // add non-plausible selection
            string text = "Select Asset Descriptor Type...";
            // The browse item is always present, even when no plausible type was found.
            item = new MenuItem(MenuMerge.Add, 0, Shortcut.None, text, AssetDescriptorBrowseMenu_ClickHandler, null, null, null);
            addAssetDescriptorMenuItem.MenuItems.Add(item);
        }

        /// <summary>
        /// Rebuilds the Add Instrument Driver submenu: first the plausible driver types, each label
        /// once, then, after a separator when any exist, one "Select &lt;technology&gt;..." item
        /// per driver technology other than DirectIO and VisaIO. SetDriverType later resolves a
        /// click by the same label text.
        /// </summary>
        private void SetDriverTypeMenuItems(TreeNode node)
        {
            m_DriverTypes.Clear();

            MenuItem item;
            Station.TypeHolder[] holders = m_EquipmentExplorer.GetPlausibleDriverTypes(node.Tag as Station.AssetInfo);
            addInstrumentSessionMenuItem.MenuItems.Clear();

            string category, driverLabel;
            foreach (Station.TypeHolder driverTypeHolder in holders)
            {
                category = driverTypeHolder.Category;
                // A single ampersand would mark a menu mnemonic, so it is doubled to show
                // literally: "R&D" becomes "R&&D", while text with two or more ampersands is left
                // as is.
                if (category.IndexOf("&") >= 0 && category.IndexOf("&") == category.LastIndexOf("&"))
                {
                    category = category.Replace("&", "&&");
                }
                driverLabel = string.Empty;

                // DirectIO and VisaIO types are listed by bare type name; others as the category,
                // a tab, then the type name.
                if (category == "DirectIO" || category == "VisaIO")
                {
                    driverLabel = driverTypeHolder.Type.Name;
                }
                else
                {
                    driverLabel = category + "\t" + driverTypeHolder.Type.Name;
                }

                // Repeated labels are skipped, which also keeps m_DriverTypes.Add from meeting a
                // key already present.
                if (! m_DriverTypes.Contains(driverLabel))
                {
                    m_DriverTypes.Add(driverLabel, driverTypeHolder);
                    item = new MenuItem(MenuMerge.Add, 0, Shortcut.None, driverLabel, DriverTechnologyMenu_ClickHandler, null, null, null);
                    addInstrumentSessionMenuItem.MenuItems.Add(item);
                }
            }

            // add non-plausible selection
            string[] names = m_EquipmentExplorer.DriverTechnologyNames;
            ArrayList tempNames = new ArrayList(names);
            // DirectIO and VisaIO are removed by type name from the technologies offered through
            // Select items.
            tempNames.Remove(typeof(Agilent.TMFramework.InstrumentIO.DirectIO).Name);

            // remove VisaIO from the Select Driver menu list
            tempNames.Remove(typeof(VisaIO).Name);

            int cnt = tempNames.Count;
            string text;

            for (int i = 0; i < cnt; i++)
            {
                // The separator is inserted once, before the first Select item, and only when type
                // items already precede it.
                if (i == 0 && addInstrumentSessionMenuItem.MenuItems.Count > 0)
                {
                    item = new MenuItem();
                    item.Text = "-";
                    addInstrumentSessionMenuItem.MenuItems.Add(item);
                }
                text = MakeTechnologyLabel((string)tempNames[i]);
                item = new MenuItem(MenuMerge.Add, 0, Shortcut.None, text, DriverTechnologyMenu_ClickHandler, null, null, null);						
                addInstrumentSessionMenuItem.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// Chooses the control's context menu by the node's tag type and prepares its items. Add to
        /// Designer items follow whether an active designer exists, but only when the designer
        /// event service is available. A node with no tag or an unknown tag type clears the menu; a
        /// null node leaves it unchanged.
        /// </summary>
        private void SetContextMenu(TreeNode node)
        {
            if (node != null)
            {
                IDesignerHost host = null;
                IDesignerEventService es = (IDesignerEventService) m_EquipmentExplorer.GetService(typeof(IDesignerEventService));

                if (es != null)
                {
                    host = es.ActiveDesigner;
                    assetDescriptorAddToDesignerMenuItem.Enabled = host != null;
                    addSessionToDesignerMenuItem.Enabled = host != null;
                    addDriverSelectionToDesignerMenuItem.Enabled = host != null;
                }

                if (node.Tag != null && typeof(Station.ConfigurationInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    this.ContextMenu = configurationMenu;

                    Station.ConfigurationInfo ci = (Station.ConfigurationInfo) node.Tag;
                    configQueryMenuItem.Enabled = false;
                    configQueryUpdateMenuItem.Enabled = false;
                    // Enables both query items and the toolbar query button on the first
                    // instrument found; a configuration without instruments leaves the items
                    // disabled.
                    foreach (Station.AssetInfo assetInfo in ci.Assets)
                    {
                        if (assetInfo.IsInstrument)
                        {
                            configQueryMenuItem.Enabled = true;
                            configQueryUpdateMenuItem.Enabled = true;
                            idQueryButton.Enabled = true;
                            break;
                        }
                    }
                }
                else if (node.Tag != null && typeof(Station.AssetInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    // Both submenus are rebuilt each time an asset is selected, so they reflect
                    // the asset's current plausible types.
                    SetDriverTypeMenuItems(node);
                    SetAssetDescriptorTypeMenuItems(node);
                    SetAssetQueryMenuItems(node);
                    this.ContextMenu = assetMenu;
                }
                else if (node.Tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
                {
                    SetSessionQueryMenuItems(node, host);
                    this.ContextMenu = sessionMenu;
                }
                else if (node.Tag != null && typeof(Station.AssetDescriptorHolder).IsAssignableFrom(node.Tag.GetType()))
                {
                    this.ContextMenu = assetDescriptorMenu;
                }
                else if (node.Tag != null && typeof(DriverSelection).IsAssignableFrom(node.Tag.GetType()))
                {
                    this.ContextMenu = driverSelectionMenu;
                }
                else
                {
                    this.ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// Builds the "Select &lt;technology&gt;..." text used both to create technology items and
        /// to recognise clicks on them; a single ampersand is doubled, so "A&amp;B" gives "Select
        /// A&amp;&amp;B...".
        /// </summary>
        private string MakeTechnologyLabel(string technologyName)
        {
            int firstIndex = technologyName.IndexOf("&");
            int lastIndex = technologyName.LastIndexOf("&");
            if (firstIndex >= 0 && firstIndex == lastIndex)
            {
                technologyName = technologyName.Replace("&", "&&");
            }
            return "Select " + technologyName + "...";
        }

        /// <summary>
        /// Chooses the tool tip from m_QueryAction alone: both update actions share one text and
        /// both no-update actions the other.
        /// </summary>
        private void UpdateQueryButtonToolTipText(Station.AssetInfo asset)
        {
            string label = string.Empty;

            switch (m_QueryAction)
            {
                case QueryAction.QueryUpdateSelected:
                case QueryAction.QueryUpdateAll:
                    label = m_QueryUpdateAllToolTip;
                    break;
                case QueryAction.QueryNoUpdateSelected:
                case QueryAction.QueryNoUpdateAll:
                    label = m_QueryNoUpdateAllToolTip;
                    break;
            }
            idQueryButton.ToolTipText = label;
        }

        /// <summary>
        /// Central selection step: records the node, passes its tag to the explorer, publishes an
        /// object to the selection service and prepares the context menu. A null node changes
        /// nothing, and a node without a tag is selected but neither published nor given a menu.
        /// </summary>
        private void UpdateSelection(TreeNode node)
        {
            if (node != null)
            {
                treeView1.SelectedNode = node;
                m_SelectedNode = node;

                if (node.Tag != null)
                {
                    // Finds the owning asset for asset, session, driver type and descriptor nodes;
                    // it stays null for configuration nodes.
                    Station.AssetInfo asset = null;
                    if (node.Tag != null && typeof(Station.AssetInfo).IsAssignableFrom(node.Tag.GetType()))
                    {
                        asset = (Station.AssetInfo) node.Tag;
                    }
                    else if (node.Tag != null && typeof(Station.DriverSessionInfo).IsAssignableFrom(node.Tag.GetType()))
                    {
                        asset = ((Station.DriverSessionInfo) node.Tag).AssetInfo;
                    }
                    else if (node.Tag != null && typeof(DriverSelection).IsAssignableFrom(node.Tag.GetType()))
                    {
                        asset = ((DriverSelection) node.Tag).DriverSessionInfo.AssetInfo;
                    }
                    else if (node.Tag != null && typeof(Station.AssetDescriptorHolder).IsAssignableFrom(node.Tag.GetType()))
                    {
                        asset = ((Station.AssetDescriptorHolder) node.Tag).AssetInfo;
                    }
                    UpdateQueryButtonToolTipText(asset);

                    m_EquipmentExplorer.SelectItem(node.Tag);
                    if (m_tmSelectionService != null)
                    {
                        // The selection service receives the configuration's adapter, a TypeView
                        // over a driver type, the descriptor itself, or for any other node the tag
                        // as it is.
                        if (node.Tag != null && typeof(Station.ConfigurationInfo).IsAssignableFrom(node.Tag.GetType()))
                        {
                            m_tmSelectionService.SetSelection(((Station.ConfigurationInfo) node.Tag).Adapter);
                        }
                        else if (node.Tag != null && typeof(DriverSelection).IsAssignableFrom(node.Tag.GetType()))
                        {
                            TypeView typeView = new TypeView(((DriverSelection) node.Tag).DriverType);
                            m_tmSelectionService.SetSelection(typeView);
                        }

                        // Note: accessing the AssetDescriptor of an AssetDescriptorHolder fails with a
                        // TypeLoadException if the referenced driver is not found.

                        else if (node.Tag != null && typeof(Station.AssetDescriptorHolder).IsAssignableFrom(node.Tag.GetType()))
                        {
                            Station.AssetDescriptorHolder assetDescriptorHolder = (Station.AssetDescriptorHolder) node.Tag;

                            if (assetDescriptorHolder != null)
                            {
                                try
                                {
                                    AssetDescriptor adesc = assetDescriptorHolder.AssetDescriptor;
                                    m_tmSelectionService.SetSelection(adesc);
                                }
                                catch (TypeLoadException)
                                {
                                    // the node stays selectable even if its type can't be loaded
                                }
                            }
                        }
                        else
                        {
                            m_tmSelectionService.SetSelection(node.Tag);
                        }
                    }

                    // Runs last, so the menu reflects the selection just recorded.
                    SetContextMenu(node);
                }
            }
        }

        #endregion Methods
    }
}
