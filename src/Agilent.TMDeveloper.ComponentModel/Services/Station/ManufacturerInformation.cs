using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Information that describes a product, provided by its manufacturer. The information is immutable: a property is
	/// changed by building a new instance through the type converter.
	/// </summary>
	[TypeConverter(typeof(ManufacturerInformationConverter))]
	public class ManufacturerInformation
	{
		#region Private Member Variables

		private readonly string m_Manufacturer;
		private readonly string m_Model;
		private readonly string m_Serial;
		private readonly string m_Options;
		private readonly string m_FirmwareVersion;
		private readonly string m_HardwareRevision;
		private readonly string m_AbbreviatedManufacturer;
		private readonly string m_BrandingName;
		private readonly string m_Description;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an empty instance.
		/// </summary>
		public ManufacturerInformation()
			: this(null, null, null, null, null, null, null, null, null)
		{
		}

		/// <summary>
		/// Initializes an instance; a null value is taken as empty.
		/// </summary>
		public ManufacturerInformation(string manufacturer, string model, string serial, string options,
			string firmwareVersion, string hardwareRevision, string abbreviatedManufacturer, string brandingName,
			string description)
		{
			m_Manufacturer = manufacturer == null ? string.Empty : manufacturer;
			m_Model = model == null ? string.Empty : model;
			m_Serial = serial == null ? string.Empty : serial;
			m_Options = options == null ? string.Empty : options;
			m_FirmwareVersion = firmwareVersion == null ? string.Empty : firmwareVersion;
			m_HardwareRevision = hardwareRevision == null ? string.Empty : hardwareRevision;
			m_AbbreviatedManufacturer = abbreviatedManufacturer == null ? string.Empty : abbreviatedManufacturer;
			m_BrandingName = brandingName == null ? string.Empty : brandingName;
			m_Description = description == null ? string.Empty : description;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the name of the manufacturer.
		/// </summary>
		[Description("The name of the manufacturer.")]
		public string Manufacturer
		{
			get { return m_Manufacturer; }
		}

		/// <summary>
		/// Gets the model.
		/// </summary>
		[Description("The model of the product.")]
		public string Model
		{
			get { return m_Model; }
		}

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		[Description("The serial number of the product.")]
		public string Serial
		{
			get { return m_Serial; }
		}

		/// <summary>
		/// Gets the installed options.
		/// </summary>
		[Description("The options installed in the product.")]
		public string Options
		{
			get { return m_Options; }
		}

		/// <summary>
		/// Gets the firmware version.
		/// </summary>
		[Description("The version of the product's firmware.")]
		public string FirmwareVersion
		{
			get { return m_FirmwareVersion; }
		}

		/// <summary>
		/// Gets the hardware revision.
		/// </summary>
		[Description("The revision of the product's hardware.")]
		public string HardwareRevision
		{
			get { return m_HardwareRevision; }
		}

		/// <summary>
		/// Gets the abbreviated name of the manufacturer.
		/// </summary>
		[Description("The abbreviated name of the manufacturer.")]
		public string AbbreviatedManufacturer
		{
			get { return m_AbbreviatedManufacturer; }
		}

		/// <summary>
		/// Gets the name under which the product is sold.
		/// </summary>
		[Description("The name under which the product is sold.")]
		public string BrandingName
		{
			get { return m_BrandingName; }
		}

		/// <summary>
		/// Gets the description of the product.
		/// </summary>
		[Description("The description of the product.")]
		public string Description
		{
			get { return m_Description; }
		}

		#endregion

		#region Overrides from base class

		/// <summary>
		/// Returns the identity of the product as a subject of calibration: manufacturer, model and serial number,
		/// separated by colons.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}", m_Manufacturer, m_Model, m_Serial);
		}

		#endregion
	}
}
