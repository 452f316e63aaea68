using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rules of the locator arithmetic the results field paths rest on: "/Sequence/Sweep[3]/Power" is the field
	/// Power of the row 3 of the table Sweep; the results navigator works on paths without the root.
	/// </summary>
	public class LocatorArithmetic
	{
		/// <summary>
		/// Combining with the root "/" gives no double slash, and an empty locator stays relative.
		/// An index "[3]" joins without a slash, and an empty or null name leaves the locator as it
		/// is.
		/// </summary>
		[Theory]
		[InlineData("/", "Sequence", "/Sequence")]
		[InlineData("/Sequence", "Test1", "/Sequence/Test1")]
		[InlineData("", "Sequence", "Sequence")]
		[InlineData("Sequence/Sweep", "[3]", "Sequence/Sweep[3]")]
		[InlineData("Sequence/Sweep[3]", "Power", "Sequence/Sweep[3]/Power")]
		[InlineData("/Sequence", "", "/Sequence")]
		[InlineData("/Sequence", null, "/Sequence")]
		public void CombineLocatorsAddsOneHierarchy(string locator, string name, string expected)
		{
			Assert.Equal(expected, LocatorManipulator.CombineLocators(locator, name));
		}

		/// <summary>
		/// Moving to a child and back to the parent (RemoveLast) returns to the same path, for a field and for a row.
		/// </summary>
		[Theory]
		[InlineData("", "Sequence", false)]
		[InlineData("Sequence", "Test1", false)]
		[InlineData("Sequence/Sweep", "3", true)]
		[InlineData("Sequence/Sweep[3]", "Power", false)]
		[InlineData("Sequence/Sweep", "a/b", true)]
		[InlineData("Sequence/Sweep[a/b]", "Power", false)]
		public void RemoveLastUndoesCombining(string parent, string name, bool isRow)
		{
			// CombineIndex takes the bare index, for example "3", and adds the brackets. A slash
			// inside brackets, as in "a/b", is not a separator.
			string child = isRow ? LocatorManipulator.CombineIndex(parent, name) : LocatorManipulator.CombineLocators(parent, name);

			Assert.Equal(parent, LocatorManipulator.RemoveLast(child));
		}

		/// <summary>
		/// A row is a hierarchy of its own ("[3]"); combining the hierarchies again gives the path without its root.
		/// </summary>
		[Theory]
		[InlineData("/Sequence/Test1", "Sequence|Test1")]
		[InlineData("Sequence/Sweep[3]/Power", "Sequence|Sweep|[3]|Power")]
		[InlineData("Sweep[a/b]", "Sweep|[a/b]")]
		[InlineData("//Station/AssetDescriptor", "Station|AssetDescriptor")]
		[InlineData("", "")]
		public void SplitHierarchiesAndCombineBack(string locator, string hierarchies)
		{
			// Leading slashes, even two, are dropped, and a row index becomes a hierarchy of its
			// own. An empty locator gives no hierarchies.
			string[] split = LocatorManipulator.SplitHierarchies(locator);
			string combined = string.Empty;
			foreach (string hierarchy in split)
			{
				combined = LocatorManipulator.CombineLocators(combined, hierarchy);
			}

			Assert.Equal(hierarchies, string.Join("|", split));
			Assert.Equal(locator.TrimStart('/'), combined);
		}

		[Theory]
		[InlineData("Sweep[3]", true, "3", "Sweep")]
		[InlineData("[row1]", true, "row1", "")]
		[InlineData("Sweep", false, "kept", "Sweep")]
		[InlineData("Sweep[1]/Power", false, "kept", "Sweep[1]/Power")]
		public void ATrailingIndexStringIsFoundAndRemoved(string name, bool contains, string index, string withoutIndex)
		{
			// The "kept" values show that without a trailing index the ref arguments stay
			// untouched. An index that is not last, as in "Sweep[1]/Power", is not found.
			string found = "kept";
			string removed = "kept";

			Assert.Equal(contains, LocatorManipulator.ContainsIndexString(name, ref found));
			Assert.Equal(withoutIndex, LocatorManipulator.RemoveIndexString(name, ref removed));
			Assert.Equal(index, found);
			Assert.Equal(index, removed);
		}

		/// <summary>
		/// An inner table is named by its outer table's path without rows.
		/// </summary>
		[Theory]
		[InlineData("Sequence[1]/Sweep[a/b]/Trace", "Sequence/Sweep/Trace", "1|a/b")]
		[InlineData("Sequence/Trace", "Sequence/Trace", "")]
		public void RemoveAllIndexStringGivesThePathWithoutRows(string locator, string expected, string indexes)
		{
			// The ref array is set even when there are no indexes; string.Join would throw on
			// null.
			string[] found = null;

			Assert.Equal(expected, LocatorManipulator.RemoveAllIndexString(locator, ref found));
			Assert.Equal(indexes, string.Join("|", found));
		}

		/// <summary>
		/// The pause-on-fail dialog shows a text as it is, and an absolute locator as the description of its field.
		/// </summary>
		[Theory]
		[InlineData("/Sequence/Test1", false)]
		[InlineData("Sequence/Test1", true)]
		[InlineData("Voltage out of range", true)]
		public void OnlyALocatorFromTheRootIsAbsolute(string description, bool relative)
		{
			// Only a leading slash makes a locator absolute. A plain description also counts as
			// relative.
			Assert.Equal(relative, LocatorManipulator.IsRelativeLocator(description));
		}
	}
}
