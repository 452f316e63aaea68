/*
 * Drives the test status service's pause-on-fail and on-error prompts in a RuntimeHost, answering
 * each dialog through a WhenShown handler that reads its text and clicks a named button.
 * CheckOnFail returns true for retry and false for continue, and an abort surfaces as
 * AbortedException, which Check turns into null so all three choices fit one bool? parameter. The
 * description shown is built from the results of the open test. The tests therefore also check
 * which fields are still in the tree after publishing, since a failed field and the rows of
 * published tables must still be described.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: on a failure or an error the test status service asks the user (or its policies) whether to retry,
	/// continue or abort, describing the failure from the results.
	/// </summary>
	public class PauseOnFail
	{
		/// <summary>
		/// Line break between description entries, taken from the environment so the expected texts
		/// match the text the dialog builds on this platform.
		/// </summary>
		private static readonly string NL = Environment.NewLine;

		/// <summary>Checks the outcome the way the test executive does: null when the run is aborted.</summary>
		private static bool? Check(Func<bool> check)
		{
			try
			{
				return check();
			}
			catch (AbortedException)
			{
				// An abort is an exception, not a return value; null stands for it in the theories
				// below.
				return null;
			}
		}

		[Theory]
		[InlineData("retryButton", true)]
		[InlineData("continueButton", false)]
		[InlineData("abortButton", null)]
		public void CheckOnFailShowsTheFailureOfTheOpenTestAndReturnsTheChoice(string button, bool? retry)
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				string description = null;
				// The handler copies the failure text and clicks the button under test, so
				// CheckOnFail returns without a user.
				host.WhenShown<PauseOnFailDialog>(dialog =>
				{
					description = Dialogs.Find<TextBox>(dialog, "failLabel").Text;
					Dialogs.Find<Button>(dialog, button).PerformClick();
				});
				// With only host.Test, CheckOnFail describes the values added under the open test
				// in the order they were added, each as name = value with its units.
				results.Open(host.Test, "Test1", "Test", null);
				results.AddValue(host.Test, "Power", 3.5, "dBm");
				results.AddValue(host.Test, "Outcome", Outcome.Fail, new Attribute[0]);

				Assert.Equal(retry, Check(() => host.Get<ITestStatusService>().CheckOnFail(host.Test)));
				Assert.Equal("Test Failure :" + NL + "\tPower = 3.5 dBm" + NL + "\tOutcome = Fail", description);
			}
		}

		[Fact]
		public void AFailedFieldIsKeptForItsDescriptionOnceItIsPublishedAndAPassedOneIsNot()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ITestStatusService status = host.Get<ITestStatusService>();
				ResultsManager manager = host.Get<ResultsManager>();
				string description = null;
				bool retryEnabled = true;
				host.WhenShown<PauseOnFailDialog>(dialog =>
				{
					description = Dialogs.Find<TextBox>(dialog, "failLabel").Text;
					retryEnabled = Dialogs.Find<Button>(dialog, "retryButton").Enabled;
					Dialogs.Find<Button>(dialog, "continueButton").PerformClick();
				});
				results.Open("/", "Test1", "Test", null);
				results.AddValue("/Test1", "Outcome", Outcome.Fail, new Attribute[0]);
				results.Publish("/Test1");
				// The explicit path names the published field to describe; with the third argument
				// false here, the dialog's retry button is found disabled.
				Assert.False(status.CheckOnFail(host.Test, "/Test1", false));
				Assert.Equal("Test Failure :" + NL + "\tOutcome = Fail", description);
				Assert.False(retryEnabled);

				results.Open("/", "Test2", "Test", null);
				results.AddValue("/Test2", "Outcome", Outcome.Pass, new Attribute[0]);
				results.Publish("/Test2");
				results.Open("/", "Test3", "Test", null);
				results.AddValue("/Test3", "Outcome", null, new Attribute[0]);
				results.Publish("/Test3");

				// After Publish the passed Outcome is removed, so GetValue gives null, while the
				// null Outcome stays and reads as an empty string.
				Assert.Null(manager.GetValue("/Test2/Outcome"));
				Assert.Equal(string.Empty, manager.GetValue("/Test3/Outcome"));
			}
		}

		/// <summary>Continues at each prompt; gives the description the last one showed.</summary>
		private static Func<string> ContinueAtEachPrompt(RuntimeHost host)
		{
			// The description is overwritten at each prompt, so the returned function reads the
			// text of the latest one.
			string description = null;
			host.WhenShown<PauseOnFailDialog>(dialog =>
			{
				description = Dialogs.Find<TextBox>(dialog, "failLabel").Text;
				Dialogs.Find<Button>(dialog, "continueButton").PerformClick();
			});
			return () => description;
		}

		/// <summary>The leaf values under a field, by their paths; a walk that does not end fails.</summary>
		private static IEnumerable<string> Leaves(ResultField field, string path, int depth = 0)
		{
			// Depth 8 bounds the recursion, so child lists that loop back fail with the path
			// reached instead of overflowing the stack.
			Assert.True(depth < 8, "The walk does not end at " + path);
			if (!field.HasChildren)
			{
				return new[] { path + "=" + field.FormattedValue };
			}
			// ToList runs the walk at once, so the depth assertion fires inside this call and not
			// during a later enumeration.
			return field.ChildFields.SelectMany(child => Leaves(child, path + "/" + child.Name, depth + 1)).ToList();
		}

		[Fact]
		public void AFailingTestsTableWithARowWithoutInnerRowsAndAnInnerTableOfOneRowIsPublishedWalkedAndDescribed()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ITestStatusService status = host.Get<ITestStatusService>();
				ResultsManager manager = host.Get<ResultsManager>();
				host.Record(storeItems: true);
				Func<string> description = ContinueAtEachPrompt(host);

				// Rows 0 and 1 of the sweep hold two and one inner points, row 2 none; each level is published.
				results.Open(host.Test, "SweepTest", "Test", null);
				// host.Test is read again at each call and follows the innermost open field: Open
				// goes down into the new field and Publish returns to its parent, so each opened
				// level is published once.
				results.Open(host.Test, "Sweep", "Sweep", null);
				for (int row = 0; row < 3; row++)
				{
					results.Open(host.Test, row.ToString(), "Row", null);
					results.AddValue(host.Test, "Freq", row + 1.0, "GHz");
					if (row < 2)
					{
						results.Open(host.Test, "Pts", "Pts", null);
						// Row 0 gets two points and row 1 gets one; Level is -row - point - 0.5,
						// so row 1 point 0 gives -1.5 dBm.
						for (int point = 0; point < 2 - row; point++)
						{
							results.Open(host.Test, point.ToString(), "Row", null);
							results.AddValue(host.Test, "Level", -row - point - 0.5, "dBm");
							results.Publish(host.Test);
						}
						results.Publish(host.Test);
					}
					results.Publish(host.Test);
				}
				results.Publish(host.Test);
				results.AddValue(host.Test, "Outcome", Outcome.Fail, new Attribute[0]);

				Assert.Equal("-1.5 dBm", manager.GetValue("/SweepTest/Sweep[1]/Pts[0]/Level"));
				// Row 2 never opened Pts, yet GetValue and the walk both show it as an empty
				// value, not a missing field.
				Assert.Equal(string.Empty, manager.GetValue("/SweepTest/Sweep[2]/Pts"));
				Assert.True(manager.SetCurrentField("/SweepTest", false));
				// The walk lists rows in index order with inner rows nested under them, and ends
				// with the Outcome added after the sweep.
				Assert.Equal(new[] { "/Sweep/0/Freq=1 GHz", "/Sweep/0/Pts/0/Level=-0.5 dBm", "/Sweep/0/Pts/1/Level=-1.5 dBm",
					"/Sweep/1/Freq=2 GHz", "/Sweep/1/Pts/0/Level=-1.5 dBm", "/Sweep/2/Freq=3 GHz", "/Sweep/2/Pts=", "/Outcome=Fail" },
					Leaves(manager.CurrentField, ""));
				Assert.False(status.CheckOnFail(host.Test));
				// A table is described as one Results entry holding its value as text, with cells
				// separated by commas, so row 2's "3 GHz," follows a line break.
				Assert.StartsWith("Test Failure :" + NL + "\tSweep\tResults = " + NL + "The value of Table SweepTest/Sweep", description());
				Assert.Contains(NL + "3 GHz,", description());
			}
		}

		[Fact]
		public void ATableWhosePassedRowsWereNotKeptIsPublishedAndTheFailureDescribed()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ITestStatusService status = host.Get<ITestStatusService>();
				Func<string> description = ContinueAtEachPrompt(host);

				// The failure adapter keeps no passed row: the inner table, then the sweep, are empty when published.
				results.Open(host.Test, "SweepTest", "Test", null);
				results.Open(host.Test, "Sweep", "Sweep", null);
				results.Open(host.Test, "0", "Row", null);
				results.AddValue(host.Test, "Freq", 1.0, "GHz");
				results.Open(host.Test, "Pts", "Pts", null);
				results.Open(host.Test, "0", "Row", null);
				results.AddValue(host.Test, "Level", -0.5, "dBm");
				// The four publishes close the inner row, the inner table, the sweep row and the
				// sweep, leaving SweepTest open for its Outcome.
				for (int level = 0; level < 4; level++)
				{
					results.Publish(host.Test);
				}
				results.AddValue(host.Test, "Outcome", Outcome.Fail, new Attribute[0]);

				Assert.False(status.CheckOnFail(host.Test));
				// With no row kept, the description holds only the Outcome and no Sweep entry.
				Assert.Equal("Test Failure :" + NL + "\tOutcome = Fail", description());
			}
		}

		[Fact]
		public void ThePromptIsSkippedForAComponentTheUserExemptedAndWhenDeactivated()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				ITestStatusService status = host.Get<ITestStatusService>();
				TestStatusManager manager = host.Get<TestStatusManager>();
				// The handler ticks checkBox1 on the one prompt shown, exempting this component;
				// the later calls skip the prompt and return true.
				manager.RetryOnFailure = true;
				int shown = 0;
				host.WhenShown<PauseOnFailDialog>(dialog =>
				{
					shown++;
					Dialogs.Find<CheckBox>(dialog, "checkBox1").Checked = true;
					Dialogs.Find<Button>(dialog, "continueButton").PerformClick();
				});

				Assert.False(status.CheckOnFail(host.Test, "Power too low", true));
				Assert.True(status.CheckOnFail(host.Test, "Power too low", true));
				manager.ClearAllIgnoreResponses();
				manager.PauseOnFailActivation = PauseOnFailActivation.None;
				Assert.True(status.CheckOnFail(host.Test, "Power too low", true));
				// Only the first call showed the dialog: the second was skipped by the exemption,
				// and the third by activation None after the exemptions were cleared.
				Assert.Equal(1, shown);
			}
		}

		[Theory]
		[InlineData(PauseOnFailActions.Retry, true)]
		[InlineData(PauseOnFailActions.Continue, false)]
		[InlineData(PauseOnFailActions.Abort, null)]
		public void WithoutThePromptTheDefaultActionPolicyDecides(PauseOnFailActions action, bool? retry)
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				ConfigurationDataManager policies = host.Get<ConfigurationDataManager>();
				// With PauseOnFail.Action off, no prompt is wanted, and PauseOnFail.DefaultAction
				// gives the result: Retry true, Continue false, Abort null.
				policies.SetData(null, "PauseOnFail.Action", false);
				policies.SetData(null, "PauseOnFail.DefaultAction", action);
				// Any form that opens anyway is closed at once, so it cannot block the test.
				host.WhenShown<Form>(dialog => dialog.Close());

				Assert.Equal(retry, Check(() => host.Get<ITestStatusService>().CheckOnFail(host.Test, "Power too low", true)));
			}
		}

		[Theory]
		[InlineData("retryButton", true)]
		[InlineData("ignoreButton", false)]
		[InlineData("abortButton", null)]
		public void CheckOnErrorShowsTheErrorAndReturnsTheChoice(string button, bool? retry)
		{
			// The user configuration turns on the detailed error dialog, so the exception's type
			// and message show in detailsTextBox.
			using (RuntimeHost host = new RuntimeHost("<UIManager><DetailedErrorDialog>true</DetailedErrorDialog></UIManager>"))
			{
				string message = null;
				host.WhenShown<ExceptionDialog>(dialog =>
				{
					message = Dialogs.Find<Label>(dialog, "messageLabel").Text + "|" + Dialogs.Find<TextBox>(dialog, "detailsTextBox").Text;
					Dialogs.Find<Button>(dialog, button).PerformClick();
				});

				// CheckOnError returns choices the same way as CheckOnFail, with ignoreButton in
				// place of continueButton.
				Assert.Equal(retry, Check(() => host.Get<ITestStatusService>().CheckOnError(host.Test, new TimeoutException("No answer"), true)));
				Assert.StartsWith("No answer|System.TimeoutException: No answer", message);
			}
		}
	}
}
