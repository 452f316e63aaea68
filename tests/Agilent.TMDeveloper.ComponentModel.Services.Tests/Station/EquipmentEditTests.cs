/*
 * Edits the equipment tree by calling the manager's non-public AddAssetInfo, AddSessionInfo,
 * AddAssetDescriptorHolder and Remove through NonPublic.Call on an EquipmentHost built over a
 * temporary equipment file. The tests check generated names, DomChanged counts and the dirty flag,
 * and that lookups through the asset, descriptor and session services see removals. Renames to a
 * taken or invalid name must throw and leave names and the clean state as they were. The last test
 * holds a DOM transaction on one thread and checks that an edit from another thread waits for it.
 */
using System;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.InstrumentIO;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: edit the equipment tree as the Equipment Explorer does (after it has read the configuration): add and
	/// remove equipment, driver sessions and asset descriptors, with unique names; rename; DomChanged.
	/// </summary>
	public class EquipmentEditTests
	{
		[Fact]
		public void AddedEquipmentSessionsAndDescriptorsGetUniqueNamesAndRaiseDomChanged()
		{
			// Scope and ScopeDirect are renamed to the bare prefixes Equipment and DriverSession,
			// so generated names must still start at Equipment0 and DriverSession0 beside them.
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(EquipmentFile.Write(folder["equipment.xml"], SampleEquipment.Xml
				.Replace("<AcquisitionName>Scope<", "<AcquisitionName>Equipment<")
				.Replace("<AcquisitionName>ScopeDirect<", "<AcquisitionName>DriverSession<"))))
			{
				ConfigurationInfo configuration = host.Configuration;
				AssetInfo dmm = configuration.Assets["Dmm"];
				int changes = 0;
				host.Equipment.DomChanged += delegate { changes++; };

				NonPublic.Call(host.Equipment, "AddAssetInfo", configuration);
				NonPublic.Call(host.Equipment, "AddAssetInfo", configuration);
				// Each add raises DomChanged once: two adds give 2.
				Assert.Equal(2, changes);
				AssetInfo added = configuration.Assets["Equipment1"];
				Assert.NotNull(configuration.Assets["Equipment0"]);

				NonPublic.Call(host.Equipment, "AddSessionInfo", added, new TypeInformation(typeof(VisaIO)));
				// Session names are unique across the configuration: the new asset's session is
				// DriverSession0, so the one added to Dmm becomes DriverSession1.
				NonPublic.Call(host.Equipment, "AddSessionInfo", dmm, new TypeInformation(typeof(DirectIO)));
				Assert.Equal(4, changes);
				// The VisaIO session on the new asset has an empty address, while the DirectIO
				// session on Dmm gets GPIB0::7::INSTR; both use 3000 for the two timeouts.
				Assert.Equal(new VisaIOSessionConfiguration("", "", false, 3000, 3000), added.Sessions["DriverSession0"].DriverSessionConfiguration);
				Assert.Equal(new DirectIOSessionConfiguration("", "GPIB0::7::INSTR", false, 3000, 3000),
					dmm.Sessions["DriverSession1"].DriverSessionConfiguration);

				NonPublic.Call(host.Equipment, "AddAssetDescriptorHolder", added, new TypeInformation(typeof(AssetDescriptor)));
				Assert.Equal(5, changes);
				Assert.Equal(typeof(AssetDescriptor).FullName, added.AssetDescriptorHolders[0].AssetDescriptorType.FullName);
				Assert.True(configuration.IsDirty);
			}
		}

		[Fact]
		public void SessionForADriverTypeNoTechnologySupportsIsRefused()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				AssetInfo dmm = host.Configuration.Assets["Dmm"];
				// Uri is refused as a driver type with a ServiceException naming it, and Dmm keeps
				// its single session.
				ServiceException error = Assert.Throws<ServiceException>(
					() => NonPublic.Call(host.Equipment, "AddSessionInfo", dmm, new TypeInformation(typeof(Uri))));
				Assert.Contains(typeof(Uri).FullName, error.Message);
				Assert.Single(dmm.Sessions);
			}
		}

		/// <summary>
		/// A name already used by any asset or session is a duplicate for both asset and session
		/// renames; "&amp;&amp;" is rejected as an argument and an empty name as null.
		/// </summary>
		[Theory]
		[InlineData("Scope", "Dmm", typeof(DuplicateException))]
		[InlineData("Scope", "DmmIO", typeof(DuplicateException))]
		[InlineData("ScopeDirect", "Dmm", typeof(DuplicateException))]
		[InlineData("ScopeDirect", "DmmIO", typeof(DuplicateException))]
		[InlineData("Scope", "Scope&&Probe", typeof(ArgumentException))]
		[InlineData("Scope", "", typeof(ArgumentNullException))]
		public void RenamingToANameThatIsTakenOrInvalidIsRefused(string item, string name, Type refusal)
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				AssetInfo scope = host.Configuration.Assets["Scope"];
				// The item value selects whether the asset itself or its session is renamed.
				Exception error = item == "Scope"
					? Record.Exception(() => scope.AcquisitionName = name)
					: Record.Exception(() => scope.Sessions[item].AcquisitionName = name);
				Assert.IsType(refusal, error);
				Assert.Equal("Scope", scope.AcquisitionName);
				Assert.Equal("ScopeDirect", scope.Sessions[0].AcquisitionName);
				Assert.False(host.Configuration.IsDirty);
			}
		}

		[Fact]
		public void RemovedEquipmentSessionsAndDescriptorsAreNoLongerFound()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				IAssetDescriptorService descriptors = host.Service<IAssetDescriptorService>();
				IAssetInformationService information = host.Service<IAssetInformationService>();
				AssetInfo dmm = host.Configuration.Assets["Dmm"];
				object descriptor = descriptors.GetAssetDescriptor(null, "Dmm", typeof(AssetDescriptor));
				int changes = 0;
				host.Equipment.DomChanged += delegate { changes++; };

				// Once the holder is removed, the service returns a new plain AssetDescriptor
				// instead of the one stored for Dmm.
				NonPublic.Call(host.Equipment, "Remove", dmm.AssetDescriptorHolders[0]);
				Assert.Empty(dmm.AssetDescriptorHolders);
				object plain = descriptors.GetAssetDescriptor(null, "Dmm", typeof(AssetDescriptor));
				Assert.NotSame(descriptor, plain);
				Assert.IsType<AssetDescriptor>(plain);

				NonPublic.Call(host.Equipment, "Remove", host.Configuration.Assets["Scope"].Sessions["ScopeDirect"]);
				Assert.Throws<SessionConfigurationNotFoundException>(
					() => host.Service<IDriverSessionService>().GetSessionConfiguration(null, "ScopeDirect"));

				// Removing an asset also removes the names of its sessions, so DmmIO is no longer
				// found.
				NonPublic.Call(host.Equipment, "Remove", dmm);
				Assert.False(information.Contains("Dmm"));
				Assert.False(information.Contains("DmmIO"));
				Assert.True(information.Contains("Scope"));
				// Only a lower bound is checked: at least one change per removal.
				Assert.True(changes >= 3);
				Assert.True(host.Configuration.IsDirty);
			}
		}

		[Fact]
		public void AnEditFromAnotherThreadWaitsForTheOpenTransactionInsteadOfFailing()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				ConfigurationInfo configuration = host.Configuration;
				int count = configuration.Assets.Count;
				Exception error = null;
				Thread edit = new Thread(() =>
				{
					try { NonPublic.Call(host.Equipment, "AddAssetInfo", configuration); }
					catch (Exception e) { error = e; }
				});
				// The transaction is opened on this thread before the edit starts, so the edit
				// must still be running after 300 ms.
				host.Equipment.Dom.BeginTransaction();
				edit.Start();
				Assert.False(edit.Join(300));
				host.Equipment.Dom.EndTransaction();

				// After EndTransaction the edit finishes within ten seconds with no exception and
				// adds exactly one asset.
				Assert.True(edit.Join(10000));
				Assert.Null(error);
				Assert.Equal(count + 1, configuration.Assets.Count);
			}
		}
	}
}
