/*
 * Runs UI checks on ConnectionExplorer. A connection resource is written as a DataSet file in the
 * host's Data folder, its module type is a compiled PowerModule that implements IPowerPath, and
 * the tree is flattened into "file / connection / children" lines. Open waits until the tree shows
 * the connection with its interface. The tests then select nodes, click the toolbar and apply a
 * quick filter, checking the toolbox item, the shell selection and the visible connections.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// Connection Explorer: the connection resources of the data manager under their files, each with its connection
	/// module class and interfaces from the component catalog; selection, refresh and filter.
	/// </summary>
	public class ConnectionExplorerTests
	{
		/// <summary>
		/// PowerModule is the module class and implements IPowerPath, so the tree lists both under
		/// each connection that uses it.
		/// </summary>
		const string Types = @"
	[TmComponentCategory(""ConnectionInterface"")] public interface IPowerPath { }
	[TmComponentCategory(""ConnectionModule"")] public class PowerModule : Component, IPowerPath { }";

		/// <summary>A connection resource as the data manager's file adapter keeps it.</summary>
		static void WriteConnection(ExplorerHost host, string name, Type module)
		{
			// The module type and identifier travel as extended properties of the DataSet, which
			// WriteXml keeps because it writes the schema; the file is named after the connection,
			// giving "Path1.xml" in the tree.
			DataSet data = new DataSet("TmData");
			data.ExtendedProperties["TypeName"] = module.FullName;
			data.ExtendedProperties["AssemblyName"] = module.Assembly.FullName;
			data.ExtendedProperties["ResourceKind"] = "Resource";
			data.ExtendedProperties["Identifier"] = name;
			data.Tables.Add(name);
			// CreateDirectory is needed before the first write and does nothing when the folder
			// already exists.
			System.IO.Directory.CreateDirectory(host.Folder["Data"]);
			data.WriteXml(host.Folder["Data/" + name + ".xml"], XmlWriteMode.WriteSchema);
		}

		/// <summary>The tree as lines: file / connection / class and interfaces.</summary>
		static string[] Tree(TreeView tree)
		{
			return tree.Nodes.Cast<TreeNode>().SelectMany(file => file.Nodes.Cast<TreeNode>().Select(connection =>
				file.Text + " / " + connection.Text + " / " + string.Join(", ", connection.Nodes.Cast<TreeNode>().Select(n => n.Text)))).ToArray();
		}

		static TreeView Open(ExplorerHost host)
		{
			ConnectionExplorer explorer = host.Show<ConnectionExplorer>();
			TreeView tree = ExplorerHost.Get<TreeView>(explorer.ExplorerControl, "treeView");
			// Waiting for a line that ends with IPowerPath makes sure the interface node is there,
			// not just the connection.
			ExplorerHost.WaitFor(() => Tree(tree).Length == 1 && Tree(tree)[0].EndsWith("IPowerPath"), "the connection");
			return tree;
		}

		[Fact]
		public void Shows_each_connection_with_its_module_and_interfaces_and_an_interface_picked_is_the_toolbox_item()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				WriteConnection(host, "Path1", host.Compile(Types).GetType("Bench.PowerModule"));
				TreeView tree = Open(host);

				Assert.Equal(new[] { "Path1.xml / Path1 / PowerModule, IPowerPath" }, Tree(tree));

				// Nodes[0] is the module class and Nodes[1] the interface; selecting the interface
				// makes a resource toolbox item for Bench.IPowerPath bound to Path1, and puts the
				// node's Tag in the shell selection.
				TreeNode connection = tree.Nodes[0].Nodes[0];
				tree.SelectedNode = connection.Nodes[1];
				TmToolboxItem item = (TmToolboxItem)host.DesignerSupport.GetSelectedToolboxItem();
				Assert.Equal(new object[] { "Bench.IPowerPath", "IPowerPath", "Path1", ResourceKind.Resource, true },
					new object[] { item.TypeName, item.DisplayName, item.AcquisitionName, item.ResourceKind, item.IsAResource });
				Assert.Same(connection.Nodes[1].Tag, host.Shell.Selection);

				// Selecting the module class node leaves no toolbox item.
				tree.SelectedNode = connection.Nodes[0];
				Assert.Null(host.DesignerSupport.GetSelectedToolboxItem());
			}
		}

		[Fact]
		public void Refresh_shows_new_connections_and_the_filter_hides_the_others()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				Type module = host.Compile(Types).GetType("Bench.PowerModule");
				WriteConnection(host, "Path1", module);
				TreeView tree = Open(host);
				// The tool window registered under the explorer's GUID is the control whose
				// toolbar is clicked.
				Control control = (Control)host.Shell.ToolWindows[ConnectionExplorer.ConnectionToolWindowGuid];
				// Path2 is written after the first read, so it appears only after the refresh.
				WriteConnection(host, "Path2", module);

				ExplorerHost.Click(control, "toolBar", "refreshButton");

				ExplorerHost.WaitFor(() => Tree(tree).Length == 2, "the new connection");
				ExplorerHost.Click(control, "toolBar", "filterButton");
				// "path2" matches Path2 without regard to case and hides Path1.
				ExplorerHost.QuickFilter(ExplorerHost.Get<Control>(control, "dualEvaluatorControl"), "path2");
				ExplorerHost.WaitFor(() => Tree(tree).Length == 1, "the filter");
				Assert.Equal(new[] { "Path2.xml / Path2 / PowerModule, IPowerPath" }, Tree(tree));
			}
		}
	}
}
