using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: the UI service shows messages, dialogs and errors for the run, and takes their default answer when they
	/// time out.
	/// </summary>
	public class UIService
	{
		[Fact]
		public void AMessageThatTimesOutAnswersWithItsDefaultButton()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				UIManager ui = host.Get<UIManager>();
				List<string> events = new List<string>();
				ui.DialogActivating += (sender, e) => events.Add("Activating " + e.ActiveDialogCount + " " + e.Timeout);
				ui.DialogDeactivating += (sender, e) => events.Add("Deactivating " + e.ActiveDialogCount + " " + e.DialogResult);

				// With OKCancel and Button2 the default answer is Cancel, so the 200 ms timeout
				// gives Cancel.
				Assert.Equal(DialogResult.Cancel, ui.ShowMessage(host.Test, "Connect the cable.", "Test1", MessageBoxButtons.OKCancel,
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, 0, 200));
				// Activating reports the one dialog now open and its timeout; deactivating reports
				// none left open and the result.
				Assert.Equal(new[] { "Activating 1 200", "Deactivating 0 Cancel" }, events);
			}
		}

		[Fact]
		public void AnErrorWithoutDetailsIsAMessageWhoseTimeoutIgnoresIt()
		{
			// The TimeOut of the UIManager configuration applies to errors too; an error without
			// details times out as Ignore.
			using (RuntimeHost host = new RuntimeHost("<UIManager><TimeOut>200</TimeOut></UIManager>"))
			{
				Assert.Equal(DialogResult.Ignore, host.Get<IUIService>().ShowError(host.Test, new TimeoutException("No answer")));
			}
		}

		/// <summary>Answers a dialog as its user does, a while after it is shown.</summary>
		private static void Answer(Form form, DialogResult result, int milliseconds)
		{
			// A Windows Forms timer ticks on the UI thread, so it fires while the modal dialog
			// runs its message loop.
			Timer timer = new Timer();
			timer.Interval = milliseconds;
			// Disposing the timer in its own tick makes it fire only once.
			timer.Tick += delegate { timer.Dispose(); form.DialogResult = result; };
			timer.Start();
		}

		[Fact]
		public void ADialogClosesAtItsTimeoutButNotWhenShownAgainAfterItsUserClosedIt()
		{
			using (RuntimeHost host = new RuntimeHost())
			using (Form form = new Form())
			{
				UIManager ui = host.Get<UIManager>();
				// Nobody answers within 200 ms, so the timeout closes the dialog with Cancel.
				Assert.Equal(DialogResult.Cancel, ui.ShowDialog(host.Test, form, 200));
				// The user answers after 50 ms, before the 500 ms timeout, so the user's OK wins.
				Answer(form, DialogResult.OK, 50);
				Assert.Equal(DialogResult.OK, ui.ShowDialog(host.Test, form, 500));

				// Shown again without a timeout, the dialog stays until its user answers, well after the last timeout.
				Answer(form, DialogResult.Yes, 1500);
				Assert.Equal(DialogResult.Yes, ui.ShowDialog(host.Test, form));
			}
		}
	}
}
