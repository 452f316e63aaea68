/*
 * Checks that BaseServiceManager configures its services from a system XML document with a user
 * document loaded on top, and that the services read the merged values when activated or first
 * requested through GetService. The helpers parse the XML and write adapter file paths taken from
 * a TempFolder, so the assertions compare paths the test chose. The first test also requires Save
 * to return only what the user document changed. The theory requires that a name the configuration
 * cannot resolve appears in the exception message.
 */
using System;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// Services configured from the system and the user configuration XML; Save gives the user's differences.
	/// </summary>
	public class ServiceConfigurationTests
	{
		/// <summary>
		/// Full type name, without an assembly, written into the type attribute of the added
		/// "Bench" adapter; the first test expects the adapter made from it to be an
		/// EquipmentConfigurationXmlFileAdapter.
		/// </summary>
		private const string AdapterType = "Agilent.TMDeveloper.ComponentModel.Services.Station.EquipmentConfigurationXmlFileAdapter";

		// Sets a property, modifies the built-in equipment adapter and adds a second one (comments are skipped).
		private static XmlDocument SystemConfiguration(TempFolder folder)
		{
			return Xml(
				"<ServiceSystem>" +
				"  <TestEnvironmentManager><TestMode>Engineering</TestMode></TestEnvironmentManager>" +
				"  <EquipmentManager>" +
				"    <!-- the station -->" +
				"    <EquipmentConfigurationAdapters kind='AdapterCollection'>" +
				"      <!-- the adapters -->" +
				"      <LocalConfiguration><EquipmentConfigurationFile>" + folder["local.xml"] + "</EquipmentConfigurationFile></LocalConfiguration>" +
				"      <Bench action='add' type='" + AdapterType + "'>" +
				"        <EquipmentConfigurationFile>" + folder["bench.xml"] + "</EquipmentConfigurationFile>" +
				"      </Bench>" +
				"    </EquipmentConfigurationAdapters>" +
				"  </EquipmentManager>" +
				"</ServiceSystem>");
		}

		/// <summary>
		/// LoadXml throws on malformed text, so a typo in a test's XML fails the test before the
		/// manager sees it.
		/// </summary>
		private static XmlDocument Xml(string text)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(text);
			return document;
		}

		/// <summary>
		/// An adapter at that index of any other type fails here with InvalidCastException, not
		/// with a failed assertion.
		/// </summary>
		private static string AdapterFile(BaseServiceManager mgr, int index)
		{
			return ((EquipmentConfigurationFileAdapter)mgr.EquipmentManager.EquipmentConfigurationAdapters[index]).EquipmentConfigurationFile;
		}

		[Fact]
		public void SystemAndUserConfigurationConfigureServicesAndSaveKeepsTheUserChange()
		{
			const string userChange = "<ServiceSystem><TestEnvironmentManager><TestMode>Debug</TestMode></TestEnvironmentManager></ServiceSystem>";
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				mgr.LoadSystemConfiguration(SystemConfiguration(folder));
				mgr.LoadUserConfiguration(Xml(userChange));
				mgr.ActivateServices();

				Assert.Equal("Debug", mgr.TestEnvironmentManager.TestMode);
				AdapterCollection adapters = mgr.EquipmentManager.EquipmentConfigurationAdapters;
				// Two adapters: the built-in LocalConfiguration, whose file the system document
				// changes, and the added Bench.
				Assert.Equal(2, adapters.Count);
				Assert.Equal(folder["local.xml"], AdapterFile(mgr, 0));
				EquipmentConfigurationXmlFileAdapter bench = Assert.IsType<EquipmentConfigurationXmlFileAdapter>(adapters["Bench"]);
				Assert.Equal(folder["bench.xml"], bench.EquipmentConfigurationFile);
				Assert.Same(mgr.EquipmentManager, bench.EquipmentManager);

				// The system values, such as the adapter files, must not appear in the saved
				// document; only the user's TestMode does.
				Assert.Equal(userChange, mgr.Save().DocumentElement.OuterXml);
			}
		}

		// A configuration naming a property, an adapter collection or an adapter type that is not there is reported.
		[Theory]
		[InlineData("<TestEnvironmentManager><TestModus>Debug</TestModus></TestEnvironmentManager>", "TestModus")]
		[InlineData("<EquipmentManager><EquipmentAdapters kind='AdapterCollection'/></EquipmentManager>", "EquipmentAdapters")]
		[InlineData("<EquipmentManager><EquipmentConfigurationAdapters kind='AdapterCollection'><Bench action='add' type='No.Adapter, NoAssembly'/></EquipmentConfigurationAdapters></EquipmentManager>", "No.Adapter")]
		public void ConfigurationNamingWhatIsNotThereIsReported(string serviceElement, string missing)
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				mgr.LoadSystemConfiguration(Xml("<ServiceSystem>" + serviceElement + "</ServiceSystem>"));
				// Picks the service that holds the error: the first InlineData starts with
				// "<Test", and the other two configure EquipmentManager.
				Type serviceType = serviceElement.StartsWith("<Test") ? typeof(TestEnvironmentManager) : typeof(EquipmentManager);

				// Loading must not throw here; the error is expected when GetService makes and
				// configures the service.
				Exception error = Assert.ThrowsAny<Exception>(() => mgr.GetService(serviceType));
				Assert.Contains(missing, error.Message);
			}
		}
	}
}
