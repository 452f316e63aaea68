/*
 * Drives the results service through a RuntimeHost: fields are opened under a parent path, given
 * values and published, and the tests read back the XML tree, the data set of tables, the
 * ResultsManager navigator and what a RecordingAdapter saw. Paths start at "/", and the name given
 * to Open becomes the last hierarchy of the child, so "/Test1" plus "Point1" is "/Test1/Point1".
 * Publishing goes child before parent. Whether a published field stays in the tree depends on the
 * recording adapter's store flag and the field's publish action.
 */
using System;
using System.Linq;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Limits;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Job: collect test results in the results tree, tell the adapters, read them back as typed fields.
	/// </summary>
	public class CollectTestResults
	{
		/// <summary>
		/// Type attribute the tree writes for a double value: the assembly-qualified name of
		/// System.Double.
		/// </summary>
		private const string Double = "System.Double, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

		[Fact]
		public void ATestWithALimitIsRecordedPublishedAndReadAsTypedFields()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ResultsManager manager = host.Get<ResultsManager>();
				RecordingAdapter adapter = host.Record(true);

				results.Open("/", "Test1", "Test", null);
				results.Open("/Test1", "Point1", "TestPoint", null);
				// The units and format become Units and FormatString attributes on the limit
				// element and are applied to the result and both limits: 5.5 with "F2" and "V"
				// gives "5.50 V".
				results.Open("/Test1/Point1", "Limit1", "TwoSidedLimit", new Attribute[] { new UnitsAttribute("V"), new FormatAttribute("F2") });
				results.AddValue("/Test1/Point1/Limit1", "Result", 5.5, new Attribute[0]);
				results.AddValue("/Test1/Point1/Limit1", "LowerLimit", 1.0, new Attribute[0]);
				results.AddValue("/Test1/Point1/Limit1", "UpperLimit", 5.0, new Attribute[0]);
				results.AddValue("/Test1/Point1/Limit1", "ComparisonType", TwoSidedComparisonType.GreaterThanLessThan, new Attribute[0]);
				results.AddValue("/Test1/Point1/Limit1", "Outcome", Outcome.Fail, new Attribute[0]);
				results.Publish("/Test1/Point1/Limit1");
				results.AddValue("/Test1/Point1", "Outcome", Outcome.Fail, new Attribute[0]);
				results.Publish("/Test1/Point1");
				// This AddValue overload takes a units string instead of attributes, as the table
				// rows below use "GHz".
				results.AddValue("/Test1", "Outcome", Outcome.Fail, "");
				results.Publish("/Test1");

				string tree = manager.ResultsDocument.OuterXml;
				Assert.StartsWith("<TM Name=\"TM\"><Test Name=\"Test1\"><TestPoint Name=\"Point1\">"
					+ "<TwoSidedLimit Name=\"Limit1\" Units=\"V\" FormatString=\"F2\">"
					+ "<Value Name=\"Result\" Type=\"" + Double + "\">5.5</Value>", tree);
				Assert.Contains("<Value Name=\"ComparisonType\" Type=\"" + typeof(TwoSidedComparisonType).AssemblyQualifiedName + "\">GreaterThanLessThan</Value>", tree);
				// Each Open reports Started in opening order and each Publish reports Published in
				// call order, innermost first, giving three starts and three publishes.
				Assert.Equal(new[] {
					"Started /Test1", "Started /Test1/Point1", "Started /Test1/Point1/Limit1",
					"Published /Test1/Point1/Limit1", "Published /Test1/Point1", "Published /Test1" }, adapter.Calls);

				// Published[0] is the limit, the first field published; Published[2] is the test,
				// which still reaches its published point and that point's limit by name, because
				// this adapter stores items.
				TwoSidedLimitResultField limit = Assert.IsType<TwoSidedLimitResultField>(adapter.Published[0]);
				Assert.Equal(Outcome.Fail, limit.Outcome);
				Assert.Equal(5.5, limit.Result);
				Assert.Equal("5.50 V", limit.FormattedResult);
				Assert.Equal("1.00 V", limit.FormattedLowerLimit);
				Assert.Equal("5.00 V", limit.FormattedUpperLimit);
				Assert.Equal(TwoSidedComparisonType.GreaterThanLessThan, limit.ComparisonType);

				TestResultField test = Assert.IsType<TestResultField>(adapter.Published[2]);
				Assert.Equal(Outcome.Fail, test.Outcome);
				Assert.True(test.IsTest);
				TestPointResultField point = Assert.IsType<TestPointResultField>(test["Point1"]);
				Assert.Equal(Outcome.Fail, point.Outcome);
				Assert.IsType<TwoSidedLimitResultField>(Assert.Single(point.LimitCollection));
			}
		}

		[Fact]
		public void RowsOfATableAreReadAsFields()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ResultsManager manager = host.Get<ResultsManager>();
				results.Open("/", "Test1", "Test", null);
				results.Open("/Test1", "Sweep", "Sweep", null);
				// A row is addressed by appending "[index]" to the table path; rows 0 and 1 come
				// into being with their first AddValue, without an Open for the row.
				results.AddValue("/Test1/Sweep[0]", "Frequency", 1.0, "GHz");
				results.AddValue("/Test1/Sweep[0]", "Power", -3.0, "dBm");
				results.AddValue("/Test1/Sweep[1]", "Frequency", 2.0, "GHz");
				results.AddValue("/Test1/Sweep[1]", "Power", -4.5, "dBm");

				// The table element holds only a TableName naming its data set table, which is the
				// path without the root; the rows are in ResultsDataSet, not in the XML.
				Assert.Equal("<Sweep Name=\"Sweep\" TableName=\"Test1/Sweep\" />", manager.ResultsDocument.DocumentElement.FirstChild.InnerXml);
				Assert.Equal(2, manager.ResultsDataSet.Tables["Test1/Sweep"].Rows.Count);
				// GetValue formats the cell with its units: -4.5 and "dBm" give "-4.5 dBm".
				Assert.Equal("-4.5 dBm", manager.GetValue("/Test1/Sweep[1]/Power"));

				Assert.True(manager.SetCurrentField("/Test1/Sweep", false));
				ResultField table = manager.CurrentField;
				Assert.True(table.HasTable);
				// In the navigator a table's children are its rows, named by index, and each row's
				// children are its cells in the order they were added.
				Assert.Equal(new[] { "0", "1" }, table.ChildFields.Select(row => row.Name));
				Assert.Equal(new[] { "2 GHz", "-4.5 dBm" }, table.LastChild.ChildFields.Select(cell => cell.FormattedValue));
			}
		}

		[Theory]
		[InlineData(false, null, false)]
		[InlineData(true, null, true)]
		[InlineData(false, PublishActions.Results, true)]
		[InlineData(false, PublishActions.Status, true)]
		public void APublishedFieldIsRemovedUnlessAnAdapterOrItsPublishActionKeepsIt(bool storeItems, PublishActions? action, bool kept)
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				host.Record(storeItems);
				results.Open("/", "Test1", "Test", action == null ? null : new Attribute[] { new PublishActionAttribute(action.Value) });
				results.AddValue("/Test1", "Outcome", Outcome.Pass, new Attribute[0]);
				results.Publish("/Test1");

				Assert.Equal(kept, host.Get<ResultsManager>().GetValue("/Test1/Outcome") == "Pass");
			}
		}

		/// <summary>A component whose properties are added as results.</summary>
		public class Probe
		{
			public double Power { get { return 1.5; } }
			public Uri Address { get { return new Uri("http://localhost/"); } }
			public object Setting { get { return "low"; } }
			[PublishAction(PublishActions.UI)]
			public int Shown { get { return 1; } }
		}

		[Fact]
		public void AddPropertiesLeavesOutFilterTypesAndUserInterfaceProperties()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ResultsManager manager = host.Get<ResultsManager>();
				// The filter type is given by assembly-qualified name; Address, a property of that
				// type, must then be left out.
				manager.AddFilterType(typeof(Uri).AssemblyQualifiedName);
				results.Open("/", "Test1", "Test", null);
				results.AddProperties("/Test1", new Probe(), null);

				// Power as a double reads "1.5" and Setting, declared object, is added from its
				// string value; Shown is left out by its UI publish action.
				Assert.Equal("1.5", manager.GetValue("/Test1/Power"));
				Assert.Equal("low", manager.GetValue("/Test1/Setting"));
				Assert.Null(manager.GetValue("/Test1/Address"));
				Assert.Null(manager.GetValue("/Test1/Shown"));
			}
		}

		[Fact]
		public void AFieldOfOneCharacterIsReachedFromItself()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ResultsManager manager = host.Get<ResultsManager>();
				// The navigator is set on "/A" before AddValue, so the one-character path is
				// resolved while the current field is that same field.
				results.Open("/", "A", "Test", null);
				Assert.True(manager.SetCurrentField("/A", false));
				results.AddValue("/A", "Power", 1, new Attribute[0]);

				Assert.Equal("1", manager.GetValue("/A/Power"));
			}
		}

		[Fact]
		public void AMissingFieldPathThrowsAndTheCurrentFieldStays()
		{
			using (RuntimeHost host = new RuntimeHost())
			{
				IResultsService results = host.Get<IResultsService>();
				ResultsManager manager = host.Get<ResultsManager>();
				results.Open("/", "Test1", "Test", null);
				manager.SetCurrentField("/Test1", true);

				// AddValue on a path that does not exist throws FieldPathException; neither that
				// nor a false SetCurrentField moves the navigator off "/Test1", and GetValue gives
				// null instead of throwing.
				Assert.Throws<FieldPathException>(() => results.AddValue("/Missing", "Power", 1, new Attribute[0]));
				Assert.Equal("/Test1", manager.CurrentFieldPath);
				Assert.False(manager.SetCurrentField("/Missing", false));
				Assert.Equal("/Test1", manager.CurrentFieldPath);
				Assert.Null(manager.GetValue("/Missing/Power"));
			}
		}
	}
}
