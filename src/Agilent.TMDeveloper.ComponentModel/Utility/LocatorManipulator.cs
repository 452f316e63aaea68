using System;
using System.Collections;
using System.Text;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Builds and takes apart locators: the paths that place components and results fields, e.g.
	/// "/Sequence/Test1/Sweep[3]/Power". A locator that starts with the root is absolute; its hierarchies are
	/// separated by the separator, and a row of a table is given by an index string after the table's name.
	/// </summary>
	public static class LocatorManipulator
	{
		#region Constants

		/// <summary>
		/// The root of all locators.
		/// </summary>
		public const string LocatorRoot = "/";

		/// <summary>
		/// Separates the hierarchies of a locator.
		/// </summary>
		public const char LocatorSeparator = '/';

		/// <summary>
		/// Starts an index string.
		/// </summary>
		public const char Index_Start = '[';

		/// <summary>
		/// Ends an index string.
		/// </summary>
		public const char Index_End = ']';

		#endregion

		#region Methods

		/// <summary>
		/// Appends a name to a locator as a new hierarchy.
		/// </summary>
		/// <param name="locator">The locator; null or empty for none.</param>
		/// <param name="name">The name to append; an index string is appended to the last hierarchy.</param>
		/// <returns>The combined locator.</returns>
		public static string CombineLocators(string locator, string name)
		{
			if (string.IsNullOrEmpty(locator))
			{
				return name;
			}
			if (string.IsNullOrEmpty(name))
			{
				return locator;
			}
			if (locator[locator.Length - 1] == LocatorSeparator || name[0] == Index_Start)
			{
				return locator + name;
			}
			return locator + LocatorSeparator + name;
		}

		/// <summary>
		/// Appends an index string (a row) to a locator: "locator[index]".
		/// </summary>
		/// <param name="locator">The locator of the table.</param>
		/// <param name="index">The index (row name).</param>
		/// <returns>The locator of the row.</returns>
		public static string CombineIndex(string locator, string index)
		{
			return locator + Index_Start + index + Index_End;
		}

		/// <summary>
		/// Removes the last part of a locator: its trailing index string if it ends with one, else its last hierarchy.
		/// </summary>
		/// <param name="locator">The locator.</param>
		/// <returns>The locator of the parent; empty when there is none.</returns>
		public static string RemoveLast(string locator)
		{
			if (string.IsNullOrEmpty(locator))
			{
				return string.Empty;
			}
			string index = null;
			if (ContainsIndexString(locator, ref index))
			{
				return locator.Substring(0, locator.Length - index.Length - 2);
			}
			bool inIndex = false;
			for (int i = locator.Length - 1; i >= 0; i--)
			{
				char c = locator[i];
				if (c == Index_End)
				{
					inIndex = true;
				}
				else if (c == Index_Start)
				{
					inIndex = false;
				}
				else if (c == LocatorSeparator && !inIndex)
				{
					return locator.Substring(0, i);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Splits a locator into its hierarchies; an index string is a hierarchy of its own ("[index]"), and the
		/// root and empty hierarchies are left out.
		/// </summary>
		/// <param name="locator">The locator.</param>
		/// <returns>The hierarchies, from the top down.</returns>
		public static string[] SplitHierarchies(string locator)
		{
			ArrayList hierarchies = new ArrayList();
			StringBuilder hierarchy = new StringBuilder();
			bool inIndex = false;
			if (locator != null)
			{
				foreach (char c in locator)
				{
					if (c == Index_Start && !inIndex)
					{
						AddHierarchy(hierarchies, hierarchy);
						hierarchy.Append(c);
						inIndex = true;
					}
					else if (c == Index_End && inIndex)
					{
						hierarchy.Append(c);
						AddHierarchy(hierarchies, hierarchy);
						inIndex = false;
					}
					else if (c == LocatorSeparator && !inIndex)
					{
						AddHierarchy(hierarchies, hierarchy);
					}
					else
					{
						hierarchy.Append(c);
					}
				}
			}
			AddHierarchy(hierarchies, hierarchy);
			return (string[])hierarchies.ToArray(typeof(string));
		}

		/// <summary>
		/// Gets whether a name or locator ends with an index string, and gives the index.
		/// </summary>
		/// <param name="locator">The name or locator.</param>
		/// <param name="indexString">Receives the index (without the brackets) when there is one.</param>
		/// <returns>True if there is an index string.</returns>
		public static bool ContainsIndexString(string locator, ref string indexString)
		{
			if (string.IsNullOrEmpty(locator) || locator[locator.Length - 1] != Index_End)
			{
				return false;
			}
			int start = locator.LastIndexOf(Index_Start);
			if (start < 0)
			{
				return false;
			}
			indexString = locator.Substring(start + 1, locator.Length - start - 2);
			return true;
		}

		/// <summary>
		/// Removes the trailing index string of a name or locator, and gives the index.
		/// </summary>
		/// <param name="locator">The name or locator.</param>
		/// <param name="indexString">Receives the index (without the brackets) when there is one.</param>
		/// <returns>The name or locator without its index string; unchanged when there is none.</returns>
		public static string RemoveIndexString(string locator, ref string indexString)
		{
			string index = null;
			if (!ContainsIndexString(locator, ref index))
			{
				return locator;
			}
			indexString = index;
			return locator.Substring(0, locator.Length - index.Length - 2);
		}

		/// <summary>
		/// Removes every index string of a locator, and gives the indexes.
		/// </summary>
		/// <param name="locator">The locator.</param>
		/// <param name="indexStrings">Receives the indexes (without the brackets), from the top down.</param>
		/// <returns>The locator without index strings.</returns>
		public static string RemoveAllIndexString(string locator, ref string[] indexStrings)
		{
			ArrayList indexes = new ArrayList();
			StringBuilder result = new StringBuilder();
			StringBuilder index = null;
			if (locator != null)
			{
				foreach (char c in locator)
				{
					if (c == Index_Start && index == null)
					{
						index = new StringBuilder();
					}
					else if (c == Index_End && index != null)
					{
						indexes.Add(index.ToString());
						index = null;
					}
					else if (index != null)
					{
						index.Append(c);
					}
					else
					{
						result.Append(c);
					}
				}
			}
			indexStrings = (string[])indexes.ToArray(typeof(string));
			return result.ToString();
		}

		/// <summary>
		/// Gets whether a locator is relative, i.e. does not start with the root.
		/// </summary>
		/// <param name="locator">The locator.</param>
		/// <returns>True if the locator is relative.</returns>
		public static bool IsRelativeLocator(string locator)
		{
			return locator == null || !locator.StartsWith(LocatorRoot);
		}

		#endregion

		#region Helper Methods

		private static void AddHierarchy(ArrayList hierarchies, StringBuilder hierarchy)
		{
			if (hierarchy.Length > 0)
			{
				hierarchies.Add(hierarchy.ToString());
				hierarchy.Length = 0;
			}
		}

		#endregion
	}
}
