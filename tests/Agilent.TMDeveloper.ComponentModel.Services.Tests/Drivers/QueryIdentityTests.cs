using System;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// Querying the identity of instruments with *IDN? (EquipmentExplorer.QueryIdentity) without updating the
	/// manufacturer information, and of an absent instrument; finding them and querying with updating are the
	/// Equipment Explorer's job (Explorers.EquipmentExplorerTests).
	/// </summary>
	public class QueryIdentityTests
	{
		private static StationHost CreateHost()
		{
			// One session only, so Sessions[0] is "DmmIO".
			return new StationHost(EquipmentFile.Session("DmmIO", typeof(VisaIOSessionConfiguration), StationHost.Dmm, EquipmentFile.IO));
		}

		/// <summary>Runs an operation of the equipment service and waits until it completes.</summary>
		private static void RunOperation(StationHost host, Action operation)
		{
			// The operation completes on another thread and reports through OperationCompleted.
			// The handler is attached before the operation starts, so a quick completion is not
			// missed. If the wait times out, the Assert throws before the handler is removed.
			using (ManualResetEvent completed = new ManualResetEvent(false))
			{
				EventHandler handler = delegate { completed.Set(); };
				host.Equipment.OperationCompleted += handler;
				operation();
				Assert.True(completed.WaitOne(30000), "The operation did not complete.");
				host.Equipment.OperationCompleted -= handler;
			}
		}

		/// <summary>
		/// Asked without updating (the query of the Equipment Explorer's menus that do not update), the answer is kept
		/// and the manufacturer information left as it was.
		/// </summary>
		[Fact]
		public void QueryIdentityWithoutUpdateKeepsTheAnswerOnly()
		{
			using (StationHost host = CreateHost())
			{
				EquipmentExplorer explorer = (EquipmentExplorer)host.Services.GetService(typeof(EquipmentExplorer));
				AssetInfo dmm = host.Configuration.Assets["Dmm"];
				// false: the answer is not written into the manufacturer information.
				RunOperation(host, () => explorer.QueryIdentity(new AssetInfo[] { dmm }, new VisaAddress[] { VisaAddress.TryParse(StationHost.Dmm) }, false));

				DriverSessionInfo session = dmm.Sessions[0];
				Assert.Equal(QueryStatus.Success, session.QueryStatus);
				Assert.Equal(StationHost.DmmIdentity, session.QueryResponse);
				// Nothing in the equipment file sets the manufacturer information, so these stay
				// empty unless a query updates them.
				Assert.Equal("", dmm.ManufacturerInformation.Manufacturer);
				Assert.Equal("", dmm.ManufacturerInformation.Model);
				Assert.Equal("", dmm.ManufacturerInformation.Serial);
			}
		}

		[Fact]
		public void QueryIdentityOfAnAbsentInstrumentRecordsTheFailure()
		{
			using (StationHost host = CreateHost())
			{
				EquipmentExplorer explorer = (EquipmentExplorer)host.Services.GetService(typeof(EquipmentExplorer));
				AssetInfo dmm = host.Configuration.Assets["Dmm"];
				// This resource is not in the list of simulated instruments, so nothing answers
				// it.
				dmm.DetectedVisaResourceName = VisaAddress.TryParse(StationHost.Absent);
				RunOperation(host, () => explorer.QueryIdentity(new AssetInfo[] { dmm }, new VisaAddress[] { dmm.DetectedVisaResourceName }, true));

				Assert.Equal(QueryStatus.Failed, dmm.QueryStatus);
				Assert.Equal(DetectedStatus.CommunicationError, dmm.DetectedStatus);
				Assert.IsType<Agilent.TMFramework.InstrumentIO.VisaException>(dmm.QueryException);
				// Even with updating asked for, a failed query leaves the model empty.
				Assert.Equal("", dmm.ManufacturerInformation.Model);
			}
		}
	}
}
