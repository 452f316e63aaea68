using System.Diagnostics;
using System.Linq;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: what is traced reaches the results adapters through the results manager's trace listener.
	/// </summary>
	public class RouteTraceMessages
	{
		[Fact]
		public void TracedEntriesAndTextReachTheAdaptersUntilTheServicesAreDisposed()
		{
			RecordingAdapter adapter;
			using (RuntimeHost host = new RuntimeHost())
			{
				adapter = host.Record();
				Trace.WriteLine(new TmTraceEntry(host.Test, TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, "Lost {0}", "power"), "Measure");
				Trace.Write("runtime text");
				// Progress messages go to progress bar adapters only.
				Trace.WriteLine(new TmTraceEntry(host.Test, RunInfoProvider.ProgressBarInfoClass.ProgressBarSwitch,
					TmTraceLevel.Status, "runtime progress"), "ProgressStatus");
			}
			// Written after the services are disposed, so it must not reach the adapter.
			Trace.WriteLine("runtime after");

			// Other traces may reach the listener too, so only this test's entries are compared;
			// plain Trace.Write arrives at Status level, without categories or a new line.
			Assert.Equal(new[] {
				"TmSystemSwitch|Measure|Error|Lost power|/Sequence/Test1|True",
				"||Status|runtime text||False" },
				adapter.Traces.Where(trace => trace.Contains("/Sequence/Test1") || trace.Contains("runtime")));
		}
	}
}
