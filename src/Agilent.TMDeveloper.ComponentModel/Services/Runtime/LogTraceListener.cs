using System;
using System.Diagnostics;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// A trace listener that routes what is traced to a <see cref="ResultsManager"/>, which passes it to its
	/// adapters. A <see cref="TmTraceEntry"/> keeps its category (the switch), level, exception and caller; the
	/// category given with an entry becomes the subcategory.
	/// </summary>
	public class LogTraceListener : TraceListener
	{
		#region Private Members

		private readonly ResultsManager m_resultsManager;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a listener that routes to the given results manager.
		/// </summary>
		public LogTraceListener(ResultsManager resultsManager)
		{
			m_resultsManager = resultsManager;
		}

		#endregion

		#region TraceListener Members

		/// <summary>
		/// Routes a message.
		/// </summary>
		public override void Write(string message)
		{
			m_resultsManager.TraceMessage(DateTime.Now, string.Empty, string.Empty, message, false);
		}

		/// <summary>
		/// Routes a message that ends a line.
		/// </summary>
		public override void WriteLine(string message)
		{
			m_resultsManager.TraceMessage(DateTime.Now, string.Empty, string.Empty, message, true);
		}

		/// <summary>
		/// Routes a <see cref="TmTraceEntry"/>, or the text of any other object.
		/// </summary>
		public override void Write(object o)
		{
			Write(o, string.Empty, false);
		}

		/// <summary>
		/// Routes a <see cref="TmTraceEntry"/>, or the text of any other object, ending a line.
		/// </summary>
		public override void WriteLine(object o)
		{
			Write(o, string.Empty, true);
		}

		/// <summary>
		/// Routes a <see cref="TmTraceEntry"/> with a subcategory, or the text of any other object in a category.
		/// </summary>
		public override void Write(object o, string category)
		{
			Write(o, category, false);
		}

		/// <summary>
		/// Routes a <see cref="TmTraceEntry"/> with a subcategory, or the text of any other object in a category,
		/// ending a line.
		/// </summary>
		public override void WriteLine(object o, string category)
		{
			Write(o, category, true);
		}

		#endregion

		#region Private Methods

		private void Write(object o, string category, bool newLine)
		{
			TmTraceEntry entry = o as TmTraceEntry;
			if (entry != null)
			{
				m_resultsManager.TraceMessage(entry.TimeStamp, entry.Category, category, entry.Message, entry.Exception,
					entry.Level, entry.Caller, newLine);
			}
			else
			{
				m_resultsManager.TraceMessage(DateTime.Now, category, string.Empty, o == null ? string.Empty : o.ToString(), newLine);
			}
		}

		#endregion
	}
}
