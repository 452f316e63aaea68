/*
 * Checks that Save writes only the changes made to a host's services and configuration adapters,
 * and that a second host loading that document ends with the same settings. The first host is
 * changed and saved inside its own using block, so it is disposed before the saved document is
 * inspected and loaded into a fresh host. The last assertion compares the two saves: any setting
 * that is read back differently, or written in another order, fails the round trip.
 */
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Job: Save writes (through XmlDomSerializer) only what the user changed on services and their adapters, and a
	/// new host that loads it as its user configuration ends in the same state and saves the same document.
	/// </summary>
	public class ServiceConfigurationRoundTrip
	{
		[Fact]
		public void ChangedServicesAndAdaptersAreSavedAndReadBack()
		{
			using (TempFolder folder = new TempFolder())
			{
				XmlDocument saved;
				using (BaseServiceManager host = new BaseServiceManager())
				{
					ConfigurationDataManager data = (ConfigurationDataManager)host.GetService(typeof(ConfigurationDataManager));
					TestStatusManager status = (TestStatusManager)host.GetService(typeof(TestStatusManager));
					// An untouched host saves an empty ServiceSystem element, so a default is not
					// written and the nodes checked later come from the changes made here.
					Assert.Equal("<ServiceSystem></ServiceSystem>", host.Save().OuterXml);

					ConfigurationDataFileSystemAdapter second = new ConfigurationDataFileSystemAdapter();
					second.Filename = folder["second.xml"];
					data.Adapters.Add(second, "Second");
					// Moving the new adapter to index 0 puts it first, and the reloaded host
					// expects "Second,Default", so adapter order is part of what is saved.
					data.Adapters.MoveTo(second, 0);
					// A removed default adapter is written as a node with a remove action, not
					// just left out, as the check on the saved Adapters node shows.
					data.Adapters.Remove(data.Adapters["AppConfigAdapter"]);
					((ConfigurationDataFileSystemAdapter)data.Adapters["Default"]).Filename = folder["default.xml"];
					data.DefaultSaveAdapter = "Second";
					status.PauseOnFailTimeout = 5000;
					status.PauseOnFailActivation = PauseOnFailActivation.ErrorsOnly;
					status.ShowCheckBox = false;

					saved = host.Save();
				}

				XmlNode adapters = saved.SelectSingleNode("/ServiceSystem/ConfigurationDataManager/Adapters");
				Assert.Equal("remove", adapters.SelectSingleNode("AppConfigAdapter/@action").Value);
				Assert.Equal("add", adapters.SelectSingleNode("Second/@action").Value);
				Assert.Equal(AdapterNamingAndLookup.FileAdapterType, adapters.SelectSingleNode("Second/@type").Value);
				// Default gets exactly one child node, for its changed Filename; the three
				// TestStatusManager nodes are the three properties set above.
				Assert.Equal(1, adapters.SelectNodes("Default/*").Count);
				Assert.Equal(3, saved.SelectNodes("/ServiceSystem/TestStatusManager/*").Count);

				using (BaseServiceManager host = new BaseServiceManager())
				{
					host.LoadUserConfiguration(saved);
					ConfigurationDataManager data = (ConfigurationDataManager)host.GetService(typeof(ConfigurationDataManager));
					TestStatusManager status = (TestStatusManager)host.GetService(typeof(TestStatusManager));

					Assert.Equal("Second,Default", AdapterNamingAndLookup.Names(data.Adapters));
					Assert.Equal(folder["second.xml"], ((ConfigurationDataFileSystemAdapter)data.Adapters["Second"]).Filename);
					Assert.Equal(folder["default.xml"], ((ConfigurationDataFileSystemAdapter)data.Adapters["Default"]).Filename);
					Assert.Equal("Second", data.DefaultSaveAdapter);
					Assert.Equal(5000, status.PauseOnFailTimeout);
					Assert.Equal(PauseOnFailActivation.ErrorsOnly, status.PauseOnFailActivation);
					Assert.False(status.ShowCheckBox);
					// Saving the reloaded host must give the identical document, so loading does
					// not turn user settings back into defaults or add nodes.
					Assert.Equal(saved.OuterXml, host.Save().OuterXml);
				}
			}
		}
	}
}
