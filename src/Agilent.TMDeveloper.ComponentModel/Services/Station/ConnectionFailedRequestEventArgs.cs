/*
 * Carries the details of a failed station connection to event handlers. Handlers can rewrite the
 * message or set Retry, which the raiser reads back afterwards.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class ConnectionFailedRequestEventArgs : EventArgs
	{
		private readonly object m_requestor;
		private string m_failMessage = string.Empty;

		public ConnectionFailedRequestEventArgs(object requestor, string failMessage, bool disableIgnore)
		{
			m_requestor = requestor;
			m_failMessage = failMessage;
			this.DisableIgnore = disableIgnore;

			// Retry always starts false, so a retry happens only if a handler sets it.
			Retry = false;
		}

		public object Requestor
		{
			get { return m_requestor; }

		}
		public string FailMessage
		{
			get { return m_failMessage; }	
			set { m_failMessage = value; }
		}

		public bool DisableIgnore { get; set; }

		public bool Retry { get; set; }
	}
}
