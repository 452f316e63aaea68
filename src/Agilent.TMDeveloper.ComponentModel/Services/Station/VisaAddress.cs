using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The VISA address of an instrument: its VISA resource name and the interface that name goes through.
	/// Two addresses are equal when their resource names are equal, ignoring case as VISA does.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Utility.VisaAddressConverter))]
	public class VisaAddress
	{
		#region Private Member Variables

		private static readonly Regex s_ResourceNamePattern = new Regex(
			@"^(?<interface>GPIB-VXI|GPIB|VXI|PXI|ASRL|TCPIP|USB)\d*(::(?<rest>.*))?$",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		private static readonly Regex s_AliasPattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

		private readonly string m_ResourceName;
		private readonly VisaAddressType m_InterfaceType;

		#endregion

		#region Constructors

		private VisaAddress(string resourceName, VisaAddressType interfaceType)
		{
			m_ResourceName = resourceName;
			m_InterfaceType = interfaceType;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the VISA resource name, e.g. "GPIB0::7::INSTR".
		/// </summary>
		public string ResourceName
		{
			get { return m_ResourceName; }
		}

		/// <summary>
		/// Gets the interface through which the resource is reached.
		/// </summary>
		public VisaAddressType InterfaceType
		{
			get { return m_InterfaceType; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Makes the VISA address of a VISA resource name or alias.
		/// </summary>
		/// <param name="resourceName">The VISA resource name, e.g. "GPIB0::7::INSTR", or a VISA alias.</param>
		/// <returns>The address, or null when the text is empty or neither a VISA resource name nor an alias.</returns>
		public static VisaAddress TryParse(string resourceName)
		{
			if (resourceName == null)
			{
				return null;
			}
			string name = resourceName.Trim();
			Match match = s_ResourceNamePattern.Match(name);
			if (match.Success)
			{
				bool servant = match.Groups["rest"].Value.Equals("SERVANT", StringComparison.OrdinalIgnoreCase);
				switch (match.Groups["interface"].Value.ToUpperInvariant())
				{
					case "GPIB":
						return new VisaAddress(name, VisaAddressType.Gpib);
					case "GPIB-VXI":
						return new VisaAddress(name, VisaAddressType.GpibVxi);
					case "VXI":
						return new VisaAddress(name, servant ? VisaAddressType.VXIServant : VisaAddressType.Vxi);
					case "PXI":
						return new VisaAddress(name, servant ? VisaAddressType.PXIServant : VisaAddressType.Pxi);
					case "ASRL":
						return new VisaAddress(name, VisaAddressType.Serial);
					case "TCPIP":
						return new VisaAddress(name, VisaAddressType.Lan);
					default:
						return new VisaAddress(name, VisaAddressType.Usb);
				}
			}
			if (s_AliasPattern.IsMatch(name))
			{
				return new VisaAddress(name, VisaAddressType.Alias);
			}
			return null;
		}

		/// <summary>
		/// Returns the VISA resource name.
		/// </summary>
		public override string ToString()
		{
			return m_ResourceName;
		}

		/// <summary>
		/// Checks whether the object is a VISA address with the same resource name (ignoring case).
		/// </summary>
		public override bool Equals(object obj)
		{
			VisaAddress address = obj as VisaAddress;
			return address != null && string.Equals(address.m_ResourceName, m_ResourceName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Retrieves the hash code of the resource name (ignoring case).
		/// </summary>
		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(m_ResourceName);
		}

		#endregion
	}
}
