/*
 * Exercises the logging explorer's log control through its toolbar, list and property grid,
 * feeding it warnings written with Trace.WriteLine. Every test opens the explorer in a new
 * ExplorerHost, whose Dispose restores the trace switch levels and listeners, so the levels set
 * here do not carry into other tests. Entries keeps only messages starting "Entry ", leaving out
 * whatever the services trace themselves.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Options;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// Logging Explorer: the live log of the trace messages of the results manager; stop, start, clear, details,
	/// copy, save and open, options.
	/// </summary>
	public class LoggingExplorerTests
	{
		static TmLogControl Open(ExplorerHost host)
		{
			LoggingExplorer explorer = host.Show<LoggingExplorer>();
			// The control is a non-public field of the explorer control, read by reflection.
			return ExplorerHost.Get<TmLogControl>(explorer.ExplorerControl, "m_logControl");
		}

		static void Say(string message)
		{
			// Warning on the system switch, which the list shows as category TmSystemSwitch.
			Trace.WriteLine(new TmTraceEntry(typeof(LoggingExplorerTests), TmTraceSwitch.SystemSwitch, TmTraceLevel.Warning, message));
		}

		/// <summary>The entries of the test (level, message, category), in order.</summary>
		static string[] Entries(TmLogControl log)
		{
			// Sub items 1, 2 and 4 are the level, message and category columns.
			return ExplorerHost.Get<ListView>(log, "lvLogList").Items.Cast<ListViewItem>()
				.Where(i => i.SubItems[2].Text.StartsWith("Entry "))
				.Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text + " " + i.SubItems[4].Text).ToArray();
		}

		[Fact]
		public void Shows_the_trace_messages_while_logging_with_their_details()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				TmLogControl log = Open(host);
				Say("Entry 1");
				ExplorerHost.WaitFor(() => Entries(log).Length == 1, "the first entry");

				// Entry 2 is written while logging is stopped and never appears; Entry 3, written
				// after the restart, does.
				ExplorerHost.Click(log, "tbLogControl", "tbStopLog");
				Say("Entry 2");
				ExplorerHost.Click(log, "tbLogControl", "tbStartLog");
				Say("Entry 3");
				ExplorerHost.WaitFor(() => Entries(log).Length == 2, "the third entry");
				Assert.Equal(new[] { "Warning Entry 1 TmSystemSwitch", "Warning Entry 3 TmSystemSwitch" }, Entries(log));

				ListView list = ExplorerHost.Get<ListView>(log, "lvLogList");
				// Selecting the item puts that entry into the property grid, and Copy then puts
				// its text on the clipboard.
				list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "Entry 3").Selected = true;
				object[] details = ExplorerHost.Get<PropertyGrid>(log, "propertyGrid").SelectedObjects;
				Assert.Equal("Entry 3", System.ComponentModel.TypeDescriptor.GetProperties(details.Single())["Message"].GetValue(details[0]));
				ExplorerHost.Click(log, "tbLogControl", "tbCopy");
				Assert.Contains("Entry 3", Clipboard.GetText());

				ExplorerHost.Click(log, "tbLogControl", "tbClearLog");
				// Clear empties the whole list, not just the test's entries.
				Assert.Empty(list.Items);
			}
		}

		[Fact]
		public void A_saved_log_opens_again_once_logging_stops()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				TmLogControl log = Open(host);
				Say("Entry 1");
				Say("Entry 2");
				ExplorerHost.WaitFor(() => Entries(log).Length == 2, "the entries");
				// Logging is stopped before the save and the reopen.
				ExplorerHost.Click(log, "tbLogControl", "tbStopLog");
				log.Save(host.Folder["log.xml"]);
				ExplorerHost.Click(log, "tbLogControl", "tbClearLog");

				// After Clear, Open restores the saved entries in their original order.
				log.Open(host.Folder["log.xml"]);

				Assert.Equal(new[] { "Warning Entry 1 TmSystemSwitch", "Warning Entry 2 TmSystemSwitch" }, Entries(log));
			}
		}

		[Fact]
		public void Options_set_the_level_of_every_trace_switch()
		{
			using (ExplorerHost host = new ExplorerHost())
			{
				TmLogControl log = Open(host);
				// The switch starts at All, which the options dialog offers as the selected level.
				Assert.Equal(TmTraceLevel.All, TmTraceSwitch.StationSwitch.Level);
				string offered = null;
				using (Dialogs.WhenShown<LoggingOptions>(f => true, "OK", f =>
				{
					ComboBox levels = Dialogs.Controls<ComboBox>(f).Single();
					offered = (string)levels.SelectedItem;
					levels.SelectedItem = "Error";
				}))
				{
					ExplorerHost.Click(log, "tbLogControl", "tbOptions");
				}

				Assert.Equal("All", offered);
				// Choosing Error and pressing OK sets the station switch and the data switch
				// alike.
				Assert.Equal(new[] { TmTraceLevel.Error, TmTraceLevel.Error }, new[] { TmTraceSwitch.StationSwitch.Level, TmTraceSwitch.DataSwitch.Level });
			}
		}
	}
}
