/*
 * Resolves driver session configurations by name through IDriverSessionService on an EquipmentHost
 * over the sample file. Assert.Same checks that the very object in the tree is returned. A name
 * can be redirected in two ways: by a name-redirection file that an extra ResourceNameManager
 * configuration hands to the host, or by handlers on the Pre and Post acquisition events. Those
 * handlers can supply a resource, change the identifier or ask for a retry. An unknown name throws
 * SessionConfigurationNotFoundException unless EnableServiceExceptions is off, in which case the
 * lookup returns null.
 */
using System.IO;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: resolve a driver session configuration by name (IDriverSessionService.GetSessionConfiguration), with
	/// resource-name redirection and the Pre/Post acquisition events; and the names redirected to equipment.
	/// </summary>
	public class SessionConfigurationTests
	{
		[Fact]
		public void SessionConfigurationIsFoundByName()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				DriverSessionConfiguration session = host.Service<IDriverSessionService>().GetSessionConfiguration(null, "ScopeDirect");
				Assert.Same(host.Configuration.Assets["Scope"].Sessions["ScopeDirect"].DriverSessionConfiguration, session);
				// The resource name is the one stored for ScopeDirect in the sample file.
				Assert.Equal("USB0::2391::6040::MY54321::INSTR", session.VisaResourceName.ResourceName);
			}
		}

		[Fact]
		public void RedirectedNamesResolveToTheSessionAndEquipmentTheyName()
		{
			using (TempFolder folder = new TempFolder())
			{
				// The same client name, Meter, maps to DmmIO for the DriverType kind and to Dmm
				// for the AssetDescriptor kind, so resolution depends on which kind is asked for.
				File.WriteAllText(folder["names.xml"], "<ResourceNameRedirection>" +
					"<NameRedirection><ResourceKind>DriverType</ResourceKind><Name>Meter</Name><RedirectedName>DmmIO</RedirectedName></NameRedirection>" +
					"<NameRedirection><ResourceKind>AssetDescriptor</ResourceKind><Name>Meter</Name><RedirectedName>Dmm</RedirectedName></NameRedirection>" +
					"</ResourceNameRedirection>");
				// The second host argument points the ResourceNameManager's default adapter at the
				// redirection file written above.
				using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"]),
					"<ResourceNameManager><Adapters kind='AdapterCollection'><Default><NameRedirectionFile>" + folder["names.xml"] +
					"</NameRedirectionFile></Default></Adapters></ResourceNameManager>"))
				{
					Assert.Same(host.Configuration.Assets["Dmm"].Sessions["DmmIO"].DriverSessionConfiguration,
						host.Service<IDriverSessionService>().GetSessionConfiguration(null, "Meter"));
					Assert.Equal("Dmm", host.Service<IAssetInformationService>().ResolveClientResourceName(null, "Meter"));
					AssetDescriptor descriptor = (AssetDescriptor)host.Service<IAssetDescriptorService>().GetAssetDescriptor(null, "Meter", typeof(AssetDescriptor));
					// The descriptor carries the redirected asset name, Dmm, and not the client
					// name Meter.
					Assert.Equal("Dmm", descriptor.AssetName);
				}
			}
		}

		[Fact]
		public void PreAcquisitionHandlerCanSupplyOrRenameTheSession()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				DriverSessionConfiguration simulated = new VisaIOSessionConfiguration("Simulated", "GPIB0::9::INSTR", false, 100, 100);
				host.Equipment.PreSessionConfigurationAcquisition += delegate(object sender, ResourceRequestEventArgs e)
				{
					// Setting Resource supplies an answer for Simulated, which the file does not
					// contain; changing ResourceIdentifier makes the lookup continue under DmmIO.
					if (e.ResourceIdentifier == "Simulated")
						e.Resource = simulated;
					else if (e.ResourceIdentifier == "Meter")
						e.ResourceIdentifier = "DmmIO";
				};
				IDriverSessionService sessions = host.Service<IDriverSessionService>();
				Assert.Same(simulated, sessions.GetSessionConfiguration(null, "Simulated"));
				Assert.Same(sessions.GetSessionConfiguration(null, "DmmIO"), sessions.GetSessionConfiguration(null, "Meter"));
			}
		}

		[Fact]
		public void PostAcquisitionHandlerCanRedirectAndRetry()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				int calls = 0;
				// Spare is not in the file, so the first pass reaches the handler with a null
				// Resource; the handler switches to ScopeDirect and asks for a retry. The second
				// pass finds it, and the null check keeps the handler from retrying again, so
				// there are two calls.
				host.Equipment.PostSessionConfigurationAcquisition += delegate(object sender, ResourceRequestEventArgs e)
				{
					calls++;
					if (e.Resource == null)
					{
						e.ResourceIdentifier = "ScopeDirect";
						e.Retry = true;
					}
				};
				DriverSessionConfiguration session = host.Service<IDriverSessionService>().GetSessionConfiguration(null, "Spare");
				Assert.Same(host.Configuration.Assets["Scope"].Sessions["ScopeDirect"].DriverSessionConfiguration, session);
				Assert.Equal(2, calls);
			}
		}

		[Fact]
		public void UnknownSessionIsRefusedNamingItAndTheFileSearched()
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = SampleEquipment.Write(folder["equipment.xml"]);
				using (EquipmentHost host = new EquipmentHost(file))
				{
					IDriverSessionService sessions = host.Service<IDriverSessionService>();
					SessionConfigurationNotFoundException error = Assert.Throws<SessionConfigurationNotFoundException>(
						() => sessions.GetSessionConfiguration(null, "Nowhere"));
					Assert.Contains("Nowhere", error.Message);
					// The message names both the missing session and the equipment file that was
					// searched.
					Assert.Contains(file, error.Message);

					// With service exceptions off, the same miss returns null instead of throwing.
					host.Equipment.EnableServiceExceptions = false;
					Assert.Null(sessions.GetSessionConfiguration(null, "Nowhere"));
				}
			}
		}
	}
}
