/*
 * Edits a BaseServiceManager as a tree beside a property grid. The root node stands for the
 * manager, and beneath it sits one node per service that has a browsable property, sorted by type
 * name. Each such service gets a child node for every AdapterCollection-typed property, holding
 * one node per adapter. Selecting a node puts its Tag in the grid, or a placeholder when the tag's
 * type is marked hidden. SetView and DataChanged rebuild the whole tree: each node's expanded,
 * visible and selected state is recorded beforehand and reapplied to the new node with the
 * matching tag. ServiceManager must be set before either call, because the rebuild reads the
 * manager's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Serialization;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	public class ServiceEditorControl : UserControl
	{
		private Container components;
		private BaseServiceManager m_Mgr;
		/// <summary>
		/// Snapshot of every node taken at the start of each rebuild, in parent-before-children
		/// order, and consulted only while the rebuilt tree is restored.
		/// </summary>
		private readonly ArrayList m_PreviousNodeStates = new ArrayList();
		/// <summary>
		/// Last node the user or a restore selected; the Click handler reapplies it when the tree
		/// drops its selection.
		/// </summary>
		private TreeNode m_SelectedNode = null;
		private Panel panel1;
		private PropertyGrid propertyGrid;
		private Splitter splitter1;
		private TreeView treeView;

		public ServiceEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// The BaseServiceManager instance that is being user edited.
		/// </summary>
		public BaseServiceManager ServiceManager
		{
			get
			{
				return m_Mgr;
			}
			set
			{
				m_Mgr = value;
			}
		}

		/// <summary>
		/// Passed to the manager's GetServices on each rebuild, so a change shows only after the
		/// next SetView or DataChanged.
		/// </summary>
		public bool ShowExplorers
		{
			get;
			set;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void DataChanged()
		{
			PopulateTree(m_Mgr);
		}

		/// <summary>
		/// Sets what to render in the designer dialog.
		/// </summary>
		public void SetView()
		{
			PopulateTree(m_Mgr);
		}

		/// <summary>
		/// Wrapper tags are created fresh on every rebuild, so two wrappers count as equal when
		/// they wrap the same collection or manager. Services and adapters match by reference and
		/// so match only if the manager returns the same instances again.
		/// </summary>
		private bool CompareNode(TreeNodeVisualState state, TreeNode node)
		{
			if (state == null || node == null)
				return false;

			//Avoid a case where the two diff service managers with the same adapter collection.
			if (state.Tag is AdapterCollectionWrapper && node.Tag is AdapterCollectionWrapper)
			{
				return ((AdapterCollectionWrapper) state.Tag).AdapterCollection ==
					   ((AdapterCollectionWrapper) node.Tag).AdapterCollection;
			}

			if (state.Tag is NoEditableProperties && node.Tag is NoEditableProperties)
			{
				return ((NoEditableProperties) state.Tag).Tag == ((NoEditableProperties) node.Tag).Tag;
			}

			return state.Tag == node.Tag;
		}

		private void SaveVisualState()
		{
			m_PreviousNodeStates.Clear();
			SaveVisualState(treeView.Nodes);
		}

		/// <summary>
		/// Linear search in which the first recorded state that matches wins, so a parent's
		/// snapshot is found before those of its descendants.
		/// </summary>
		private TreeNodeVisualState FindNode(TreeNode target)
		{
			foreach (TreeNodeVisualState state in m_PreviousNodeStates)
			{
				if (CompareNode(state, target))
					return state;
			}
			return null;
		}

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

		private void RestoreVisualState(TreeNodeCollection targetNodes)
		{
			foreach (TreeNode target in targetNodes)
			{
				RestoreVisualState(target);
				RestoreVisualState(target.Nodes);
			}
		}

		/// <summary>
		/// Restoring only expands and reveals nodes and never collapses them; a selected match also
		/// updates m_SelectedNode so that Click can restore it later.
		/// </summary>
		private void RestoreVisualState(TreeNode target)
		{
			TreeNodeVisualState match = FindNode(target);

			if (match != null)
			{
				match.CopyStateToNode(target);

				if (match.IsSelected)
				{
					m_SelectedNode = target;
					treeView.SelectedNode = target;
				}
			}
		}

		// populate the tree, display the results
		private void PopulateTree(BaseServiceManager mgr)
		{
			// BeginUpdate stops repainting during the rebuild, and the finally block always calls
			// EndUpdate, even when building the tree throws.
			treeView.BeginUpdate();
			try
			{
				// The state must be captured before ClearTree discards the old nodes.
				SaveVisualState();

				TreeNode scrollPosition = treeView.TopNode;

				// First clear out the current treeview
				ClearTree();

				// Add the root node
				var parentNode = new TreeNode(mgr.GetType().Name);
				parentNode.Tag = new NoEditableProperties(mgr);

				// Next add a node for each service
				ICollection svcs = mgr.GetServices(ShowExplorers);

				// The names and values arrays are filled in the same order so that Array.Sort can
				// reorder both by name. For example, names {"Timer","Logger"} become
				// {"Logger","Timer"}, and the service objects move with them.
				string[] names = new string[svcs.Count];
				object[] values = new object[svcs.Count];
				int i = 0;
				foreach (object svc in svcs)
				{
					names[i] = svc.GetType().Name;
					values[i] = svc;
					i++;
				}

				// Put the nodes into alphabetical order
				Array.Sort(names, values);

				bool browsableProperty;
				TreeNode node;
				foreach (object svc in values)
				{
					// Filter out services with no browsable properties.
					browsableProperty = false;
					// A service is kept once one property carries BrowsableAttribute.Yes; a
					// service without such a property gets no node.
					foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(svc))
					{
						if (property.Attributes.Contains(BrowsableAttribute.Yes))
						{
							browsableProperty = true;
							break;
						}
					}
					if (browsableProperty)
					{
						node = new TreeNode(MakeLabel(svc));
						node.Tag = svc;
						parentNode.Nodes.Add(node);
						PopulateAdapterNodes(node);
					}
				}

				// Add the new nodes to the treeview
				treeView.Nodes.Add(parentNode);
				// The root is expanded here, and RestoreVisualState only adds expansions on top of
				// this.
				parentNode.Expand();

				// update visual state
				RestoreVisualState(treeView.Nodes);

				// Preserve window scrolling
				if (scrollPosition != null)
				{
					// The search finds the new root itself, so the view is brought back to the top
					// of the tree whenever the old tree had a top node.
					TreeNode match = FindNodeMatchingTag(treeView.Nodes, parentNode.Tag);
					if (match != null)
					{
						match.EnsureVisible();
					}
				}
			}
			finally
			{
				treeView.EndUpdate();
			}
		}

		/// <summary>
		/// The attribute lookup passes inherit true, so a Hidden visibility declared on a base
		/// class also hides the grid view; a null object is never hidden.
		/// </summary>
		private bool HideProperties(object obj)
		{
			if (obj == null)
				return false;

			object[] attributes = obj.GetType().GetCustomAttributes(typeof (ClassDesignerSerializationVisibilityAttribute), true);
			foreach (object attribute in attributes)
			{
				if (attribute is ClassDesignerSerializationVisibilityAttribute
					&& ((ClassDesignerSerializationVisibilityAttribute) attribute).Visibility
					.Equals( DesignerSerializationVisibility.Hidden))
					return true;
			}

			return false;
		}

		/// <summary>
		/// The collection node is tagged with a wrapper instead of the collection, so the grid and
		/// CompareNode deal with the wrapper, while each adapter node is tagged with the adapter
		/// itself.
		/// </summary>
		private void PopulateAdapterNodes(TreeNode n)
		{
			object svc = n.Tag;
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(svc);
			foreach (PropertyDescriptor prop in props)
			{
				if (typeof (AdapterCollection).IsAssignableFrom(prop.PropertyType))
				{
					TreeNode adapterCollectionTreeViewNode = new TreeNode(prop.Name);

					AdapterCollection adapters = (AdapterCollection) prop.GetValue(svc);

					adapterCollectionTreeViewNode.Tag = new AdapterCollectionWrapper(this, adapters);

					n.Nodes.Add(adapterCollectionTreeViewNode);

					foreach (ServiceAdapter adapter in adapters)
					{
						TreeNode adapterTreeViewNode = new TreeNode(adapter.AdapterName);
						adapterTreeViewNode.Tag = adapter;
						adapterCollectionTreeViewNode.Nodes.Add(adapterTreeViewNode);
					}
				}
			}
		}

		/// <summary>
		/// Unsubscribes the adapter-collection handlers for each top-level node whose tag is an
		/// AdapterCollection before all nodes are cleared.
		/// </summary>
		private void ClearTree()
		{
			foreach (TreeNode treeNode in treeView.Nodes)
			{
				object nodeTag = treeNode.Tag;
				if (nodeTag is AdapterCollection)
				{
					AdapterCollection adapterCollection = (AdapterCollection) nodeTag;

					adapterCollection.AdapterAdded -=
						AdapterCollection_AdapterAdded;
					adapterCollection.AdapterRemoved -=
						AdapterCollection_AdapterRemoved;
				}
			}

			treeView.Nodes.Clear();
		}

		private string MakeLabel(object svc)
		{
			if (svc is ServiceAdapter)
			{
				return ((ServiceAdapter) svc).AdapterName;
			}
			return svc.GetType().Name;
		}

		private TreeNode FindNodeMatchingTag(TreeNodeCollection nodes, object tag)
		{
			if (tag == null)
				return null;

			foreach (TreeNode node in nodes)
			{
				if (node.Tag == tag)
					return node;

				TreeNode childMatch = FindNodeMatchingTag(node.Nodes, tag);
				if (childMatch != null)
					return childMatch;
			}

			return null;
		}

		private void UpdateSelection(TreeNode n)
		{
			if (n != null)
			{
				treeView.SelectedNode = n;
				m_SelectedNode = n;
				if (n.Tag == null)
					return;
				if (HideProperties(n.Tag))
				{
					propertyGrid.SelectedObject = new NoEditableProperties(n.Text);
				}
				else
				{
					propertyGrid.SelectedObject = n.Tag;
				}
			}
		}

		/// <summary>
		/// A new adapter needs a node, so the whole tree is rebuilt and the saved visual state is
		/// reapplied.
		/// </summary>
		private void AdapterCollection_AdapterAdded(object sender, AdapterCollection.AdapterCollectionChangedEventArgs e)
		{
			SetView();
		}

		private void AdapterCollection_AdapterRemoved(object sender, AdapterCollection.AdapterCollectionChangedEventArgs e)
		{
			// Unlike an addition, a removal drops just the node tagged with the removed adapter,
			// if one is found, without rebuilding the tree.
			TreeNode tweakNode = FindNodeMatchingTag(treeView.Nodes, e.Adapter);
			if (tweakNode != null)
			{
				treeView.Nodes.Remove(tweakNode);
			}
		}

		/// <summary>
		/// Same grid logic as UpdateSelection: when a node's tag type is hidden, the grid shows a
		/// placeholder carrying only the node's text.
		/// </summary>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			m_SelectedNode = e.Node;
			if (e.Node == null || e.Node.Tag == null)
				return;
			if (HideProperties(e.Node.Tag))
			{
				propertyGrid.SelectedObject = new NoEditableProperties(e.Node.Text);
			}
			else
			{
				propertyGrid.SelectedObject = e.Node.Tag;
			}
		}

		// This event is used to guarantee that the user's right-click selects the node
		// for the context menu. We do not need selection to be preserved after operations
		// such as copy/paste.
		private void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode node = treeView.GetNodeAt(e.X, e.Y);
			if (node != null)
			{
				treeView.SelectedNode = node;
			}
		}

		// After a 'copy' or a 'paste' operation, the selection is dropped. Subsequently,
		// we don't see MouseDown or Click events, so m_SelectedNode never gets invoked.
		// This event handler restores the tree's selection state.
		private void treeView_Click(object sender, EventArgs e)
		{
			if (m_SelectedNode != null)
				treeView.SelectedNode = m_SelectedNode;
		}

		#region NoEditableProperties class

		/// <summary>
		/// Placeholder shown in the grid. Built from a manager, it keeps the manager as Tag, which
		/// CompareNode uses to match roots across rebuilds. Built from text, its Tag is null. Tag
		/// is not browsable, so the grid shows only Name.
		/// </summary>
		private class NoEditableProperties
		{
			private readonly object m_Tag;
			private readonly string m_Name = string.Empty;

			public NoEditableProperties(object svc)
			{
				m_Name = svc.GetType().Name;
				m_Tag = svc;
			}

			public NoEditableProperties(string name)
			{
				if (m_Name != null) m_Name = name;
			}

			public string Name
			{
				get
				{
					return m_Name;
				}
			}

			[Browsable(false)]
			public object Tag
			{
				get
				{
					return m_Tag;
				}
			}
		}

		#endregion

		#region TreeNodeVisualState class

		/// <summary>
		/// Captures state when constructed and never updates it, so it describes the tree as it was
		/// at the moment SaveVisualState ran.
		/// </summary>
		private class TreeNodeVisualState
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

			public void CopyStateToNode(TreeNode node)
			{
				if (node == null)
					return;

				if (IsVisible)
					node.EnsureVisible();

				if (IsExpanded)
					node.Expand();
			}
		}

		#endregion

		private enum NodeCompareType
		{
			Text,
			Tag
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			panel1 = new Panel();
			treeView = new TreeView();
			splitter1 = new Splitter();
			propertyGrid = new PropertyGrid();
			panel1.SuspendLayout();
			SuspendLayout();

			// 
			// panel1
			// 
			panel1.Controls.Add(treeView);
			panel1.Controls.Add(splitter1);
			panel1.Controls.Add(propertyGrid);
			panel1.Dock = DockStyle.Fill;
			panel1.DockPadding.All = 5;
			panel1.Location = new Point(0, 0);
			panel1.Name = "panel1";
			panel1.Size = new Size(528, 328);
			panel1.TabIndex = 0;
			// 
			// treeView
			// 
			treeView.Dock = DockStyle.Fill;
			treeView.HideSelection = false;
			treeView.ImageIndex = -1;
			treeView.Location = new Point(5, 5);
			treeView.Name = "treeView";
			treeView.SelectedImageIndex = -1;
			treeView.Size = new Size(235, 318);
			treeView.TabIndex = 2;
			treeView.MouseDown += treeView_MouseDown;
			treeView.Click += treeView_Click;
			treeView.AfterSelect += treeView_AfterSelect;
			// 
			// splitter1
			// 
			splitter1.Dock = DockStyle.Right;
			splitter1.Location = new Point(240, 5);
			splitter1.Name = "splitter1";
			splitter1.Size = new Size(3, 318);
			splitter1.TabIndex = 1;
			splitter1.TabStop = false;
			// 
			// propertyGrid
			// 
			propertyGrid.CommandsVisibleIfAvailable = true;
			propertyGrid.Dock = DockStyle.Right;
			propertyGrid.LargeButtons = false;
			propertyGrid.LineColor = SystemColors.ScrollBar;
			propertyGrid.Location = new Point(243, 5);
			propertyGrid.Name = "propertyGrid";
			propertyGrid.Size = new Size(280, 318);
			propertyGrid.TabIndex = 0;
			propertyGrid.Text = "propertyGrid1";
			propertyGrid.ViewBackColor = SystemColors.Window;
			propertyGrid.ViewForeColor = SystemColors.WindowText;
			// 
			// ServiceEditorControl
			// 
			Controls.Add(panel1);
			Name = "ServiceEditorControl";
			Size = new Size(528, 328);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
