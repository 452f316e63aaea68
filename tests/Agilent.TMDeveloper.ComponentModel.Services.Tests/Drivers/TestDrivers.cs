using System;
using System.Runtime.InteropServices;
using Agilent.TMFramework.InstrumentIO;
using Ivi.Driver.Interop;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// An IVI-COM driver of the tests' own, built on a VISA session: Initialize opens the session, asks *IDN? when
	/// told to query the identity, and on reset waits for the instrument with *OPC?. Like IVI drivers, it refuses an
	/// option it does not know with a COMException; it knows none.
	/// </summary>
	public class TestIviDriver : IIviDriver
	{
		private DirectIO m_Session;

		public string ResourceName { get; private set; }
		public string Identity { get; private set; }

		/// <summary>
		/// The option is checked before the session is opened, so a refused option leaves the
		/// driver uninitialized.
		/// </summary>
		public void Initialize(string ResourceName, bool IdQuery, bool Reset, string OptionString)
		{
			if (OptionString.Length > 0)
				throw new COMException("Unknown option: " + OptionString, unchecked((int)0xBFFA0008));
			m_Session = new DirectIO(ResourceName, false, 2000);
			// The open timeout is 2000 ms and each read waits at most 200 ms.
			m_Session.Timeout = 200;
			this.ResourceName = ResourceName;
			if (IdQuery)
			{
				m_Session.Write("*IDN?");
				Identity = m_Session.Read();
			}
			if (Reset)
			{
				m_Session.Write("*RST;*OPC?");
				// The *OPC? answer is read only to wait for the reset; its value is dropped.
				m_Session.Read();
			}
		}

		/// <summary>
		/// Must follow a successful Initialize and run once; otherwise m_Session is null and this
		/// throws NullReferenceException.
		/// </summary>
		public void Close()
		{
			m_Session.Dispose();
			m_Session = null;
		}

		public bool Initialized
		{
			get { return m_Session != null; }
		}
	}

	/// <summary>
	/// An IVI-COM driver whose COM class is not registered: creating it fails.
	/// </summary>
	public class UnregisteredIviDriver : TestIviDriver
	{
		public UnregisteredIviDriver()
		{
			// Throwing here makes the creation itself fail, before Initialize can run.
			throw new COMException("Class not registered", unchecked((int)0x80040154));
		}
	}

	/// <summary>
	/// A Jedi driver of the tests' own: it asks its instrument who it is.
	/// </summary>
	public class TestJediDriver : JediDriver
	{
		public string QueryIdentity()
		{
			return IO.Query<string>("*IDN?", new object[0], 1000);
		}
	}
}
