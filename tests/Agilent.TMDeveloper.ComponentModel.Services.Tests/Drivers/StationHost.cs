using System;
using System.IO;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// A host with two simulated instruments and an equipment configuration file of one asset, "Dmm", whose driver
	/// sessions are given as XML. The instrument list and the configuration file live in a TempFolder; the
	/// TM_SIMULATED_INSTRUMENTS variable is restored on Dispose.
	/// </summary>
	internal sealed class StationHost : IDisposable
	{
		public const string Dmm = "GPIB0::7::INSTR";
		public const string DmmIdentity = "Agilent Technologies,34401A,MY41012345,A.02.02";
		public const string Scope = "USB0::2391::6040::MY54321::INSTR";
		public const string Absent = "GPIB0::9::INSTR";

		private const string Variable = "TM_SIMULATED_INSTRUMENTS";
		private readonly string m_OldList = Environment.GetEnvironmentVariable(Variable);
		private readonly TempFolder m_Folder = new TempFolder();

		public StationHost(params string[] sessions)
		{
			File.WriteAllLines(m_Folder["instruments.txt"], new string[] {
				Dmm + "=" + DmmIdentity,
				Scope + "=Agilent Technologies,DSO-X 2024A,MY54321,02.41" });
			Environment.SetEnvironmentVariable(Variable, m_Folder["instruments.txt"]);

			File.WriteAllText(m_Folder["equipment.xml"], "<ConfigurationInfo><Assets><AssetInfo type=\"" + TypeName(typeof(AssetInfo)) +
				"\"><AcquisitionName>Dmm</AcquisitionName><Sessions>" + string.Concat(sessions) + "</Sessions></AssetInfo></Assets></ConfigurationInfo>");

			Services = new BaseServiceManager();
			Equipment = (EquipmentManager)Services.GetService(typeof(EquipmentManager));
			Adapter = (EquipmentConfigurationFileAdapter)Equipment.EquipmentConfigurationAdapters["LocalConfiguration"];
			Adapter.EquipmentConfigurationFile = m_Folder["equipment.xml"];
		}

		public BaseServiceManager Services { get; private set; }
		public EquipmentManager Equipment { get; private set; }
		public EquipmentConfigurationFileAdapter Adapter { get; private set; }

		public IDriverSessionService Drivers
		{
			get { return (IDriverSessionService)Services.GetService(typeof(IDriverSessionService)); }
		}

		public ConfigurationInfo Configuration
		{
			get { return Equipment.Dom.GetConfiguration(Adapter); }
		}

		public AssetInfo Asset(string acquisitionName)
		{
			foreach (AssetInfo asset in Configuration.Assets)
			{
				if (asset.AcquisitionName == acquisitionName)
					return asset;
			}
			return null;
		}

		/// <summary>The property elements of a VisaIO, DirectIO or Jedi session.</summary>
		public const string IO = "<LockedAtOpen>False</LockedAtOpen><OpenTimeout>2000</OpenTimeout><Timeout>1000</Timeout>";

		/// <summary>A driver session of the equipment configuration file; values are its property elements.</summary>
		public static string Session(string name, Type configurationType, string resource, string values)
		{
			return string.Format("<DriverSessionInfo type=\"{0}\"><AcquisitionName>{1}</AcquisitionName>" +
				"<DriverSessionConfiguration type=\"{2}\"><Description /><VisaResourceName>{3}</VisaResourceName>{4}" +
				"</DriverSessionConfiguration></DriverSessionInfo>",
				TypeName(typeof(DriverSessionInfo)), name, TypeName(configurationType), resource, values);
		}

		/// <summary>The DriverType property element.</summary>
		public static string DriverType(Type driverType)
		{
			return "<DriverType>" + driverType.AssemblyQualifiedName + "</DriverType>";
		}

		private static string TypeName(Type type)
		{
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}

		public void Dispose()
		{
			// save what changed: closing would ask in a message box otherwise
			Equipment.AutoSaveAll();
			Services.Dispose();
			Environment.SetEnvironmentVariable(Variable, m_OldList);
			m_Folder.Dispose();
		}
	}
}
