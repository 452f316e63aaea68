using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// A descriptor type of the sample file's "Dmm": the holder names it, the catalog would list it.
	/// </summary>
	public class Dmm34401Descriptor : AssetDescriptor
	{
	}

	/// <summary>
	/// The equipment configuration file of the station tests.
	/// </summary>
	internal static class SampleEquipment
	{
		/// <summary>
		/// Two pieces of equipment with their driver sessions; the first has manufacturer, calibration and tracking
		/// information and an asset descriptor.
		/// </summary>
		public static readonly string Xml = @"<ConfigurationInfo>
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
</ConfigurationInfo>".Replace("{Dmm34401Descriptor}", EquipmentFile.TypeName(typeof(Dmm34401Descriptor)));

		/// <summary>Writes the sample file.</summary>
		public static string Write(string path)
		{
			// Returns the path, so callers pass it straight to EquipmentHost. The other station
			// tests depend on this content: session DmmIO on GPIB0::7::INSTR, locked at open, with
			// timeouts 2000 and 5000. They also depend on Scope having only session ScopeDirect
			// and no manufacturer, calibration or tracking information. Changing a name or value
			// here breaks their assertions.
			return EquipmentFile.Write(path, Xml);
		}
	}
}
