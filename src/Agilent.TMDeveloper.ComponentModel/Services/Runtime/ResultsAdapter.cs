using System;
using System.ComponentModel;
using System.Diagnostics;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// An adapter of the <see cref="ResultsManager"/>: it is told when a results field is started and when it is
	/// published, and it receives the trace messages routed through the results manager. The base adapter does
	/// nothing with them; derived adapters override what they use.
	/// </summary>
	public class ResultsAdapter : ServiceAdapter
	{
		#region Private Members

		private bool m_isAsynchronous;
		private bool m_storeItems;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an adapter.
		/// </summary>
		public ResultsAdapter()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets whether the results manager calls the adapter asynchronously instead of on the calling thread.
		/// </summary>
		[DefaultValue(false)]
		public bool IsAsynchronous
		{
			get { return m_isAsynchronous; }
			set { m_isAsynchronous = value; }
		}

		/// <summary>
		/// Gets or sets whether the results manager keeps published results fields for this adapter instead of
		/// removing them.
		/// </summary>
		[DefaultValue(false)]
		public bool StoreItems
		{
			get { return m_storeItems; }
			set { m_storeItems = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Receives a trace message routed through the results manager.
		/// </summary>
		/// <param name="timeStamp">When the message was traced.</param>
		/// <param name="category">The category: the display name of the trace switch.</param>
		/// <param name="subcategory">The subcategory, or an empty string.</param>
		/// <param name="level">The level of the message.</param>
		/// <param name="message">The message.</param>
		/// <param name="exception">The exception the message reports, or null.</param>
		/// <param name="callerLocator">The reporting name of the object that traced the message, or an empty string.</param>
		/// <param name="stackFrame">The frame that traced the message, when the results manager logs stack frames.</param>
		/// <param name="newLine">Whether the message ends a line.</param>
		public virtual void WriteTrace(DateTime timeStamp, string category, string subcategory, TmTraceLevel level,
			string message, Exception exception, string callerLocator, StackFrame stackFrame, bool newLine)
		{
		}

		/// <summary>
		/// Tells the adapter that a results field was started.
		/// </summary>
		/// <param name="resultsManager">The results manager the adapter is attached to.</param>
		/// <param name="resultsFieldPath">The results field path of the started field.</param>
		public virtual void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
		{
		}

		/// <summary>
		/// Tells the adapter that a results field was published.
		/// </summary>
		/// <param name="resultsManager">The results manager the adapter is attached to.</param>
		/// <param name="resultsFieldPath">The results field path of the published field.</param>
		/// <param name="resultsField">The published field.</param>
		public virtual void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
		{
		}

		#endregion
	}
}
