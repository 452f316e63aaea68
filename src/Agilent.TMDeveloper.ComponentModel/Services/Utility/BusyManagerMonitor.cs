using System;
using System.ComponentModel;
using System.Timers;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Watches a manager through a busy cycle: a timer animates the <see cref="Indicator"/> and raises
	/// <see cref="Tick"/> while the manager reports that it is busy, then stops, restores the indicator and raises
	/// <see cref="BusyCycleEnd"/>. The events are raised on the timer's worker thread.
	/// </summary>
	public class BusyManagerMonitor : Component
	{
		/// <summary>
		/// Tells whether the watched manager is busy.
		/// </summary>
		public delegate bool IsManagerBusy();

		#region Fields
		private readonly Timer m_timer = new Timer();
		private BusyIndicator m_indicator;
		private IsManagerBusy m_isManagerBusy;
		private bool m_inBusyCycle;
		#endregion

		#region Events
		/// <summary>
		/// Occurs at each timer tick while the manager is busy.
		/// </summary>
		public event EventHandler Tick;

		/// <summary>
		/// Occurs when the manager is no longer busy.
		/// </summary>
		public event EventHandler BusyCycleEnd;
		#endregion

		/// <summary>
		/// Creates a monitor and adds it to the container.
		/// </summary>
		public BusyManagerMonitor(IContainer container)
		{
			container.Add(this);
			m_timer.AutoReset = false;
			m_timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
		}

		#region Properties
		/// <summary>
		/// Gets or sets the indicator animated during a busy cycle.
		/// </summary>
		public BusyIndicator Indicator
		{
			get { return m_indicator; }
			set { m_indicator = value; }
		}

		/// <summary>
		/// Gets or sets the time between two ticks, in milliseconds.
		/// </summary>
		public int TimerInterval
		{
			get { return (int)m_timer.Interval; }
			set { m_timer.Interval = value; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Sets the delegate that tells whether the watched manager is busy.
		/// </summary>
		public void SetBusyDelegate(IsManagerBusy isManagerBusy)
		{
			m_isManagerBusy = isManagerBusy;
		}

		/// <summary>
		/// Begins a busy cycle, unless one is under way.
		/// </summary>
		public void BeginBusyCycle()
		{
			lock (m_timer)
			{
				if (m_inBusyCycle)
				{
					return;
				}
				m_inBusyCycle = true;
			}

			if (m_indicator != null)
			{
				m_indicator.Begin();
			}
			m_timer.Start();
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Stops the timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_timer.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private methods
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (m_isManagerBusy != null && m_isManagerBusy())
			{
				if (m_indicator != null)
				{
					m_indicator.Update();
				}
				if (Tick != null)
				{
					Tick(this, EventArgs.Empty);
				}
				m_timer.Start();
			}
			else
			{
				lock (m_timer)
				{
					m_inBusyCycle = false;
				}

				if (m_indicator != null)
				{
					m_indicator.End();
				}
				if (BusyCycleEnd != null)
				{
					BusyCycleEnd(this, EventArgs.Empty);
				}
			}
		}
		#endregion
	}
}
