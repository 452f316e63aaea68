/*
 * Windows Forms control that shows data relationships grouped by category, one tree per category
 * hosted in a list bar, with relationship (type) nodes as roots and their data instances as
 * children. Data from other threads arrives through SetView, UpdateValidationData, SelectNode and
 * TransitionToRefreshingState, which queue work onto the control's thread with BeginInvoke and
 * drop it if no handle exists yet. UpdateView rebuilds every tree from the stored relationships
 * and validation table, optionally filtered by two evaluators that the filter panel edits. Node
 * selection flows through UpdateSelection, which pushes the row to the selection service and the
 * DataExplorer and enables toolbar buttons; toolbar, context menu and mouse handlers then call
 * back into the DataExplorer. SetSelectionService must be called before the first view update,
 * because Clear uses the service without a null check.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Agilent.ComponentModel;
using Agilent.ComponentModel.Utility;
using Agilent.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Common.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using Agilent.TMDeveloper.ComponentModel.Data;
using DataDynamics.SharpUI.Panels;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Summary description for DataExplorerControl.
	/// </summary>
	[ToolboxBitmap(typeof(DataExplorerControl))]
	internal class DataExplorerControl : System.Windows.Forms.UserControl, ITmSelectionServiceUser
	{
		private System.Windows.Forms.ToolBarButton refreshButton;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.ToolBarButton filterDetailButton;
		private System.Windows.Forms.ToolBarButton filterButton;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem addInstanceMenuItem;
		private System.Windows.Forms.MenuItem deleteInstanceMenuItem;
		private System.Windows.Forms.MenuItem editInstanceMenuItem;
		/// <summary>
		/// Cache from assembly-qualified type name to index in nodeImageList, filled by
		/// GetImageIndex(Type) so each type's toolbox bitmap is appended to the image list at most
		/// once.
		/// </summary>
		readonly System.Collections.Hashtable m_imageTable = new System.Collections.Hashtable();
		/// <summary>
		/// Shared with the filter panel in PostInitializeComponent, so parameter edits there change
		/// what Match accepts for driving data rows.
		/// </summary>
		private Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluator m_drivingDataEvaluator;
		private Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluator m_calibrationDataEvaluator;
		private System.Collections.Hashtable m_types = new System.Collections.Hashtable();
		/// <summary>
		/// Mouse position of the first left-button move of a possible drag; Point.Empty means no
		/// reference has been recorded yet.
		/// </summary>
		private System.Drawing.Point m_dragRef = Point.Empty;
		/// <summary>
		/// Text of the last selected group, used by UpdateView to reselect the same category after
		/// a rebuild.
		/// </summary>
		private string m_lastCategoryName = string.Empty;
		/// <summary>
		/// Editor name used by EditInstance; set from a clicked menu item's Tag or reset by
		/// UpdateSelection to the first editor the instance supports, empty when there is none.
		/// </summary>
		private string m_lastEditor = string.Empty;
		/// <summary>
		/// True while the filter toggle is pushed; only then does UpdateView consult Match.
		/// </summary>
		private bool m_filterRows;
		private System.Windows.Forms.MenuItem validateInstanceMenuItem;
		private System.Windows.Forms.MenuItem validateTypeMenuItem;
		/// <summary>
		/// Last data handed to SetView, kept so a filter change can rebuild the view without new
		/// data arriving.
		/// </summary>
		private DataExplorer.RelationshipCollection m_relationships;
		/// <summary>
		/// Validation entries keyed by the concatenation of an instance's Adapter and
		/// AdapterSpecificKey, read under its SyncRoot lock in UpdateView.
		/// </summary>
		private System.Collections.Hashtable m_validationData;
		private System.Windows.Forms.ToolBarButton validateButton;
		private System.Windows.Forms.ToolBarButton editButton;
		private System.Windows.Forms.ContextMenu editDropDownMenu;
		private System.Windows.Forms.ToolBarButton addButton;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.ImageList nodeImageList;
		private System.Windows.Forms.ToolBarButton separatorButton1;
		private System.Windows.Forms.ToolBarButton separatorButton2;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.TextBox statusTextBox;
		private BusyManagerMonitor busyManagerMonitor;
		private Agilent.TMDeveloper.ComponentModel.Services.Filters.DataExplorerFilterControl dataExplorerFilterControl;
		private DataDynamics.SharpUI.Panels.UiListBar uiListBar1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set only by the parameterized constructor; the parameterless one leaves it null.
		/// </summary>
		private readonly DataExplorer m_dataExplorer;
		private ITmSelectionService m_tmSelectionService;

        /// <summary>
        /// Builds the child controls only; evaluators, busy indicator and data explorer stay unset,
        /// so the filter, busy and data operations need the other constructor.
        /// </summary>
        public DataExplorerControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }
		public DataExplorerControl(DataExplorer dataExplorer)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must be assigned before PostInitializeComponent, which binds the busy delegate to
			// this instance's IsBusy.
			m_dataExplorer = dataExplorer;
			PostInitializeComponent();
		}
		
		#region ITmSelectionServiceUser Members

		/// <summary>
		/// Stored for UpdateSelection, which skips a null service, and for Clear, which does not.
		/// </summary>
		public void SetSelectionService(ITmSelectionService selectionService)
		{
			m_tmSelectionService = selectionService;
		}

		#endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

			// The container owns the busy monitor and both image lists, so they are disposed only
			// on an explicit dispose, not from a finalizer.
			if (disposing && components != null)
			{
                components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hands both evaluators to the filter panel and makes the busy monitor animate the refresh
		/// button through button images 0 to 3 while the data explorer reports busy.
		/// </summary>
		private void PostInitializeComponent()
		{
			m_drivingDataEvaluator = new DualEvaluator(new DrivingDataFilterParameters());
			m_calibrationDataEvaluator = new DualEvaluator(new CalibrationDataFilterParameters());
			dataExplorerFilterControl.SetEvaluators(m_drivingDataEvaluator , m_calibrationDataEvaluator);

			ToolBarButtonBusyIndicator indicator = new ToolBarButtonBusyIndicator();
			indicator.Button = refreshButton;
			indicator.ParentControl = refreshButton.Parent;
			indicator.ImageIndices = new int[]{0,1,2,3};
			busyManagerMonitor.Indicator = indicator;
			busyManagerMonitor.SetBusyDelegate(new BusyManagerMonitor.IsManagerBusy(m_dataExplorer.IsBusy));
		}
		
		/// <summary>
		/// A selected relationship node creates data for itself, an instance node for its parent
		/// relationship; any other selection or no tree does nothing.
		/// </summary>
		private void AddInstance()
		{
			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null || newView.SelectedNode == null)
				return;

			DataExplorer.Relationship rel = newView.SelectedNode.Tag as DataExplorer.Relationship;
			if(rel != null)
			{
				m_dataExplorer.CreateData(rel);
			}
			else
			{
				DataExplorer.DataInstance di = newView.SelectedNode.Tag as DataExplorer.DataInstance;
				if(di != null)
				{
					m_dataExplorer.CreateData(di.Relationship);
				}
			}
		}

		/// <summary>
		/// Acts only on an instance node and opens it with the editor held in m_lastEditor,
		/// refreshing the edit button's tooltip first.
		/// </summary>
		private void EditInstance()
		{
			if(m_lastEditor == null)
				return;

			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null || newView.SelectedNode == null)
				return;
			DataExplorer.DataInstance di = newView.SelectedNode.Tag as DataExplorer.DataInstance;
			if(di == null)
				return;
			
			editButton.ToolTipText = GetEditToolTip(di.AcquisitionName);
			m_dataExplorer.EditData(di, m_lastEditor);
		}

		/// <summary>
		/// Deletes only instance nodes; relationship nodes are ignored.
		/// </summary>
		private void DeleteInstance()
		{
			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null || newView.SelectedNode == null)
				return;
			DataExplorer.DataInstance di = newView.SelectedNode.Tag as DataExplorer.DataInstance;
			if(di == null)
				return;

			editButton.ToolTipText = GetEditToolTip(di.AcquisitionName);
			m_dataExplorer.DeleteData(di);
		}

		/// <summary>
		/// Example: aquisitionId "A1" with m_lastEditor "Internal" gives "Edit instance 'A1' using
		/// Internal"; a null or empty editor gives an empty tooltip.
		/// </summary>
		string GetEditToolTip(string aquisitionId)
		{
            if (m_lastEditor != null && m_lastEditor != string.Empty)
            {
                return "Edit instance '" + aquisitionId + "' using " + m_lastEditor;
            }
            else
            {
                return string.Empty;
            }
		}

		/// <summary>
		/// A relationship node validates the whole type, an instance node validates just that
		/// instance.
		/// </summary>
		private void ValidateData()
		{
			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null || newView.SelectedNode == null)
				return;

			DataExplorer.Relationship rel = newView.SelectedNode.Tag as DataExplorer.Relationship;
			if(rel != null)
			{
				m_dataExplorer.ValidateData(rel);
			}
			else
			{
				DataExplorer.DataInstance di = newView.SelectedNode.Tag as DataExplorer.DataInstance;
				if(di != null)
				{
					m_dataExplorer.ValidateData(di);
				}
			}
		}

		private void addInstanceMenuItem_Click(object sender, System.EventArgs e)
		{
			AddInstance();
		}

		private void deleteInstanceMenuItem_Click(object sender, System.EventArgs e)
		{
			DeleteInstance();
		}

		private void validateMenuItem_Click(object sender, System.EventArgs e)
		{
			ValidateData();
		}

		/// <summary>
		/// Menu items are built with Tag set to the raw editor name, not the display text, so
		/// m_lastEditor gets the name GetEditorsSupported returned; the cast assumes a MenuItem
		/// sender.
		/// </summary>
		private void EditMenuItem_Click(object sender, System.EventArgs e)
		{
			MenuItem item = sender as MenuItem;
			m_lastEditor = (string) item.Tag;
			EditInstance();
		}

		private void newTreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selecting the node under the cursor first makes a right-click act on the clicked
			// node rather than the previous selection.
			SelectNode(new Point(e.X, e.Y));

			if(e.Button == MouseButtons.Right)
			{
				SetContextMenu();
			}
		}

        #region Select Node Code

        /// <summary>
        /// Hit-tests in the current group's tree; clicking empty space leaves the selection as it
        /// was.
        /// </summary>
        private void SelectNode(Point point)
        {
            TreeView view = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
            if (view == null)
                return;

            TreeNode node = view.GetNodeAt(point);
            if (node != null)
                view.SelectedNode = node;
        }

        delegate void SelectNodeInvoker(object obj);
        /// <summary>
        /// Callable from any thread; the search runs later on the control's thread and is dropped
        /// if the handle is not yet created.
        /// </summary>
        public void SelectNode(object obj)
        {
            if (this.IsHandleCreated)
                this.BeginInvoke(new SelectNodeInvoker(SelectNodeInternal), new object[] { obj });
        }

        /// <summary>
        /// Walks groups in order and searches two levels: relationship roots match on Typename,
        /// instance children on AdapterSpecificKey alone. The first match switches the list bar to
        /// that group and selects the node, which raises AfterSelect and so UpdateSelection.
        /// </summary>
        public void SelectNodeInternal(object obj)
        {
            for (int i = 0; i < this.uiListBar1.Groups.Count; i++)
            {
                UiListBarGroup group = this.uiListBar1.Groups[i];
                TreeView view = group.HostedControl as TreeView;

                foreach (TreeNode node in view.Nodes)
                {
                    // compare typenames for relationship
                    DataExplorer.Relationship instRel = obj as DataExplorer.Relationship;
                    DataExplorer.Relationship nodeRel = node.Tag as DataExplorer.Relationship;

                    if (instRel != null && nodeRel != null && instRel.Typename == nodeRel.Typename)
                    {
                        this.uiListBar1.SelectedIndex = i;
                        view.SelectedNode = node;
                        return;
                    }

                    // compare AdapterSpecificKeys for data instances
                    foreach (TreeNode child in node.Nodes)
                    {
                        DataExplorer.DataInstance instInst = obj as DataExplorer.DataInstance;
                        DataExplorer.DataInstance childInst = child.Tag as DataExplorer.DataInstance;

                        if (instInst != null && childInst != null && instInst.AdapterSpecificKey == childInst.AdapterSpecificKey)
                        {
                            this.uiListBar1.SelectedIndex = i;
                            view.SelectedNode = child;
                            return;
                        }
                    }
                }
            }
        }

        #endregion

		/// <summary>
		/// Disables every item, then enables by node kind: add and validate type for relationships
		/// (validate only with at least one instance row), delete, validate and edit for instances.
		/// The edit submenu is rebuilt on each call from the editors the instance supports.
		/// </summary>
		private void SetContextMenu()
		{
			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null)
				return;
			
			addInstanceMenuItem.Enabled = false;
			editInstanceMenuItem.Enabled = false;
			deleteInstanceMenuItem.Enabled = false;
			validateInstanceMenuItem.Enabled = false;
			validateTypeMenuItem.Enabled = false;

			editInstanceMenuItem.MenuItems.Clear();
			if(newView.SelectedNode != null)
			{
				DataExplorer.Relationship rel = newView.SelectedNode.Tag as DataExplorer.Relationship;
				if(rel != null)
				{
					addInstanceMenuItem.Enabled = true;
					if(rel.InstanceRows.Length > 0)
					{
						validateTypeMenuItem.Enabled = true;
					}
				}
				DataExplorer.DataInstance di = newView.SelectedNode.Tag as DataExplorer.DataInstance;
				if(di != null)
				{
					deleteInstanceMenuItem.Enabled = true;
					validateInstanceMenuItem.Enabled = true;

					string[] editors = m_dataExplorer.GetEditorsSupported(di);
					if(editors.Length > 0)
					{
						editInstanceMenuItem.Enabled = true;
						foreach(string editor in editors)
						{
							// "Internal" is shown as "Internal Editor" while Tag keeps the raw
							// name for EditMenuItem_Click.
							string name = (editor == "Internal") ? "Internal Editor" : editor;
							MenuItem newInstItem = new MenuItem(MenuMerge.Add, 0, Shortcut.None, name, new EventHandler(EditMenuItem_Click), null, null, null);
							newInstItem.Tag = editor;
							editInstanceMenuItem.MenuItems.Add(newInstItem);
						}
					}
				}
			}
			// The menu is attached to the user control itself, after the items were set for the
			// current node.
			this.ContextMenu = contextMenu;
		}

		delegate void UpdateValidationDataInvoker(Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationData validationData);
		/// <summary>
		/// Callable from any thread; the icon update is queued onto the control's thread and
		/// dropped if no handle exists.
		/// </summary>
		internal void UpdateValidationData(Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationData validationData)
		{
			if (this.IsHandleCreated)
				this.BeginInvoke(new UpdateValidationDataInvoker(UpdateValidationDataInternal), new object[] { validationData });
		}

		/// <summary>
		/// Changes the icon of every instance node, in any group, whose Adapter and
		/// AdapterSpecificKey both match; m_validationData is not touched, so the next UpdateView
		/// takes icons from that table.
		/// </summary>
		void UpdateValidationDataInternal(Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationData validationData)
		{
			foreach (UiListBarGroup group in this.uiListBar1.Groups)
			{
				TreeView view = group.HostedControl as TreeView;
				foreach (TreeNode node in view.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						DataExplorer.DataInstance instance = child.Tag as DataExplorer.DataInstance;
						if (instance != null && instance.Adapter == validationData.Adapter && instance.AdapterSpecificKey == validationData.AdapterSpecificKey)
						{
							int imageIndex = GetImageIndex(validationData);
							child.ImageIndex = imageIndex;
							child.SelectedImageIndex = imageIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a validation result to a node image: null or an unlisted status gives 0, Valid 1,
		/// Invalid 2, Indeterminate 3.
		/// </summary>
		int GetImageIndex(Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationData validationData)
		{
			if (validationData == null)
			{
				return 0;
			}
			switch (validationData.Status)
			{
				case Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationDataStatus.Valid:
					return 1;
				case Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationDataStatus.Invalid:
					return 2;
				case Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager.ValidationDataStatus.Indeterminate:
					return 3;
				default:
					return 0;
			}
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataExplorerControl));
			this.busyManagerMonitor = new BusyManagerMonitor(this.components);
			this.refreshButton = new System.Windows.Forms.ToolBarButton();
			this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.separatorButton1 = new System.Windows.Forms.ToolBarButton();
			this.filterButton = new System.Windows.Forms.ToolBarButton();
			this.filterDetailButton = new System.Windows.Forms.ToolBarButton();
			this.separatorButton2 = new System.Windows.Forms.ToolBarButton();
			this.addButton = new System.Windows.Forms.ToolBarButton();
			this.editButton = new System.Windows.Forms.ToolBarButton();
			this.editDropDownMenu = new System.Windows.Forms.ContextMenu();
			this.validateButton = new System.Windows.Forms.ToolBarButton();
			this.nodeImageList = new System.Windows.Forms.ImageList(this.components);
			this.statusTextBox = new System.Windows.Forms.TextBox();
			this.uiListBar1 = new DataDynamics.SharpUI.Panels.UiListBar();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.addInstanceMenuItem = new System.Windows.Forms.MenuItem();
			this.editInstanceMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteInstanceMenuItem = new System.Windows.Forms.MenuItem();
			this.validateTypeMenuItem = new System.Windows.Forms.MenuItem();
			this.validateInstanceMenuItem = new System.Windows.Forms.MenuItem();
			this.dataExplorerFilterControl = new Agilent.TMDeveloper.ComponentModel.Services.Filters.DataExplorerFilterControl();
			this.splitter = new System.Windows.Forms.Splitter();
			((System.ComponentModel.ISupportInitialize)(this.uiListBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// busyManagerMonitor
			// 
			this.busyManagerMonitor.Indicator = null;
			this.busyManagerMonitor.TimerInterval = 500;
			this.busyManagerMonitor.Tick += new System.EventHandler(this.busyManagerMonitor_Tick);
			this.busyManagerMonitor.BusyCycleEnd += new System.EventHandler(this.busyManagerMonitor_BusyCycleEnd);
			// 
			// refreshButton
			// 
			this.refreshButton.ImageIndex = 0;
			this.refreshButton.ToolTipText = "Refresh";
			// 
			// buttonImageList
			// 
			this.buttonImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
			this.buttonImageList.TransparentColor = System.Drawing.Color.Lime;
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.refreshButton,
																						this.separatorButton1,
																						this.filterButton,
																						this.filterDetailButton,
																						this.separatorButton2,
																						this.addButton,
																						this.editButton,
																						this.validateButton});
			this.toolBar1.ButtonSize = new System.Drawing.Size(23, 22);
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.buttonImageList;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(184, 28);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// separatorButton1
			// 
			this.separatorButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// filterButton
			// 
			this.filterButton.ImageIndex = 4;
			this.filterButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.filterButton.ToolTipText = "Toggle Filtering";
			// 
			// filterDetailButton
			// 
			this.filterDetailButton.Enabled = false;
			this.filterDetailButton.ImageIndex = 5;
			this.filterDetailButton.ToolTipText = "Show Filter Detail";
			// 
			// separatorButton2
			// 
			this.separatorButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// addButton
			// 
			this.addButton.Enabled = false;
			this.addButton.ImageIndex = 7;
			this.addButton.ToolTipText = "Add New Instance";
			// 
			// editButton
			// 
			this.editButton.DropDownMenu = this.editDropDownMenu;
			this.editButton.Enabled = false;
			this.editButton.ImageIndex = 8;
			this.editButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.editButton.ToolTipText = "Edit Instance";
			// 
			// validateButton
			// 
			this.validateButton.Enabled = false;
			this.validateButton.ImageIndex = 9;
			this.validateButton.ToolTipText = "Validate Data";
			// 
			// nodeImageList
			// 
			this.nodeImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.nodeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("nodeImageList.ImageStream")));
			this.nodeImageList.TransparentColor = System.Drawing.Color.Lime;
			// 
			// statusTextBox
			// 
			this.statusTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.statusTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.statusTextBox.Location = new System.Drawing.Point(0, 97);
			this.statusTextBox.Name = "statusTextBox";
			this.statusTextBox.ReadOnly = true;
			this.statusTextBox.Size = new System.Drawing.Size(184, 14);
			this.statusTextBox.TabIndex = 0;
			this.statusTextBox.TabStop = false;
			this.statusTextBox.Text = "< loading... >";
			// 
			// uiListBar1
			// 
			this.uiListBar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiListBar1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.uiListBar1.LargeImageList = this.nodeImageList;
			this.uiListBar1.Location = new System.Drawing.Point(0, 111);
			this.uiListBar1.Name = "uiListBar1";
			this.uiListBar1.SelectedIndex = 0;
			this.uiListBar1.Size = new System.Drawing.Size(184, 393);
			this.uiListBar1.SmallImageList = this.nodeImageList;
			this.uiListBar1.Styles = ((DataDynamics.SharpUI.Panels.UiListBarStyle)(resources.GetObject("uiListBar1.Styles")));
			this.uiListBar1.TabIndex = 0;
			this.uiListBar1.SelectedIndexChanged += new System.EventHandler(this.uiListBar1_SelectedIndexChanged);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.addInstanceMenuItem,
																						this.editInstanceMenuItem,
																						this.deleteInstanceMenuItem,
																						this.validateTypeMenuItem,
																						this.validateInstanceMenuItem});
			// 
			// addInstanceMenuItem
			// 
			this.addInstanceMenuItem.Index = 0;
			this.addInstanceMenuItem.Text = "Add Instance";
			this.addInstanceMenuItem.Click += new System.EventHandler(this.addInstanceMenuItem_Click);
			// 
			// editInstanceMenuItem
			// 
			this.editInstanceMenuItem.Index = 1;
			this.editInstanceMenuItem.Text = "Edit Instance";
			// 
			// deleteInstanceMenuItem
			// 
			this.deleteInstanceMenuItem.Index = 2;
			this.deleteInstanceMenuItem.Text = "Delete Instance";
			this.deleteInstanceMenuItem.Click += new System.EventHandler(this.deleteInstanceMenuItem_Click);
			// 
			// validateTypeMenuItem
			// 
			this.validateTypeMenuItem.Index = 3;
			this.validateTypeMenuItem.Text = "Validate Type";
			this.validateTypeMenuItem.Click += new System.EventHandler(this.validateMenuItem_Click);
			// 
			// validateInstanceMenuItem
			// 
			this.validateInstanceMenuItem.Index = 4;
			this.validateInstanceMenuItem.Text = "Validate Instance";
			this.validateInstanceMenuItem.Click += new System.EventHandler(this.validateMenuItem_Click);
			// 
			// dataExplorerFilterControl
			// 
			this.dataExplorerFilterControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.dataExplorerFilterControl.Location = new System.Drawing.Point(0, 28);
			this.dataExplorerFilterControl.Name = "dataExplorerFilterControl";
			this.dataExplorerFilterControl.ShowDetail = false;
			this.dataExplorerFilterControl.Size = new System.Drawing.Size(184, 66);
			this.dataExplorerFilterControl.TabIndex = 1;
			this.dataExplorerFilterControl.Visible = false;
			this.dataExplorerFilterControl.ParametersChanged += new Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl.ParameterChangedEventHandler(this.dataExplorerFilterControl_ParametersChanged);
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Location = new System.Drawing.Point(0, 94);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(184, 3);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			this.splitter.Visible = false;
			// 
			// DataExplorerControl
			// 
			this.Controls.Add(this.uiListBar1);
			this.Controls.Add(this.statusTextBox);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.dataExplorerFilterControl);
			this.Controls.Add(this.toolBar1);
			this.Name = "DataExplorerControl";
			this.Size = new System.Drawing.Size(184, 504);
			((System.ComponentModel.ISupportInitialize)(this.uiListBar1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Any exception from BeginInvoke is swallowed, so that update is simply lost.
		/// </summary>
		delegate void SetViewInvoker(DataExplorer.RelationshipCollection relationshipCollection, System.Collections.Hashtable validationData);
		public void SetView(DataExplorer.RelationshipCollection relationshipCollection, System.Collections.Hashtable validationData)
		{
			SetViewInvoker setViewInternal = new SetViewInvoker(this.SetViewInternal);
			try
			{
				if (this.IsHandleCreated)
					this.BeginInvoke(setViewInternal, new object[] { relationshipCollection, validationData });
			}
			catch
			{
			}
		}

		public void ClearSelection()
		{
			TreeView treeView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			treeView.SelectedNode = null;
		}

		// returns false if category is not visible
		public bool ShowCategory(string category)
		{
			// Matches group Text exactly and stops at the first match; a hidden group returns
			// false without changing the selected group.
			for(int i=0; i<uiListBar1.Groups.Count; i++)
			{
				UiListBarGroup group = uiListBar1.Groups[i];
				if(group.Text == category)
				{
					if(group.Visible)
					{
						uiListBar1.SelectedIndex = i;
						return true;
					}
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Queued onto the control's thread: disables the list, shows the loading text and starts a
		/// busy cycle whose end re-enables the list in busyCycleEndInternal.
		/// </summary>
		public void TransitionToRefreshingState()
		{
			if (this.IsHandleCreated)
				this.BeginInvoke(new MethodInvoker(TransitionToRefreshStateInternal));
		}

		void TransitionToRefreshStateInternal()
		{
			uiListBar1.Enabled = false;
			statusTextBox.Text = "< loading... >";
			busyManagerMonitor.BeginBusyCycle();
		}

		private void uiListBar1_GotFocus(object sender, System.EventArgs e)
		{
			uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl.Focus();
		}

		private void uiListBar1_SizeChanged(object sender, System.EventArgs e)
		{
			if(uiListBar1.Groups.Count > 0 && uiListBar1.SelectedIndex >= 0)
				SetWidth(uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as ListView);
		}

		/// <summary>
		/// Keeps m_lastCategoryName and the toolbar in step with the newly shown group by
		/// re-running UpdateSelection for that tree's selected node.
		/// </summary>
		private void uiListBar1_SelectedIndexChanged(object sender, EventArgs e)
		{
			UiListBarGroup group = uiListBar1.Groups[uiListBar1.SelectedIndex];
			m_lastCategoryName = group.Text;
			TreeView view = group.HostedControl as TreeView;
			if(view == null)
				return;

			view.Focus();

			if(view.SelectedNode != null)
				UpdateSelection(view.SelectedNode.Tag);
			else
				UpdateSelection(null);
		}

		/// <summary>
		/// Records the category and refreshes toolbar and selection state; an empty tree or no
		/// selected node clears them through UpdateSelection(null).
		/// </summary>
		private void newTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			UiListBarGroup group = uiListBar1.Groups[uiListBar1.SelectedIndex];
			m_lastCategoryName = group.Text;

			TreeView view = group.HostedControl as TreeView;
			if(view == null)
				return;

			view.Focus();

			if(view.Nodes.Count > 0)
			{
				TreeNode node = view.SelectedNode;
				if(node != null)
				{
					UpdateSelection(node.Tag);
					return;
				}
			}
			UpdateSelection(null);
		}

		/// <summary>
		/// The first left-button move records a point; a later move at a different point clears it
		/// and starts a drag. The dragged data comes from the designer support's currently selected
		/// toolbox item, not directly from the node.
		/// </summary>
		private void newTreeView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				if(m_dragRef == Point.Empty)
				{
					m_dragRef = new Point(e.X, e.Y);
				}
				else
				{
					if(m_dragRef != new Point(e.X, e.Y))
					{
						// Cleared before dragging so the next gesture starts from a fresh
						// reference point.
						m_dragRef = Point.Empty;
						TreeView view = sender as TreeView;
						if(view != null && view.SelectedNode != null)
						{
							TmDesignerSupportService designerSupport = m_dataExplorer.TmDesignerSupportService;
							if(designerSupport != null)
							{
								TmToolboxItem toolboxItem = designerSupport.GetSelectedToolboxItem() as TmToolboxItem;
								if(toolboxItem != null)
								{
									System.Windows.Forms.IDataObject dataObject = designerSupport.CreateDataObject(toolboxItem);
									DoDragDrop(dataObject, DragDropEffects.All);
								}
							}
						}
					}
				}
			}
		}

		private void newTreeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+Up or Ctrl+Down moves to the previous or next group and marks the key handled
			// so the tree does not also move its selection.
			if(e.Control)
			{
				if(e.KeyCode == Keys.Up)
				{
					uiListBar1.SelectedIndex = uiListBar1.SelectedIndex - 1;
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.Down)
				{
					uiListBar1.SelectedIndex = uiListBar1.SelectedIndex + 1;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Only a double-click on an instance node picks a tool; relationship nodes are ignored.
		/// </summary>
		private void newTreeView_DoubleClick(object sender, System.EventArgs e)
		{
			TreeView newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
			if(newView == null || newView.SelectedNode == null)
				return;
			if(newView.SelectedNode.Tag is DataExplorer.DataInstance)
				m_dataExplorer.ToolPicked();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// refresh; use current filtering on relationships
			if(e.Button == refreshButton)
			{
				RefreshManager();
			}
			// toggle filtering
			else if(e.Button == filterButton)
			{
				// Filtering is applied and the view rebuilt at once, so rows are refiltered as
				// soon as the toggle changes.
				ShowFiltering(e.Button.Pushed);
				UpdateView();
			}
			// show filtering detail
			else if(e.Button == filterDetailButton)
			{
				// The current detail state is passed in and ShowFilteringDetail inverts it.
				ShowFilteringDetail(dataExplorerFilterControl.ShowDetail);
			}
			// dispatch menu commands
			else if(e.Button == addButton)
			{
				AddInstance();
			}
			else if(e.Button == editButton)
			{
				EditInstance();
			}
			else if(e.Button == validateButton)
			{
				ValidateData();
			}
		}

		/// <summary>
		/// Keeps splitter, filter panel, detail button, row filter flag and toggle state in
		/// agreement.
		/// </summary>
		private void ShowFiltering(bool show)
		{
			splitter.Visible = show;
			dataExplorerFilterControl.Visible = show;
			filterDetailButton.Enabled = show;
			m_filterRows = show;
			filterButton.Pushed = show;
		}

		/// <summary>
		/// Takes the current state: false shows detail with tooltip "Hide Filter Detail" and button
		/// image 6, true hides it and restores image 5.
		/// </summary>
		private void ShowFilteringDetail(bool show)
		{
			if (show)
			{
				dataExplorerFilterControl.ShowDetail = false;
				filterDetailButton.ToolTipText = "Show Filter Detail";
				filterDetailButton.ImageIndex = 5;
			}
			else
			{
				dataExplorerFilterControl.ShowDetail = true;
				filterDetailButton.ToolTipText = "Hide Filter Detail";
				filterDetailButton.ImageIndex = 6;
			}
		}

		private void SetViewInternal(DataExplorer.RelationshipCollection rels, System.Collections.Hashtable validationData)
		{
			// Stored data replaces the previous view completely; UpdateView does nothing until the
			// first call.
			m_relationships = rels;
			m_validationData = validationData;
			UpdateView();
		}

		/// <summary>
		/// Rebuilds all trees: remembers the selected tag and existing group names, clears
		/// everything, then adds each relationship and its instances to its category group. The
		/// finally block shows non-empty groups and restores category and selection.
		/// </summary>
		void UpdateView()
		{
			if (m_relationships == null)
				return;

			// remember selection
			object selection = null;
			TreeView newView;
			// Groups may still be empty on the first call, and SelectedIndex is only valid once a
			// group exists.
			if(uiListBar1.Groups.Count > 0)
			{
				newView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as TreeView;
				if(newView != null && newView.SelectedNode != null)
				{
					selection = newView.SelectedNode.Tag;
				}
			}
			
			// remember groups
			ArrayList groups = new ArrayList();
			// Mirrors the current group texts; used to decide whether to reuse a group and where
			// to insert a new one in sorted order.
			foreach(UiListBarGroup group in uiListBar1.Groups)
				groups.Add(group.Text);
			
			// update view
			uiListBar1.SuspendLayout();
			try
			{
				// Group objects survive the clear, so categories keep their trees and event
				// handlers across rebuilds.
				Clear();
				// Holds the collection's lock for the whole rebuild so code that locks the same
				// SyncRoot cannot change it mid-enumeration.
				lock (m_relationships.SyncRoot)
				{
					foreach(DataExplorer.Relationship rel in m_relationships)
					{
						UiListBarGroup group = null;
					
						// category available?
						if(groups.Contains(rel.Category))
						{
							foreach(UiListBarGroup g in uiListBar1.Groups)
							{
								if(g.Text == rel.Category)
								{
									group = g;
									break;
								}
							}
						}
						else
						{
							// Sorted orders nodes by text, and with plus/minus hidden the Expand
							// call below keeps every instance shown.
							TreeView view = new TreeView();
							view.BackColor = this.BackColor;
							view.BorderStyle = BorderStyle.None;
							view.ForeColor = this.ForeColor;
							view.ImageList = nodeImageList;
							view.ImageIndex = 0;
							view.SelectedImageIndex = 0;
							view.ShowRootLines = true;
							view.ShowPlusMinus = false;
							view.Sorted = true;
							view.AfterSelect += new TreeViewEventHandler(newTreeView_AfterSelect);
							view.DoubleClick += new EventHandler(newTreeView_DoubleClick);
							view.MouseMove += new MouseEventHandler(newTreeView_MouseMove);
							view.MouseDown += new System.Windows.Forms.MouseEventHandler(this.newTreeView_MouseDown);
							view.KeyDown += new KeyEventHandler(newTreeView_KeyDown);

							group = new UiListBarGroup();
							group.Text = rel.Category;
							group.HostedControl = view;
							// Stays hidden unless the finally block finds nodes in its tree.
							group.Visible = false;

							// add new category to list, sort, and insert new group object into gui control collection
							groups.Add(rel.Category);
							// Example: existing ["CalibrationData", "Test"] plus "DrivingData"
							// sorts to index 1, so the group goes between them; this holds because
							// every group was inserted the same way.
							groups.Sort();
							uiListBar1.Groups.Insert(groups.IndexOf(rel.Category), group);
						}

						TreeView newView2 = group.HostedControl as TreeView;
						if(newView2 != null)
						{
							string name = rel.Typename;

							// create node
							TreeNode item = new TreeNode(name);
							item.Tag = rel;

							// set image
							int imageIndex = 0;
							// Categories other than these four keep image 0.
							switch (rel.Category)
							{
								case "DrivingData":
									imageIndex = GetImageIndex(typeof(DrivingData));
									break;
								case "CalibrationData":
									imageIndex = GetImageIndex(typeof(CalibrationData));
									break;
								case "SpecificationData":
									imageIndex = GetImageIndex(typeof(SpecificationData));
									break;
								case "Test":
									imageIndex = GetImageIndex(typeof(Test));
									break;
							}
							item.ImageIndex = imageIndex;
							item.SelectedImageIndex = imageIndex;

							// insert
							newView2.Nodes.Add(item);

							// add instances
							foreach(DataExplorer.DataInstance instance in rel.InstanceRows)
							{
								// Instances pass unfiltered unless the filter toggle is on.
								if(!m_filterRows || Match(instance))
								{
									TreeNode item2 = new TreeNode(instance.AcquisitionName);
									item2.Tag = instance;

									LibraryManager.ValidationData vd;
									lock (m_validationData.SyncRoot)
									{
										// A missing entry yields null, which GetImageIndex maps to
										// image 0.
										vd = (LibraryManager.ValidationData) m_validationData[instance.Adapter + instance.AdapterSpecificKey];
									}
									imageIndex = GetImageIndex(vd);
									item2.ImageIndex = imageIndex;
									item2.SelectedImageIndex = imageIndex;

									// insert
									item.Nodes.Add(item2);
								}
							}
							// Expanded because hiding plus/minus leaves no way to open the node by
							// hand.
							item.Expand();
						}
					}
				}
			}
			finally
			{
				// Runs even if the build throws, so whatever was built is still shown and layout
				// is resumed.
				foreach(UiListBarGroup group in uiListBar1.Groups)
				{
					TreeView tree = group.HostedControl as TreeView;
					if(tree != null)
					{
						if(tree.Nodes.Count > 0)
						{
							statusTextBox.Visible = false;
							group.Visible = true;
						}
					}
				}

				// If the last category is gone or hidden, group 0 is selected and the old
				// selection is not restored.
				if(!ShowCategory(m_lastCategoryName))
				{
					if(uiListBar1.Groups.Count > 0)
						uiListBar1.SelectedIndex = 0;
				}
				else
				{
					if(selection != null)
					{
						SelectNodeInternal(selection);
					}
				}
				
				uiListBar1.ResumeLayout();
			}
		}

		/// <summary>
		/// Only driving and calibration data rows go through an evaluator; every other resource
		/// kind always matches.
		/// </summary>
		bool Match(DataExplorer.DataInstance di)
		{
			switch (di.ResourceKind)
			{
			case ResourceKind.DrivingData:
				return m_drivingDataEvaluator.Match(di.Row);
			case ResourceKind.CalibrationData:
				return m_calibrationDataEvaluator.Match(di.Row);
			}
			return true;
		}

		/// <summary>
		/// Null gives 0 and interfaces 4; other types are looked up in the cache or, the first
		/// time, by their ToolboxBitmapAttribute image, appended to nodeImageList. A type with no
		/// attribute or image caches 0 so it is not looked up again.
		/// </summary>
		protected int GetImageIndex(System.Type type)
		{
			if(type == null)
				return 0;

			if(type.IsInterface)
				return 4;

			string qualifiedName = type.AssemblyQualifiedName;
			if (m_imageTable.Contains(qualifiedName))
			{
				return (int) m_imageTable[qualifiedName];
			}
			else
			{
				int result = 0;
				ToolboxBitmapAttribute toolboxBitmapAttribute = TypeDescriptor.GetAttributes(type)[typeof(ToolboxBitmapAttribute)] as ToolboxBitmapAttribute;
				if (toolboxBitmapAttribute != null)
				{
					Image image = toolboxBitmapAttribute.GetImage(type);
					if (image != null) result = nodeImageList.Images.Add(image, nodeImageList.TransparentColor);
				}

				m_imageTable.Add(qualifiedName, result);

				return result;

			}
		}

		private void dataExplorerFilterControl_ParametersChanged(object sender, Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl.ParameterChangedEventArgs e)
		{
			// A parameter change rebuilds the view even while filtering is off.
			UpdateView();
		}

		void RefreshManager()
		{
			// The parameterless constructor leaves the data explorer null, so refresh is skipped
			// there.
			if (m_dataExplorer != null)
			{
				m_dataExplorer.RefreshManager();
			}
		}

		void Clear()
		{
			// Selection is reset before the trees are emptied because the nodes behind it are
			// about to be removed.
			m_tmSelectionService.SetSelection(null);
			m_dataExplorer.ClearItem();
			foreach(UiListBarGroup group in uiListBar1.Groups)
			{
				group.Visible = false;
			
				TreeView tree = group.HostedControl as TreeView;
				if (tree != null)
				{
					tree.Nodes.Clear();
				}
			}
		}

		void Clear(string category)
		{
			foreach (UiListBarGroup group in uiListBar1.Groups)
			{
				if(group.Text == category)
				{
					group.Visible = false;
				
					TreeView tree = group.HostedControl as TreeView;
					if (tree == null)
					{
						break;
					}
					tree.Nodes.Clear();
					break;
				}
			}
		}

		/// <summary>
		/// Disables all tools, derives relationship and row from the tag (instance row or
		/// relationship component row), publishes the row even when null, and re-enables tools by
		/// what was selected.
		/// </summary>
		void UpdateSelection(object obj)
		{
			DataRowView dataRowView = null;
			DataExplorer.DataInstance dataInstance = null;
			DataExplorer.Relationship relationship = null;
			
			// always disable, relationship or instance will re-enable these or not
			addButton.Enabled = false;
			addButton.ToolTipText = "Add New Instance";
			editButton.Enabled = false;
			editButton.ToolTipText = "Edit Instance";
			validateButton.Enabled = false;
			validateButton.ToolTipText = "Validate Data";
			editDropDownMenu.MenuItems.Clear();

			if (obj is DataExplorer.DataInstance)
			{
				dataInstance = (DataExplorer.DataInstance) obj;
				relationship = dataInstance.Relationship;
				dataRowView = dataInstance.Row;
			}
			else if (obj is DataExplorer.Relationship)
			{
				relationship = (DataExplorer.Relationship) obj;
				dataRowView = relationship.ComponentRow;
			}

			if(m_tmSelectionService != null)
			{
				m_tmSelectionService.SetSelection(dataRowView);
			}

			// obj can be null based upon current controls; reset anyway
			if (relationship == null)
			{
				// Nothing or an unrecognized tag is selected, so tools stay disabled.
				m_dataExplorer.ClearItem();
				return;
			}

			// remain; now make the call and update the property editor and tools for that row
			m_dataExplorer.SelectItem(relationship, dataInstance);

			// enable editing tools
			addButton.Enabled = true;
			addButton.ToolTipText = "Add New '" + relationship.Typename + "'";

			// Validating a type needs at least one instance.
			if (relationship.InstanceRows.Length > 0)
			{
				// enable type based tools
				validateButton.ToolTipText = "Validate all instances for '" + relationship.Typename + "'";
				validateButton.Enabled = true;
			}

			if (dataInstance != null)
			{
				// get editors
				ArrayList editorNames = new ArrayList(m_dataExplorer.GetEditorsSupported(dataInstance));
				if (editorNames.Count > 0)
				{                                     
					// fill menu
					foreach(string editorName in editorNames)
					{
						string name = (editorName == "Internal") ? "Internal Editor" : editorName;
						MenuItem newInstItem = new MenuItem(MenuMerge.Add, 0, Shortcut.None, name, new EventHandler(EditMenuItem_Click), null, null, null);
						newInstItem.Tag = editorName;
						editDropDownMenu.MenuItems.Add(newInstItem);
					}
				}
				
				// do we need to reset last editor?
				if(!editorNames.Contains(m_lastEditor))
				{
					if(editorNames.Count > 0)
						m_lastEditor = (string) editorNames[0];
					else
						m_lastEditor = string.Empty;
				}

				// enable edit
				editButton.Enabled = true;
				editButton.ToolTipText = GetEditToolTip(dataInstance.AcquisitionName);

				// enable validate specific instance
				validateButton.ToolTipText = "Validate instance '" + dataInstance.AcquisitionName + "'";
				validateButton.Enabled = true;
			}
		}

		void SetWidth(ListView view)
		{
			if(view != null)
			{
				view.Columns[0].Width = view.DisplayRectangle.Width;
			}
		}

		/// <summary>
		/// Busy monitor events are queued onto the control's thread before touching controls.
		/// </summary>
		private void busyManagerMonitor_BusyCycleEnd(object sender, EventArgs e)
		{
			if(this.IsHandleCreated)
				this.BeginInvoke(new MethodInvoker(busyCycleEndInternal));
		}

		/// <summary>
		/// The monitor ticks every 500 ms, each time re-checking whether the status box should
		/// show.
		/// </summary>
		private void busyManagerMonitor_Tick(object sender, EventArgs e)
		{
			if(this.IsHandleCreated)
				this.BeginInvoke(new MethodInvoker(RefreshInternal));
		}

		/// <summary>
		/// Once loading ends the status text changes, so if no group became visible the user sees
		/// "no data available".
		/// </summary>
		void busyCycleEndInternal()
		{
			RefreshInternal();
			statusTextBox.Text = "< no data available >";
			uiListBar1.Enabled = true;
		}

		/// <summary>
		/// The status box shows exactly when no group is visible.
		/// </summary>
		void RefreshInternal()
		{
			// remove search messaage if one item has been added
			// do not remove status textbox inorder to make sure "empty"
			// icons and other controls stay have same layouts throughout
			// the control (i.e. Tools Manager)
			bool visible = true;
			foreach(UiListBarGroup group in uiListBar1.Groups)
			{
				if(group.Visible)
				{
					visible= false;
					break;
				}
			}
			statusTextBox.Visible = visible;
		}
	}
}
