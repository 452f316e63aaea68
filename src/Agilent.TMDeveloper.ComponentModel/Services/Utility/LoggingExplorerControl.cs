using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// The tool window of the <see cref="LoggingExplorer"/>: a <see cref="TmLogControl"/> that shows the trace
	/// messages of a results manager as they come.
	/// </summary>
	internal class LoggingExplorerControl : UserControl
	{
		private readonly TmLogControl m_logControl = new TmLogControl();

		/// <summary>
		/// Creates the control, its log filling it.
		/// </summary>
		public LoggingExplorerControl()
		{
			m_logControl.Dock = DockStyle.Fill;
			Controls.Add(m_logControl);
		}

		/// <summary>
		/// Gets or sets whether the log takes in the trace messages.
		/// </summary>
		public bool IsLogging
		{
			get { return m_logControl.IsLogging; }
			set { m_logControl.IsLogging = value; }
		}

		/// <summary>
		/// Connects the log to the results manager whose trace messages it shows.
		/// </summary>
		public void Initialize(ResultsManager resultsManager)
		{
			m_logControl.Initialize(resultsManager);
		}
	}
}
