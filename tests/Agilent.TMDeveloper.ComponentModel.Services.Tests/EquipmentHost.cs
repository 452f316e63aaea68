using System;
using System.IO;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// A host's service manager whose system configuration points the "LocalConfiguration" adapter of the equipment
	/// service at a file (plus any other service elements given); the services come from it through GetService.
	/// </summary>
	internal class EquipmentHost : IDisposable
	{
		/// <summary>
		/// The file path and the service elements are put into the XML unescaped, so a path holding
		/// '&lt;' or '&amp;' makes LoadXml fail. The service elements become siblings of
		/// EquipmentManager.
		/// </summary>
		public EquipmentHost(string equipmentFile, params string[] serviceElements)
		{
			XmlDocument configuration = new XmlDocument();
			configuration.LoadXml("<ServiceSystem><EquipmentManager><EquipmentConfigurationAdapters kind='AdapterCollection'>" +
				"<LocalConfiguration><EquipmentConfigurationFile>" + equipmentFile + "</EquipmentConfigurationFile></LocalConfiguration>" +
				"</EquipmentConfigurationAdapters></EquipmentManager>" + string.Concat(serviceElements) + "</ServiceSystem>");
			Services = new BaseServiceManager();
			// The configuration is loaded before any service is fetched, so the EquipmentManager
			// fetched next has the "LocalConfiguration" adapter the cast needs.
			Services.LoadSystemConfiguration(configuration);
			Equipment = (EquipmentManager)Services.GetService(typeof(EquipmentManager));
			Adapter = (EquipmentConfigurationXmlFileAdapter)Equipment.EquipmentConfigurationAdapters["LocalConfiguration"];
		}

		public BaseServiceManager Services { get; private set; }
		public EquipmentManager Equipment { get; private set; }
		public EquipmentConfigurationXmlFileAdapter Adapter { get; private set; }

		public ConfigurationInfo Configuration
		{
			// Fetched again from the Dom on every call, for this adapter's file.
			get { return Equipment.Dom.GetConfiguration(Adapter); }
		}

		public T Service<T>()
		{
			return (T)Services.GetService(typeof(T));
		}

		public virtual void Dispose()
		{
			Services.Dispose();
		}
	}

	/// <summary>
	/// The text of an equipment configuration file.
	/// </summary>
	internal static class EquipmentFile
	{
		/// <summary>The property elements of a VisaIO, DirectIO or Jedi session.</summary>
		public const string IO = "<LockedAtOpen>False</LockedAtOpen><OpenTimeout>2000</OpenTimeout><Timeout>1000</Timeout>";

		/// <summary>Writes the file; {TypeName} stands for the "FullName, Assembly" of a type of the station model.</summary>
		public static string Write(string path, string content)
		{
			// Only these five types' placeholders are replaced; any other {Name} stays in the file
			// as written.
			foreach (Type type in new Type[] { typeof(AssetInfo), typeof(AssetDescriptorHolder), typeof(DriverSessionInfo),
				typeof(VisaIOSessionConfiguration), typeof(DirectIOSessionConfiguration) })
			{
				content = content.Replace("{" + type.Name + "}", TypeName(type));
			}
			File.WriteAllText(path, content);
			return path;
		}

		/// <summary>A file of the pieces of equipment given.</summary>
		public static string Assets(params string[] assets)
		{
			return "<ConfigurationInfo><Assets>" + string.Concat(assets) + "</Assets></ConfigurationInfo>";
		}

		/// <summary>A piece of equipment with its driver sessions.</summary>
		public static string Asset(string name, params string[] sessions)
		{
			// The asset's type is written out here rather than left as a {AssetInfo} placeholder.
			return "<AssetInfo type='" + TypeName(typeof(AssetInfo)) + "'><AcquisitionName>" + name + "</AcquisitionName><Sessions>" +
				string.Concat(sessions) + "</Sessions></AssetInfo>";
		}

		/// <summary>A driver session; values are its property elements.</summary>
		public static string Session(string name, Type configurationType, string resource, string values)
		{
			// The resource name comes before the property elements in values.
			return string.Format("<DriverSessionInfo type='{0}'><AcquisitionName>{1}</AcquisitionName>" +
				"<DriverSessionConfiguration type='{2}'><Description /><VisaResourceName>{3}</VisaResourceName>{4}" +
				"</DriverSessionConfiguration></DriverSessionInfo>",
				TypeName(typeof(DriverSessionInfo)), name, TypeName(configurationType), resource, values);
		}

		/// <summary>The DriverType property element.</summary>
		public static string DriverType(Type driverType)
		{
			// Uses the full assembly-qualified name, with version, culture and key, unlike
			// TypeName.
			return "<DriverType>" + driverType.AssemblyQualifiedName + "</DriverType>";
		}

		/// <summary>A type as the file names it: "FullName, Assembly".</summary>
		public static string TypeName(Type type)
		{
			// For example, a type Bench.Gain in assembly Bench gives "Bench.Gain, Bench", with no
			// version, culture or key.
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}
	}

	/// <summary>
	/// The instruments the VISA stand-in simulates (TM_SIMULATED_INSTRUMENTS), listed in a file as
	/// "resource=*IDN? answer"; the variable is restored on Dispose.
	/// </summary>
	internal sealed class SimulatedInstruments : IDisposable
	{
		private const string Variable = "TM_SIMULATED_INSTRUMENTS";
		/// <summary>
		/// Read when the object is created, before the constructor sets the variable. Dispose then
		/// puts back the earlier value; a null value removes the variable.
		/// </summary>
		private readonly string m_OldList = Environment.GetEnvironmentVariable(Variable);

		public SimulatedInstruments(string file, params string[] instruments)
		{
			File.WriteAllLines(file, instruments);
			Environment.SetEnvironmentVariable(Variable, file);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(Variable, m_OldList);
		}
	}
}
