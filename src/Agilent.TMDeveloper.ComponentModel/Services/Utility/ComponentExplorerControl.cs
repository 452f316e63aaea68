/*
 * Shows the rows of a DataView as one list per "Category" value, each list hosted in a group of a
 * list bar, with an optional filter panel backed by a shared DualEvaluator. The public entry
 * points queue their work on the UI thread; TransitionToRefreshingState is the one that waits for
 * it. UpdateView rebuilds every list while holding the DataViewManager's SyncRoot. It reuses
 * groups across rebuilds and shows only those holding more than the "Pointer" item. Selection
 * changes go through UpdateSelection to the ComponentExplorer and, when one is set, the selection
 * service. Busy-monitor events toggle the "no data" status text, and the end of a busy cycle
 * re-enables the list bar and reselects the last category.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using DataDynamics.SharpUI.Panels;


namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	[ToolboxBitmap(typeof(ComponentExplorerControl))]
	internal class ComponentExplorerControl : UserControl, ITmSelectionServiceUser
	{
		#region ListViewItemComparer
		/// <summary>
		/// Sorts list items by Text but keeps the "Pointer" item on top. For example, "Alpha" and
		/// "Pointer" give -1 for Pointer first, although "Alpha" would sort earlier alphabetically.
		/// Arguments that are not ListViewItems compare as equal.
		/// </summary>
		private class ListViewItemComparer : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{                
				ListViewItem xi = x as ListViewItem;
				ListViewItem yi = y as ListViewItem;
				if (xi == null || yi == null)
				{
					return 0;
				}
				// Equal texts skip the pointer rule, so two "Pointer" items fall through to
				// string.Compare and give 0.
				if (xi.Text != yi.Text)
				{
					if (xi.Text == m_pointer)
					{
						return -1;
					}
					if (yi.Text == m_pointer)
					{
						return 1;
					}
				}
				return string.Compare(xi.Text, yi.Text);
			}
			#endregion
		}
		#endregion

		#region SetViewInvoker
		/// <summary>
		/// Delegates that carry arguments through BeginInvoke to the matching internal methods.
		/// </summary>
		private delegate void SetViewInvoker(DataView view, ComponentFilterParameters designerFilter);
		#endregion

		#region ShowCategoryInvoker
		private delegate void ShowCategoryInvoker(string category);
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private BusyManagerMonitor busyManagerMonitor;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.ImageList componentImageList;
		private Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl dualEvaluatorControl;
		private System.Windows.Forms.ToolBarButton filterButton;
		private System.Windows.Forms.ToolBarButton filterDetailButton;
		private System.Windows.Forms.ToolBarButton refreshButton;
		private System.Windows.Forms.ToolBarButton separator1;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.TextBox statusTextBox;
		private System.Windows.Forms.ToolBar toolBar1;
		private DataDynamics.SharpUI.Panels.UiListBar uiListBar1;
		/// <summary>
		/// Text of the placeholder item that UpdateView adds first to every list and selects by
		/// default; it has no Tag, so selecting it clears the selection.
		/// </summary>
		private const string m_pointer = "Pointer";
		/// <summary>
		/// Set only by the second constructor; the parameterless constructor leaves it null and
		/// does not run PostInitializeComponent.
		/// </summary>
		private readonly ComponentExplorer m_componentExplorer;
		private DataView m_dataView;
		/// <summary>
		/// Point.Empty means no drag reference point has been recorded yet.
		/// </summary>
		private Point m_dragRef = Point.Empty;
		private DualEvaluator m_dualEvaluator;
		/// <summary>
		/// When true, UpdateView keeps only rows that m_dualEvaluator matches.
		/// </summary>
		private bool m_filterRows;
		private InterfaceDisplayFormat m_interfaceFormat;
		/// <summary>
		/// Updated by group selection and ShowCategory; SetLastCategory reselects this group after
		/// rebuilds that hide and show groups.
		/// </summary>
		private string m_lastCategoryName = string.Empty;
		/// <summary>
		/// Together with m_lastShowFilter, remembers the user's own filter choice so
		/// SetViewInternal can restore it when no designer parameters are given.
		/// </summary>
		private FilterSource m_lastFilterSource;
		private bool m_lastShowFilter;		
		private Hashtable m_listViewCache = new Hashtable();
		/// <summary>
		/// Optional; UpdateSelection checks for null before using it.
		/// </summary>
		private ITmSelectionService m_tmSelectionService;
		

		/// <summary>
		/// Leaves the explorer null and the busy monitor without an indicator or busy delegate.
		/// </summary>
		public ComponentExplorerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		/// <summary>
		/// PostInitializeComponent must come after InitializeComponent, which creates refreshButton
		/// and busyManagerMonitor, and after the explorer is stored, because it binds the
		/// explorer's IsBusy.
		/// </summary>
		public ComponentExplorerControl(ComponentExplorer componentExplorer)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// save the explorer
			m_componentExplorer = componentExplorer;

			// call initialization
			PostInitializeComponent();
		}

        public void SetSelectionService(ITmSelectionService selectionService)
        {
            this.m_tmSelectionService = selectionService;
        }
		
		/// <summary>
		/// The evaluator is created with empty parameters and handed to the filter control, so
		/// edits in that control change what Match uses during UpdateView. While busy, the
		/// indicator animates the refresh button through images 0 to 3.
		/// </summary>
		private void PostInitializeComponent()
		{
			m_dualEvaluator = new DualEvaluator(new ComponentFilterParameters());
			this.dualEvaluatorControl.DualEvaluator = m_dualEvaluator;

			ToolBarButtonBusyIndicator indicator = new ToolBarButtonBusyIndicator();
			indicator.Button = this.refreshButton;
			indicator.ParentControl = this.refreshButton.Parent;
			indicator.ImageIndices = new int[]{0,1,2,3};
			this.busyManagerMonitor.Indicator = indicator;
			this.busyManagerMonitor.SetBusyDelegate(new Agilent.TMDeveloper.ComponentModel.Services.Utility.BusyManagerMonitor.IsManagerBusy(m_componentExplorer.IsBusy));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}		
		
		private void ComponentExplorerControl_Load(object sender, System.EventArgs e)
		{
			// The splitter starts hidden and is later shown together with the filter panel by
			// ShowFiltering.
			this.splitter.Visible = false;
		}

		private void ComponentExplorerControl_SizeChanged(object sender, System.EventArgs e)
		{		
			SetWidth();
		}

		/// <summary>
		/// Stretches the single column of the selected group's list to its client width so item
		/// text is not clipped; other groups are resized when they become selected.
		/// </summary>
		private void SetWidth()
		{
			if (uiListBar1.Groups.Count > 0)
			{
				ListView view = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as ListView;
                if (view != null)
				{
					view.Columns[0].Width = view.DisplayRectangle.Width;
				}
			}
		}

		/// <summary>
		/// Rebuilding can hide or reveal groups, so the last category is reselected afterwards.
		/// </summary>
		private void dualEvaluatorControl_ParametersChanged(object sender, DualEvaluatorControl.ParameterChangedEventArgs e)
		{
			UpdateView();				
			SetLastCategory();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ComponentExplorerControl));
			this.componentImageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
			this.refreshButton = new System.Windows.Forms.ToolBarButton();
			this.filterButton = new System.Windows.Forms.ToolBarButton();
			this.uiListBar1 = new DataDynamics.SharpUI.Panels.UiListBar();
			this.splitter = new System.Windows.Forms.Splitter();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.separator1 = new System.Windows.Forms.ToolBarButton();
			this.filterDetailButton = new System.Windows.Forms.ToolBarButton();
			this.statusTextBox = new System.Windows.Forms.TextBox();
			this.dualEvaluatorControl = new Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl();
			this.busyManagerMonitor = new BusyManagerMonitor(this.components);
			((System.ComponentModel.ISupportInitialize)(this.uiListBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// componentImageList
			// 
			this.componentImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.componentImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("componentImageList.ImageStream")));
			this.componentImageList.TransparentColor = System.Drawing.Color.White;
			// 
			// buttonImageList
			// 
			this.buttonImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
			this.buttonImageList.TransparentColor = System.Drawing.Color.Lime;
			// 
			// refreshButton
			// 
			this.refreshButton.ImageIndex = 0;
			this.refreshButton.ToolTipText = "Refresh";
			// 
			// filterButton
			// 
			this.filterButton.ImageIndex = 4;
			this.filterButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.filterButton.ToolTipText = "Toggle Filtering";
			// 
			// uiListBar1
			// 
			this.uiListBar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiListBar1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.uiListBar1.LargeImageList = this.componentImageList;
			this.uiListBar1.Location = new System.Drawing.Point(0, 80);
			this.uiListBar1.Name = "uiListBar1";
			this.uiListBar1.SelectedIndex = 0;
			this.uiListBar1.Size = new System.Drawing.Size(184, 376);
			this.uiListBar1.SmallImageList = this.componentImageList;
			this.uiListBar1.Styles = ((DataDynamics.SharpUI.Panels.UiListBarStyle)(resources.GetObject("uiListBar1.Styles")));
			this.uiListBar1.TabIndex = 4;
			this.uiListBar1.GotFocus += new System.EventHandler(this.uiListBar1_GotFocus);
			this.uiListBar1.SelectedIndexChanged += new System.EventHandler(this.uiListBar1_SelectedIndexChanged);
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Location = new System.Drawing.Point(0, 63);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(184, 3);
			this.splitter.TabIndex = 3;
			this.splitter.TabStop = false;
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
			this.refreshButton,
			this.separator1,
			this.filterButton,
			this.filterDetailButton});
			this.toolBar1.ButtonSize = new System.Drawing.Size(23, 22);
			this.toolBar1.Divider = false;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.buttonImageList;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(184, 26);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// separator1
			// 
			this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// filterDetailButton
			// 
			this.filterDetailButton.Enabled = false;
			this.filterDetailButton.ImageIndex = 5;
			this.filterDetailButton.ToolTipText = "Show Filter Data";
			// 
			// statusTextBox
			// 
			this.statusTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.statusTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.statusTextBox.Location = new System.Drawing.Point(0, 66);
			this.statusTextBox.Name = "statusTextBox";
			this.statusTextBox.ReadOnly = true;
			this.statusTextBox.Size = new System.Drawing.Size(184, 14);
			this.statusTextBox.TabIndex = 1;
			this.statusTextBox.TabStop = false;
			this.statusTextBox.Text = "< loading... >";
			// 
			// dualEvaluatorControl
			// 
			this.dualEvaluatorControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.dualEvaluatorControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dualEvaluatorControl.Location = new System.Drawing.Point(0, 26);
			this.dualEvaluatorControl.Name = "dualEvaluatorControl";
			this.dualEvaluatorControl.ShowDetail = false;
			this.dualEvaluatorControl.Size = new System.Drawing.Size(184, 37);
			this.dualEvaluatorControl.TabIndex = 2;
			this.dualEvaluatorControl.Visible = false;
			this.dualEvaluatorControl.ParametersChanged += new Agilent.TMDeveloper.ComponentModel.Services.Filters.DualEvaluatorControl.ParameterChangedEventHandler(this.dualEvaluatorControl_ParametersChanged);
			// 
			// busyManagerMonitor
			// 
			this.busyManagerMonitor.Indicator = null;
			this.busyManagerMonitor.TimerInterval = 500;
			this.busyManagerMonitor.Tick += new System.EventHandler(this.busyManagerMonitor_Tick);
			this.busyManagerMonitor.BusyCycleEnd += new System.EventHandler(this.busyManagerMonitor_BusyCycleEnd);
			// 
			// ComponentExplorerControl
			// 
			this.Controls.Add(this.uiListBar1);
			this.Controls.Add(this.statusTextBox);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.dualEvaluatorControl);
			this.Controls.Add(this.toolBar1);
			this.Name = "ComponentExplorerControl";
			this.Size = new System.Drawing.Size(184, 456);
			this.Load += new System.EventHandler(this.ComponentExplorerControl_Load);
			this.SizeChanged += new System.EventHandler(this.ComponentExplorerControl_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.uiListBar1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion	
		
		[Obsolete("The interface display format is no longer supported.")]
		public InterfaceDisplayFormat InterfaceDisplayFormat
		{
			get
			{
				return m_interfaceFormat;
			}
			set
			{
				m_interfaceFormat = value;
			}
		}

		/// <summary>
		/// Always reports 0 and ignores assignments.
		/// </summary>
		[Obsolete("This component no long has a detail region. The Visual Studio property grid is used now.")]
		public int DetailRegionHeight
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}
		
		/// <summary>
		/// The view is applied only if the window handle exists; otherwise the call is dropped. Any
		/// exception raised while queuing is swallowed.
		/// </summary>
		public void SetView(DataView view, ComponentFilterParameters designerParameters)
		{
			SetViewInvoker invoker = new SetViewInvoker(this.SetViewInternal);
			try
			{
				if (this.IsHandleCreated)
				{
					this.BeginInvoke(invoker, new object[]{view, designerParameters});
				}
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Queues the same end-of-busy-cycle work that the busy monitor triggers, which re-enables
		/// the list bar.
		/// </summary>
		public void SetViewSelection()
		{
			MethodInvoker invoker = new MethodInvoker(this.busyCycleEndInternal);
			try
			{
				if (this.IsHandleCreated)
				{
					this.BeginInvoke(invoker);
				}
			}
			catch (Exception) {}	
		}

		public void ClearSelection()
		{
			if (this.IsHandleCreated)
			{
				this.BeginInvoke(new MethodInvoker(this.ClearSelectionInternal));
			}
		}

		/// <summary>
		/// Selects the pointer item of the current group. Its null Tag reaches UpdateSelection as
		/// null through newListView_SelectedIndexChanged.
		/// </summary>
		private void ClearSelectionInternal()
		{
			if (uiListBar1.Groups.Count == 0 || uiListBar1.SelectedIndex < 0)
			{
				return;
			}
			ListView view = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as ListView;
			if (view != null && view.Items.Count > 0)
			{
				view.Items[0].Selected = true;
			}
		}

		public void ShowCategory(string category)
		{
			if (this.IsHandleCreated)
			{
				this.BeginInvoke(new ShowCategoryInvoker(this.ShowCategoryInternal), new object[]{category});
			}
		}

		/// <summary>
		/// The name is stored even when no visible group matches, so a later SetLastCategory can
		/// select it once that group appears.
		/// </summary>
		private void ShowCategoryInternal(string category)
		{
			m_lastCategoryName = category;
			for (int x = uiListBar1.Groups.Count - 1; x >= 0; x--)
			{
				UiListBarGroup group = (UiListBarGroup)uiListBar1.Groups[x];
				if (group.Text == category && group.Visible)
				{
					uiListBar1.SelectedIndex = x;
					break;
				}
			}
		}

		/// <summary>
		/// Invoke is synchronous: the caller waits until the list bar is disabled and the busy
		/// cycle has begun.
		/// </summary>
		public void TransitionToRefreshingState()
		{
			if (this.IsHandleCreated)
			{
				this.Invoke(new MethodInvoker(this.TransitionToRefreshingStateInternal));
			}
		}

		private void TransitionToRefreshingStateInternal()
		{
			this.uiListBar1.Enabled = false;
			this.statusTextBox.Text = "< loading... >";			
			this.busyManagerMonitor.BeginBusyCycle();
		}

		/// <summary>
		/// Passes focus on to the hosted list so keys go straight to it.
		/// </summary>
		private void uiListBar1_GotFocus(object sender, System.EventArgs e)
		{
			if (uiListBar1.Groups.Count > 0 && uiListBar1.SelectedIndex >= 0)
			{
				uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl.Select();
			}
		}

		/// <summary>
		/// Pushes the newly shown list's current selection to the explorer; the pointer item, or no
		/// selection, yields null.
		/// </summary>
		private void uiListBar1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UiGroup group = uiListBar1.Groups[uiListBar1.SelectedIndex];
			m_lastCategoryName = group.Text;
			ListView listView = group.HostedControl as ListView;
			if (listView == null)
			{
				return;
			}

			// make sure to eat focus
			listView.Select();

			if (listView.SelectedItems.Count > 0)
			{
				ListViewItem item = listView.SelectedItems[0];
				UpdateSelection(item.Tag as DataRowView);
			}
			else
			{
				UpdateSelection(null);
			}
			
			SetWidth();
		}

		private void newListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// determine the component
			ListView view = sender as ListView;
			if (view != null)
			{
				if (view.SelectedItems.Count == 0)
				{
					UpdateSelection(null);
				}
				else
				{
					UpdateSelection(view.SelectedItems[0].Tag as DataRowView);
				}
			}
		}

		/// <summary>
		/// The drag only starts after the left button has been held across two differing mouse
		/// positions. The dragged data comes from the designer support service's selected toolbox
		/// item, not from the list item itself.
		/// </summary>
		private void newListView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// If the left mouse button was pressed, we will start a drag n' drop
			// operation
			if (e.Button == MouseButtons.Left)
			{
				// if this is the first thing we found, take down the reference point
				// this will be used to determine if the user has dragged the mouse.
				// some operations might perform a light drag when the left mouse button
				// is held down....don't want to start a drag and drop operation too
				// early.
				if (m_dragRef == Point.Empty)
				{
					m_dragRef = new Point(e.X, e.Y);
				}
				else
				{
					// Example: the first move at (10,5) records the point; a later move at (11,5)
					// differs, so the point is cleared and the drag begins.
					if (m_dragRef != new Point(e.X, e.Y))
					{
						// clear the reference point
						m_dragRef = Point.Empty;

						// determine the component
						ListView view = sender as ListView;
						if (view != null && view.SelectedItems.Count > 0)
						{
							// grab the tmDesignerSupportService from the explorer
							TmDesignerSupportService tmds = m_componentExplorer.TmDesignerSupportService;
							if (tmds != null)
							{
								// get the selected tmToolboxItem
								TmToolboxItem tmtbi = tmds.GetSelectedToolboxItem() as TmToolboxItem;
								if (tmtbi != null)
								{
									// get the dataObject
									System.Windows.Forms.DataObject dataObject = tmds.CreateDataObject(tmtbi);
									
									// start the drop n' drag operation
									this.DoDragDrop(dataObject, DragDropEffects.All);
								}
							}
						}
					}				
				}
			}
		}

		private void newListView_DoubleClick(object sender, EventArgs e)
		{
			m_componentExplorer.ToolPicked();
		}

		/// <summary>
		/// Ctrl+Up and Ctrl+Down step to the previous or next group. Handled stops the list from
		/// also moving its own item selection.
		/// </summary>
		private void newListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// if the control key is down
			if (e.Control)
			{
				// process up keys
				if (e.KeyCode == Keys.Up)
				{
					uiListBar1.SelectedIndex = uiListBar1.SelectedIndex - 1;
					e.Handled = true;
				}

				// process down keys
				else if (e.KeyCode == Keys.Down)
				{
					uiListBar1.SelectedIndex = uiListBar1.SelectedIndex + 1;	
					e.Handled = true;
				}
				
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == refreshButton)
			{
				RefreshManager();
			}
			else if (e.Button == this.filterButton)
			{
				// Saving the choice here lets SetViewInternal restore it after a designer-driven
				// view forced filtering on.
				m_lastShowFilter = e.Button.Pushed;
				m_lastFilterSource = m_dualEvaluator.FilterSource;
				ShowFiltering(e.Button.Pushed);
				UpdateView();
			}
			else if (e.Button == filterDetailButton)
			{
				this.ShowFilteringDetail(dualEvaluatorControl.ShowDetail);
			}
		}

		private void ShowFiltering(bool show)
		{
			splitter.Visible = show;
			this.dualEvaluatorControl.Visible = show;
			this.filterDetailButton.Enabled = show;
			m_filterRows = show;			
			filterButton.Pushed = show;
		}

		/// <summary>
		/// The argument is the current ShowDetail state and the method flips it: true hides the
		/// detail and shows image 5, false shows it with image 6.
		/// </summary>
		private void ShowFilteringDetail(bool show)
		{
			if (show)
			{
				dualEvaluatorControl.ShowDetail = false;
				filterDetailButton.ToolTipText = "Show Filter Detail";
				filterDetailButton.ImageIndex = 5;
			}
			else
			{
				dualEvaluatorControl.ShowDetail = true;
				filterDetailButton.ToolTipText = "Hide Filter Detail";
				filterDetailButton.ImageIndex = 6;
			}
		}
		
		/// <summary>
		/// Designer parameters become the evaluator's secondary parameters and force filtering on
		/// with the DesignerSet source, leaving the saved user choice untouched. A later call with
		/// null parameters brings that choice back.
		/// </summary>
		private void SetViewInternal(DataView view, ComponentFilterParameters designerParameters)
		{
			// set the new value
			m_dataView = view;
			m_dualEvaluator.SecondaryParameters = designerParameters;
			
			// if this is a designer window invocation, then the filtering must consider
			// filter parameters from the service provider
			if (designerParameters != null)
			{
				// set the evaluator to take predecence from the parameters
				m_dualEvaluator.FilterSource = FilterSource.DesignerSet;					
				ShowFiltering(true);
			}
			// otherwise, the filtering must consider the normal parameters on the
			// component explorer
			else
			{
				// set the filter correctly
				ShowFiltering(m_lastShowFilter);
				m_dualEvaluator.FilterSource = m_lastFilterSource;
			}

			// update the view
			UpdateView();
		}

		private void UpdateView()
		{
			if (m_dataView == null)
			{
				return;
			}

			// save the user's selection from the view
			string selectedItem = string.Empty;
			string selectedCategory = string.Empty;
			if (uiListBar1.Groups.Count > 0)
			{
				ListView view = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as ListView;
				if (view != null)
				{
					ListView.SelectedListViewItemCollection items = view.SelectedItems;
					if (items.Count > 0)
					{
						selectedItem = items[0].Text;
						selectedCategory = uiListBar1.Groups[uiListBar1.SelectedIndex].Text;
					}
				}
			}

			// get current categories
			ArrayList currentCategories = new ArrayList();
			foreach (UiListBarGroup group in uiListBar1.Groups)
			{
				currentCategories.Add(group.Text);
			}

			// begin disabled re-draw
			uiListBar1.SuspendLayout();

			// create list view entries for each category
			try
			{
				// clear ui
				Clear();

				// synchronize
				object syncRoot;
				// Rows are enumerated while holding the DataViewManager's SyncRoot, so any other
				// code locking the same root waits until the rebuild is done.
				lock (syncRoot = ((ICollection)m_dataView.DataViewManager).SyncRoot)
				{

					// for each item in the data view
					foreach (DataRowView rowView in m_dataView)
					{
						if (!m_filterRows || m_dualEvaluator.Match(rowView))
						{
							// determine the category
							string category = (string) rowView["Category"];
							int imageIndex;
							// Image 0 belongs to the pointer item; categories not listed here use
							// image 1.
							switch (category)
							{
								case "MeasurementModule":
									imageIndex = 2;
									break;
								case "Test":
									imageIndex = 3;
									break;
								case "CompositeMeasurement":
									imageIndex = 4;
									break;
								default:
									imageIndex = 1;
									break;
							}

							// grab the group
							UiListBarGroup uiGroup = null;
							// Groups persist across rebuilds because Clear only hides them and
							// empties their items.
							if (currentCategories.Contains(category))
							{
								// find exising group
								foreach (UiListBarGroup existingUiGroup in uiListBar1.Groups)
								{
									if (existingUiGroup.Text == category)
									{
										uiGroup = existingUiGroup;
										break;
									}
								}
							}
							else
							{
								// create the new list view
								ListView listView = new ListView();
								listView.BackColor = this.BackColor;
								listView.BorderStyle = BorderStyle.None;
								listView.Columns.Add(new ColumnHeader());
								listView.ForeColor = this.ForeColor;
								listView.FullRowSelect = true;
								listView.HeaderStyle = ColumnHeaderStyle.None;
								listView.LargeImageList = componentImageList;
								listView.MultiSelect = false;
								listView.SmallImageList = componentImageList;
								listView.View = View.Details;
								listView.ListViewItemSorter = new ListViewItemComparer();
								listView.DoubleClick += new EventHandler(this.newListView_DoubleClick);
								listView.KeyDown += new KeyEventHandler(this.newListView_KeyDown);
								listView.MouseMove += new MouseEventHandler(this.newListView_MouseMove);
								listView.SelectedIndexChanged += new EventHandler(this.newListView_SelectedIndexChanged);

								uiGroup = new UiListBarGroup();
								uiGroup.Text = category;
								uiGroup.HostedControl = listView;
								// A new group stays hidden until the finally block. It is inserted
								// at its sorted position: with groups [Other, Test], adding
								// MeasurementModule sorts to [MeasurementModule, Other, Test] and
								// inserts at index 0.
								uiGroup.Visible = false;
								currentCategories.Add(category);
								currentCategories.Sort();
								uiListBar1.Groups.Insert(currentCategories.IndexOf(category), uiGroup);
							}

							// get the list view
							ListView list = uiGroup.HostedControl as ListView;
							if (list != null)
							{
								// add the pointer for selection
								if (list.Items.Count == 0)
								{
									// add the pointer
									ListViewItem pointer = new ListViewItem(m_pointer, 0);
									pointer.Selected = true;
									list.Items.Add(pointer);
								}

								// retrieve the name
								string name = m_componentExplorer.GetName((string) rowView["TypeName"]);

								// add the new item
								ListViewItem item = new ListViewItem(name);
								item.ImageIndex = imageIndex;
								item.Tag = rowView;
								list.Items.Add(item);
							}
						}
					} // foreach
				} // lock
			}
			finally
			{
				// Runs even if the rebuild throws. A group becomes visible only when it holds more
				// than the pointer item, so categories with every row filtered out stay hidden.
				foreach (UiListBarGroup group in uiListBar1.Groups)
				{
					ListView listView = group.HostedControl as ListView;
					if (listView != null && listView.Items.Count > 1)
					{
						statusTextBox.Visible = false;
						group.Visible = true;

						// set the sorter
						listView.Sort();
					}
				}
				
				// if there is a user selection, then set it back
				if (selectedItem != string.Empty)
				{
					// make sure this is the same group
					if (uiListBar1.Groups.Count > 0 && uiListBar1.Groups[uiListBar1.SelectedIndex].Text == selectedCategory)
					{
						// now find the item
						ListView currentView = uiListBar1.Groups[uiListBar1.SelectedIndex].HostedControl as ListView;
						if (currentView != null)
						{
							foreach (ListViewItem item in currentView.Items)
							{
								if (item.Text == selectedItem)
								{
									currentView.Items[0].Selected = false;
									item.Selected = true;
									break;
								}
							}
						}
					}
				}
				
				SetWidth();

				uiListBar1.ResumeLayout();
			}
		}

		
		/// <summary>
		/// After the explorer refreshes, the lists are emptied and RefreshInternal shows the status
		/// text, since every group is now hidden.
		/// </summary>
		private void RefreshManager()
		{
			if (m_componentExplorer != null)
			{
				m_componentExplorer.RefreshManager();
				Clear();
				RefreshInternal();
			}
		}

		/// <summary>
		/// Hides and empties every group without removing it, and clears the current selection
		/// first.
		/// </summary>
		private void Clear()
		{
			UpdateSelection(null);
			m_componentExplorer.ClearItem();
			foreach (UiListBarGroup uiListBarGroup in uiListBar1.Groups)
			{
				uiListBarGroup.Visible = false;
				ListView listView = uiListBarGroup.HostedControl as ListView;
				if (listView != null)
				{
					listView.Items.Clear();
				}
			}
		}

		/// <summary>
		/// A null row clears both the explorer item and the service selection; otherwise the row is
		/// passed to the explorer and wrapped for the service.
		/// </summary>
		private void UpdateSelection(DataRowView row)
		{
			if (row == null)
			{
				m_componentExplorer.ClearItem();
				if (m_tmSelectionService != null)
				{
					this.m_tmSelectionService.SetSelection(null);
				}
			}
			else
			{
				m_componentExplorer.SelectItem(row);
				if (m_tmSelectionService != null)
				{
					this.m_tmSelectionService.SetSelection(new TmComponentDataRowView(row, InterfaceDisplayFormat.Name));
				}
			}
		}

		/// <summary>
		/// Monitor events are marshalled to the UI thread before touching controls.
		/// </summary>
		private void busyManagerMonitor_BusyCycleEnd(object sender, System.EventArgs e)
		{
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(this.busyCycleEndInternal));	
			}
		}

		/// <summary>
		/// On each timer tick, every 500 ms as set in InitializeComponent, the status text
		/// visibility is refreshed.
		/// </summary>
		private void busyManagerMonitor_Tick(object sender, System.EventArgs e)
		{
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(this.RefreshInternal));	
			}
		}

		/// <summary>
		/// The last category is reselected and the explorer told the refresh is complete before the
		/// list bar is enabled again.
		/// </summary>
		private void busyCycleEndInternal()
		{
			RefreshInternal();
			SetLastCategory();
			statusTextBox.Text = "< no data available >";
			m_componentExplorer.RefreshComplete();
			uiListBar1.Enabled = true;
		}
		
		/// <summary>
		/// The status text is shown only when no group is visible, for example when every category
		/// has been filtered out.
		/// </summary>
		private void RefreshInternal()
		{
			// determine if all the categories are invisible
			bool empty = true;
			foreach (UiListBarGroup group in uiListBar1.Groups)
			{
				if (group.Visible)
				{
					empty = false;
					break;
				}
			}
			statusTextBox.Visible = empty;
		}

		/// <summary>
		/// Prefers the last named category, searching from the end, and falls back to the first
		/// visible group. If no group is visible, the selection is left unchanged.
		/// </summary>
		private void SetLastCategory()
		{
			// find the last category
			for (int x = uiListBar1.Groups.Count - 1; x >= 0; x--)
			{
				UiListBarGroup group = (UiListBarGroup)uiListBar1.Groups[x];
				if (group.Text == m_lastCategoryName && group.Visible)
				{
					uiListBar1.SelectedIndex = x;
					return;
				}
			}

			// otherwise take the first one that is visible...
			for (int x = 0; x < uiListBar1.Groups.Count; x++)
			{
				UiListBarGroup group = (UiListBarGroup)uiListBar1.Groups[x];
				if (group.Visible)
				{
					uiListBar1.SelectedIndex = x;
					return;
				}
			}
		}
	}
}
