/*
 * Covers two sets of rules for adapter collections. The first loads service configuration XML into
 * a BaseServiceManager before the manager is first requested, then checks the order, settings and
 * lookup of the ConfigurationDataManager's adapters, and that an adapter reaches its owner's
 * services through its site. The second builds an AdapterCollection directly and records, in
 * order, every typed and untyped added and removed event it raises.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rule: the service configuration XML (comments allowed) names adapters by element; "add" puts a new adapter at
	/// its position (past the end: last), "remove" takes one out, and each is then found by its name.
	/// </summary>
	public class AdapterNamingAndLookup
	{
		/// <summary>
		/// Full type name and assembly simple name, the form the type attribute of an "add" element
		/// is given in.
		/// </summary>
		internal static readonly string FileAdapterType = TypeName(typeof(ConfigurationDataFileSystemAdapter));

		internal static string TypeName(Type type)
		{
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}

		internal static XmlDocument Configuration(string services)
		{
			XmlDocument document = new XmlDocument();
			// Wraps the service elements in a ServiceSystem root, as LoadUserConfiguration takes
			// them.
			document.LoadXml("<ServiceSystem>" + services + "</ServiceSystem>");
			return document;
		}

		internal static string Names(AdapterCollection adapters)
		{
			List<string> names = new List<string>();
			foreach (ServiceAdapter adapter in adapters)
			{
				names.Add(adapter.AdapterName);
			}
			// Names joined by commas in collection order, for example "Default,Second".
			return string.Join(",", names.ToArray());
		}

		/// <summary>
		/// Position 0 puts Second before Default; 9 is past the end of a one-adapter collection, so
		/// Second goes last.
		/// </summary>
		[Theory]
		[InlineData(0, "Second,Default")]
		[InlineData(9, "Default,Second")]
		public void AnAddedAdapterTakesItsPositionAndIsFoundByName(int position, string order)
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				// The configuration must be loaded before the manager is first requested by
				// GetService; the XML comments inside the elements must not disturb the parsing.
				host.LoadUserConfiguration(Configuration(
					"<ConfigurationDataManager><!-- edited by hand --><Adapters kind=\"AdapterCollection\">" +
					"<AppConfigAdapter action=\"remove\" />" +
					"<Second action=\"add\" type=\"" + FileAdapterType + "\" position=\"" + position + "\">" +
					"<Filename>" + folder["second.xml"] + "</Filename></Second>" +
					"<Default><!-- the test's file --><Filename>" + folder["default.xml"] + "</Filename></Default>" +
					"</Adapters></ConfigurationDataManager>"));

				ConfigurationDataManager manager = (ConfigurationDataManager)host.GetService(typeof(IConfigurationDataService));

				Assert.Equal(order, Names(manager.Adapters));
				Assert.Equal(folder["second.xml"], ((ConfigurationDataFileSystemAdapter)manager.Adapters["Second"]).Filename);
				Assert.Equal(folder["default.xml"], ((ConfigurationDataFileSystemAdapter)manager.Adapters["Default"]).Filename);
				// The removed adapter's name now looks up null.
				Assert.Null(manager.Adapters["AppConfigAdapter"]);
			}
		}

		[Fact]
		public void AnAdapterOfAnotherKindIsRefused()
		{
			using (BaseServiceManager host = new BaseServiceManager())
			{
				host.LoadUserConfiguration(Configuration(
					"<ConfigurationDataManager><Adapters kind=\"AdapterCollection\">" +
					"<Stray action=\"add\" type=\"" + TypeName(typeof(ServiceAdapter)) + "\" />" +
					"</Adapters></ConfigurationDataManager>"));

				Assert.Throws<ArgumentException>(() => host.GetService(typeof(ConfigurationDataManager)));
			}
		}

		/// <summary>
		/// An adapter's site leads to its owner's host: the equipment configuration adapter finds its manager so.
		/// </summary>
		[Fact]
		public void AnAdapterFindsItsOwnersServicesThroughItsCollection()
		{
			using (BaseServiceManager host = new BaseServiceManager())
			{
				// Default configuration only: no user configuration is loaded.
				EquipmentManager station = (EquipmentManager)host.GetService(typeof(EquipmentManager));
				EquipmentConfigurationAdapter local = station.EquipmentConfigurationAdapters["LocalConfiguration"];

				Assert.Same(station, local.EquipmentManager);
				// The service reached through the adapter's site is the same instance the host
				// returns.
				Assert.Same(host.GetService(typeof(IConfigurationDataService)), local.Site.GetService(typeof(IConfigurationDataService)));
			}
		}
	}

	/// <summary>
	/// Rule: adding and removing an adapter, one by one or by Clear, raises the typed event (the managers listen to
	/// it) and the untyped one (the service editor listens to it) once each.
	/// </summary>
	public class AdapterCollectionEvents
	{
		[Fact]
		public void AddRemoveAndClearRaiseBothEventsOncePerAdapter()
		{
			// No owner, so the events alone are under test.
			AdapterCollection<ConfigurationDataAdapter> adapters = new AdapterCollection<ConfigurationDataAdapter>(null);
			List<string> seen = new List<string>();
			adapters.AdapterAdded += (sender, e) => seen.Add("+" + e.Adapter.AdapterName);
			adapters.AdapterRemoved += (sender, e) => seen.Add("-" + e.Adapter.AdapterName);
			// The same collection seen as its untyped base, so both sets of handlers are attached
			// to one object.
			AdapterCollection untyped = adapters;
			untyped.AdapterAdded += (sender, e) => seen.Add("+untyped " + e.Adapter.AdapterName);
			untyped.AdapterRemoved += (sender, e) => seen.Add("-untyped " + e.Adapter.AdapterName);

			// Names are given through the property or through the Add overload that takes one.
			ConfigurationDataAdapter first = new ConfigurationDataAppConfigFileAdapter();
			first.AdapterName = "First";
			adapters.Add(first);
			adapters.Add(new ConfigurationDataAppConfigFileAdapter(), "Second");
			adapters.Add(new ConfigurationDataAppConfigFileAdapter(), "Third");
			adapters.Remove(first);
			// A second removal of an adapter no longer present raises nothing.
			adapters.Remove(first);
			adapters.Clear();

			// For each adapter the untyped event comes before the typed one; Clear removes Second
			// and then Third.
			Assert.Equal("+untyped First,+First,+untyped Second,+Second,+untyped Third,+Third,-untyped First,-First," +
				"-untyped Second,-Second,-untyped Third,-Third", string.Join(",", seen.ToArray()));
			Assert.Equal(0, adapters.Count);
			// Removal also clears the adapter's site.
			Assert.Null(first.Site);
		}
	}
}
