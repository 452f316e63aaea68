/*
 * Drives the Equipment Explorer as a user would, through a Bench that writes an equipment file,
 * points the local configuration adapter at it, shows the explorer and waits for the tree to load.
 * Each test selects nodes, clicks context menu items or toolbar buttons, and answers dialogs with
 * Dialogs.WhenShown. It then waits until the tree text read through Lines takes the expected shape
 * before it checks the configuration or the saved XML. Simulated instruments answer at two GPIB
 * addresses, so finding and identifying instruments can be checked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// Equipment Explorer: the equipment tree of the EquipmentManager's file; add and delete equipment, sessions and
	/// descriptors; save; find and identify (simulated) instruments; a file changed outside; saving on close.
	/// </summary>
	public class EquipmentExplorerTests
	{
		/// <summary>
		/// The constructor's order matters: the instruments and compiled types exist and the
		/// adapter points at the written file before Show, so the explorer's first read finds the
		/// single asset Dmm.
		/// </summary>
		sealed class Bench : IDisposable
		{
			public readonly ExplorerHost Host = new ExplorerHost();
			/// <summary>
			/// Two simulated instruments, at GPIB0::7 and GPIB0::9, kept in instruments.txt of the
			/// host folder; they are disposed after the host.
			/// </summary>
			readonly SimulatedInstruments m_instruments;
			public readonly EquipmentExplorer Explorer;
			public readonly Control Control;
			public readonly TreeView Tree;

			public Bench()
			{
				m_instruments = new SimulatedInstruments(Host.Folder["instruments.txt"],
					"GPIB0::7::INSTR=Agilent Technologies,34401A,MY41012345,A.02.02", "GPIB0::9::INSTR=Agilent Technologies,E3631A,0,2.1-5.0-1.0");
				// Compiles one type in the AssetDescriptor category and one driver type, so the
				// type pickers in the add test can list "DmmDescriptor" and "Scope".
				Host.Compile(@"
	[TmComponentCategory(""AssetDescriptor"")] public class DmmDescriptor : Agilent.TMDeveloper.ComponentModel.Services.Station.AssetDescriptor { }
	public class Scope : Agilent.TMDeveloper.ComponentModel.JediDriver { }");
				WriteFile("Dmm");
				Adapter.EquipmentConfigurationFile = File;
				Explorer = Host.Show<EquipmentExplorer>();
				Control = Explorer.ExplorerControl;
				Tree = ExplorerHost.Get<TreeView>(Control, "treeView1");
				// Three lines means the configuration, Dmm and its DmmIO session; the status text
				// must also be Ready, so tests start only once loading has finished.
				ExplorerHost.WaitFor(() => Lines.Length == 3 && ExplorerHost.Get<StatusProgressCombo>(Control, "statusProgressCombo1").StatusText == "Ready", "the equipment");
			}

			public string File
			{
				get { return Host.Folder["equipment.xml"]; }
			}

			public EquipmentConfigurationFileAdapter Adapter
			{
				get { return (EquipmentConfigurationFileAdapter)Host.Services.EquipmentManager.EquipmentConfigurationAdapters["LocalConfiguration"]; }
			}

			/// <summary>The equipment file, each asset with a VisaIO session on GPIB0::7.</summary>
			public void WriteFile(params string[] assets)
			{
				// Each asset gets one session named asset + "IO"; for example WriteFile("Dmm",
				// "Psu") yields Dmm/DmmIO and Psu/PsuIO, so the tree shows 1 + 2 × 2 = 5 lines.
				EquipmentFile.Write(File, EquipmentFile.Assets(assets.Select(asset => EquipmentFile.Asset(asset,
					EquipmentFile.Session(asset + "IO", typeof(VisaIOSessionConfiguration), "GPIB0::7::INSTR", EquipmentFile.IO))).ToArray()));
			}

			/// <summary>The tree, a node a line, indented by depth.</summary>
			public string[] Lines
			{
				// Nodes are listed depth-first with each parent before its children, and a session
				// at level 2 is indented four spaces.
				get { return Nodes(Tree.Nodes).Select(n => new string(' ', n.Level * 2) + n.Text).ToArray(); }
			}

			static TreeNode[] Nodes(TreeNodeCollection nodes)
			{
				return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))).ToArray();
			}

			/// <summary>Selects the node whose text starts so, as a mouse click does: mouse down, then selection.</summary>
			public TreeNode Select(string text)
			{
				// Takes the first prefix match in tree order, so "Dmm" finds the asset before its
				// DmmIO session, and "Equipment" finds Equipment0; it throws if nothing matches.
				TreeNode node = Nodes(Tree.Nodes).First(n => n.Text.StartsWith(text));
				// Calls the control's non-public UpdateSelection before setting SelectedNode, the
				// order a click takes, so the explorer reacts as it would to the mouse.
				NonPublic.Call(Control, "UpdateSelection", node);
				Tree.SelectedNode = node;
				return node;
			}

			/// <summary>Clicks the context menu item of the selected node, a menu field or a sub item of the text.</summary>
			public void Menu(string menuItem, string subItem = null)
			{
				// The menu item is found by its field name; with a sub item, Single picks the one
				// child whose text matches exactly and throws on none or several.
				MenuItem item = ExplorerHost.Get<MenuItem>(Control, menuItem);
				if (subItem != null)
					item = item.MenuItems.Cast<MenuItem>().Single(i => i.Text == subItem);
				item.PerformClick();
			}

			public ConfigurationInfo Configuration
			{
				get { return Host.Services.EquipmentManager.Dom.GetConfiguration(Adapter); }
			}

			public void Dispose()
			{
				// The host goes first, and the simulated instruments are released after it.
				Host.Dispose();
				m_instruments.Dispose();
			}
		}

		/// <summary>The picker of a type: chooses the type and accepts.</summary>
		static IDisposable Pick(string typeName)
		{
			// The handler is armed before the menu click that opens the modal picker; it selects
			// the one list item with the type name and presses OK.
			return Dialogs.WhenShown<Form>(f => f.GetType().Name == "TypePickerDialog", "OK",
				f => Dialogs.Controls<ListView>(f).Single().Items.Cast<ListViewItem>().Single(i => i.Text == typeName).Selected = true);
		}

		[Fact]
		public void Shows_the_equipment_of_the_file_with_its_sessions()
		{
			using (Bench bench = new Bench())
			{
				Assert.Equal(new[] { "LocalConfiguration", "  Dmm", "    DmmIO  (VisaIO, GPIB0::7)" }, bench.Lines);

				bench.Select("DmmIO");
				// Selecting a session puts that session object into the shell's selection and
				// makes the selected toolbox item a driver session under the same name.
				Assert.Same(bench.Configuration.Assets[0].Sessions[0], bench.Host.Shell.Selection);
				TmToolboxItem item = (TmToolboxItem)bench.Host.DesignerSupport.GetSelectedToolboxItem();
				Assert.Equal(new object[] { "DmmIO", ResourceKind.DriverSession }, new object[] { item.AcquisitionName, item.ResourceKind });

				ToolBar toolBar = ExplorerHost.Get<ToolBar>(bench.Control, "toolBar1");
				// The tree and the tool bar are disabled as soon as the refresh starts and are
				// enabled again only when it ends.
				bench.Explorer.RefreshComponentManager();
				Assert.False(bench.Tree.Enabled || toolBar.Enabled, "tree or tool bar left enabled while busy");
				ExplorerHost.WaitFor(() => bench.Tree.Enabled && toolBar.Enabled, "the refresh to end");
			}
		}

		[Fact]
		public void Adds_equipment_with_a_session_and_a_descriptor_of_types_picked_deletes_them_and_saves()
		{
			using (Bench bench = new Bench())
			{
				bench.Select("LocalConfiguration");
				// The added equipment gets the first generated name, Equipment0, which is the
				// fourth tree line.
				bench.Menu("addAssetInfoMenuItem");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 4, "the new equipment");
				bench.Select("Equipment");
				using (Pick("Scope"))
					bench.Menu("addInstrumentSessionMenuItem", "Select Jedi.Net-Driver...");
				bench.Select("Equipment");
				using (Pick("DmmDescriptor"))
					bench.Menu("addAssetDescriptorMenuItem", "Select Asset Descriptor Type...");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 6, "the session and the descriptor");
				// The new asset follows Dmm, and under it the descriptor is listed before the
				// driver session.
				Assert.Equal(new[] { "LocalConfiguration", "  Dmm", "    DmmIO  (VisaIO, GPIB0::7)", "  Equipment0", "    DmmDescriptor", "    DriverSession0  (Scope)" },
					bench.Lines);

				bench.Select("DmmIO");
				bench.Menu("deleteSessionMenuItem");
				bench.Select("DmmDescriptor");
				bench.Menu("assetDescriptorDeleteMenuItem");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 4, "the session and descriptor to go");
				bench.Select("Dmm");
				bench.Menu("deleteAssetMenuItem");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 3, "the equipment to go");
				// Saving clears the dirty flag, and the file then holds only Equipment0 and its
				// DriverSession0.
				ExplorerHost.Click(bench.Control, "toolBar1", "saveButton");

				Assert.False(bench.Configuration.IsDirty);
				XmlDocument saved = new XmlDocument();
				saved.Load(bench.File);
				Assert.Equal(new[] { "Equipment0", "DriverSession0" }, saved.SelectNodes("//AcquisitionName").Cast<XmlNode>().Select(n => n.InnerText));
				Assert.Equal(new[] { "LocalConfiguration", "  Equipment0", "    DriverSession0  (Scope)" }, bench.Lines);
			}
		}

		[Fact]
		public void Reload_discards_unsaved_changes_when_the_user_agrees()
		{
			using (Bench bench = new Bench())
			{
				bench.Select("LocalConfiguration");
				bench.Menu("addAssetInfoMenuItem");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 4, "the new equipment");

				// With unsaved changes, refresh asks for confirmation; answering Yes rereads the
				// file and drops the added equipment.
				using (Dialogs.WhenShown<Form>(f => f.Text == "T&M Equipment", "Yes"))
					ExplorerHost.Click(bench.Control, "toolBar1", "refreshButton");

				ExplorerHost.WaitFor(() => bench.Lines.Length == 3, "the file read again");
				Assert.False(bench.Configuration.IsDirty);
			}
		}

		[Fact]
		public void Find_instruments_adds_those_detected_and_query_identity_updates_the_equipment()
		{
			using (Bench bench = new Bench())
			{
				bench.Select("LocalConfiguration");
				// The Dmm already at GPIB0::7 is marked as detected, and the instrument at
				// GPIB0::9 that matches no equipment is added as Equipment0.
				ExplorerHost.Click(bench.Control, "toolBar1", "findInstrumentsButton");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 4, "the instruments found");
				Assert.Equal(new[] { "LocalConfiguration", "  Dmm, GPIB0::7", "    DmmIO  (VisaIO, GPIB0::7)", "  Equipment0, GPIB0::9 <TODO: Add Driver>" }, bench.Lines);
				Assert.All(bench.Configuration.Assets.Cast<AssetInfo>(), asset => Assert.Equal(DetectedStatus.Detected, asset.DetectedStatus));

				bench.Select("Dmm");
				// The identity answer of the instrument at GPIB0::7 is split into manufacturer,
				// model and serial, and the model 34401A then shows in the node text.
				bench.Menu("assetQueryUpdateMenuItem", "send *IDN?, read respnose");

				ExplorerHost.WaitFor(() => bench.Lines[1] == "  Dmm, 34401A, GPIB0::7", "the identity");
				Assert.Equal("Agilent Technologies:34401A:MY41012345", bench.Configuration.Assets[0].ManufacturerInformation.ToString());
				ExplorerHost.Click(bench.Control, "toolBar1", "saveButton");
			}
		}

		[Fact]
		public void A_file_changed_outside_is_taken_in_at_once_when_clean_and_when_the_user_accepts_if_dirty()
		{
			using (Bench bench = new Bench())
			{
				// While the configuration is clean, a rewritten file is taken in without a dialog:
				// 1 + 2 × 2 = 5 lines.
				bench.WriteFile("Dmm", "Psu");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 5, "the file read again");

				bench.Select("LocalConfiguration");
				// Adding equipment makes the configuration dirty, so the next outside change must
				// be accepted in AcceptMergeDialog, whose title is captured.
				bench.Menu("addAssetInfoMenuItem");
				string question = null;
				using (Dialogs.WhenShown<Form>(f => f.GetType().Name == "AcceptMergeDialog", "Accept", f => question = f.Text))
				{
					bench.WriteFile("Dmm", "Psu", "Scope");
					// Seven lines, 1 + 3 × 2, show the file's three assets with their sessions;
					// the unsaved Equipment0 is gone.
					ExplorerHost.WaitFor(() => bench.Lines.Length == 7 && question != null, "the file accepted");
				}
				Assert.Equal("T&M Equipment", question);
				Assert.Equal(new[] { "Dmm", "Psu", "Scope" }, bench.Configuration.Assets.Cast<AssetInfo>().Select(a => a.AcquisitionName));
			}
		}

		/// <summary>
		/// Answering Yes writes the added Equipment0 to the file, while No leaves the file as
		/// WriteFile made it.
		/// </summary>
		[Theory]
		[InlineData("Yes", new[] { "Dmm", "Equipment0" })]
		[InlineData("No", new[] { "Dmm" })]
		public void Closing_the_services_asks_whether_to_save_unsaved_equipment(string answer, string[] saved)
		{
			using (Bench bench = new Bench())
			{
				bench.Select("LocalConfiguration");
				bench.Menu("addAssetInfoMenuItem");
				ExplorerHost.WaitFor(() => bench.Lines.Length == 4, "the new equipment");

				using (Dialogs.WhenShown<Form>(f => f.Text == "T&M Equipment", answer))
					bench.Host.Services.Dispose();

				XmlDocument file = new XmlDocument();
				file.Load(bench.File);
				// The path takes only asset names, so session names such as DmmIO are not counted.
				Assert.Equal(saved, file.SelectNodes("//AssetInfo/AcquisitionName").Cast<XmlNode>().Select(n => n.InnerText));
			}
		}
	}
}
