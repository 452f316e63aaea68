/*
 * Shows rows of a connection DataView as a tree: one node per distinct data source file, a
 * connection node for each row under it, and under each connection one driver node plus one node
 * per interface of its type. Callers on other threads use SetView and TransitionToRefreshingState,
 * which marshal onto the UI thread. SetViewInternal picks the filter source and calls UpdateView.
 * UpdateView rebuilds the tree and then restores the expansion and selection saved before the
 * refresh, keyed by each node's text path. Selecting a node informs the ConnectionExplorer and the
 * selection service, and a left-button drag starts drag-and-drop of the designer's selected
 * toolbox item.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Agilent.TMDeveloper.ComponentModel.Services.Filters;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
 internal class ConnectionExplorerControl : System.Windows.Forms.UserControl, ITmSelectionServiceUser
 {
  /// <summary>
  /// Leaves m_connectionExplorer null, so PostInitializeComponent installs no busy delegate and
  /// RefreshManager does nothing.
  /// </summary>
  public ConnectionExplorerControl()
  {
   InitializeComponent();
   this.PostInitializeComponent();
  }
  /// <summary>
  /// The explorer is stored before PostInitializeComponent runs because that method reads
  /// m_connectionExplorer to hook up the busy delegate.
  /// </summary>
  public ConnectionExplorerControl(ConnectionExplorer explorer)
  {
   InitializeComponent();
   m_connectionExplorer = explorer;
   this.PostInitializeComponent();
  }

  // Two ways to do Tm Selection with Selection Project
  // Hard way (subscribe to SelectionService and let
  // ToolPane handle selection routing)
  // Easy way (have ConnectionExplorer call SelectionService
  // each time selection changes)
  // Currently using the easy way

  public void SetSelectionService(ITmSelectionService selectionService)
  {
   // The stored service is used by UpdateView, which clears the selection on every rebuild, and by
   // treeView_AfterSelect, which forwards each new selection.
   m_tmSelectionService = selectionService;
  }
  #region Dispose

  protected override void Dispose(bool disposing)
  {
   if (disposing && (components != null))
   {
    components.Dispose();
   }
   base.Dispose(disposing);
  }

  #endregion Dispose
  #region Windows Forms Designer Generated Code

  /// <summary>
  /// Must run after InitializeComponent, which creates refreshButton, busyManagerMonitor and
  /// dualEvaluatorControl. The refresh button becomes the busy indicator and animates through
  /// button images 0 to 3 while the explorer reports busy.
  /// </summary>
  private void PostInitializeComponent()
  {
   // init dual evaluator control
   m_dualEvaluator = new DualEvaluator(new ConnectionFilterParameters());
   this.dualEvaluatorControl.DualEvaluator = m_dualEvaluator;

   ToolBarButtonBusyIndicator buttonIndicator = new ToolBarButtonBusyIndicator();
   buttonIndicator.Button = this.refreshButton;
   buttonIndicator.ParentControl = this.refreshButton.Parent;
   buttonIndicator.ImageIndices = new int[]{0,1,2,3};
   this.busyManagerMonitor.Indicator = buttonIndicator;
   if (m_connectionExplorer != null)
    this.busyManagerMonitor.SetBusyDelegate(new BusyManagerMonitor.IsManagerBusy(m_connectionExplorer.IsBusy));
  }
  #endregion Windows Forms Designer Generated Code

  /// <summary>
  /// Queues SetViewInternal with BeginInvoke, so it returns before the tree is rebuilt. If the
  /// control has no window handle yet the view is not applied, and any exception from BeginInvoke
  /// is swallowed.
  /// </summary>
  public void SetView(DataView view, ConnectionFilterParameters designerParameters)
  {
   SetViewInvoker svi = new SetViewInvoker(SetViewInternal);
   try
   {
    if (this.IsHandleCreated == true)
     this.BeginInvoke(svi, new object[]{view,designerParameters});
   }
   catch
   {}
  }

  /// <summary>
  /// Unlike SetView this uses Invoke, so the caller blocks until the state is saved and the busy
  /// cycle has begun; without a handle nothing happens.
  /// </summary>
  public void TransitionToRefreshingState()
  {
   if (this.IsHandleCreated == true)
    this.Invoke(new System.Windows.Forms.MethodInvoker(TransitionToRefreshingStateInternal));
  }

  public void TransitionToRefreshingStateInternal()
  {
   // The state is saved here, while the old tree still exists, so the UpdateView that follows the
   // refresh can restore expansion and selection.
   this.SaveVisualState();
   this.statusTextBox.Text = "< loading... >";
   this.busyManagerMonitor.BeginBusyCycle();
  }

  private delegate void SetViewInvoker(DataView view, ConnectionFilterParameters filterParameters);

  /// <summary>
  /// Non-null designer parameters force filtering on with the DesignerSet source. Null restores the
  /// toggle state and filter source the user last chose with the filter button.
  /// </summary>
  private void SetViewInternal(DataView view, ConnectionFilterParameters designerParameters)
  {
   m_dataView = view;
   m_dualEvaluator.SecondaryParameters = designerParameters;
   if (designerParameters != null)
   {
    // caller is soliciting designer filtering
    m_dualEvaluator.FilterSource = FilterSource.DesignerSet;
    ShowFiltering(true);
   }
   else
   {
    // caller is back manufacturing
    ShowFiltering(m_lastShowFilter);
    m_dualEvaluator.FilterSource = m_lastFilterSource;
   }
   UpdateView();
  }

  /// <summary>
  /// Returns with the tree untouched until a view has been set. Example: two rows sharing one
  /// DataSource value give one file node (image 1) holding two connection nodes (image 2). Each
  /// connection node holds a driver node (image 3) and interface nodes (image 4).
  /// </summary>
  private void UpdateView()
  {
   if (m_dataView == null)
    return;

   this.treeView.BeginUpdate();
   try
   {
    this.treeView.Nodes.Clear();

    // clear selection
    m_tmSelectionService.SetSelection(null);

    // create file nodes for processing nodes
    Hashtable fileNodes = new Hashtable();

    // process driver views
    lock(((ICollection)m_dataView.DataViewManager).SyncRoot)
    {
     foreach(DataRowView row in m_dataView)
     {
      // apply filtering
      if ((m_filterRows == true) && (m_dualEvaluator.Match(row) == false))
       continue;

      // get dataSource
      string dataSource = (string)row["DataSource"];

      // get file node for source, create and add if not found
      if (fileNodes.ContainsKey(dataSource) == false)
      {
       // fileNodes is keyed by the raw DataSource string, while the node shows only FileInfo.Name
       // and keeps the FileInfo in its Tag.
       FileInfo fileInfo = new FileInfo(dataSource);
       TreeNode node = new TreeNode(fileInfo.Name, 1, 1);
       node.Tag = fileInfo;
       fileNodes.Add(dataSource, node);
       this.treeView.Nodes.Add(node);
      }
      TreeNode fileNode = (TreeNode)fileNodes[dataSource];

      // make instrument node
      ConnectionView ci = new ConnectionView(row);
      string acquisitionName = (string)row["Identifier"];
      TreeNode connectionNode = new TreeNode(acquisitionName, 2, 2);
      connectionNode.Tag = ci;
      fileNode.Nodes.Add(connectionNode);

      // create component node placeholder
      // if type is in inspection dataview, use the data
      // otherwise use connection view
      string typeName = (string)row["TypeName"];
      // This defaults to a view built from the connection row; if GetClass finds a class row, a
      // richer view replaces it. In both cases IsInterface is false.
      ComponentView componentView = new ComponentView(ci);
      DataRowView classRow = m_connectionExplorer.GetClass(typeName);
      if (classRow != null)
        componentView = new ComponentView(ci.AcquisitionName, ci.ResourceKind, classRow, false);
      TreeNode driverNode = new TreeNode(ComponentExplorer.ParseShortName(typeName), 3, 3);
      driverNode.Tag = componentView;
      connectionNode.Nodes.Add(driverNode);

      // process interface rows
      DataRowView[] interfaceRows = m_connectionExplorer.GetInterfaces(typeName);
      // Interface nodes sit beside the driver node under the connection, and their views have
      // IsInterface true, which treeView_AfterSelect checks before calling SelectItem.
      foreach(DataRowView intRow in interfaceRows) 
      {
       TreeNode interfaceNode = new TreeNode(ComponentExplorer.ParseShortName((string)intRow["TypeName"]), 4, 4);
       interfaceNode.Tag = new ComponentView(ci.AcquisitionName, ci.ResourceKind, intRow, true);
       connectionNode.Nodes.Add(interfaceNode);
      }
     }
    }

    // restore any visual state that has been cached
    this.RestoreVisualState(this.treeView.Nodes);
   }
   catch (System.Exception)
   {
    throw;
   }
   finally
   {
    // switch control to proper state
    if (this.treeView.Nodes.Count == 0)
     this.statusTextBox.Visible = true;  
    else
     this.statusTextBox.Visible = false;  

    // end update
    this.treeView.EndUpdate();
 
   }
  }

  // removes any selection from the tree
  public void ClearSelection()
  {
   treeView.SelectedNode = null;
  }

  /// <summary>
  /// Only an interface ComponentView triggers SelectItem; any other tag, or no node, triggers
  /// ClearItem. The raw Tag (a FileInfo, ConnectionView or ComponentView) is what goes to the
  /// selection service.
  /// </summary>
  private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
  {
   object tSelection = null;
   if (e.Node != null)
   {
    ComponentView cView = e.Node.Tag as ComponentView;
    if ((cView != null) && (cView.IsInterface == true))
    {
     m_connectionExplorer.SelectItem(cView);
    }
    else // ensure buttons are disabled
    {
     m_connectionExplorer.ClearItem();
    }

    tSelection = e.Node.Tag;
   }
   else
   {
    // ensure buttons are disabled
    m_connectionExplorer.ClearItem();
   }

   // forward to selection service (if it has been set)
   if (m_tmSelectionService != null)
    m_tmSelectionService.SetSelection(tSelection);
  }

  private void treeView_DoubleClick(object sender, System.EventArgs e)
  {
   m_connectionExplorer.ToolPicked();
  }

  private void treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
  {
   // Selects the node under the pointer for any mouse button, so a double-click or drag acts on
   // that node.
   Point point = new Point(e.X,e.Y);
   TreeNode node = treeView.GetNodeAt(point);
   treeView.SelectedNode = node;
  }

  /// <summary>
  /// Holds the position of the first left-button move; Point.Empty means no position is recorded.
  /// </summary>
  System.Drawing.Point m_dragRef = System.Drawing.Point.Empty;
  /// <summary>
  /// The first left-button move records its position, a move at the same position is ignored, and a
  /// move to a new position clears the record and starts a drag. Example: moves at (5,5), (5,5) and
  /// (6,5) record, ignore, then drag.
  /// </summary>
  private void treeView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
  {
   if (e.Button != MouseButtons.Left)
    return;

   // check for offset
   if (m_dragRef ==  System.Drawing.Point.Empty)
   {
    // drag not initiated, record i.v. and return
    m_dragRef = new System.Drawing.Point(e.X,e.Y);
    return;
   }
   
   // check for offset
   if (m_dragRef == new System.Drawing.Point(e.X,e.Y))
    return;

   // if we got here, we should have something selected and be dragging...
   m_dragRef =  System.Drawing.Point.Empty;
   System.Windows.Forms.TreeView tree = sender as System.Windows.Forms.TreeView;
   if (tree != null)
   {
    if (tree.SelectedNode != null)
    {
     TmDesignerSupportService tmDesignerSupportService = m_connectionExplorer.TmDesignerSupportService;
     if (tmDesignerSupportService == null)
      return;

     // The dragged data comes from the designer service's selected toolbox item, not from the tree
     // node; nothing is dragged unless that item is a TmToolboxItem.
     TmToolboxItem selectedToolboxItem = tmDesignerSupportService.GetSelectedToolboxItem() as TmToolboxItem;
     if (selectedToolboxItem != null)
     {
      DataObject iTransfer = tmDesignerSupportService.CreateDataObject(selectedToolboxItem);
      this.DoDragDrop(iTransfer, DragDropEffects.All);
     }
    }
   }
  }

  private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
  {
   // refresh button
   if (e.Button == this.refreshButton)
   {
    this.RefreshManager();
   }
   else if (e.Button == this.filterButton)
   {
    // save state of filter buttons in case we need to switch to/from
    // designer based filtering
    m_lastShowFilter = e.Button.Pushed;
    m_lastFilterSource = m_dualEvaluator.FilterSource;

    ShowFiltering(e.Button.Pushed);
    UpdateView();
   }
   else if (e.Button == this.filterDetailButton)
   {
    // Passes the current detail state; ShowFilteringDetail inverts it.
    ShowFilteringDetail(this.dualEvaluatorControl.ShowDetail);
   }
  }

  private void busyManagerMonitor_BusyCycleEnd(object sender, System.EventArgs e)
  {
   // Marshals onto the UI thread with BeginInvoke; the text changes, but the box is visible only
   // while the tree is empty.
   if (this.IsHandleCreated == true)
    this.BeginInvoke(new System.Windows.Forms.MethodInvoker(busyCycleEndInternal));
  }

  private void busyCycleEndInternal()
  {
   this.statusTextBox.Text = "< no data available >";
  }

  private void busyManagerMonitor_Tick(object sender, System.EventArgs e)
  {
  }

  private void RefreshManager()
  {
   if (m_connectionExplorer != null)
    m_connectionExplorer.RefreshManager();
  }

  #region Visual State Support
  
  /// <summary>
  /// Maps GetNodeKey paths to TreeNodeVisualState snapshots; it is cleared on each save.
  /// </summary>
  private readonly Hashtable m_visualStateCache = new Hashtable();

  private void SaveVisualState()
  {
   this.m_visualStateCache.Clear();
   SaveVisualState(this.treeView.Nodes);
  }

  private void SaveVisualState(TreeNode node)
  {
   string key = GetNodeKey(node);
   m_visualStateCache[key] = new EquipmentExplorerControl.TreeNodeVisualState(node);
  }

  /// <summary>
  /// Joins the texts from the node up to the root, leaf first, each followed by a backslash.
  /// Example: interface IFoo under connection S1 under file a.cfg gives "IFoo\S1\a.cfg\". Nodes
  /// with the same text path share one key, and the last one saved wins.
  /// </summary>
  private string GetNodeKey(System.Windows.Forms.TreeNode node)
  {
   StringBuilder keyBuilder = new StringBuilder();
   TreeNode walk = node;
   do
   {
    keyBuilder.Append(walk.Text);
    keyBuilder.Append(@"\");
    walk = walk.Parent;
   }
   while (walk != null);
   
   return keyBuilder.ToString();
  }

  private void SaveVisualState(TreeNodeCollection nodes)
  {
   // Walks depth first, saving each node before its children.
   foreach(TreeNode node in nodes)
   {
    SaveVisualState(node);
    SaveVisualState(node.Nodes);
   }
  }

  private void RestoreVisualState(TreeNodeCollection targetNodes)
  {
   foreach(TreeNode target in targetNodes)
   {
    RestoreVisualState(target);
    RestoreVisualState(target.Nodes);
   }
  }

  /// <summary>
  /// A cached state is copied back and may reselect the node; a node with no cached entry is shown
  /// for the first time, so it is expanded.
  /// </summary>
  private void RestoreVisualState(TreeNode target)
  {
   string key = GetNodeKey(target);
   EquipmentExplorerControl.TreeNodeVisualState sourceState = (EquipmentExplorerControl.TreeNodeVisualState) m_visualStateCache[key];
   if (sourceState != null)
   {
    sourceState.CopyStateToNode(target);
    if (sourceState.IsSelected == true)
    {
     this.treeView.SelectedNode = target;
    }
   }
   else // showing to user for first time, expand by default
   {
    target.Expand();
   }
  }

  #endregion // Visual State Support

  private void dualEvaluatorControl_ParametersChanged(object sender, Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl.ParameterChangedEventArgs e)
  {
   UpdateView();
  }

  /// <summary>
  /// Only sets m_filterRows; the tree changes only when UpdateView runs afterwards, as both callers
  /// do.
  /// </summary>
  private void ShowFiltering(bool show)
  {
   this.splitter.Visible = show;
   this.dualEvaluatorControl.Visible = show;
   this.filterDetailButton.Enabled = show;
   this.m_filterRows = show;
   this.filterButton.Pushed = show;
  }

  /// <summary>
  /// The argument is the current state: true hides the detail and sets the button to offer showing
  /// it (image 5); false shows the detail and uses image 6.
  /// </summary>
  private void ShowFilteringDetail(bool show)
  {
   if (show == true)
   {
    this.dualEvaluatorControl.ShowDetail = false;
    this.filterDetailButton.ToolTipText = "Show Filter Detail";
    this.filterDetailButton.ImageIndex = 5;
   }
   else
   {
    this.dualEvaluatorControl.ShowDetail = true;
    this.filterDetailButton.ToolTipText = "Hide Filter Detail";
    this.filterDetailButton.ImageIndex = 6;
   }
  }

  #region Nested Type: ComponentView

  // helper class
  public class ComponentView
  {
   //////////////////////////////////////////////////
   // class fields:
   bool m_isInterface = true;
   /// <summary>
   /// Fields start empty so that properties the connection-row constructor does not fill return
   /// empty strings.
   /// </summary>
   string m_acquisitionName = String.Empty;
   string m_adapter = String.Empty;
   string m_assemblyName = String.Empty;
   string m_assemblyVersion = String.Empty;
   string m_author = String.Empty;
   string m_category = String.Empty;
   string m_codeBase = String.Empty;
   string m_creationDate = String.Empty;
   string m_description = String.Empty;
   string m_documentLocation = String.Empty;
   string m_modifiedDate = String.Empty;
   readonly bool m_supportsITmExcutable = false;
   string m_typeName = String.Empty;
   string m_resourceKind = String.Empty;

   //////////////////////////////////////////////////
   // constructor for class and interface view
   public ComponentView(string acquisitionName, string resourceKind, DataRowView row, bool isInterface)
   {
    // Each listed column must exist in the row. ToString turns DBNull into an empty string, but
    // the ITmExecutable cast throws unless the value is a bool.
    m_adapter = row["Adapter"].ToString();
    m_assemblyName = row["AssemblyName"].ToString();
    m_assemblyVersion = row["AssemblyVersion"].ToString();
    m_author = row["Author"].ToString();
    m_category = row["Category"].ToString();
    m_codeBase = row["CodeBase"].ToString();
    m_creationDate = row["CreationDate"].ToString();
    m_description = row["Description"].ToString();
    m_documentLocation = row["DocumentLocation"].ToString();
    m_modifiedDate = row["ModifiedDate"].ToString();
    m_supportsITmExcutable = (bool)row["ITmExecutable"];
    m_typeName = row["TypeName"].ToString();

    m_acquisitionName = acquisitionName;
    m_resourceKind = resourceKind;
    m_isInterface = isInterface;
   }

   //////////////////////////////////////////////////
   // constructor for connection view
   public ComponentView(ConnectionView connectionView)
   {
    // Copies only adapter, assembly, code base, type and naming fields; author, dates, description
    // and category stay empty, and SupportsITmExcutable stays false.
    m_adapter = connectionView.Adapter;
    m_assemblyName = connectionView.AssemblyName;
    m_codeBase = connectionView.CodeBase;
    m_typeName = connectionView.TypeName;

    m_acquisitionName = connectionView.AcquisitionName;
    m_resourceKind = connectionView.ResourceKind;
    m_isInterface = false;
   }

   //////////////////////////////////////////////////
   // properties
   public bool IsInterface { get { return m_isInterface; } }
   public string Adapter { get { return m_adapter; } }
   public string AssemblyName { get { return m_assemblyName; } }
   public string AssemblyNameVersion { get { return m_assemblyVersion; } }
   public string Author { get { return m_author; } }
   public string Category { get { return m_category; } }
   public string CodeBase { get { return m_codeBase; } }
   public string CreationDate { get { return m_creationDate; } }
   public string Description { get { return m_description; } }
   public string DocumentLocation { get { return m_documentLocation; } }
   public string ModifiedDate { get { return m_modifiedDate; } }
   public bool SupportsITmExcutable { get { return m_supportsITmExcutable; } }
   public string TypeName { get { return m_typeName; } }

   public string AcquisitionName { get { return m_acquisitionName; } }
   public string ResourceKind { get { return m_resourceKind; } }
  }

  #endregion Nested Type: ComponentView
  #region Nested Type: ConnectionView

  /// <summary>
  /// A snapshot of one connection row, with every column converted to a string.
  /// </summary>
  public class ConnectionView
  {
   /////////////////////////////////////////////////////
   // class fields
   string m_adapter = String.Empty;
   string m_adapterKey = String.Empty;
   string m_assemblyName = String.Empty;
   string m_codeBase = String.Empty;
   string m_dataSource = String.Empty;
   string m_acquisitionName = String.Empty;
   string m_resourceKind = String.Empty;
   string m_typeName = String.Empty;

   /////////////////////////////////////////////////////
   // c'tor
   public ConnectionView(DataRowView row)
   {
    m_adapter = row["Adapter"].ToString();
    m_adapterKey = row["AdapterKey"].ToString();
    m_assemblyName = row["AssemblyName"].ToString();
    m_codeBase = row["CodeBase"].ToString();
    m_dataSource = row["DataSource"].ToString();
    // The Identifier column is exposed as AcquisitionName.
    m_acquisitionName = row["Identifier"].ToString();
    m_resourceKind = row["ResourceKind"].ToString();
    m_typeName = row["TypeName"].ToString();
   }

   /////////////////////////////////////////////////////
   // properties
   public string Adapter { get { return m_adapter; } }
   public string AdapterKey { get { return m_adapterKey; } }
   public string AssemblyName { get { return m_assemblyName; } }
   public string CodeBase { get { return m_codeBase; } }
   public string DataSource { get { return m_dataSource; } }
   public string AcquisitionName { get { return m_acquisitionName; } }
   public string ResourceKind { get { return m_resourceKind; } }
   public string TypeName { get { return m_typeName; } }
  }

  #endregion Nested Type: ConnectionView

  #region Private Fields

  private BusyManagerMonitor busyManagerMonitor;
  private System.Windows.Forms.ImageList buttonImageList;
  private System.ComponentModel.IContainer components;
  private Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl dualEvaluatorControl;
  private System.Windows.Forms.ToolBarButton filterButton;
  private System.Windows.Forms.ToolBarButton filterDetailButton;
  private DataView m_dataView;
  private DualEvaluator m_dualEvaluator;
  /// <summary>
  /// Mirrors the filter toggle and is read by UpdateView for each row.
  /// </summary>
  private  bool m_filterRows = false;
  /// <summary>
  /// Together with m_lastShowFilter, holds the user's last filter choice for SetViewInternal to
  /// restore; until the filter button is clicked these keep their default values.
  /// </summary>
  private FilterSource m_lastFilterSource;
  private  bool m_lastShowFilter = false;
  private  readonly ConnectionExplorer m_connectionExplorer;
  private ITmSelectionService m_tmSelectionService = null;
  private System.Windows.Forms.ImageList nodeImageList;
  private System.Windows.Forms.ToolBarButton refreshButton;
  private System.Windows.Forms.ToolBarButton separator;
  private System.Windows.Forms.Splitter splitter;
  private System.Windows.Forms.TextBox statusTextBox;
  private System.Windows.Forms.ToolBar toolBar;
  private System.Windows.Forms.TreeView treeView;

  #endregion // Private Fields
  #region InitializeComponent
  /// <summary>
  /// Designer layout: the evaluator control starts hidden and the status box reads "&lt; loading...
  /// &gt;". The toolbar's ButtonClick event, the tree's mouse and selection events, and the busy
  /// monitor's events are wired to the handlers above.
  /// </summary>
  private void InitializeComponent()
  {
   this.components = new System.ComponentModel.Container();
   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Agilent.TMDeveloper.ComponentModel.Services.Utility.ConnectionExplorerControl));
   this.toolBar = new System.Windows.Forms.ToolBar();
   this.refreshButton = new System.Windows.Forms.ToolBarButton();
   this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
   this.nodeImageList = new System.Windows.Forms.ImageList(this.components);
   this.treeView = new System.Windows.Forms.TreeView();
   this.busyManagerMonitor = new Agilent.TMDeveloper.ComponentModel.Services.Utility.BusyManagerMonitor(this.components);
   this.dualEvaluatorControl = new Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl();
   this.statusTextBox = new System.Windows.Forms.TextBox();
   this.separator = new System.Windows.Forms.ToolBarButton();
   this.filterButton = new System.Windows.Forms.ToolBarButton();
   this.filterDetailButton = new System.Windows.Forms.ToolBarButton();
   this.splitter = new System.Windows.Forms.Splitter();
   this.SuspendLayout();
   // 
   // toolBar
   // 
   this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
   this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
              this.refreshButton,
              this.separator,
              this.filterButton,
              this.filterDetailButton});
   this.toolBar.ButtonSize = new System.Drawing.Size(23, 22);
   this.toolBar.DropDownArrows = true;
   this.toolBar.ImageList = this.buttonImageList;
   this.toolBar.Location = new System.Drawing.Point(0, 0);
   this.toolBar.Name = "toolBar";
   this.toolBar.ShowToolTips = true;
   this.toolBar.Size = new System.Drawing.Size(176, 28);
   this.toolBar.TabIndex = 0;
   this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
   // 
   // refreshButton
   // 
   this.refreshButton.ImageIndex = 0;
   this.refreshButton.ToolTipText = "Refresh";
   // 
   // splitter
   // 
   this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
   this.splitter.Location = new System.Drawing.Point(0, 75);
   this.splitter.Name = "splitter";
   this.splitter.Size = new System.Drawing.Size(184, 3);
   this.splitter.TabIndex = 3;
   this.splitter.TabStop = false;
   // 
   // buttonImageList
   // 
   this.buttonImageList.ImageSize = new System.Drawing.Size(16, 16);
   this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
   this.buttonImageList.TransparentColor = System.Drawing.Color.Lime;
   // 
   // nodeImageList
   // 
   this.nodeImageList.ImageSize = new System.Drawing.Size(16, 16);
   this.nodeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("nodeImageList.ImageStream")));
   this.nodeImageList.TransparentColor = System.Drawing.Color.Lime;
   // 
   // treeView
   // 
   this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
   this.treeView.ImageList = this.nodeImageList;
   this.treeView.Location = new System.Drawing.Point(0, 42);
   this.treeView.Name = "treeView";
   this.treeView.Size = new System.Drawing.Size(176, 334);
   this.treeView.TabIndex = 1;
   this.treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
   this.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
   this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
   this.treeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseMove);
   // 
   // busyManagerMonitor
   // 
   this.busyManagerMonitor.Indicator = null;
   this.busyManagerMonitor.TimerInterval = 500;
   this.busyManagerMonitor.Tick += new System.EventHandler(this.busyManagerMonitor_Tick);
   this.busyManagerMonitor.BusyCycleEnd += new System.EventHandler(this.busyManagerMonitor_BusyCycleEnd);
   // 
   // dualEvaluatorControl
   // 
   this.dualEvaluatorControl.Dock = System.Windows.Forms.DockStyle.Top;
   this.dualEvaluatorControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.dualEvaluatorControl.Location = new System.Drawing.Point(0, 40);
   this.dualEvaluatorControl.Name = "dualEvaluatorControl";
   this.dualEvaluatorControl.ShowDetail = false;
   this.dualEvaluatorControl.Size = new System.Drawing.Size(184, 35);
   this.dualEvaluatorControl.TabIndex = 2;
   this.dualEvaluatorControl.Visible = false;
   this.dualEvaluatorControl.ParametersChanged += new Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl.ParameterChangedEventHandler(this.dualEvaluatorControl_ParametersChanged);
   // 
   // statusTextBox
   // 
   this.statusTextBox.BackColor = System.Drawing.SystemColors.Control;
   this.statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
   this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Top;
   this.statusTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.statusTextBox.Location = new System.Drawing.Point(0, 28);
   this.statusTextBox.Name = "statusTextBox";
   this.statusTextBox.ReadOnly = true;
   this.statusTextBox.Size = new System.Drawing.Size(176, 14);
   this.statusTextBox.TabIndex = 1;
   this.statusTextBox.TabStop = false;
   this.statusTextBox.Text = "< loading... >";
   // 
   // separator
   // 
   this.separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
   // 
   // filterButton
   // 
   this.filterButton.ImageIndex = 4;
   this.filterButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
   this.filterButton.ToolTipText = "Toggle Filtering";
   // 
   // filterDetailButton
   // 
   this.filterDetailButton.ImageIndex = 5;
   this.filterDetailButton.ToolTipText = "Show Filter Data";
   // 
   // ConnectionExplorerControl
   // 
   this.Controls.Add(this.treeView);
   this.Controls.Add(this.statusTextBox);
   this.Controls.Add(this.splitter);
   this.Controls.Add(this.dualEvaluatorControl);
   this.Controls.Add(this.toolBar);
   this.Name = "ConnectionExplorerControl";
   this.Size = new System.Drawing.Size(176, 376);
   this.Load += new System.EventHandler(this.ConnectionExplorerControl_Load);
   this.ResumeLayout(false);

  }
  #endregion InitializeComponent

  private void ConnectionExplorerControl_Load(object sender, System.EventArgs e)
  {
    // Hides the splitter to match the hidden evaluator control; ShowFiltering(true) shows both.
    this.splitter.Visible = false;
  }
 }
}
