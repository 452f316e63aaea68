using System;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// Job: find instruments by VISA search expression (EquipmentManager.FindInstruments, as the Equipment Explorer
	/// asks for it) and query their identity with *IDN? (QueryIdentity, with and without updating the manufacturer
	/// information).
	/// </summary>
	public class FindAndIdentifyInstrumentsTests
	{
		private static StationHost CreateHost()
		{
			return new StationHost(StationHost.Session("DmmIO", typeof(VisaIOSessionConfiguration), StationHost.Dmm, StationHost.IO));
		}

		/// <summary>Runs an operation of the equipment service and waits until it completes.</summary>
		private static void RunOperation(StationHost host, Action operation)
		{
			using (ManualResetEvent completed = new ManualResetEvent(false))
			{
				EventHandler handler = delegate { completed.Set(); };
				host.Equipment.OperationCompleted += handler;
				operation();
				Assert.True(completed.WaitOne(30000), "The operation did not complete.");
				host.Equipment.OperationCompleted -= handler;
			}
		}

		[Fact]
		public void FindInstrumentsDetectsConfiguredEquipmentAndCreatesEquipmentForTheOthers()
		{
			using (StationHost host = CreateHost())
			{
				EquipmentExplorer explorer = (EquipmentExplorer)host.Services.GetService(typeof(EquipmentExplorer));
				AssetInfo dmm = host.Asset("Dmm"); // the explorer shows the equipment before one can find more
				RunOperation(host, () => explorer.FindInstruments(host.Configuration, "?*INSTR"));

				Assert.Equal(2, host.Configuration.Assets.Count);
				Assert.Equal(DetectedStatus.Detected, dmm.DetectedStatus);
				Assert.Equal(VisaAddress.TryParse(StationHost.Dmm), dmm.DetectedVisaResourceName);
				AssetInfo scope = host.Configuration.Assets[1];
				Assert.Equal(DetectedStatus.Detected, scope.DetectedStatus);
				Assert.Equal(VisaAddress.TryParse(StationHost.Scope), scope.DetectedVisaResourceName);
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void QueryIdentityFillsTheManufacturerInformationWhenAskedToUpdate(bool update)
		{
			using (StationHost host = CreateHost())
			{
				EquipmentExplorer explorer = (EquipmentExplorer)host.Services.GetService(typeof(EquipmentExplorer));
				AssetInfo dmm = host.Asset("Dmm");
				RunOperation(host, () => explorer.QueryIdentity(new AssetInfo[] { dmm }, new VisaAddress[] { VisaAddress.TryParse(StationHost.Dmm) }, update));

				DriverSessionInfo session = dmm.Sessions[0];
				Assert.Equal(QueryStatus.Success, session.QueryStatus);
				Assert.Equal(StationHost.DmmIdentity, session.QueryResponse);
				Assert.Equal(update ? "Agilent Technologies" : "", dmm.ManufacturerInformation.Manufacturer);
				Assert.Equal(update ? "34401A" : "", dmm.ManufacturerInformation.Model);
				Assert.Equal(update ? "MY41012345" : "", dmm.ManufacturerInformation.Serial);
			}
		}

		[Fact]
		public void QueryIdentityOfAnAbsentInstrumentRecordsTheFailure()
		{
			using (StationHost host = CreateHost())
			{
				EquipmentExplorer explorer = (EquipmentExplorer)host.Services.GetService(typeof(EquipmentExplorer));
				AssetInfo dmm = host.Asset("Dmm");
				dmm.DetectedVisaResourceName = VisaAddress.TryParse(StationHost.Absent);
				RunOperation(host, () => explorer.QueryIdentity(new AssetInfo[] { dmm }, new VisaAddress[] { dmm.DetectedVisaResourceName }, true));

				Assert.Equal(QueryStatus.Failed, dmm.QueryStatus);
				Assert.Equal(DetectedStatus.CommunicationError, dmm.DetectedStatus);
				Assert.IsType<Agilent.TMFramework.InstrumentIO.VisaException>(dmm.QueryException);
				Assert.Equal("", dmm.ManufacturerInformation.Model);
			}
		}
	}
}
