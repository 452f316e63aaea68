/*
 * Checks that EquipmentManager.Policies reads station values from a ConfigurationDataManager whose
 * default adapter uses a file in the test folder, and that GetAllPolicies returns one property
 * descriptor for each policy key.
 */
using System.ComponentModel;
using System.Linq;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: the station policies (EquipmentManager.Policies) read from the configuration data, and the list of them
	/// that a policy editor gets (EquipmentManager.GetAllPolicies).
	/// </summary>
	public class StationPoliciesTests
	{
		[Fact]
		public void PoliciesAreReadFromTheConfigurationData()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"]),
				"<ConfigurationDataManager><Adapters kind='AdapterCollection'><Default><Filename>" + folder["configuration.xml"] +
				"</Filename></Default></Adapters></ConfigurationDataManager>"))
			{
				// Before any data is set, Entity reads as an empty string and not null.
				Assert.Equal("", host.Equipment.Policies.Entity);

				ConfigurationDataManager data = host.Service<ConfigurationDataManager>();
				data.SetData(null, "Station.Entity", "ACME Test Lab, Inc.");
				data.SetData(null, "Station.ProcessCenter", "Line 3");
				// Values set through the data manager appear in Policies at once, with no reload
				// of the host.
				Assert.Equal("ACME Test Lab, Inc.", host.Equipment.Policies.Entity);
				Assert.Equal("Line 3", host.Equipment.Policies.ProcessCenter);

				PropertyDescriptorCollection policies = EquipmentManager.GetAllPolicies(host.Services);
				// The keys are sorted before comparing, so only the set of exactly these two keys
				// is checked, not their order.
				Assert.Equal(new string[] { "Station.Entity", "Station.ProcessCenter" }, policies.Cast<PropertyDescriptor>()
					.Select(p => ((PolicyKeyAttribute)p.Attributes[typeof(PolicyKeyAttribute)]).Key).OrderBy(k => k));
			}
		}
	}
}
