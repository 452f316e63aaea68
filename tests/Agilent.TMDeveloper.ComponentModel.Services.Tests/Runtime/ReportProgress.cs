/*
 * Drives the progress bar information of a run that is hosted with a results manager configuration
 * adding a ProgressBarAdapter named Progress, and records what the adapter raises. The run defines
 * a Run category with two children, then starts, steps, completes and clears Test1. The test
 * checks the status and category events in order, the values reported and the single range they
 * share. The progress switch is static, so its level is saved first and restored in finally
 * whatever the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: the run reports its progress through the run information; a progress bar adapter, added to the results
	/// manager by the configuration, turns it into progress, status and category events.
	/// </summary>
	public class ReportProgress
	{
		private static readonly string Configuration =
			"<ResultsManager><Adapters kind=\"AdapterCollection\"><Progress action=\"add\" type=\""
			+ typeof(ProgressBarAdapter).AssemblyQualifiedName + "\"/></Adapters></ResultsManager>";

		[Fact]
		public void ProgressOfTheRunReachesTheProgressBarAdapterWhenItsSwitchIsOn()
		{
			TmTraceSwitch progressSwitch = RunInfoProvider.ProgressBarInfoClass.ProgressBarSwitch;
			TmTraceLevel level = progressSwitch.Level;
			using (RuntimeHost host = new RuntimeHost(Configuration))
			{
				ProgressBarAdapter adapter = (ProgressBarAdapter)host.Get<ResultsManager>().Adapters["Progress"];
				List<string> events = new List<string>();
				List<int> values = new List<int>();
				adapter.ProgressBarChanged += (sender, e) => values.Add(e.CurrentValue);
				HashSet<string> ranges = new HashSet<string>();
				adapter.ProgressBarChanged += (sender, e) => ranges.Add(e.Minimum + ".." + e.Maximum + " " + e.CategoryName);
				adapter.StatusChanged += (sender, e) => events.Add("Status " + e.Status);
				adapter.ProgressCategoryStarted += (sender, e) => events.Add("Started " + e.CategoryName + " of " + e.ParentCategoryName);
				adapter.ProgressCategoryCompleted += (sender, e) => events.Add("Completed " + e.CategoryName);
				IProgressBarInfo progress = host.Get<RunInfoManager>().ProgressBarInfo;
				try
				{
					// With the switch Off, this status must raise nothing, which is why the
					// expected events begin at Started rather than with "not shown".
					progressSwitch.Level = TmTraceLevel.Off;
					progress.SetStatus("not shown");
					progressSwitch.Level = TmTraceLevel.Status;

					progress.BeginCategory("Run");
					progress.AddCategory("Test1", 50);
					progress.AddCategory("Test2", 50);
					progress.EndCategory();
					progress.Start("Test1");
					progress.SetIncrements("Test1", 2, "measuring");
					progress.Step("Test1", "step 1");
					// A step with empty text raises no status event, so "step 1" is the only step
					// status expected.
					progress.Step("Test1", string.Empty);
					progress.Complete("Test1");
					progress.SetStatus("done");
					progress.Clear("Test1", ProgressClear.Single);

					Assert.Equal(new[] { "Started Test1 of Run", "Status measuring", "Status step 1", "Completed Test1", "Status done" }, events);
					// Values 2, 24, 45 and 50 are expected first, in that order, and Clear leaves
					// the last one at 0; every change reports the Run range 0..100, so the set
					// holds exactly one entry.
					Assert.Equal(new[] { 2, 24, 45, 50 }, values.Take(4));
					Assert.Equal(0, values.Last());
					Assert.Equal("0..100 Run", Assert.Single(ranges));

					// Clearing the adapter forgets its categories; a new run defines them again.
					adapter.Clear();
					progress.BeginCategory("Run");
					progress.AddCategory("Test1", 100);
					progress.EndCategory();
					progress.Start("Test1");
					Assert.Equal("Started Test1 of Run", events.Last());
				}
				finally
				{
					progressSwitch.Level = level;
				}
			}
		}
	}
}
