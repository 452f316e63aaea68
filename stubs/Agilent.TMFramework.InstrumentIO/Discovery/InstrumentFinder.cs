// Stands in for Agilent.TMFramework.InstrumentIO.Discovery.InstrumentFinder of the Agilent T&M Toolkit, which no
// package serves: finds the VISA resources present in the system that match a VISA search expression (viFindRsrc).
// Here the resources present are the simulated instruments (see SimulatedInstruments.cs). Of the VISA search
// expression the parts that the Equipment Explorer's expressions use are followed: '?' matches any one character,
// '*' zero or more of the preceding character, [list] one character of the list (e.g. [0-9]); the match covers the
// whole name and ignores case. E.g. "?*INSTR", "GPIB[0-9]*::?*INSTR".
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Agilent.TMFramework.InstrumentIO.Discovery
{
	/// <summary>
	/// Finds VISA resources.
	/// </summary>
	public class InstrumentFinder : IDisposable
	{
		/// <summary>
		/// Finds the resources whose names match the VISA search expression.
		/// </summary>
		/// <param name="expression">A VISA search expression, e.g. "?*INSTR".</param>
		/// <returns>The names of the matching resources; empty when none matches.</returns>
		public string[] FindResources(string expression)
		{
			Regex regex = new Regex(ToRegularExpression(expression), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			List<string> found = new List<string>();
			foreach (KeyValuePair<string, string> instrument in SimulatedInstruments.Load())
			{
				if (regex.IsMatch(instrument.Key))
				{
					found.Add(instrument.Key);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Releases the finder. The simulated VISA layer holds nothing to release.
		/// </summary>
		public void Dispose()
		{
		}

		private static string ToRegularExpression(string expression)
		{
			StringBuilder pattern = new StringBuilder("^");
			bool inList = false;
			foreach (char c in expression)
			{
				if (inList || c == '*' || c == '[')
				{
					// a list such as [0-9] reads the same in both syntaxes
					pattern.Append(c);
					inList = (inList || c == '[') && c != ']';
				}
				else
				{
					pattern.Append(c == '?' ? "." : Regex.Escape(c.ToString()));
				}
			}
			return pattern.Append('$').ToString();
		}
	}
}
