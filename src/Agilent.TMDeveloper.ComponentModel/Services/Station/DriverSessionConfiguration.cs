using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The configuration of a driver session: what opens an instrument driver on an instrument. There is one derived
	/// class for each driver technology. A configuration is immutable; its value (equality and hash code) makes it
	/// usable as a key of the driver cache. A property is changed by building a new configuration through the type
	/// converter of the derived class.
	/// </summary>
	[Serializable]
	public abstract class DriverSessionConfiguration
	{
		#region Private Member Variables

		private readonly string m_Description = string.Empty;
		private readonly VisaAddress m_VisaResourceName;
		private readonly TypeInformation m_DriverType = TypeInformation.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new configuration without description, VISA resource name and driver type.
		/// </summary>
		protected DriverSessionConfiguration()
		{
		}

		/// <summary>
		/// Initializes a new configuration for a VISA resource, without description and driver type.
		/// </summary>
		/// <param name="visaResourceName">The VISA resource name of the instrument; empty for none.</param>
		protected DriverSessionConfiguration(string visaResourceName)
			: this(string.Empty, visaResourceName, TypeInformation.Empty)
		{
		}

		/// <summary>
		/// Initializes a new configuration.
		/// </summary>
		/// <param name="description">The description of the session.</param>
		/// <param name="visaResourceName">The VISA resource name of the instrument; empty for none.</param>
		/// <param name="driverType">The type of the driver the session opens.</param>
		protected DriverSessionConfiguration(string description, string visaResourceName, TypeInformation driverType)
		{
			m_Description = description == null ? string.Empty : description;
			m_VisaResourceName = VisaAddress.TryParse(visaResourceName);
			m_DriverType = driverType == null ? TypeInformation.Empty : driverType;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the description of the session.
		/// </summary>
		[Description("Describes the driver session.")]
		public string Description
		{
			get { return m_Description; }
		}

		/// <summary>
		/// Gets the VISA address of the instrument, or null when none is configured.
		/// </summary>
		[Description("The VISA resource name of the instrument the session opens.")]
		public VisaAddress VisaResourceName
		{
			get { return m_VisaResourceName; }
		}

		/// <summary>
		/// Gets the type of the driver the session opens.
		/// </summary>
		[Description("The type of the instrument driver the session opens.")]
		public TypeInformation DriverType
		{
			get { return m_DriverType; }
		}

		/// <summary>
		/// Gets the name of the assembly of the driver type.
		/// </summary>
		[Description("The assembly of the instrument driver type.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DriverAssemblyName
		{
			get { return m_DriverType.AssemblyName; }
		}

		/// <summary>
		/// Gets the full name of the driver type, as a program names it to acquire the driver.
		/// </summary>
		[Description("The type name a program uses to acquire the instrument driver.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProgrammaticType
		{
			get { return m_DriverType.FullName; }
		}

		#endregion

		#region Overrides from base class

		/// <summary>
		/// Checks whether the object is a configuration with the same description, VISA address and driver type.
		/// </summary>
		public override bool Equals(object obj)
		{
			DriverSessionConfiguration s = obj as DriverSessionConfiguration;
			if (s == null || s.GetType() != this.GetType())
			{
				return false;
			}
			return s.m_Description.Equals(m_Description) &&
				object.Equals(s.m_VisaResourceName, m_VisaResourceName) &&
				s.m_DriverType.Equals(m_DriverType);
		}

		/// <summary>
		/// Retrieves the hash code of the configuration's value.
		/// </summary>
		public override int GetHashCode()
		{
			int hcode = m_Description.GetHashCode();
			if (m_VisaResourceName != null)
			{
				hcode ^= m_VisaResourceName.GetHashCode();
			}
			hcode ^= m_DriverType.GetHashCode();
			return hcode;
		}

		#endregion
	}
}
