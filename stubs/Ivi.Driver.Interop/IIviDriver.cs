// Stands in for Ivi.Driver.Interop.IIviDriver, the IVI-COM interop interface that every IVI-COM instrument driver
// implements (IVI Foundation shared components, Ivi.Driver.Interop.dll), which no package serves. Only the members
// that open and close a driver session are given.
namespace Ivi.Driver.Interop
{
	/// <summary>
	/// The inherent interface of an IVI-COM instrument driver.
	/// </summary>
	public interface IIviDriver
	{
		/// <summary>
		/// Opens the I/O session to the instrument and initializes the driver.
		/// </summary>
		/// <param name="ResourceName">The VISA resource name or IVI logical name of the instrument.</param>
		/// <param name="IdQuery">Whether to verify that the instrument is one the driver supports.</param>
		/// <param name="Reset">Whether to reset the instrument.</param>
		/// <param name="OptionString">Driver options, as "Name=Value" pairs separated by commas.</param>
		void Initialize(string ResourceName, bool IdQuery, bool Reset, string OptionString);

		/// <summary>
		/// Closes the I/O session to the instrument.
		/// </summary>
		void Close();

		/// <summary>
		/// Gets whether the driver is initialized (a session is open).
		/// </summary>
		bool Initialized { get; }
	}
}
