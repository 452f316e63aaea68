/*
 * Tests that the component manager, pointed by ComponentAssembly.Catalog at a temporary folder,
 * builds its catalog of component types from the assemblies found there. Each test compiles one or
 * more assemblies, runs a refresh and reads the catalog through ComponentParts.Rows, whose second
 * argument filters the rows. Between them the tests check the catalog's columns, the events and
 * busy state of an asynchronous refresh, how a missing base class assembly is reported, and which
 * file names are left out of the scan.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// Job 1: the component catalog built from the assemblies in the folders of the "Default" adapter.
	/// </summary>
	public class CatalogRefreshTests
	{
		/// <summary>
		/// Upper bound on waiting for the background refresh, long enough for a slow machine while
		/// a hang still ends the test.
		/// </summary>
		static readonly TimeSpan Generous = TimeSpan.FromSeconds(60);

		[Fact]
		public void Refresh_lists_each_component_type_with_its_category_and_technology()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager services = new BaseServiceManager())
			{
				string assembly = ComponentParts.Compile(folder.Path);
				ComponentManager manager = ComponentAssembly.Catalog(services, folder.Path);

				manager.Refresh();

				DataView rows = ComponentParts.Rows(manager, null);
				// Each row is joined as TypeName|Category|ResourceKind|Technology|ITmExecutable,
				// and the rows are sorted ordinally so the check does not depend on catalog order.
				// An empty field leaves nothing between two bars, e.g.
				// "Acme.PowerLimit|Limit|||False".
				Assert.Equal(new string[] {
					"Acme.Dmm34401|IVI-COM|DriverType|IVI-COM|False",
					"Acme.IPowerPath|ConnectionInterface|ConnectionInterface||False",
					"Acme.PowerLimit|Limit|||False",
					"Acme.PowerModule|ConnectionModule|Configuration||False",
					"Acme.PowerTest|Test|||True",
					"Acme.Scope1234|Jedi.Net-Driver|DriverType|Jedi.Net-Driver|False" },
					rows.Cast<DataRowView>().Select(r => string.Join("|", r["TypeName"], r["Category"], r["ResourceKind"],
						r[DriverTypeAnalyzer.TechnologyDataColumnName], r["ITmExecutable"])).OrderBy(s => s, StringComparer.Ordinal));
				// Narrows the view's existing filter to the single PowerModule row.
				rows.RowFilter += " AND TypeName = 'Acme.PowerModule'";
				// Each entry in the Interfaces column follows a '|', so the value starts with one;
				// the assembly's simple name is the file name without its extension.
				Assert.StartsWith("|Acme.IPowerPath, " + Path.GetFileNameWithoutExtension(assembly) + ",", (string)rows[0]["Interfaces"]);
				// CodeBase holds a URI; LocalPath turns it back into a file path to compare with
				// the compiled file.
				Assert.Equal(assembly, new Uri((string)rows[0]["CodeBase"]).LocalPath);
				Assert.Empty(manager.RefreshErrors);
			}
		}

		[Fact]
		public void Asynchronous_refresh_raises_the_events_and_ends_not_busy()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager services = new BaseServiceManager())
			{
				ComponentParts.Compile(folder.Path);
				ComponentManager manager = ComponentAssembly.Catalog(services, folder.Path);
				int refreshing = 0, changing = 0, changed = 0;
				manager.ManagerRefreshing += delegate { Interlocked.Increment(ref refreshing); };
				manager.DataViewChanging += delegate { Interlocked.Increment(ref changing); };
				manager.DataViewChanged += delegate { Interlocked.Increment(ref changed); };

				manager.FastRefresh(true);

				// Checked without waiting, so ManagerRefreshing must have been raised once per
				// adapter before FastRefresh returned.
				Assert.Equal(manager.Adapters.Count, refreshing);
				Assert.True(SpinWait.SpinUntil(() => !manager.IsBusy(), Generous));
				Assert.Equal(6, ComponentParts.Rows(manager, null).Count);
				// Every DataViewChanging is expected to be followed by a DataViewChanged, with at
				// least one pair.
				Assert.True(changed > 0 && changed == changing);
			}
		}

		/// <summary>
		/// With beside true, Bases.dll sits in the scanned folder. With false it sits one level up,
		/// outside the scan, so the types of Derived.dll cannot load: no row is listed and exactly
		/// one error naming that file is reported.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void A_base_class_assembly_is_found_beside_the_component_or_the_failure_is_reported(bool beside)
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager services = new BaseServiceManager())
			{
				string components = Directory.CreateDirectory(folder["components"]).FullName;
				string baseAssembly = ComponentAssembly.Compile(Path.Combine(beside ? components : folder.Path, "Bases.dll"),
					"namespace Bases { public class Base : System.ComponentModel.Component { } }");
				string derived = ComponentAssembly.Compile(Path.Combine(components, "Derived.dll"),
					"[Agilent.TMFramework.ComponentModel.TmComponentCategory(\"Test\")] public class Derived : Bases.Base { }", baseAssembly);
				ComponentManager manager = ComponentAssembly.Catalog(services, components);

				manager.Refresh();

				Assert.Equal(beside ? 1 : 0, ComponentParts.Rows(manager, "TypeName = 'Derived'").Count);
				Assert.Equal(beside ? new object[0] : new object[] { "Could not load types in assembly " + derived + ". Assembly containing base/interfaces may be missing." },
					manager.RefreshErrors);
			}
		}

		/// <summary>
		/// The same assembly is scanned under each file name. Only the plain name lists its six
		/// types; names starting with a framework prefix list none.
		/// </summary>
		[Theory]
		[InlineData("Acme.dll", true)]
		[InlineData("System.Acme.dll", false)]
		[InlineData("Microsoft.Acme.dll", false)]
		[InlineData("mscorlib.Acme.dll", false)]
		[InlineData("Agilent.TMFramework.ComponentModel.Acme.dll", false)]
		[InlineData("Agilent.TMDeveloper.ComponentModel.Acme.dll", false)]
		public void Assemblies_named_as_framework_assemblies_are_not_scanned(string fileName, bool listed)
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager services = new BaseServiceManager())
			{
				string compiled = ComponentParts.Compile(folder.Path);
				string components = Directory.CreateDirectory(folder["components"]).FullName;
				File.Copy(compiled, Path.Combine(components, fileName));
				ComponentManager manager = ComponentAssembly.Catalog(services, components);

				manager.Refresh();

				Assert.Equal(listed ? 6 : 0, ComponentParts.Rows(manager, null).Count);
			}
		}
	}
}
