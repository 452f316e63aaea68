namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The interface through which a VISA resource is reached, as its resource name tells.
	/// </summary>
	public enum VisaAddressType
	{
		/// <summary>
		/// GPIB, e.g. "GPIB0::7::INSTR".
		/// </summary>
		Gpib,
		/// <summary>
		/// VXI through a GPIB-VXI controller, e.g. "GPIB-VXI0::24::INSTR".
		/// </summary>
		GpibVxi,
		/// <summary>
		/// VXI, e.g. "VXI0::24::INSTR".
		/// </summary>
		Vxi,
		/// <summary>
		/// The VXI servant of the controller, e.g. "VXI0::SERVANT".
		/// </summary>
		VXIServant,
		/// <summary>
		/// PXI, e.g. "PXI0::15::INSTR".
		/// </summary>
		Pxi,
		/// <summary>
		/// The PXI servant of the controller, e.g. "PXI0::SERVANT".
		/// </summary>
		PXIServant,
		/// <summary>
		/// Serial, e.g. "ASRL1::INSTR".
		/// </summary>
		Serial,
		/// <summary>
		/// LAN (TCP/IP), e.g. "TCPIP0::192.168.1.5::inst0::INSTR".
		/// </summary>
		Lan,
		/// <summary>
		/// USB, e.g. "USB0::0x0957::0x0607::MY12345678::INSTR".
		/// </summary>
		Usb,
		/// <summary>
		/// An alias that VISA resolves to a resource name, e.g. "MyDmm".
		/// </summary>
		Alias
	}
}
