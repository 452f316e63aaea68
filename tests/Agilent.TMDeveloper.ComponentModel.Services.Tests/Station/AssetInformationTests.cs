/*
 * Tests IAssetInformationService on the sample equipment. The queries are made with equipment
 * names such as "Dmm" and with session names such as "DmmIO", which resolve to the same asset. The
 * setters store the given objects on the matching AssetInfo. An unknown name gives false from
 * Contains and from a setter, and null from a getter.
 */
using System;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: read and write the information about a piece of equipment, by its name or the name of one of its sessions
	/// (IAssetInformationService).
	/// </summary>
	public class AssetInformationTests
	{
		[Fact]
		public void InformationIsReadAndWrittenByEquipmentOrSessionName()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				IAssetInformationService information = host.Service<IAssetInformationService>();
				Assert.True(information.Contains("Dmm"));
				Assert.True(information.Contains("DmmIO"));
				Assert.False(information.Contains("Nowhere"));
				// "DmmIO" is a session of Dmm, so its serial is read from Dmm's information.
				Assert.Equal("MY41012345", information.GetManufacturerInformation("DmmIO").Serial);
				Assert.Equal(new DateTime(2027, 6, 30), information.GetCalibrationStatus("Dmm").ExpirationDate);
				Assert.Equal("TAG-0042", information.GetTrackingInformation("Dmm").TrackingIdentity);
				Assert.NotNull(information.GetEnvironmentalConditions("Dmm"));
				// An unknown name gives null rather than an exception.
				Assert.Null(information.GetCalibrationStatus("Nowhere"));

				CalibrationStatus status = new CalibrationStatus { ExpirationDate = new DateTime(2028, 3, 1), CalibrationTraceIdentitify = "CERT-77" };
				EquipmentTrackingInformation tracking = new EquipmentTrackingInformation { TrackingIdentity = "TAG-77" };
				ManufacturerInformation maker = new ManufacturerInformation("Agilent Technologies", "DSO-X 2024A", "MY54321", "", "", "", "", "", "");
				EnvironmentalConditions environment = new EnvironmentalConditions();
				// "ScopeDirect" is a session of Scope, so the status lands on Scope's AssetInfo,
				// as asserted below.
				Assert.True(information.SetCalibrationStatus("ScopeDirect", status));
				Assert.True(information.SetTrackingInformation("Scope", tracking));
				Assert.True(information.SetManufacturerInformation("Scope", maker));
				Assert.True(information.SetEnvironmentalConditions("Scope", environment));
				Assert.False(information.SetCalibrationStatus("Nowhere", status));

				AssetInfo scope = host.Configuration.Assets["Scope"];
				// Assert.Same requires the very objects passed in to be stored.
				Assert.Same(status, scope.CalibrationStatus);
				Assert.Same(tracking, scope.TrackingInformation);
				// A read through the session name returns what was written through the equipment
				// name.
				Assert.Same(maker, information.GetManufacturerInformation("ScopeDirect"));
				Assert.Same(environment, scope.EnvironmentalConditions);
				// The writes leave the configuration marked as changed.
				Assert.True(host.Configuration.IsDirty);
			}
		}
	}
}
