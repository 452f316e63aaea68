/*
 * Compiles a small catalog of driver and descriptor types into an assembly in the test folder and
 * refreshes the component catalog over that folder. It then asks the equipment manager which types
 * it suggests for the sample Dmm. The results are arrays of a non-public holder type, so Names and
 * Type read each holder's non-public Type property by reflection. Adding a session for a suggested
 * driver type then gives a configuration whose kind comes from the type's technology and whose
 * resource name comes from the equipment.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: the driver and asset descriptor types the Equipment Explorer offers for a piece of equipment, from the
	/// component catalog (GetDriverTypes, GetAssetDescriptorTypes, GetPlausibleDriverTypes, GetPlausibleAssetTypes,
	/// GetTypeHolder), and a session added for the driver type picked.
	/// </summary>
	public class SuggestedTypesTests
	{
		/// <summary>
		/// Both descriptors carry the AssetDescriptor category. Scope2024 derives from Meter34401,
		/// so both implement IIviDriver.
		/// </summary>
		private const string Catalog = @"
using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
namespace Acme
{
	[TmComponentCategory(""AssetDescriptor"")] public class Meter34401Descriptor : AssetDescriptor { }
	[TmComponentCategory(""AssetDescriptor"")] public class Scope2024Descriptor : AssetDescriptor { }
	public class Meter34401 : Ivi.Driver.Interop.IIviDriver
	{
		public void Initialize(string resourceName, bool idQuery, bool reset, string optionString) { }
		public void Close() { }
		public bool Initialized { get { return false; } }
	}
	public class Scope2024 : Meter34401 { }
}";

		private static string[] Names(object holders)
		{
			// The ordinal sort makes the asserts independent of the order the catalog returns.
			return ((Array)holders).Cast<object>().Select(h => Type(h).Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		private static TypeInformation Type(object holder)
		{
			return (TypeInformation)holder.GetType().GetProperty("Type", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(holder, null);
		}

		[Fact]
		public void TypesAreSuggestedFromTheCatalogByTheModelOfTheEquipment()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				// The GUID gives every compile a new file name.
				ComponentAssembly.Compile(Path.Combine(folder.Path, "Acme" + Guid.NewGuid().ToString("N") + ".dll"), Catalog);
				ComponentAssembly.Catalog(host.Services, folder.Path).Refresh();
				AssetInfo dmm = host.Configuration.Assets["Dmm"];

				Assert.Contains("IVI-COM", (string[])typeof(EquipmentManager).GetProperty("DriverTechnologyNames",
					BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.Equipment, null));
				Assert.Equal(new string[] { "Meter34401", "Scope2024" }, Names(NonPublic.Call(host.Equipment, "GetDriverTypes", "IVI-COM")));
				Assert.Equal(new string[] { "Meter34401Descriptor", "Scope2024Descriptor" }, Names(NonPublic.Call(host.Equipment, "GetAssetDescriptorTypes")));
				// The sample Dmm's model 34401A leads to Meter34401 alone, even though Scope2024
				// derives from it.
				Assert.Equal(new string[] { "Meter34401" }, Names(NonPublic.Call(host.Equipment, "GetPlausibleDriverTypes", dmm)));
				// The plain AssetDescriptor is offered alongside the matching descriptor, and
				// Scope2024Descriptor is left out.
				Assert.Equal(new string[] { "AssetDescriptor", "Meter34401Descriptor" }, Names(NonPublic.Call(host.Equipment, "GetPlausibleAssetTypes", dmm)));

				object meter = ((Array)NonPublic.Call(host.Equipment, "GetPlausibleDriverTypes", dmm)).GetValue(0);
				Assert.Equal("IVI-COM", meter.GetType().GetProperty("TechnologyData", BindingFlags.Instance | BindingFlags.NonPublic)
					.GetValue(NonPublic.Call(host.Equipment, "GetTypeHolder", Type(meter)), null));
				// The sample holds no DriverSession names, so the new session is DriverSession0.
				// It is an IVI-COM configuration for the picked type, and it takes Dmm's detected
				// resource GPIB0::7::INSTR.
				NonPublic.Call(host.Equipment, "AddSessionInfo", dmm, Type(meter));
				DriverSessionConfiguration session = dmm.Sessions["DriverSession0"].DriverSessionConfiguration;
				Assert.IsType<IviComSessionConfiguration>(session);
				Assert.Equal(Type(meter), session.DriverType);
				Assert.Equal("GPIB0::7::INSTR", session.VisaResourceName.ResourceName);
			}
		}
	}
}
