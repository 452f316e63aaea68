/*
 * Tests opening and closing instrument drivers through a StationHost built from an equipment file
 * that declares eight named sessions. These are VISA and direct IO sessions, a Jedi driver
 * session, IVI-COM sessions with different initialize settings, and one session at an absent
 * instrument. Each test builds its own host, gets drivers with host.Drivers.GetDriver and releases
 * them with host.Equipment.DisposeDriver. The tests check driver reuse while a driver is open,
 * failure after it is disposed, and which of the project's exceptions each failing session raises.
 */
using System;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.InstrumentIO;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// Job: open and close instrument drivers for a named session (EquipmentManager.GetDriver / DisposeDriver through
	/// the StandardDriverTechnologyAdapter and its factories), with errors mapped to the project's exceptions.
	/// </summary>
	public class DriverSessionTests
	{
		private static StationHost CreateHost()
		{
			// Each session names its configuration type and resource, plus an inner XML body; the
			// IO and Jedi sessions use the shared IO body.
			return new StationHost(
				EquipmentFile.Session("DmmIO", typeof(VisaIOSessionConfiguration), StationHost.Dmm, EquipmentFile.IO),
				EquipmentFile.Session("DmmDirect", typeof(DirectIOSessionConfiguration), StationHost.Dmm, EquipmentFile.IO),
				EquipmentFile.Session("DmmJedi", typeof(JediDriverSessionConfiguration), StationHost.Dmm,
					EquipmentFile.IO + EquipmentFile.DriverType(typeof(TestJediDriver))),
				IviSession("DmmIvi", typeof(TestIviDriver), StationHost.Dmm, true, false, ""),
				EquipmentFile.Session("Absent", typeof(VisaIOSessionConfiguration), StationHost.Absent, EquipmentFile.IO),
				IviSession("IviReset", typeof(TestIviDriver), StationHost.Dmm, false, true, ""),
				IviSession("IviOptions", typeof(TestIviDriver), StationHost.Dmm, false, false, "Cache=false"),
				IviSession("IviUnregistered", typeof(UnregisteredIviDriver), StationHost.Dmm, false, false, ""));
		}

		/// <summary>
		/// The booleans are formatted by string.Format as "True" or "False". For example,
		/// ("IviReset", ..., false, true, "") gives IdQueryAtInitialize False, ResetAtInitialize
		/// True and empty Options, followed by the driver type element.
		/// </summary>
		private static string IviSession(string name, Type driverType, string resource, bool idQuery, bool reset, string options)
		{
			return EquipmentFile.Session(name, typeof(IviComSessionConfiguration), resource, string.Format(
				"<IdQueryAtInitialize>{0}</IdQueryAtInitialize><ResetAtInitialize>{1}</ResetAtInitialize><Options>{2}</Options>{3}",
				idQuery, reset, options, EquipmentFile.DriverType(driverType)));
		}

		[Theory]
		[InlineData("DmmIO", typeof(VisaIO))]
		[InlineData("DmmDirect", typeof(DirectIO))]
		public void VisaSessionOpensWritesReadsAndCloses(string session, Type driverType)
		{
			using (StationHost host = CreateHost())
			{
				// Both driver types are cast to DirectIO, so the test requires VisaIO to be one.
				// The exact-type check below separates the two cases.
				DirectIO io = (DirectIO)host.Drivers.GetDriver(null, session, driverType);
				Assert.IsType(driverType, io);
				Assert.Equal(1000, io.Timeout);
				io.Write("*IDN?");
				Assert.Equal(StationHost.DmmIdentity, io.Read());
				// While open, a second request for the same session returns the same driver
				// object.
				Assert.Same(io, host.Drivers.GetDriver(null, session, driverType));

				// After disposal the old object fails with VisaException, and the next request
				// builds a new driver.
				host.Equipment.DisposeDriver(io);
				Assert.Throws<VisaException>(() => io.Write("*IDN?"));
				Assert.NotSame(io, host.Drivers.GetDriver(null, session, driverType));
			}
		}

		[Fact]
		public void JediDriverTalksThroughTheSessionItIsGiven()
		{
			using (StationHost host = CreateHost())
			{
				// Requested as the base JediDriver, the driver is created as the TestJediDriver
				// named in the session's DriverType element.
				TestJediDriver driver = (TestJediDriver)host.Drivers.GetDriver(null, "DmmJedi", typeof(JediDriver));
				Assert.Equal(StationHost.DmmIdentity, driver.QueryIdentity());

				host.Equipment.DisposeDriver(driver);
				Assert.Throws<VisaException>(() => driver.QueryIdentity());
			}
		}

		[Fact]
		public void IviComDriverIsCreatedAndInitializedThroughItsSession()
		{
			using (StationHost host = CreateHost())
			{
				// The IVI-COM driver comes back initialized on the session's resource, and its
				// identity matches the simulated instrument's.
				TestIviDriver driver = (TestIviDriver)host.Drivers.GetDriver(null, "DmmIvi", typeof(Ivi.Driver.Interop.IIviDriver));
				Assert.True(driver.Initialized);
				Assert.Equal(StationHost.Dmm, driver.ResourceName);
				Assert.Equal(StationHost.DmmIdentity, driver.Identity);

				host.Equipment.DisposeDriver(driver);
				Assert.False(driver.Initialized);
			}
		}

		[Theory]
		[InlineData("Absent", false, typeof(InstrumentSessionOpenException))]
		[InlineData("Absent", true, typeof(InstrumentSessionOpenException))]
		[InlineData("IviReset", false, typeof(InstrumentTimeoutException))]
		[InlineData("IviOptions", false, typeof(InstrumentIviComDriverException))]
		[InlineData("IviUnregistered", true, typeof(InstrumentIviComDriverException))]
		public void DriverErrorsBecomeTheProjectsExceptions(string session, bool multiThreadedApartment, Type exceptionType)
		{
			// The apartment setting is changed before the driver is requested. Absent fails with
			// InstrumentSessionOpenException in both apartment modes.
			using (StationHost host = CreateHost())
			{
				((StandardDriverTechnologyAdapter)host.Equipment.DriverTechnologyAdapters["StandardDriverTechnologyAdapter"])
					.UseMultiThreadedApartment = multiThreadedApartment;

				// Record.Exception captures whatever GetDriver throws, so IsType can check its
				// exact type. IviReset gives a timeout, and both IviOptions and IviUnregistered
				// give InstrumentIviComDriverException.
				Exception e = Record.Exception(() => host.Drivers.GetDriver(null, session, typeof(object)));
				Assert.IsType(exceptionType, e);
			}
		}

		[Fact]
		public void AbsentInstrumentGivesNoDriverWhenExceptionsAreNotWanted()
		{
			using (StationHost host = CreateHost())
			{
				// With the last argument false, an absent instrument yields null instead of an
				// exception.
				Assert.Null(host.Drivers.GetDriver(null, "Absent", typeof(VisaIO), false));
			}
		}
	}
}
