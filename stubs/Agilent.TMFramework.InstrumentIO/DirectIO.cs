// Stands in for Agilent.TMFramework.InstrumentIO.DirectIO of the Agilent T&M Toolkit, which no package serves: a VISA
// I/O session with an instrument, opened by VISA resource name, that writes commands and reads responses as text.
// Here the instruments are simulated (see SimulatedInstruments.cs): opening an unlisted resource fails with
// VisaStatusCode.ErrorResourceNotFound; an instrument answers *IDN? with the identity it is listed with; a read with
// nothing to answer waits for the timeout and fails with VisaStatusCode.ErrorTimeout. Exclusive locking is not
// simulated: a session opened with lockedAtOpen behaves as any other.
using System;
using System.Threading;

namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// A VISA I/O session with an instrument.
	/// </summary>
	public class DirectIO : IDisposable
	{
		private readonly string m_ResourceName;
		private readonly string m_Identity;
		private string m_Response;
		private int m_Timeout = 2000;
		private bool m_Disposed;

		/// <summary>
		/// Opens a session with the instrument.
		/// </summary>
		/// <param name="resourceName">The VISA resource name of the instrument, e.g. "GPIB0::7::INSTR".</param>
		/// <param name="lockedAtOpen">Whether the session locks the instrument when it opens.</param>
		/// <param name="openTimeout">The time allowed to open the session, in milliseconds.</param>
		/// <exception cref="VisaException">The resource is not present (ErrorResourceNotFound).</exception>
		public DirectIO(string resourceName, bool lockedAtOpen, int openTimeout)
		{
			m_Identity = SimulatedInstruments.FindIdentity(resourceName);
			if (m_Identity == null)
			{
				throw new VisaException(VisaStatusCode.ErrorResourceNotFound,
					String.Format("The VISA resource, {0}, is not present in the system.", resourceName));
			}
			m_ResourceName = resourceName;
		}

		/// <summary>
		/// Gets or sets the timeout of I/O operations, in milliseconds.
		/// </summary>
		public int Timeout
		{
			get { return m_Timeout; }
			set { m_Timeout = value; }
		}

		/// <summary>
		/// Writes a command to the instrument. A new command discards a response that was not read.
		/// </summary>
		/// <param name="command">The command, e.g. "*IDN?".</param>
		public void Write(string command)
		{
			CheckOpen();
			m_Response = null;
			// Only *IDN? gets an answer in this stub. Any other query, which a real instrument
			// would answer, leaves nothing to read, so the next Read waits out the timeout and
			// fails.
			if (String.Equals(command.Trim(), "*IDN?", StringComparison.OrdinalIgnoreCase))
			{
				m_Response = m_Identity;
			}
		}

		/// <summary>
		/// Reads the instrument's response.
		/// </summary>
		/// <returns>The response.</returns>
		/// <exception cref="VisaException">The instrument has nothing to answer (ErrorTimeout).</exception>
		public string Read()
		{
			CheckOpen();
			if (m_Response == null)
			{
				Thread.Sleep(m_Timeout);
				throw new VisaException(VisaStatusCode.ErrorTimeout,
					String.Format("Timeout expired before the read from {0} completed.", m_ResourceName));
			}
			string response = m_Response;
			m_Response = null;
			return response;
		}

		/// <summary>
		/// Closes the session.
		/// </summary>
		public void Dispose()
		{
			m_Disposed = true;
			m_Response = null;
		}

		private void CheckOpen()
		{
			if (m_Disposed)
			{
				throw new VisaException(VisaStatusCode.ErrorInvalidObject,
					String.Format("The session with {0} is closed.", m_ResourceName));
			}
		}
	}
}
