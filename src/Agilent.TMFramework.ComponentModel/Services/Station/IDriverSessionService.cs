using System;
using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMFramework.ComponentModel.Services.Station
{
	/// <summary>
	/// A service that gives the named driver sessions of the station equipment, and live instrument drivers for them.
	/// </summary>
	public interface IDriverSessionService
	{
		/// <summary>
		/// Gets the configuration of a named driver session.
		/// </summary>
		/// <param name="requestor">The object requesting the session, or null.</param>
		/// <param name="sessionName">The driver session name.</param>
		/// <returns>The session configuration.</returns>
		DriverSessionConfiguration GetSessionConfiguration(object requestor, string sessionName);

		/// <summary>
		/// Gets an instrument driver for a session configuration; throws if it cannot be had.
		/// </summary>
		/// <param name="requestor">The object requesting the driver, or null.</param>
		/// <param name="sessionConfiguration">The session configuration of the driver.</param>
		/// <param name="expectedType">The type of the driver expected.</param>
		/// <returns>The driver.</returns>
		object GetDriver(object requestor, DriverSessionConfiguration sessionConfiguration, Type expectedType);

		/// <summary>
		/// Gets an instrument driver for a session configuration.
		/// </summary>
		/// <param name="requestor">The object requesting the driver, or null.</param>
		/// <param name="sessionConfiguration">The session configuration of the driver.</param>
		/// <param name="expectedType">The type of the driver expected.</param>
		/// <param name="throwException">Whether to throw when the driver cannot be had, rather than return null.</param>
		/// <returns>The driver, or null.</returns>
		object GetDriver(object requestor, DriverSessionConfiguration sessionConfiguration, Type expectedType, bool throwException);

		/// <summary>
		/// Gets an instrument driver for a named driver session; throws if it cannot be had.
		/// </summary>
		/// <param name="requestor">The object requesting the driver, or null.</param>
		/// <param name="sessionName">The driver session name.</param>
		/// <param name="expectedType">The type of the driver expected.</param>
		/// <returns>The driver.</returns>
		object GetDriver(object requestor, string sessionName, Type expectedType);

		/// <summary>
		/// Gets an instrument driver for a named driver session.
		/// </summary>
		/// <param name="requestor">The object requesting the driver, or null.</param>
		/// <param name="sessionName">The driver session name.</param>
		/// <param name="expectedType">The type of the driver expected.</param>
		/// <param name="throwException">Whether to throw when the driver cannot be had, rather than return null.</param>
		/// <returns>The driver, or null.</returns>
		object GetDriver(object requestor, string sessionName, Type expectedType, bool throwException);
	}
}
