/*
 * Takes the DriverTypeAnalyzer instances from the ComponentManager's Analyzers and checks the
 * technology names they report. It also checks how IsPlausibleMatch compares a driver type's name
 * with an asset's model. The nested Asset gives AssetInfo manufacturer information with only the
 * model varying between cases.
 */
using System;
using System.Linq;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// Job 5: the driver analyzers of the component manager name their technologies and match driver types to
	/// the model of an asset.
	/// </summary>
	public class DriverTechnologyTests
	{
		sealed class Asset : AssetInfo
		{
			public Asset(string model)
			{
				ManufacturerInformation = new ManufacturerInformation("Acme", model, null, null, null, null, null, null, null);
			}
		}

		[Fact]
		public void The_component_manager_analyzes_five_driver_technologies()
		{
			using (BaseServiceManager services = new BaseServiceManager())
			{
				// Names from all analyzers are flattened and sorted ordinally, so count and
				// spelling are checked whatever order the analyzers come in.
				Assert.Equal(new string[] { "DirectIO", "IVI-COM", "Jedi.Net-Driver", "VXIPlug&Play", "VisaIO" },
					DriverAnalyzers(services).SelectMany(a => a.GetTechnologyNames()).OrderBy(n => n, StringComparer.Ordinal));
			}
		}

		/// <summary>
		/// The cases show the model less its last character being looked for in the type name,
		/// ignoring case. "34401A" gives "34401", found in "Dmm34401", while "34410A" gives
		/// "34410", which is not found. An empty model fails for VXIPlug&amp;Play, yet DirectIO and
		/// VisaIO accept the type whatever the model.
		/// </summary>
		[Theory]
		[InlineData("IVI-COM", "Acme.Dmm34401", "34401A", true)]
		[InlineData("IVI-COM", "Acme.Dmm34401", "34410A", false)]
		[InlineData("IVI-COM", "Acme.Dmm34401", "AcmeX", false)]
		[InlineData("Jedi.Net-Driver", "Acme.Scope1234", "scope1234B", true)]
		[InlineData("VXIPlug&Play", "Acme.hp1411_1", "HP1411X", true)]
		[InlineData("VXIPlug&Play", "Acme.hp1411_1", "", false)]
		[InlineData("DirectIO", "Acme.Dmm34401", "", true)]
		[InlineData("VisaIO", "Acme.Dmm34401", "E4440A", true)]
		public void A_driver_type_plausibly_matches_an_asset_whose_model_less_its_last_character_is_in_its_name(
			string technology, string driverType, string model, bool plausible)
		{
			using (BaseServiceManager services = new BaseServiceManager())
			{
				// Single requires exactly one analyzer to claim the technology; a second claimant
				// would fail the test.
				DriverTypeAnalyzer analyzer = DriverAnalyzers(services).Single(a => a.GetTechnologyNames().Contains(technology));

				Assert.Equal(plausible, analyzer.IsPlausibleMatch(new TypeInformation(driverType, "Acme, Version=1.0.0.0", null), new Asset(model)));
			}
		}

		static DriverTypeAnalyzer[] DriverAnalyzers(BaseServiceManager services)
		{
			return ((ComponentManager)services.GetService(typeof(ComponentManager))).Analyzers.OfType<DriverTypeAnalyzer>().ToArray();
		}
	}
}
