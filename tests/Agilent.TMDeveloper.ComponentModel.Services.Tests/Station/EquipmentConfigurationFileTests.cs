/*
 * Tests the equipment configuration file through EquipmentHost. The sample is loaded into
 * ConfigurationInfo, changed, saved and reloaded, and Describe must give the same text for both.
 * Files with a duplicate or unknown name, type or property are refused, either as collected
 * adapter errors or as FileDeserializationException, depending on the flag given to Refresh. A
 * missing file can start empty and be created by saving. ClosingSave and AutoSaveAll decide when
 * to write, and AdapterDataChanged is raised when the file is rewritten outside. Each test works
 * in its own TempFolder, and a second host on the same file reads what the first one saved.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: load the equipment configuration from its XML file into the station model, report what is wrong in it,
	/// save it back (Save, AutoSaveAll, ClosingSave) and notice when the file changes outside.
	/// </summary>
	public class EquipmentConfigurationFileTests
	{
		[Fact]
		public void FileLoadsIntoTheModelIsChangedSavedAndReloadsEqual()
		{
			using (TempFolder folder = new TempFolder())
			{
				// Write returns the path it wrote, and both hosts open that path.
				string file = SampleEquipment.Write(folder["equipment.xml"]);
				string saved;
				using (EquipmentHost host = new EquipmentHost(file))
				{
					ConfigurationInfo configuration = host.Configuration;
					// The sample holds two assets, Dmm and Scope.
					Assert.Equal(2, configuration.Assets.Count);
					AssetInfo dmm = configuration.Assets["Dmm"];
					Assert.Equal(Availability.Installed, dmm.Availability);
					Assert.Equal(VisaAddressType.Gpib, dmm.DetectedVisaResourceName.InterfaceType);
					Assert.Equal("Agilent Technologies:34401A:MY41012345", dmm.ManufacturerInformation.ToString());
					Assert.Equal("A.02.02", dmm.ManufacturerInformation.FirmwareVersion);
					Assert.Equal(new DateTime(2027, 6, 30), dmm.CalibrationStatus.ExpirationDate);
					Assert.Equal("CERT-1234", dmm.CalibrationStatus.CalibrationTraceIdentitify);
					Assert.Equal("TAG-0042", dmm.TrackingInformation.TrackingIdentity);
					Assert.Equal(typeof(Dmm34401Descriptor).FullName, dmm.AssetDescriptorHolders[0].AssetDescriptorType.FullName);
					Assert.Equal(new VisaIOSessionConfiguration("Front panel", "GPIB0::7::INSTR", true, 2000, 5000),
						dmm.Sessions["DmmIO"].DriverSessionConfiguration);
					Assert.Equal(new DirectIOSessionConfiguration("", "USB0::2391::6040::MY54321::INSTR", false, 3000, 3000),
						configuration.Assets["Scope"].Sessions["ScopeDirect"].DriverSessionConfiguration);
					// A freshly loaded configuration is not dirty; the assignments below make it
					// dirty, and Save clears the flag again.
					Assert.False(configuration.IsDirty);

					AssetInfo scope = configuration.Assets["Scope"];
					scope.AcquisitionName = "Oscilloscope";
					scope.ManufacturerInformation = new ManufacturerInformation("Agilent Technologies", "DSO-X 2024A", "MY54321",
						"MSO", "02.41", "B", "AGT", "InfiniiVision", "Oscilloscope");
					dmm.CalibrationStatus = new CalibrationStatus { ExpirationDate = new DateTime(2028, 1, 15), CalibrationTraceIdentitify = "CERT-2000" };
					dmm.Sessions["DmmIO"].DriverSessionConfiguration = new VisaIOSessionConfiguration("Rear", "TCPIP0::dmm::inst0::INSTR", false, 1000, 2500);
					Assert.True(configuration.IsDirty);

					host.Equipment.Save(host.Adapter);
					Assert.False(configuration.IsDirty);
					Assert.Empty(host.Adapter.GetErrors());
					// Taken from the model after saving, so any value that is not written, or not
					// read back, changes the text compared below.
					saved = Describe(configuration);
				}

				using (EquipmentHost host = new EquipmentHost(file))
				{
					Assert.Equal(saved, Describe(host.Configuration));
					// "Oscilloscope|" checks that the new name starts its asset's line.
					Assert.Contains("Oscilloscope|", saved);
					Assert.Contains("VisaResourceName=TCPIP0::dmm::inst0::INSTR", saved);
				}
			}
		}

		/// <summary>
		/// Each case adds one bad asset before "&lt;/Assets&gt;": a repeated equipment name, a name
		/// clashing with a session, a repeated session name, an unknown asset type, an unknown
		/// session configuration type and an unknown property; the quoted text must appear in the
		/// reported error.
		/// </summary>
		[Theory]
		[InlineData("<AssetInfo type='{AssetInfo}'><AcquisitionName>Dmm</AcquisitionName></AssetInfo>", "'Dmm'")]
		[InlineData("<AssetInfo type='{AssetInfo}'><AcquisitionName>ScopeDirect</AcquisitionName></AssetInfo>", "'ScopeDirect'")]
		[InlineData("<AssetInfo type='{AssetInfo}'><AcquisitionName>Counter</AcquisitionName><Sessions>" +
			"<DriverSessionInfo type='{DriverSessionInfo}'><AcquisitionName>DmmIO</AcquisitionName></DriverSessionInfo>" +
			"</Sessions></AssetInfo>", "'DmmIO'")]
		[InlineData("<AssetInfo type='Acme.NoSuchAsset, Acme'><AcquisitionName>Counter</AcquisitionName></AssetInfo>", "Acme.NoSuchAsset")]
		[InlineData("<AssetInfo type='{AssetInfo}'><AcquisitionName>Counter</AcquisitionName><Sessions>" +
			"<DriverSessionInfo type='{DriverSessionInfo}'><AcquisitionName>CounterIO</AcquisitionName>" +
			"<DriverSessionConfiguration type='Acme.NoSuchSession, Acme'><Description /></DriverSessionConfiguration>" +
			"</DriverSessionInfo></Sessions></AssetInfo>", "Acme.NoSuchSession")]
		[InlineData("<AssetInfo type='{AssetInfo}'><AcquisitionName>Counter</AcquisitionName><Colour>Red</Colour></AssetInfo>", "Colour")]
		public void FileWithAnErrorIsRefusedNamingIt(string extraEquipment, string named)
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = EquipmentFile.Write(folder["equipment.xml"],
					SampleEquipment.Xml.Replace("</Assets>", extraEquipment + "</Assets>"));
				using (EquipmentHost host = new EquipmentHost(file))
				{
					// With false, Refresh collects the error in the adapter; with true, the same
					// error is thrown as FileDeserializationException naming the file, with the
					// detail in InnerException.
					host.Equipment.Refresh(host.Adapter, false);
					Assert.Contains(host.Adapter.GetErrors(), e => e.Message.Contains(named));

					FileDeserializationException error = Assert.Throws<FileDeserializationException>(
						() => host.Equipment.Refresh(host.Adapter, true));
					Assert.Contains(file, error.Message);
					Assert.Contains(named, error.InnerException.Message);
				}
			}
		}

		[Fact]
		public void MissingFileStartsEmptyAndSaveCreatesIt()
		{
			using (TempFolder folder = new TempFolder())
			{
				// The file sits in a subfolder that does not exist yet; the second host reading it
				// shows that saving created both.
				string file = folder[Path.Combine("EquipmentConfiguration", "equipment.xml")];
				using (EquipmentHost host = new EquipmentHost(file))
				{
					// While service exceptions are on, refreshing from a missing file throws
					// FileNotFoundException.
					Assert.Throws<FileNotFoundException>(() => host.Equipment.Refresh(host.Adapter, true));

					// With exceptions off, the same refresh starts from an empty configuration
					// instead.
					host.Equipment.EnableServiceExceptions = false;
					host.Equipment.Refresh(host.Adapter);
					Assert.Empty(host.Configuration.Assets);
					// AddAssetInfo is not public, so it is called by reflection; the asset it adds
					// is named "Equipment0", as the reload shows.
					NonPublic.Call(host.Equipment, "AddAssetInfo", host.Configuration);
					host.Equipment.SaveAll(true);
				}
				using (EquipmentHost host = new EquipmentHost(file))
				{
					Assert.Equal("Equipment0", host.Configuration.Assets[0].AcquisitionName);
				}
			}
		}

		[Theory]
		[InlineData(SaveDiscardDecision.Discard)]
		[InlineData(SaveDiscardDecision.Save)]
		public void ClosingSaveAsksWhetherToSaveAChangedConfiguration(SaveDiscardDecision answer)
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = SampleEquipment.Write(folder["equipment.xml"]);
				using (EquipmentHost host = new EquipmentHost(file))
				{
					// Counts how often the host is asked to decide between saving and discarding.
					int asked = 0;
					host.Equipment.SaveDiscardDecisionNeeded += delegate(object sender, SaveDiscardEventArgs e)
					{
						asked++;
						Assert.Same(host.Configuration, e.Configuration);
						e.Answer = answer;
					};
					// An unchanged configuration raises no question.
					host.Equipment.ClosingSave();
					Assert.Equal(0, asked);

					host.Configuration.Assets["Scope"].AcquisitionName = "Oscilloscope";
					host.Equipment.ClosingSave();
					Assert.Equal(1, asked);
					bool save = answer == SaveDiscardDecision.Save;
					// Answering Save writes the file and clears the dirty flag; Discard leaves
					// both the file and the flag as they were.
					Assert.Equal(save, File.ReadAllText(file).Contains("Oscilloscope"));
					Assert.Equal(!save, host.Configuration.IsDirty);
				}
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AutoSaveAllSavesChangedConfigurationsWhenAutoSaveIsOn(bool autoSave)
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = SampleEquipment.Write(folder["equipment.xml"]);
				using (EquipmentHost host = new EquipmentHost(file))
				{
					// AutoSaveAll writes the changed configuration only when AutoSave is on.
					host.Equipment.AutoSave = autoSave;
					host.Configuration.Assets["Scope"].AcquisitionName = "Oscilloscope";
					host.Equipment.AutoSaveAll();
					Assert.Equal(autoSave, File.ReadAllText(file).Contains("Oscilloscope"));
				}
			}
		}

		[Fact]
		public void ChangingTheFileOutsideRaisesAdapterDataChanged()
		{
			using (TempFolder folder = new TempFolder())
			using (ManualResetEvent changed = new ManualResetEvent(false))
			{
				string file = SampleEquipment.Write(folder["equipment.xml"]);
				using (EquipmentHost host = new EquipmentHost(file))
				{
					// Read before the change to confirm the original name.
					Assert.NotNull(host.Configuration.Assets["Scope"]);
					host.Equipment.AdapterDataChanged += delegate(object sender, EventArgs e)
					{
						Assert.Same(host.Adapter, sender);
						changed.Set();
					};

					EquipmentFile.Write(file, SampleEquipment.Xml.Replace("<AcquisitionName>Scope<", "<AcquisitionName>Oscilloscope<"));
					Assert.True(changed.WaitOne(30000), "AdapterDataChanged was not raised.");

					// RefreshAll(true) rereads the file; after that the old name indexes to null
					// and only the new one is found.
					host.Equipment.RefreshAll(true);
					Assert.Null(host.Configuration.Assets["Scope"]);
					Assert.NotNull(host.Configuration.Assets["Oscilloscope"]);
				}
			}
		}

		/// <summary>Every value of a configuration that its file holds, one line each.</summary>
		private static string Describe(ConfigurationInfo configuration)
		{
			// Builds one line per asset that joins its values with "|", and formats the expiration
			// date with "u" so it does not depend on culture. Under the asset come indented lines
			// for each descriptor holder and each session. Under each session comes one
			// "Name=value" line per property.
			StringBuilder text = new StringBuilder();
			foreach (AssetInfo asset in configuration.Assets)
			{
				ManufacturerInformation m = asset.ManufacturerInformation;
				text.AppendLine(string.Join("|", asset.AcquisitionName, asset.Availability, asset.DetectedVisaResourceName,
					m.Manufacturer, m.Model, m.Serial, m.Options, m.FirmwareVersion, m.HardwareRevision, m.AbbreviatedManufacturer,
					m.BrandingName, m.Description, asset.CalibrationStatus.ExpirationDate.ToString("u"),
					asset.CalibrationStatus.CalibrationTraceIdentitify, asset.TrackingInformation.TrackingIdentity));
				foreach (AssetDescriptorHolder holder in asset.AssetDescriptorHolders)
				{
					text.AppendLine("  descriptor " + holder.AssetDescriptorType.FullName + ", " + holder.AssetDescriptorType.AssemblyName);
				}
				foreach (DriverSessionInfo session in asset.Sessions)
				{
					text.AppendLine("  session " + session.AcquisitionName + " " + session.DriverSessionConfiguration.GetType().Name);
					foreach (System.ComponentModel.PropertyDescriptor property in
						System.ComponentModel.TypeDescriptor.GetProperties(session.DriverSessionConfiguration))
					{
						// Each value is converted by its property's TypeConverter in the invariant
						// culture, so saved and reloaded values compare as equal text.
						text.AppendLine("    " + property.Name + "=" + property.Converter.ConvertToInvariantString(property.GetValue(session.DriverSessionConfiguration)));
					}
				}
			}
			return text.ToString();
		}
	}
}
