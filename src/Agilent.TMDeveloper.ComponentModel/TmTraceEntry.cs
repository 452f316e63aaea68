using System;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// One trace message: who sent it, through which switch (its category), at which level, with an optional
	/// exception. It is what the framework writes to System.Diagnostics.Trace; a listener that knows it reads
	/// its fields, any other listener writes its text.
	/// </summary>
	[Serializable]
	public class TmTraceEntry
	{
		#region Fields
		/// <summary>When the entry was made.</summary>
		public readonly DateTime TimeStamp = DateTime.Now;
		/// <summary>The object that sent the message, or null.</summary>
		[NonSerialized]
		public readonly object Caller;
		/// <summary>The display name of the switch the message was traced through.</summary>
		public readonly string Category;
		/// <summary>The level of the message.</summary>
		public readonly TmTraceLevel Level;
		/// <summary>The exception the message reports, or null.</summary>
		public readonly Exception Exception;
		/// <summary>The message text.</summary>
		public readonly string Message;
		#endregion

		#region Constructors
		/// <summary>
		/// A message, formatted with the given arguments.
		/// </summary>
		public TmTraceEntry(object caller, TmTraceSwitch traceSwitch, TmTraceLevel level, string message, params object[] args)
			: this(caller, traceSwitch, level, null, message, args)
		{
		}

		/// <summary>
		/// An exception; its message is the entry's message.
		/// </summary>
		public TmTraceEntry(object caller, TmTraceSwitch traceSwitch, TmTraceLevel level, Exception exception)
			: this(caller, traceSwitch, level, exception, exception == null ? string.Empty : exception.Message)
		{
		}

		/// <summary>
		/// An exception with a message, formatted with the given arguments.
		/// </summary>
		public TmTraceEntry(object caller, TmTraceSwitch traceSwitch, TmTraceLevel level, Exception exception, string message, params object[] args)
		{
			Caller = caller;
			Category = traceSwitch == null ? string.Empty : traceSwitch.DisplayName;
			Level = level;
			Exception = exception;
			Message = args == null || args.Length == 0 ? message : string.Format(CultureInfo.CurrentCulture, message, args);
		}
		#endregion

		#region Methods
		/// <summary>
		/// The entry as one line of text: time, category, level, caller, message and exception.
		/// </summary>
		public override string ToString()
		{
			string text = string.Format(CultureInfo.CurrentCulture, "{0:O} {1} {2}: {3}{4}",
				TimeStamp, Category, Level, Caller == null ? string.Empty : Caller + ": ", Message);
			if (Exception != null && Exception.Message != Message)
			{
				text += " (" + Exception.GetType().Name + ": " + Exception.Message + ")";
			}
			return text;
		}
		#endregion
	}
}
