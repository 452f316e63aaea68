// Stands in for Agilent.TMFramework.InstrumentIO.VisaException of the Agilent T&M Toolkit (VISA I/O), which no
// package serves: the exception a VISA operation throws, carrying the VISA status code.
using System;

namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// Thrown when a VISA operation fails.
	/// </summary>
	public class VisaException : Exception
	{
		private readonly VisaStatusCode m_ErrorCode;

		/// <summary>
		/// Initializes a new instance of the VisaException class.
		/// </summary>
		/// <param name="errorCode">The VISA status code of the failure.</param>
		/// <param name="message">The message that describes the failure.</param>
		public VisaException(VisaStatusCode errorCode, string message) : base(message)
		{
			m_ErrorCode = errorCode;
		}

		/// <summary>
		/// Gets the VISA status code of the failure.
		/// </summary>
		public VisaStatusCode ErrorCode
		{
			get { return m_ErrorCode; }
		}
	}
}
