/*
 * Runs UI checks on DataExplorer using a Bench helper. Bench compiles a Sweep data type and a
 * GainTest component, creates Sweep instances through the "Default" adapter of the TmDataManager
 * before the explorer opens, and reads the explorer's tree for each category. Each test opens the
 * explorer, waits for the types to appear, then acts through toolbar clicks, a private handler or
 * public members. Results are checked both in the tree and in the data the manager stores.
 * Dialogs.WhenShown answers the modal dialogs that the add and edit buttons raise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using DataDynamics.SharpUI.Panels;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// Data Explorer: data types by category with their driving data instances; add, edit, delete, validate, filter
	/// and navigate, all acting on the TmDataManager.
	/// </summary>
	public class DataExplorerTests
	{
		/// <summary>
		/// Sweep has a single double column, Freq, added in its constructor; an instance with any
		/// other column fails validation.
		/// </summary>
		const string Types = @"
	[TmComponentCategory(""DrivingData"")] public class Sweep : Agilent.TMDeveloper.ComponentModel.Data.TmDataComponent
	{
		public Sweep() { Columns.Add(""Freq"", typeof(double)); }
	}
	[TmComponentCategory(""Test"")] public class GainTest : Component { }";

		sealed class Bench : IDisposable
		{
			public readonly ExplorerHost Host = new ExplorerHost();
			public readonly Type Sweep;
			public DataExplorer Explorer;

			public Bench(params string[] instances)
			{
				// Instances are created with the compiled type before Open, so the explorer finds
				// them on its first read; each name becomes the instance's key.
				Sweep = Host.Compile(Types).GetType("Bench.Sweep");
				TmDataAdapter adapter = Data.Adapters["Default"];
				foreach (string instance in instances)
					adapter.CreateData(null, Sweep, new TmDataAdapter.InstanceDataInfo(adapter, instance));
			}

			public TmDataManager Data
			{
				get { return Host.Services.TmDataManager; }
			}

			public Control Control
			{
				get { return Explorer.ExplorerControl; }
			}

			public DataExplorer Open()
			{
				Explorer = Host.Show<DataExplorer>();
				TextBox status = ExplorerHost.Get<TextBox>(Control, "statusTextBox");
				// Waits until both categories are visible, the DrivingData tree holds only the
				// Bench.Sweep type node, and the status box shows its idle text.
				ExplorerHost.WaitFor(() => Tree("Test") != null && Tree("DrivingData") != null && Tree("DrivingData").Nodes.Count == 1 &&
					SweepNode.Text == "Bench.Sweep" && status.Text == "< no data available >", "the data types");
				return Explorer;
			}

			public TreeView Tree(string category)
			{
				UiListBar bar = ExplorerHost.Get<UiListBar>(Control, "uiListBar1");
				// Returns null for a hidden or missing category, so Open's wait can test for it
				// without throwing.
				UiListBarGroup group = bar.Groups.Cast<UiListBarGroup>().FirstOrDefault(g => g.Text == category && g.Visible);
				return group == null ? null : (TreeView)group.HostedControl;
			}

			public TreeNode SweepNode
			{
				get { return Tree("DrivingData").Nodes[0]; }
			}

			/// <summary>The type node's text and its instances.</summary>
			public string Instances
			{
				// Reads like "Bench.Sweep: Sweep1, Sweep2".
				get { return SweepNode.Text + ": " + string.Join(", ", SweepNode.Nodes.Cast<TreeNode>().Select(n => n.Text)); }
			}

			public TreeNode Select(string name)
			{
				// Null selects the type node itself, which the add and validate buttons act on;
				// Single throws if the named instance is missing.
				TreeNode node = name == null ? SweepNode : SweepNode.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
				Tree("DrivingData").SelectedNode = node;
				return node;
			}

			public void Dispose()
			{
				Host.Dispose();
			}
		}

		[Fact]
		public void Shows_data_types_by_category_each_with_its_instances_and_filters_them()
		{
			using (Bench bench = new Bench("Sweep1", "Sweep2"))
			{
				bench.Open();

				Assert.Equal("Bench.Sweep: Sweep1, Sweep2", bench.Instances);
				Assert.Equal(new[] { "Bench.GainTest" }, bench.Tree("Test").Nodes.Cast<TreeNode>().Select(n => n.Text));

				ExplorerHost.Click(bench.Control, "toolBar1", "filterButton");
				Control filter = ExplorerHost.Get<Control>(ExplorerHost.Get<Control>(bench.Control, "dataExplorerFilterControl"), "drivingDataEvaluatorControl");
				ExplorerHost.QuickFilter(filter, "sweep2");
				Assert.Equal("Bench.Sweep: Sweep2", bench.Instances);
			}
		}

		[Fact]
		public void Add_creates_an_instance_and_opens_it_in_the_internal_editor()
		{
			using (Bench bench = new Bench())
			{
				bench.Open();
				bench.Select(null);
				string edited = null;
				// Both answers must be set up before the click, because the create form and then
				// the editor open modally; the editor's handler records the title and table type,
				// then presses OK.
				using (Dialogs.WhenShown<CreatePersistedInstanceForm>(f => true, "Create Data Instance"))
				using (Dialogs.WhenShown<TmDataComponentEditor>(f => true, "OK", f => edited = f.Text + " " + f.DataTable.GetType()))
					ExplorerHost.Click(bench.Control, "toolBar1", "addButton");

				// The added instance gets the key Sweep1 and is stored with no rows.
				Assert.Equal("Edit Data - Sweep Bench.Sweep", edited);
				Assert.Equal(0, ((DataTable)bench.Data.GetDataByKey("Default", "Sweep1", bench.Sweep)).Rows.Count);
				ExplorerHost.WaitFor(() => bench.Instances == "Bench.Sweep: Sweep1", "the new instance");
			}
		}

		[Fact]
		public void Edit_stores_the_changes_of_the_internal_editor_and_delete_removes_the_instance()
		{
			using (Bench bench = new Bench("Sweep1", "Sweep2"))
			{
				// A row with Freq 10 is stored before opening, so the editor has a row 0 to
				// change.
				DataTable sweep = (DataTable)bench.Data.GetDataByKey("Default", "Sweep1", bench.Sweep);
				sweep.Rows.Add(10.0);
				bench.Data.SetDataByKey("Default", "Sweep1", sweep);
				bench.Open();
				bench.Select("Sweep1");
				using (Dialogs.WhenShown<TmDataComponentEditor>(f => true, "OK", f => f.DataTable.Rows[0]["Freq"] = 50.0))
					ExplorerHost.Click(bench.Control, "toolBar1", "editButton");

				// After OK the stored table holds exactly one row, now with Freq 50.
				Assert.Equal(new object[] { 50.0 }, ((DataTable)bench.Data.GetDataByKey("Default", "Sweep1", bench.Sweep)).Rows.Cast<DataRow>().Select(r => r["Freq"]));

				// The delete menu handler is called directly with a null sender; deleting removes
				// the instance's XML file from the Data folder.
				NonPublic.Call(bench.Control, "deleteInstanceMenuItem_Click", null, EventArgs.Empty);

				Assert.False(File.Exists(bench.Host.Folder["Data/Sweep1.xml"]));
				ExplorerHost.WaitFor(() => bench.Instances == "Bench.Sweep: Sweep2", "the instance to go");
			}
		}

		[Fact]
		public void Validate_marks_each_instance_valid_or_invalid_and_navigate_selects_an_instance()
		{
			using (Bench bench = new Bench("Sweep1", "Sweep2"))
			{
				// Sweep2 holds a column its type does not have.
				DataTable extra = (DataTable)bench.Data.GetDataByKey("Default", "Sweep2", bench.Sweep);
				extra.Columns.Add("Gain", typeof(double));
				bench.Data.SetDataByKey("Default", "Sweep2", extra);
				List<string> results = new List<string>();
				DataExplorer explorer = bench.Open();
				// Subscribed before the validate click; the lock is there because the events may
				// arrive on other threads.
				explorer.ValidationComplete += (s, e) => { lock (results) results.Add(e.ValidationData.AdapterSpecificKey + " " + e.ValidationData.Status); };
				bench.Select(null);

				ExplorerHost.Click(bench.Control, "toolBar1", "validateButton");

				// Image 0 is the state before validation; afterwards 1 marks a valid instance and
				// 2 an invalid one, in node order Sweep1, Sweep2.
				ExplorerHost.WaitFor(() => bench.SweepNode.Nodes.Cast<TreeNode>().All(n => n.ImageIndex != 0), "the status icons");
				Assert.Equal(new[] { 1, 2 }, bench.SweepNode.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
				// The results are sorted because the events arrive in no fixed order.
				Assert.Equal(new[] { "Sweep1 Valid", "Sweep2 Invalid" }, results.OrderBy(r => r));

				// NavigateTo takes the type as "FullName, Assembly" plus the instance key; it
				// selects that node and makes a DataRowView whose Identifier is the key the shell
				// selection.
				explorer.NavigateTo(bench.Sweep.FullName + ", " + bench.Sweep.Assembly.GetName().Name, "Sweep2");
				ExplorerHost.WaitFor(() => bench.Tree("DrivingData").SelectedNode == bench.SweepNode.Nodes[1], "the instance selected");
				Assert.Equal("Sweep2", ((DataRowView)bench.Host.Shell.Selection)["Identifier"]);
			}
		}
	}
}
