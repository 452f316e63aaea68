using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The base of a Jedi .NET instrument driver: a class derived from JediDriver, with a public parameterless
	/// constructor, that talks to its instrument through <see cref="IO"/>. The driver factory opens the instrument
	/// session that a Jedi driver session configuration names; disposing the driver closes it.
	/// </summary>
	public abstract class JediDriver : IDisposable
	{
		private VisaIO m_Session;
		private JediIO m_IO;

		/// <summary>
		/// Gets the I/O to the instrument.
		/// </summary>
		protected JediIO IO
		{
			get { return m_IO; }
		}

		/// <summary>
		/// Connects the driver to its instrument session.
		/// </summary>
		internal void Initialize(VisaIO session)
		{
			ConnectedIO io = new ConnectedIO();
			io.Initialize(session, null, null);
			m_Session = session;
			m_IO = io;
		}

		/// <summary>
		/// Closes the instrument session.
		/// </summary>
		public void Dispose()
		{
			if (m_Session != null)
			{
				m_Session.Dispose();
				m_Session = null;
			}
		}
	}
}
