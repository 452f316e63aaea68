namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Shows a busy cycle on the progress bar of a <see cref="StatusProgressCombo"/>: the bar advances by
	/// <see cref="Step"/> at each tick, starting again from its minimum when full, and gets its value back when
	/// the cycle ends.
	/// </summary>
	public class ProgressBarBusyIndicator : BusyIndicator
	{
		#region Fields
		private StatusProgressCombo m_statusProgressCombo;
		private int m_step = 1;
		private int m_restoreValue;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the status bar whose progress bar is animated.
		/// </summary>
		public StatusProgressCombo StatusProgressCombo
		{
			get { return m_statusProgressCombo; }
			set { m_statusProgressCombo = value; }
		}

		/// <summary>
		/// Gets or sets how far the bar advances at each tick.
		/// </summary>
		public int Step
		{
			get { return m_step; }
			set { m_step = value; }
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Notes the bar's value and empties the bar.
		/// </summary>
		protected override void OnBegin()
		{
			m_restoreValue = m_statusProgressCombo.Value;
			m_statusProgressCombo.Value = m_statusProgressCombo.Min;
		}

		/// <summary>
		/// Advances the bar, starting again from the minimum when it is full.
		/// </summary>
		protected override void OnUpdate()
		{
			int next = m_statusProgressCombo.Value + m_step;
			m_statusProgressCombo.Value = next > m_statusProgressCombo.Max ? m_statusProgressCombo.Min : next;
		}

		/// <summary>
		/// Gives the bar its value back.
		/// </summary>
		protected override void OnEnd()
		{
			m_statusProgressCombo.Value = m_restoreValue;
		}
		#endregion
	}
}
