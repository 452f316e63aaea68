/*
 * Checks that instrument I/O from IOManager.GetIO is recorded while VirtualizingManager.Recording
 * is on, and is played back from RecordingList once Virtualizing and UseRecordingData are set. It
 * covers a plain VISA I/O session and a Jedi driver session on the same simulated address. Record
 * drives the instrument and then switches the manager to playback, so each test afterwards asks
 * for a new I/O object and checks what CommandList shows. A query with no recorded answer left
 * blocks until SetResult supplies one, so the second test runs that query on another task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// Job: get instrument I/O for a component (IOManager.GetIO), record it, and play it back or answer it by hand when
	/// virtualizing (VirtualizingManager: RecordingList, CommandList, SetResult).
	/// </summary>
	public class RecordAndPlaybackIOTests
	{
		/// <summary>
		/// Shared empty argument array for every Write and Query call here, since none of the
		/// commands take arguments.
		/// </summary>
		private static readonly object[] NoArgs = new object[0];

		private static StationHost CreateHost()
		{
			// Both sessions use the Dmm address and the same IO property elements; only DmmJedi
			// names a driver type, TestJediDriver, so the theory compares a plain VISA session
			// with a driver-backed one.
			return new StationHost(
				EquipmentFile.Session("DmmIO", typeof(VisaIOSessionConfiguration), StationHost.Dmm, EquipmentFile.IO),
				EquipmentFile.Session("DmmJedi", typeof(JediDriverSessionConfiguration), StationHost.Dmm,
					EquipmentFile.IO + EquipmentFile.DriverType(typeof(TestJediDriver))));
		}

		private static VirtualizingManager Virtualizer(StationHost host)
		{
			VirtualizingManager virtualizer = (VirtualizingManager)host.Services.GetService(typeof(VirtualizingManager));
			// A plain SynchronizationContext posts work to the thread pool, so nothing the manager
			// dispatches through it needs a message loop in the test.
			virtualizer.SynchronizationContext = new SynchronizationContext(); // the host's
			return virtualizer;
		}

		/// <summary>Records a *CLS and an *IDN? with the instrument.</summary>
		private static void Record(StationHost host, VirtualizingManager virtualizer, string session)
		{
			IOManager io = (IOManager)host.Services.GetService(typeof(IOManager));
			// Recording is switched on before GetIO and playback only after the two commands, so
			// the recording holds *CLS then *IDN? and nothing more.
			virtualizer.Recording = true;
			JediIO instrument = io.GetIO(null, session);
			instrument.Write("*CLS", NoArgs, 1000);
			Assert.Equal(StationHost.DmmIdentity, instrument.Query<string>("*IDN?", NoArgs, 1000));
			virtualizer.Virtualizing = true;
			virtualizer.UseRecordingData = true;
		}

		[Theory]
		[InlineData("DmmIO")]
		[InlineData("DmmJedi")]
		public void RecordedIOIsPlayedBackWithoutTheInstrument(string session)
		{
			using (StationHost host = CreateHost())
			{
				VirtualizingManager virtualizer = Virtualizer(host);
				Record(host, virtualizer, session);
				// RecordingList keeps the commands in the order they were sent, with the *IDN?
				// entry holding the instrument's answer as its ReturnValue.
				Assert.Equal(new string[] { "*CLS", "*IDN?" }, Array.ConvertAll(virtualizer.RecordingList.ToArray(), c => c.CommandName));
				Assert.Equal(StationHost.DmmIdentity, virtualizer.RecordingList[1].ReturnValue);

				// Clearing the variable takes the simulated instruments away, so the answers that
				// follow can come only from the recording; SimulatedInstruments restores the
				// earlier value when the host is disposed.
				Environment.SetEnvironmentVariable("TM_SIMULATED_INSTRUMENTS", null);
				JediIO played = ((IOManager)host.Services.GetService(typeof(IOManager))).GetIO(null, session);
				played.Write("*CLS", NoArgs, 1000);
				Assert.Equal(StationHost.DmmIdentity, played.Query<string>("*IDN?", NoArgs, 1000));

				// CommandList shows the two played commands; the *IDN? entry names its session and
				// does not need a return value, because the recording supplied it.
				Assert.Equal(2, virtualizer.CommandList.Count);
				Assert.Equal(session, virtualizer.CommandList[1].AcquisitionName);
				Assert.False(virtualizer.CommandList[1].NeedsReturnValue);
			}
		}

		[Fact]
		public void QueryBeyondTheRecordingWaitsForAnAnswerByHand()
		{
			using (StationHost host = CreateHost())
			{
				VirtualizingManager virtualizer = Virtualizer(host);
				Record(host, virtualizer, "DmmIO");
				JediIO played = ((IOManager)host.Services.GetService(typeof(IOManager))).GetIO(null, "DmmIO");

				// the *CLS is left out: the *IDN? is found further on in the recording, and used up
				Assert.Equal(StationHost.DmmIdentity, played.Query<string>("*IDN?", NoArgs, 1000));
				// No recorded *IDN? is left after the first query used it up, so this one blocks
				// and has to run on its own task.
				Task<string> query = Task.Run(() => played.Query<string>("*IDN?", NoArgs, 1000));
				// A count of 2 means the played *IDN? plus the pending one, since *CLS was never
				// sent on this I/O object; the wait gives up after 10 s.
				Assert.True(SpinWait.SpinUntil(() => virtualizer.CommandList.Count == 2 && virtualizer.CommandList[1] != null
					&& virtualizer.CommandList[1].NeedsReturnValue, 10000), "The query was not left to be answered by hand.");
				// SetResult answers the pending query and releases the task, which must return
				// exactly this text.
				virtualizer.SetResult("answered by hand");
				Assert.True(query.Wait(10000));
				Assert.Equal("answered by hand", query.Result);
			}
		}
	}
}
