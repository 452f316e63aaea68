/*
 * Runs UI checks on ComponentExplorer inside an ExplorerHost. The host compiles small component
 * sources, the explorer shows them as one list per TmComponentCategory, and the checks read the
 * SharpUI list bar, toolbar and status box by control name. Open waits for the first catalog read
 * to finish. Each test then drives the explorer with clicks, with the designer support service or
 * with protected methods called by reflection, and waits for the result with ExplorerHost.WaitFor
 * because the catalog is read in the background. The last test calls the private static Parse*
 * helpers directly, and Log gathers trace output so that reported errors can be checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using DataDynamics.SharpUI.Panels;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// Component Explorer: the catalog by category, picking a component as a toolbox item, refresh and filters.
	/// </summary>
	public class ComponentExplorerTests
	{
		/// <summary>
		/// Three components in two categories; "gain", the start shared by GainTest and GainLimit
		/// but not NoiseTest, is what the filter test matches on.
		/// </summary>
		const string Bench = @"
	[TmComponentCategory(""Test""), Description(""Measures the gain"")] public class GainTest : Component { }
	[TmComponentCategory(""Test"")] public class NoiseTest : Component { }
	[TmComponentCategory(""Limit"")] public class GainLimit : Component { }";

		/// <summary>The visible categories with the names listed in each.</summary>
		static string[] Lists(ComponentExplorer explorer)
		{
			// Hidden groups are skipped, and so are groups whose line starts with "Jedi", so only
			// the categories compiled by the test are counted; each line reads like "Test:
			// Pointer, GainTest, NoiseTest".
			UiListBar bar = ExplorerHost.Get<UiListBar>(explorer.ExplorerControl, "uiListBar1");
			return bar.Groups.Cast<UiListBarGroup>().Where(g => g.Visible)
				.Select(g => g.Text + ": " + string.Join(", ", ((ListView)g.HostedControl).Items.Cast<ListViewItem>().Select(i => i.Text)))
				.Where(s => !s.StartsWith("Jedi")).ToArray();
		}

		static ListView List(ComponentExplorer explorer, string category)
		{
			UiListBar bar = ExplorerHost.Get<UiListBar>(explorer.ExplorerControl, "uiListBar1");
			// Single throws if the category is missing or appears twice.
			return (ListView)bar.Groups.Cast<UiListBarGroup>().Single(g => g.Text == category).HostedControl;
		}

		static ComponentExplorer Open(ExplorerHost host)
		{
			ComponentExplorer explorer = host.Show<ComponentExplorer>();
			TextBox status = ExplorerHost.Get<TextBox>(explorer.ExplorerControl, "statusTextBox");
			// Both conditions must hold before the explorer is used: Limit and Test from Bench are
			// listed, and the status box shows its idle text.
			ExplorerHost.WaitFor(() => Lists(explorer).Length == 2 && status.Text == "< no data available >", "the categories");
			return explorer;
		}

		[Fact]
		public void Shows_one_list_per_category_each_with_the_pointer_first()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				host.Compile(Bench);
				ComponentExplorer explorer = Open(host);

				// Categories appear in name order, so Limit comes before Test even though Bench
				// declares GainLimit last; once there is data, the status box is hidden.
				Assert.Equal(new[] { "Limit: Pointer, GainLimit", "Test: Pointer, GainTest, NoiseTest" }, Lists(explorer));
				Assert.False(ExplorerHost.Get<TextBox>(explorer.ExplorerControl, "statusTextBox").Visible);
			}
		}

		[Fact]
		public void A_picked_component_is_the_toolbox_item_of_the_designer_until_it_is_used()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				host.Compile(Bench);
				ComponentExplorer explorer = Open(host);
				PickingDesigner designer = host.Shell.Open();
				ListView tests = List(explorer, "Test");

				// Selecting the item and then invoking the protected OnDoubleClick picks the
				// component the same way a user's double-click does.
				tests.Items.Cast<ListViewItem>().Single(i => i.Text == "GainTest").Selected = true;
				NonPublic.Call(tests, "OnDoubleClick", EventArgs.Empty);

				// The type name carries the Bench namespace of the compiled source; GainTest is
				// neither a resource nor an ITmExecutable.
				TmToolboxItem item = (TmToolboxItem)designer.Picked;
				Assert.Equal(new object[] { "Bench.GainTest", "GainTest", "Test", false, false },
					new object[] { item.TypeName, item.DisplayName, item.Category, item.IsAResource, item.SupportsITmExecutable });
				// Picking also makes the component's catalog row view the shell selection.
				Assert.Equal("TmComponentDataRowView", host.Shell.Selection.GetType().Name);

				// Once the designer reports the item used, the explorer selects the Pointer again
				// and no toolbox item stays selected.
				host.DesignerSupport.SelectedToolboxItemUsed();
				ExplorerHost.WaitFor(() => tests.SelectedItems.Count == 1 && tests.SelectedItems[0].Text == "Pointer", "the pointer");
				Assert.Null(host.DesignerSupport.GetSelectedToolboxItem());
			}
		}

		[Fact]
		public void Refresh_animates_the_refresh_button_while_the_catalog_is_read_and_reports_its_errors()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				host.Compile(Bench);
				ComponentExplorer explorer = Open(host);
				Control control = explorer.ExplorerControl;
				ToolBarButton refresh = ExplorerHost.Get<ToolBarButton>(control, "refreshButton");
				// Lets traces at Error level through, so load failures reach the Log listener.
				TmTraceSwitch.SystemSwitch.Level = TmTraceLevel.Error;
				List<string> log = Log();
				// The analysis of the new component waits for the test to release it; a component whose base is missing fails.
				host.Compile(@"
	public class GateAttribute : System.Attribute
	{
		public GateAttribute(string folder) { while (!System.IO.File.Exists(folder + ""/released"")) System.Threading.Thread.Sleep(20); }
	}
	[Gate(@""" + host.Folder.Path + @"""), TmComponentCategory(""Sequence"")] public class GainSequence : Component { }");
				// Orphan derives from Base, which is compiled into the host folder instead of
				// Components, so Orphan's base cannot be found when its assembly is read; the
				// returned value appears in the expected error message.
				string orphan = ExplorerHost.CompileTo(host.Folder["Components"], "[TmComponentCategory(\"Test\")] public class Orphan : Base { }",
					ExplorerHost.CompileTo(host.Folder.Path, "public class Base : Component { }"));

				// The refresh reads GainSequence, whose attribute constructor blocks on the gate;
				// this holds the explorer in its loading state long enough to see the animation.
				ExplorerHost.Click(control, "toolBar1", "refreshButton");

				ExplorerHost.WaitFor(() => refresh.ImageIndex == 2, "the animation");
				Assert.Equal("< loading... >", ExplorerHost.Get<TextBox>(control, "statusTextBox").Text);
				Assert.False(ExplorerHost.Get<UiListBar>(control, "uiListBar1").Enabled);
				// Writing the released file lets GateAttribute's constructor return and the
				// refresh finish, after which the button returns to image 0.
				File.WriteAllText(host.Folder["released"], string.Empty);
				ExplorerHost.WaitFor(() => ExplorerHost.Get<UiListBar>(control, "uiListBar1").Enabled, "the end of the refresh");
				Assert.Equal(0, refresh.ImageIndex);
				// The refresh adds a Sequence category, and the orphan's failure is traced as
				// message|category under "T&M Components: Errors".
				ExplorerHost.WaitFor(() => Lists(explorer).Length == 3, "the new category");
				Assert.Contains("Sequence: Pointer, GainSequence", Lists(explorer));
				Assert.Contains("Could not load types in assembly " + orphan + ". Assembly containing base/interfaces may be missing." +
					" (See also T&M Logging, with level set to 'Info'.)|T&M Components: Errors", log);
			}
		}

		[Fact]
		public void The_user_filter_and_the_filter_of_the_active_designer_narrow_the_lists()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				host.Compile(Bench);
				ComponentExplorer explorer = Open(host);
				Control control = explorer.ExplorerControl;
				Control filter = ExplorerHost.Get<Control>(control, "dualEvaluatorControl");

				// The quick filter matches without regard to case: "gain" keeps GainTest and
				// GainLimit and drops NoiseTest.
				ExplorerHost.Click(control, "toolBar1", "filterButton");
				object evaluator = ExplorerHost.QuickFilter(filter, "gain");
				Assert.True(filter.Visible);
				Assert.Equal(new[] { "Limit: Pointer, GainLimit", "Test: Pointer, GainTest" }, Lists(explorer));

				// The active designer requires the Test category; its parameters take the place of the user's.
				PickingDesigner designer = host.Shell.Open();
				// Narrowing to "noise" empties Limit, so its group disappears and only Test
				// remains; FilterSource is read by reflection because QuickFilter returns the
				// evaluator as object.
				host.DesignerSupport.SetExplorerFiltering(designer, new FilterParameters[] { new ComponentFilterParameters { TypeName = "noise" } });
				ExplorerHost.WaitFor(() => Lists(explorer).Length == 1, "the designer's filter");
				Assert.Equal(new[] { "Test: Pointer, NoiseTest" }, Lists(explorer));
				Assert.Equal(FilterSource.DesignerSet, evaluator.GetType().GetProperty("FilterSource").GetValue(evaluator));
			}
		}

		[Fact]
		public void Type_strings_split_into_names_and_code_bases()
		{
			Type parser = typeof(ComponentExplorer);
			// Picks a private static method by name and by the type of its first parameter, so the
			// runtime type of args[0] decides between the string and string[] overloads of each
			// Parse* method.
			Func<string, object[], object> parse = (name, args) => parser.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
				.Single(m => m.Name == name && m.GetParameters()[0].ParameterType == args[0].GetType()).Invoke(null, args);
			// Parse splits a '|'-separated list and drops the empty pieces at both ends; each item
			// is "assembly-qualified name;code base", and a string with no '|' yields no items.
			string[] items = (string[])parse("Parse", new object[] { "|Bench.IGain, Bench, Version=1.0.0.0;file:///c/Bench.dll|Bench.IPath, Path;file:///c/Path.dll|" });

			Assert.Equal(new[] { "Bench.IGain, Bench, Version=1.0.0.0;file:///c/Bench.dll", "Bench.IPath, Path;file:///c/Path.dll" }, items);
			Assert.Empty((string[])parse("Parse", new object[] { "Bench.IGain, Bench" }));
			// For the first item, ParseAqn keeps the text before ';', ParseFullName the text
			// before the first comma, ParseShortName what follows the last dot, and ParseCodeBase
			// the text after ';'; with no ';', ParseCodeBase returns the whole string.
			Assert.Equal("Bench.IGain, Bench, Version=1.0.0.0", parse("ParseAqn", new object[] { items[0] }));
			Assert.Equal("Bench.IGain", parse("ParseFullName", new object[] { items[0] }));
			Assert.Equal("IGain", parse("ParseShortName", new object[] { items[0] }));
			Assert.Equal("file:///c/Bench.dll", parse("ParseCodeBase", new object[] { items[0] }));
			Assert.Equal("Bench.IGain, Bench", parse("ParseCodeBase", new object[] { "Bench.IGain, Bench" }));
			string[] aqns = (string[])parse("ParseAqn", new object[] { items });
			Assert.Equal(new[] { "file:///c/Bench.dll", "file:///c/Path.dll" }, parse("ParseCodeBase", new object[] { items }));
			Assert.Equal(new[] { "Bench, Version=1.0.0.0", "Path" }, parse("ParseAssemblyName", new object[] { aqns }));
			Assert.Equal(new[] { "IGain", "IPath" }, parse("ParseShortName", new object[] { parse("ParseFullName", new object[] { aqns }) }));
			Assert.Null(((string[])parse("ParseAssemblyName", new object[] { new[] { "Bench.IGain" } }))[0]);
		}

		/// <summary>The lines traced from now on, as message|category.</summary>
		internal static List<string> Log()
		{
			// The listener goes into the process-wide Trace.Listeners, so it gathers lines traced
			// from any thread after this call.
			List<string> lines = new List<string>();
			Trace.Listeners.Add(new LogLines(lines));
			return lines;
		}

		sealed class LogLines : TraceListener
		{
			readonly List<string> m_lines;
			public LogLines(List<string> lines) { m_lines = lines; }
			/// <summary>
			/// Only writes that carry a category are kept; plain Write and WriteLine calls are
			/// dropped.
			/// </summary>
			public override void Write(string message) { }
			public override void WriteLine(string message) { }
			public override void WriteLine(object o, string category)
			{
				TmTraceEntry entry = o as TmTraceEntry;
				// A TmTraceEntry contributes its Message and any other object its ToString; the
				// lock serializes writers on different threads.
				lock (m_lines) m_lines.Add((entry == null ? o.ToString() : entry.Message) + "|" + category);
			}
		}
	}
}
