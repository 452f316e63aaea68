/*
 * Sets statuses for three keys through the test status manager, clears /Sequence together with its
 * children, and checks the change events raised and the keys left.
 */
using System.Collections.Generic;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: the test status service keeps the status of each test by key and tells when one changes.
	/// </summary>
	public class TestStatusStore
	{
		[Fact]
		public void SettingAndClearingStatusesRaisesTheirChanges()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				TestStatusManager status = host.Get<TestStatusManager>();
				List<string> changes = new List<string>();
				status.TestStatusChanged += (sender, key, outcome) => changes.Add(key + " " + outcome);

				status.SetStatus(host.Test, "/Sequence", Outcome.Pass);
				status.SetStatus(host.Test, "/Sequence/Test1", Outcome.Fail);
				status.SetStatus(host.Test, "/Sequence2", Outcome.Pass);
				Assert.Equal(Outcome.Fail, status.GetStatus(host.Test, "/Sequence/Test1"));
				// Clearing with true also clears /Sequence/Test1, a key below /Sequence, but not
				// /Sequence2, and raises NotRun for each key it clears.
				status.ClearStatus(host.Test, "/Sequence", true);

				Assert.Equal(new[] { "/Sequence Pass", "/Sequence/Test1 Fail", "/Sequence2 Pass", "/Sequence NotRun", "/Sequence/Test1 NotRun" }, changes);
				Assert.False(status.IsStatusDefined(host.Test, "/Sequence/Test1"));
				// A key that is no longer defined reads as NotRun.
				Assert.Equal(Outcome.NotRun, status.GetStatus(host.Test, "/Sequence/Test1"));
				Assert.Equal(new[] { "/Sequence2" }, status.StatusKeys);
			}
		}
	}
}
