using System;
using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMFramework.InstrumentDriverInterop
{
	/// <summary>
	/// The base of a .NET interop class for a VXIplug&amp;play instrument driver. A derived class has a public
	/// constructor (resourceName, idQuery, reset) that calls this one; like the driver's init function, it opens the
	/// session with the instrument, optionally checks that the instrument answers its identity query and resets it.
	/// Disposing the driver closes the session.
	/// </summary>
	public abstract class VxipnpDriver : IDisposable
	{
		private readonly DirectIO m_Session;

		/// <summary>
		/// Opens the session with the instrument.
		/// </summary>
		/// <param name="resourceName">The VISA resource name of the instrument.</param>
		/// <param name="idQuery">Whether to query the instrument's identity.</param>
		/// <param name="reset">Whether to reset the instrument.</param>
		protected VxipnpDriver(string resourceName, bool idQuery, bool reset)
		{
			m_Session = new DirectIO(resourceName, false, 2000);
			if (idQuery)
			{
				m_Session.Write("*IDN?");
				m_Session.Read();
			}
			if (reset)
			{
				m_Session.Write("*RST");
			}
		}

		/// <summary>
		/// Closes the session with the instrument.
		/// </summary>
		public void Dispose()
		{
			m_Session.Dispose();
		}
	}
}
