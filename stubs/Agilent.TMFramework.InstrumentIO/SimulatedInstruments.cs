// Part of the stand-in for the VISA layer of the Agilent T&M Toolkit (Agilent.TMFramework.InstrumentIO): the
// instruments that this VISA layer "sees". No real VISA library or instrument is present, so the instruments are
// listed in a text file that the environment variable TM_SIMULATED_INSTRUMENTS points to, one instrument a line:
//     <VISA resource name>=<the answer the instrument gives to *IDN?>
// for example
//     GPIB0::7::INSTR=Agilent Technologies,34401A,MY41012345,11-5-2
// Lines without '=' are skipped. Without the variable (or the file) no instrument is present.
using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// Reads the list of simulated instruments.
	/// </summary>
	internal static class SimulatedInstruments
	{
		/// <summary>
		/// The environment variable naming the file that lists the simulated instruments.
		/// </summary>
		internal const string EnvironmentVariable = "TM_SIMULATED_INSTRUMENTS";

		/// <summary>
		/// Reads the simulated instruments, in the order of the file: resource name and identity.
		/// </summary>
		internal static List<KeyValuePair<string, string>> Load()
		{
			List<KeyValuePair<string, string>> instruments = new List<KeyValuePair<string, string>>();
			string path = Environment.GetEnvironmentVariable(EnvironmentVariable);
			if (String.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return instruments;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string text = line.Trim();
				int separator = text.IndexOf('=');
				if (separator <= 0)
				{
					continue;
				}
				instruments.Add(new KeyValuePair<string, string>(text.Substring(0, separator).Trim(), text.Substring(separator + 1).Trim()));
			}
			return instruments;
		}

		/// <summary>
		/// Gets the identity of the listed instrument with the resource name (VISA names ignore case), or null
		/// when no such instrument is listed.
		/// </summary>
		internal static string FindIdentity(string resourceName)
		{
			foreach (KeyValuePair<string, string> instrument in Load())
			{
				if (String.Equals(instrument.Key, resourceName == null ? null : resourceName.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return instrument.Value;
				}
			}
			return null;
		}
	}
}
