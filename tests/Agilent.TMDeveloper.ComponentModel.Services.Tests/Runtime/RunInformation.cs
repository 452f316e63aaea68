/*
 * Hosts a run with an equipment configuration file that describes one asset, Dmm1. It opens result
 * field Test1 and tracks against the test component the equipment, the same component twice and
 * some calibration data, plus two timings. PublishTracking is called while Test1 is still open, so
 * the recording adapter is expected to receive the tracked information at
 * /Test1/TrackedInformation. The test then reads each tracked collection back from that single
 * field and checks the values taken from the asset, the component and the calibration data.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: the run information follows the fields a component opens and publishes, tracks what the run uses and how
	/// long it takes, and publishes it as tracked result fields.
	/// </summary>
	public class RunInformation
	{
		private const string Equipment =
			"<ConfigurationInfo><Assets><AssetInfo type=\"Agilent.TMDeveloper.ComponentModel.Services.Station.AssetInfo, Agilent.TMDeveloper.ComponentModel.Services\">"
			+ "<AcquisitionName>Dmm1</AcquisitionName>"
			+ "<ManufacturerInformation><Manufacturer>Agilent</Manufacturer><Model>34401A</Model><Serial>MY123</Serial><HardwareRevision>2.0</HardwareRevision></ManufacturerInformation>"
			+ "<CalibrationStatus><ExpirationDate>2030-01-31T00:00:00</ExpirationDate><CalibrationTraceIdentitify>CERT-7</CalibrationTraceIdentitify></CalibrationStatus>"
			+ "<TrackingInformation><TrackingIdentity>T-42</TrackingIdentity></TrackingInformation>"
			+ "</AssetInfo></Assets></ConfigurationInfo>";

		[Fact]
		public void WhatARunUsesAndItsTimingsArePublishedAsTrackedFieldsOfTheOpenTest()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				File.WriteAllText(host.Folder["Equipment.xml"], Equipment);
				// The equipment adapter reads this file, so TrackEquipment can fill in the
				// manufacturer, calibration and tracking values of Dmm1 asserted below.
				host.Services.EquipmentConfigurationXmlFileAdapter.EquipmentConfigurationFile = host.Folder["Equipment.xml"];
				IResultsService results = host.Get<IResultsService>();
				IRunInfoService runInfo = host.Get<IRunInfoService>();
				RunInfoManager manager = host.Get<RunInfoManager>();
				RecordingAdapter adapter = host.Record(true);
				TmComponent dmm = new TmComponent();
				dmm.Locator = "/Sequence/Test1/Dmm";
				CalibrationData pathLoss = new CalibrationData();
				pathLoss.TableName = "PathLoss";
				pathLoss.SubjectOfCalibration = "Dmm1";
				pathLoss.Label = "Daily";

				results.Open(host.Test, "Test1", "Test", null);
				Assert.Equal("/Test1", runInfo.CurrentFieldPath);
				runInfo.TrackEquipment(host.Test, "Dmm1");
				runInfo.TrackComponent(host.Test, dmm);
				// Tracking the same component twice is expected to leave a single entry.
				runInfo.TrackComponent(host.Test, dmm);
				runInfo.TrackData(host.Test, pathLoss);
				// Setup gets a fixed two seconds; Measure is timed by start and end, so its
				// duration varies and only its type is checked.
				manager.AccumulateTiming("Setup", TimeSpan.FromSeconds(2));
				manager.StartTiming("Measure");
				manager.EndTiming("Measure");
				manager.PublishTracking();
				results.Publish(host.Test);

				// Publishing closes Test1 and moves the current path back to the root.
				Assert.Equal("/", runInfo.CurrentFieldPath);
				Assert.NotEqual(Guid.Empty, manager.RunId);
				Assert.Contains("Published /Test1/TrackedInformation", adapter.Calls);
				TrackedInformationResultField tracked = adapter.Published.OfType<TrackedInformationResultField>().Single();

				TrackedEquipmentResultField equipment = Assert.IsType<TrackedEquipmentResultField>(Assert.Single(tracked.TrackedEquipmentCollection));
				// RequestorLocator is the locator of host.Test, the component passed to each Track
				// call; the other values come from the Equipment XML.
				Assert.Equal("Dmm1 /Sequence/Test1 Agilent 34401A MY123 2.0 CERT-7 T-42", string.Join(" ", equipment.AcquisitionName,
					equipment.RequestorLocator, equipment.Manufacturer, equipment.Model, equipment.Serial, equipment.HardwareVersion,
					equipment.CalibrationIdentity, equipment.TrackingInformation));
				Assert.Equal(new DateTime(2030, 1, 31), equipment.Expiration);

				TrackedComponentResultField component = Assert.IsType<TrackedComponentResultField>(Assert.Single(tracked.TrackedComponentCollection));
				Assert.Equal("/Sequence/Test1/Dmm", component.Locator);
				Assert.Equal(typeof(TmComponent).AssemblyQualifiedName, component.AssembleQualifiedName);

				TrackedCalibrationDataResultField data = Assert.IsType<TrackedCalibrationDataResultField>(Assert.Single(tracked.TrackedCalibrationDataCollection));
				// The requestor of the data is again the locator of host.Test.
				Assert.Equal("PathLoss Dmm1 Daily /Sequence/Test1", string.Join(" ", data.DataTableName, data.SubjectOfCalibration, data.Label, data.RequestorLocator));

				Assert.Equal(TimeSpan.FromSeconds(2), tracked["TimingInformation"]["Setup"].Value);
				Assert.IsType<TimeSpan>(tracked["TimingInformation"]["Measure"].Value);
			}
		}
	}
}
