using System;
using System.Diagnostics;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// Adds a <see cref="LogTraceListener"/> to the trace listeners of the application domain it is created in,
	/// so that what is traced there reaches a results manager of another domain.
	/// </summary>
	public class LogTraceListenerRegistrar : MarshalByRefObject
	{
		#region Private Members

		private TraceListener m_listener;

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds the listener to this domain's trace listeners.
		/// </summary>
		public void Register(LogTraceListener listener)
		{
			m_listener = listener;
			Trace.Listeners.Add(listener);
		}

		/// <summary>
		/// Removes the registered listener from this domain's trace listeners.
		/// </summary>
		public void Unregister()
		{
			Trace.Listeners.Remove(m_listener);
			m_listener = null;
		}

		#endregion
	}
}
