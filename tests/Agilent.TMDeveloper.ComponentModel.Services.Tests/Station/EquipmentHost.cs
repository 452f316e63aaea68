using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// A descriptor type of the sample file's "Dmm": the holder names it, the catalog would list it.
	/// </summary>
	public class Dmm34401Descriptor : AssetDescriptor
	{
	}

	/// <summary>
	/// A host's service manager whose system configuration points the "LocalConfiguration" adapter of the equipment
	/// service at a file (plus any other service elements given); the services come from it through GetService.
	/// </summary>
	internal sealed class EquipmentHost : IDisposable
	{
		/// <summary>
		/// Two pieces of equipment with their driver sessions; the first has manufacturer, calibration and tracking
		/// information and an asset descriptor.
		/// </summary>
		public const string Sample = @"<ConfigurationInfo>
  <Assets>
    <AssetInfo type='{AssetInfo}'>
      <AcquisitionName>Dmm</AcquisitionName>
      <Availability>Installed</Availability>
      <DetectedVisaResourceName>GPIB0::7::INSTR</DetectedVisaResourceName>
      <ManufacturerInformation>
        <Manufacturer>Agilent Technologies</Manufacturer><Model>34401A</Model><Serial>MY41012345</Serial>
        <FirmwareVersion>A.02.02</FirmwareVersion><Description>Digital multimeter</Description>
      </ManufacturerInformation>
      <CalibrationStatus>
        <ExpirationDate>2027-06-30</ExpirationDate><CalibrationTraceIdentitify>CERT-1234</CalibrationTraceIdentitify>
      </CalibrationStatus>
      <TrackingInformation><TrackingIdentity>TAG-0042</TrackingIdentity></TrackingInformation>
      <AssetDescriptorHolders>
        <AssetDescriptorHolder type='{AssetDescriptorHolder}'><AssetDescriptorType>{Dmm34401Descriptor}</AssetDescriptorType></AssetDescriptorHolder>
      </AssetDescriptorHolders>
      <Sessions>
        <DriverSessionInfo type='{DriverSessionInfo}'>
          <AcquisitionName>DmmIO</AcquisitionName>
          <DriverSessionConfiguration type='{VisaIOSessionConfiguration}'>
            <Description>Front panel</Description><VisaResourceName>GPIB0::7::INSTR</VisaResourceName>
            <LockedAtOpen>True</LockedAtOpen><OpenTimeout>2000</OpenTimeout><Timeout>5000</Timeout>
          </DriverSessionConfiguration>
        </DriverSessionInfo>
      </Sessions>
    </AssetInfo>
    <AssetInfo type='{AssetInfo}'>
      <AcquisitionName>Scope</AcquisitionName>
      <Sessions>
        <DriverSessionInfo type='{DriverSessionInfo}'>
          <AcquisitionName>ScopeDirect</AcquisitionName>
          <DriverSessionConfiguration type='{DirectIOSessionConfiguration}'>
            <Description /><VisaResourceName>USB0::2391::6040::MY54321::INSTR</VisaResourceName>
            <LockedAtOpen>False</LockedAtOpen><OpenTimeout>3000</OpenTimeout><Timeout>3000</Timeout>
          </DriverSessionConfiguration>
        </DriverSessionInfo>
      </Sessions>
    </AssetInfo>
  </Assets>
</ConfigurationInfo>";

		public EquipmentHost(string equipmentFile, params string[] serviceElements)
		{
			XmlDocument configuration = new XmlDocument();
			configuration.LoadXml("<ServiceSystem><EquipmentManager><EquipmentConfigurationAdapters kind='AdapterCollection'>" +
				"<LocalConfiguration><EquipmentConfigurationFile>" + equipmentFile + "</EquipmentConfigurationFile></LocalConfiguration>" +
				"</EquipmentConfigurationAdapters></EquipmentManager>" + string.Concat(serviceElements) + "</ServiceSystem>");
			Services = new BaseServiceManager();
			Services.LoadSystemConfiguration(configuration);
			Equipment = (EquipmentManager)Services.GetService(typeof(EquipmentManager));
			Adapter = (EquipmentConfigurationXmlFileAdapter)Equipment.EquipmentConfigurationAdapters["LocalConfiguration"];
		}

		public BaseServiceManager Services { get; private set; }
		public EquipmentManager Equipment { get; private set; }
		public EquipmentConfigurationXmlFileAdapter Adapter { get; private set; }

		public ConfigurationInfo Configuration
		{
			get { return Equipment.Dom.GetConfiguration(Adapter); }
		}

		public T Service<T>()
		{
			return (T)Services.GetService(typeof(T));
		}

		/// <summary>Writes an equipment configuration file; {TypeName} stands for the type's "FullName, Assembly".</summary>
		public static string WriteFile(string path, string content)
		{
			foreach (Type type in new Type[] { typeof(AssetInfo), typeof(AssetDescriptorHolder), typeof(DriverSessionInfo),
				typeof(VisaIOSessionConfiguration), typeof(DirectIOSessionConfiguration), typeof(Dmm34401Descriptor) })
			{
				content = content.Replace("{" + type.Name + "}", type.FullName + ", " + type.Assembly.GetName().Name);
			}
			File.WriteAllText(path, content);
			return path;
		}

		/// <summary>
		/// Calls an internal method of the equipment service, as the Equipment Explorer (the only caller) does.
		/// </summary>
		public object Call(string method, params object[] args)
		{
			foreach (MethodInfo info in typeof(EquipmentManager).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				ParameterInfo[] parameters = info.GetParameters();
				if (info.Name == method && parameters.Length == args.Length &&
					(args.Length == 0 || parameters[0].ParameterType.IsInstanceOfType(args[0])))
				{
					try
					{
						return info.Invoke(Equipment, args);
					}
					catch (TargetInvocationException e)
					{
						throw e.InnerException;
					}
				}
			}
			throw new MissingMethodException(typeof(EquipmentManager).Name, method);
		}

		/// <summary>Every value of a configuration that its file holds, one line each.</summary>
		public static string Describe(ConfigurationInfo configuration)
		{
			StringBuilder text = new StringBuilder();
			foreach (AssetInfo asset in configuration.Assets)
			{
				ManufacturerInformation m = asset.ManufacturerInformation;
				text.AppendLine(string.Join("|", asset.AcquisitionName, asset.Availability, asset.DetectedVisaResourceName,
					m.Manufacturer, m.Model, m.Serial, m.Options, m.FirmwareVersion, m.HardwareRevision, m.AbbreviatedManufacturer,
					m.BrandingName, m.Description, asset.CalibrationStatus.ExpirationDate.ToString("u"),
					asset.CalibrationStatus.CalibrationTraceIdentitify, asset.TrackingInformation.TrackingIdentity));
				foreach (AssetDescriptorHolder holder in asset.AssetDescriptorHolders)
				{
					text.AppendLine("  descriptor " + holder.AssetDescriptorType.FullName + ", " + holder.AssetDescriptorType.AssemblyName);
				}
				foreach (DriverSessionInfo session in asset.Sessions)
				{
					text.AppendLine("  session " + session.AcquisitionName + " " + session.DriverSessionConfiguration.GetType().Name);
					foreach (System.ComponentModel.PropertyDescriptor property in
						System.ComponentModel.TypeDescriptor.GetProperties(session.DriverSessionConfiguration))
					{
						text.AppendLine("    " + property.Name + "=" + property.Converter.ConvertToInvariantString(property.GetValue(session.DriverSessionConfiguration)));
					}
				}
			}
			return text.ToString();
		}

		public void Dispose()
		{
			Services.Dispose();
		}
	}
}
