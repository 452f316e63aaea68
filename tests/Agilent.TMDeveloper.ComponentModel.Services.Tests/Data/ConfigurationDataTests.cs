/*
 * Tests ConfigurationDataManager and its IConfigurationDataService against a real XML file.
 * ConfigurationHost gives each test its own host, points the default file adapter at a file in a
 * temporary folder, and disposes the host before the folder. The tests write values by
 * slash-separated keys, Flush them to the file and Refresh to read them back. They also check
 * hand-written and schema-breaking files, and conversion across cultures and to the default's
 * type. The adapter order is checked in a separate application domain that carries appSettings.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Data
{
	/// <summary>
	/// A host's configuration data manager, its file adapter pointed at a file of a temporary folder.
	/// </summary>
	internal sealed class ConfigurationHost : IDisposable
	{
		/// <summary>
		/// The folder is created along with the host, so the file path exists when the adapter is
		/// pointed at it; Dispose frees the host first, so the folder is deleted only after the
		/// host is done.
		/// </summary>
		public readonly TempFolder Folder = new TempFolder();
		public readonly BaseServiceManager Host = new BaseServiceManager();

		public ConfigurationHost()
		{
			// The adapter is resolved through the host, so it already exists here; pointing it at
			// the temporary file keeps each test on its own file.
			Adapter.Filename = File;
		}

		public string File
		{
			get { return Folder["ConfigurationData.xml"]; }
		}

		public ConfigurationDataManager Manager
		{
			get { return (ConfigurationDataManager)Host.GetService(typeof(ConfigurationDataManager)); }
		}

		public ConfigurationDataFileSystemAdapter Adapter
		{
			get { return (ConfigurationDataFileSystemAdapter)Manager.Adapters["Default"]; }
		}

		public IConfigurationDataService Service
		{
			get { return (IConfigurationDataService)Host.GetService(typeof(IConfigurationDataService)); }
		}

		public void Dispose()
		{
			Host.Dispose();
			Folder.Dispose();
		}
	}

	/// <summary>
	/// Job: values written to the configuration file are read back by key after Flush and Refresh.
	/// </summary>
	public class ConfigurationValuesRoundTrip
	{
		[Fact]
		public void ValuesOfSeveralTypesAreReadBackFromTheFileAndAMissingKeyGivesTheDefault()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				c.Manager.SetData(null, "Station/Bench/Slots", 4);
				c.Manager.SetData(null, "Station/Bench/Gain", 1.25);
				c.Manager.SetData(null, "Station/Name", "North bench");
				c.Manager.SetData(null, "PauseOnFail.Action", false);
				// Flush writes the pending values to the file and Refresh rereads it, so the reads
				// below go through the file.
				c.Manager.Flush();
				c.Manager.Refresh();

				Assert.True(File.Exists(c.File));
				Assert.Equal(4, c.Service.GetData(null, "Station/Bench/Slots", 0));
				Assert.Equal(1.25, c.Service.GetData(null, "Station/Bench/Gain", 0.0));
				Assert.Equal("North bench", c.Service.GetData(null, "Station/Name", ""));
				Assert.Equal(false, c.Service.GetData(null, "PauseOnFail.Action", true));
				// A missing key yields the default passed in, 7, rather than an error.
				Assert.Equal(7, c.Service.GetData(null, "Station/Bench/Missing", 7));
			}
		}
	}

	/// <summary>
	/// Job: a configuration file written by hand (comments, indentation, values at any depth) is read, also as
	/// the policies of the services.
	/// </summary>
	public class ConfigurationFileEditedByHand
	{
		/// <summary>
		/// The content has comments, indentation, nested sections and a value padded with spaces,
		/// and the reads below must see past all of them.
		/// </summary>
		private const string c_File =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<!-- written by hand -->\n" +
			"<TMDeveloperConfigurationDataService xmlns=\"urn:TMDeveloperConfigurationDataServiceSchema\">\n" +
			"  <!-- policies -->\n" +
			"  <value name=\"PauseOnFail.DefaultAction\" type=\"Agilent.TMDeveloper.ComponentModel.Services.Runtime.PauseOnFailActions\">Abort</value>\n" +
			"  <section name=\"Station\">\n" +
			"    <section name=\"Bench\">\n" +
			"      <!-- slots in use -->\n" +
			"      <value name=\"Slots\" type=\"System.Int32\"> 12 </value>\n" +
			"    </section>\n" +
			"  </section>\n" +
			"</TMDeveloperConfigurationDataService>\n";

		[Fact]
		public void AStringWithMarkupCharactersIsStoredAndReadBackAsText()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			using (ConfigurationHost other = new ConfigurationHost())
			{
				// Ampersands and angle brackets must survive the file; the second write to
				// Station/Site checks that replacing an existing value keeps them too.
				c.Manager.SetData(null, "Station/Lab", "R&D <lab>");
				c.Manager.SetData(null, "Station/Site", "North");
				c.Manager.SetData(null, "Station/Site", "Q&A <site>");
				c.Manager.Flush();

				// A second host reads the first host's file, so the values are read from the file
				// and not from the first host's memory.
				other.Adapter.Filename = c.File;
				Assert.Equal("R&D <lab>", other.Service.GetData(null, "Station/Lab", ""));
				Assert.Equal("Q&A <site>", other.Service.GetData(null, "Station/Site", ""));
				// ListData returns values keyed by their full key, here "Station/Lab".
				Assert.Equal("R&D <lab>", other.Manager.ListData(null, "Station")["Station/Lab"]);
			}
		}

		[Fact]
		public void AHandWrittenFileIsReadByKeyAndAsAPolicy()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				File.WriteAllText(c.File, c_File);
				c.Manager.Refresh();

				Assert.Equal(12, c.Service.GetData(null, "Station/Bench/Slots", 0));
				// GetPolicy on any service component reads the configuration value by key, here
				// giving Abort over the default Continue.
				TmServiceComponent anyService = (TmServiceComponent)c.Host.GetService(typeof(PauseManager));
				Assert.Equal(PauseOnFailActions.Abort, anyService.GetPolicy(null, "PauseOnFail.DefaultAction", PauseOnFailActions.Continue));

				// A value set in a hand-written file is written back beside the others.
				c.Manager.SetData(null, "Station/Bench/Slots", 13);
				c.Manager.Flush();
				c.Manager.Refresh();
				Assert.Equal(13, c.Service.GetData(null, "Station/Bench/Slots", 0));
				Assert.Equal(PauseOnFailActions.Abort, c.Service.GetData(null, "PauseOnFail.DefaultAction", PauseOnFailActions.Continue));
			}
		}

		/// <summary>
		/// The file is validated against the schema, and nothing outside it is read while it is loaded.
		/// </summary>
		[Theory]
		[InlineData("<unknown name=\"Slots\" type=\"System.Int32\">1</unknown>")]
		[InlineData("<value type=\"System.Int32\">1</value>")]
		public void AFileThatBreaksTheSchemaIsRefused(string content)
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				File.WriteAllText(c.File,
					"<TMDeveloperConfigurationDataService xmlns=\"urn:TMDeveloperConfigurationDataServiceSchema\">" +
					content + "</TMDeveloperConfigurationDataService>");

				// The error surfaces on the first read, when the file is loaded: an unknown
				// element, or a value with no name attribute, breaks the schema.
				Assert.Throws<System.Xml.Schema.XmlSchemaException>(() => c.Service.GetData(null, "Slots", 0));
			}
		}

		[Fact]
		public void AnExternalEntityIsNotResolved()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				string secret = c.Folder["secret.txt"];
				File.WriteAllText(secret, "42");
				// The document declares an external entity that points at a file beside it; the
				// read is expected to fail with ConfigurationDataSerializationException rather
				// than take 42 from that file.
				File.WriteAllText(c.File,
					"<!DOCTYPE TMDeveloperConfigurationDataService [ <!ENTITY x SYSTEM \"" + new Uri(secret) + "\"> ]>" +
					"<TMDeveloperConfigurationDataService xmlns=\"urn:TMDeveloperConfigurationDataServiceSchema\">" +
					"<value name=\"Slots\" type=\"System.Int32\">&x;</value></TMDeveloperConfigurationDataService>");

				Assert.Throws<ConfigurationDataSerializationException>(() => c.Service.GetData(null, "Slots", 0));
			}
		}
	}

	/// <summary>
	/// Rule: a key names sections and a value, "Section/Sub/Name"; only a value node ends a key.
	/// </summary>
	public class ConfigurationKeyWalk
	{
		[Fact]
		public void KeysOfTheSameNameInOtherSectionsAreKeptApartAndRemovedOneByOne()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				c.Manager.SetData(null, "Name", 1);
				c.Manager.SetData(null, "A/Name", 2);
				c.Manager.SetData(null, "A/B/Name", 3);
				// Writing A/Name again replaces 2 with 20 and leaves Name and A/B/Name alone.
				c.Manager.SetData(null, "A/Name", 20);
				c.Manager.Flush();
				c.Manager.Refresh();

				Assert.Equal(1, c.Service.GetData(null, "Name", 0));
				Assert.Equal(20, c.Service.GetData(null, "A/Name", 0));
				Assert.Equal(3, c.Service.GetData(null, "A/B/Name", 0));
				// A/B names a section, not a value, so the default -1 comes back.
				Assert.Equal(-1, c.Service.GetData(null, "A/B", -1));

				Assert.True(c.Manager.RemoveData(null, "A/Name"));
				// A second removal finds nothing and returns false.
				Assert.False(c.Manager.RemoveData(null, "A/Name"));
				c.Manager.Flush();
				c.Manager.Refresh();
				Assert.Equal(-1, c.Service.GetData(null, "A/Name", -1));
				Assert.Equal(3, c.Service.GetData(null, "A/B/Name", 0));

				XmlDocument written = new XmlDocument();
				written.Load(c.File);
				// Sections A and A/B remain because A/B/Name still exists, hence two section
				// elements.
				Assert.Equal(2, written.GetElementsByTagName("section").Count);
			}
		}

		[Fact]
		public void AValueIsAddedInsideASectionLeftEmpty()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				c.Manager.SetData(null, "A/x", 1);
				Assert.True(c.Manager.RemoveData(null, "A/x"));
				// The value goes into the emptied section A; the read of y at the top level checks
				// that it was not placed at the root.
				c.Manager.SetData(null, "A/y", 2);

				Assert.Equal(2, c.Service.GetData(null, "A/y", 0));
				Assert.Equal(-1, c.Service.GetData(null, "y", -1));
			}
		}

		[Fact]
		public void ListDataGivesTheValuesOfOneSectionByTheirFullKeys()
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				c.Manager.SetData(null, "A/x", 1);
				c.Manager.SetData(null, "A/B/y", "two");
				c.Manager.SetData(null, "C/z", 3);

				// The listing holds values as text, so 1 comes back as "1"; C/z lies outside A and
				// is left out, while a null section lists every value.
				Hashtable list = c.Manager.ListData(null, "A");

				Assert.Equal(2, list.Count);
				Assert.Equal("1", list["A/x"]);
				Assert.Equal("two", list["A/B/y"]);
				Assert.True(c.Manager.ListData(null, null).ContainsKey("C/z"));
			}
		}
	}

	/// <summary>
	/// Rule: values are written in the invariant form of their type and read back as the type of the default.
	/// </summary>
	public class ConfigurationValueConversion
	{
		public static TheoryData<object> Values()
		{
			return new TheoryData<object>
			{
				1234.5,
				new DateTime(2020, 2, 29, 13, 14, 15),
				TimeSpan.FromMinutes(90),
				new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"),
				PauseOnFailActions.Retry,
				"  padded  text  ",
			};
		}

		[Theory]
		[MemberData(nameof(Values))]
		public void AValueIsReadBackAsWrittenWhateverTheCulture(object value)
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// In this culture, decimals are written with a comma, so 1234.5 formatted as "1234,5"
			// would not read back; the test checks that the file text does not depend on the
			// culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (ConfigurationHost c = new ConfigurationHost())
				{
					c.Manager.SetData(null, "V/Value", value);
					c.Manager.Flush();
					c.Manager.Refresh();

					// The default decides the type read back, so a fresh instance of the value's
					// own type is passed; strings get "" because string has no parameterless
					// constructor.
					object defaultValue = (value is string) ? "" : Activator.CreateInstance(value.GetType());
					object read = c.Service.GetData(null, "V/Value", defaultValue);
					// Strings come back trimmed, so "  padded  text  " reads as "padded  text".
					Assert.Equal((value is string) ? ((string)value).Trim() : value, read);
				}
			}
			finally
			{
				// The culture belongs to the thread, so it is restored even when an assertion
				// fails.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// The stored int 42 is read as the default's type: long 42L, string "42", double 42.0; a
		/// null default gives the text "42".
		/// </summary>
		[Theory]
		[InlineData(5L, 42L)]
		[InlineData("", "42")]
		[InlineData(null, "42")]
		[InlineData(0.5, 42.0)]
		public void AValueIsConvertedToTheTypeOfTheDefault(object defaultValue, object expected)
		{
			using (ConfigurationHost c = new ConfigurationHost())
			{
				c.Manager.SetData(null, "V/Int", 42);

				Assert.Equal(expected, c.Service.GetData(null, "V/Int", defaultValue));
			}
		}
	}

	/// <summary>
	/// Rule: the adapters are asked in order; values are written to the default save adapter only, which must be
	/// writable; the application's settings adapter reads appSettings.
	/// </summary>
	public class ConfigurationAdapterOrder
	{
		[Fact]
		public void TheApplicationSettingsAreReadOnlyAndReadWhenTheFileHasNoValue()
		{
			using (TempFolder folder = new TempFolder())
			{
				string config = folder["app.config"];
				File.WriteAllText(config,
					"<configuration><appSettings>" +
					"<add key=\"PauseOnFail.Action\" value=\"false\" />" +
					"<add key=\"Station/Slots\" value=\" 8 \" />" +
					"</appSettings></configuration>");

				// appSettings come from the domain's configuration file, which is set when a
				// domain is created; the new domain shares this base directory so it can load the
				// test assembly.
				AppDomainSetup setup = new AppDomainSetup();
				setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
				setup.ConfigurationFile = config;
				AppDomain domain = AppDomain.CreateDomain("appSettings", null, setup);
				try
				{
					AppSettingsProbe probe = (AppSettingsProbe)domain.CreateInstanceAndUnwrap(
						typeof(AppSettingsProbe).Assembly.FullName, typeof(AppSettingsProbe).FullName);

					// The expected text traces the probe. appSettings give False and a trimmed 8,
					// and a value set in the file wins with 9. After its removal, the appSettings
					// 8 shows again, and writing with the appSettings adapter as save target is
					// refused.
					Assert.Equal("False|8|9|8|read-only", probe.Run(folder["ConfigurationData.xml"]));
				}
				finally
				{
					// Unloading in finally frees the domain even when the probe fails.
					AppDomain.Unload(domain);
				}
			}
		}

		/// <summary>
		/// Runs a host in an application domain whose configuration file has appSettings.
		/// </summary>
		public class AppSettingsProbe : MarshalByRefObject
		{
			public string Run(string file)
			{
				using (BaseServiceManager host = new BaseServiceManager())
				{
					ConfigurationDataManager manager = (ConfigurationDataManager)host.GetService(typeof(ConfigurationDataManager));
					((ConfigurationDataFileSystemAdapter)manager.Adapters["Default"]).Filename = file;

					// The file has neither key yet, so both reads fall through to the appSettings
					// adapter, and its text is converted to the defaults' types, bool and int.
					object action = manager.GetData(null, "PauseOnFail.Action", true);
					object slots = manager.GetData(null, "Station/Slots", 0);
					manager.SetData(null, "Station/Slots", 9);
					object fromFile = manager.GetData(null, "Station/Slots", 0);
					// The removal affects the file's value, and the next read falls back to the
					// appSettings 8.
					manager.RemoveData(null, "Station/Slots");
					object afterRemove = manager.GetData(null, "Station/Slots", 0);

					// With the appSettings adapter as save target, the next SetData is expected to
					// throw ConfigurationDataAccessException, which is recorded as read-only.
					manager.DefaultSaveAdapter = "AppConfigAdapter";
					string readOnly = "written";
					try
					{
						manager.SetData(null, "Station/Slots", 10);
					}
					catch (ConfigurationDataAccessException)
					{
						readOnly = "read-only";
					}
					return action + "|" + slots + "|" + fromFile + "|" + afterRemove + "|" + readOnly;
				}
			}
		}
	}
}
