using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The levels of trace output, from none to all; a switch set to a level passes that level and those before it.
	/// </summary>
	[Serializable]
	public enum TmTraceLevel
	{
		/// <summary>No trace output.</summary>
		Off = 0,
		/// <summary>Errors.</summary>
		Error = 1,
		/// <summary>Warnings.</summary>
		Warning = 2,
		/// <summary>Status messages.</summary>
		Status = 3,
		/// <summary>Informational messages.</summary>
		Info = 4,
		/// <summary>More detailed informational messages.</summary>
		Info2 = 5,
		/// <summary>The most detailed informational messages.</summary>
		Info3 = 6,
		/// <summary>Verbose output.</summary>
		Verbose = 7,
		/// <summary>All trace output.</summary>
		All = 8
	}
}
