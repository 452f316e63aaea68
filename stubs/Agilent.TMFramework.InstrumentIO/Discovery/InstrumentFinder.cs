// Stands in for Agilent.TMFramework.InstrumentIO.Discovery.InstrumentFinder of the Agilent T&M Toolkit, which no
// package serves: finds the VISA resources present in the system that match a VISA search expression (viFindRsrc).
// Here the resources present are the simulated instruments (see SimulatedInstruments.cs). The search expression
// follows VISA: '?' matches any one character, '*' zero or more and '+' one or more of the preceding character or
// group, [list] and [^list] a character of (not of) the list, '|' alternatives, '(' ')' groups, '\' escapes the next
// character; the match covers the whole name and ignores case. E.g. "?*INSTR", "GPIB?*INSTR".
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
		private List<KeyValuePair<string, string>> m_Instruments = SimulatedInstruments.Load();

		/// <summary>
		/// Finds the resources whose names match the VISA search expression.
		/// </summary>
		/// <param name="expression">A VISA search expression, e.g. "?*INSTR".</param>
		/// <returns>The names of the matching resources; empty when none matches.</returns>
		public string[] FindResources(string expression)
		{
			if (m_Instruments == null)
			{
				throw new ObjectDisposedException("InstrumentFinder");
			}
			Regex regex = new Regex(ToRegularExpression(expression), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			List<string> found = new List<string>();
			foreach (KeyValuePair<string, string> instrument in m_Instruments)
			{
				if (regex.IsMatch(instrument.Key))
				{
					found.Add(instrument.Key);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Releases the finder.
		/// </summary>
		public void Dispose()
		{
			m_Instruments = null;
		}

		private static string ToRegularExpression(string expression)
		{
			StringBuilder pattern = new StringBuilder("^");
			bool inList = false;
			for (int i = 0; i < expression.Length; i++)
			{
				char c = expression[i];
				if (c == '\\' && i + 1 < expression.Length)
				{
					pattern.Append(Regex.Escape(expression[++i].ToString()));
				}
				else if (inList)
				{
					pattern.Append(c == ']' || c == '^' || c == '-' ? c.ToString() : Regex.Escape(c.ToString()));
					inList = c != ']';
				}
				else if (c == '?')
				{
					pattern.Append('.');
				}
				else if (c == '*' || c == '+' || c == '|' || c == '(' || c == ')' || c == '[')
				{
					pattern.Append(c);
					inList = c == '[';
				}
				else
				{
					pattern.Append(Regex.Escape(c.ToString()));
				}
			}
			return pattern.Append('$').ToString();
		}
	}
}
