using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// This implements an IExplorer service, used to view global logging results.
    /// This should not be used when "running" the component and only shares a
    /// little bit of interface with RunningExplorer.
	/// </summary>
	public class LoggingExplorer : TmExplorer
	{
		// public statics and constants related to the LoggingExplorer
		#region guids
		public static readonly Guid LoggingToolWindowGuid = new Guid("{291EFE24-F4D5-411b-8CC1-90F71363909E}");
		#endregion // guids

		// members required for instantiation
		#region ctor
		/// <summary>
		/// Public constructor required in instantiating an IExplorerService instance.
		/// </summary>
		public LoggingExplorer()
		{
			// Both constructors run the same Initialize, which registers this instance as a
			// service before looking up the ResultsManager.
			Initialize();
		}

		/// <summary>
		/// Public constructor overload required in instantiating an IExplorerService instance.
		/// </summary>
		/// <param name="services"></param>
		public LoggingExplorer(IServiceContainer services)
			: base(services)
		{
			Initialize();
		}
		#endregion // ctor

		// IExplorer interface
		#region IExplorer
		/// <summary>
		/// Gets the "persisted" guid name of the explorer; this guid uniquely identifies
		/// this explorer and is used as a key when looking up which publicly "registered"
		/// explorers have this capability.
		/// </summary>
		public override Guid ToolWindowGuid
		{
			get { return LoggingToolWindowGuid; }
		}

		/// <summary>
		/// Gets the user control responsible for the visual presentation of the explorer
		/// state and control logic.
		/// </summary>
		public override Control ExplorerControl
		{
			get { return m_control; }
		}

		/// <summary>
		/// Displays the visual portion of the explorer; specifically, this gives the
		/// explorer the ability to add the ExplorerControl to the visual designer container,
		/// if one is provided.
		/// </summary>
		public override void ShowExplorer()
		{
			ShowExplorer(m_control);
		}
		#endregion // IExplorer

		// members
		#region members
		private LoggingExplorerControl m_control;
		private ResultsManager m_resultsManager;
		#endregion // members

		#region helpers
		/// <summary>
		/// Does all the initialization that is necessary to intantiate one's self and prepare
		/// for carrying out inter-assembly requests.
		/// </summary>
		private void Initialize()
		{
			// push self as an available service
			AddService(typeof(LoggingExplorer), this);
                
			// attempt to get the ResultsManager that is serving the logging results recieved so far
			if (m_resultsManager == null)
			{
				// GetService may find no ResultsManager. In that case no control is built, and
				// ExplorerControl returns null while ShowExplorer passes null on.
				m_resultsManager = (ResultsManager)GetService(typeof(ResultsManager));
			}

			// check if the results manager is non-null	
			if (m_resultsManager != null)
			{
				if (m_control == null)
				{
					// The null check keeps a repeated Initialize from replacing the control. The
					// trace-level change below is a static call that applies to every switch, not
					// just this explorer's.
					m_control = new LoggingExplorerControl();

                    // unfortunately, need to wait until the control is set before initializing it
					m_control.Initialize(m_resultsManager);

                    // force trace switches to maximum level
                    TmTraceSwitch.SetLevelForAllSwitches(TmTraceLevel.All);

                    // let the explorer know that the component is in a logging pattern
                    m_control.IsLogging = true;
				}
			}
		}
		#endregion // helpers
	}
}
