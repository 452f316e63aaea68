/*
 * Checks the component filter engine as the explorers use it: text typed into a
 * ComponentFilterParameters property goes through that property's converter, just as in the
 * property grid. The string the converter returns is compared first. Then a fresh FilterEvaluator
 * matches that string against one catalog row. All cases evaluate against the same row, so each
 * expected result follows from that row's four values. Text that cannot be evaluated must already
 * fail in the converter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// The filter engine under the explorers: what the user types in a filter parameter goes through the property's
	/// converter, and the FilterEvaluator matches catalog rows with what the converter made of it.
	/// </summary>
	public class FilterExpressionTests
	{
		/// <summary>The property grid's context for a converter.</summary>
		sealed class GridContext : ITypeDescriptorContext
		{
			/// <summary>
			/// Supplies only the property descriptor; container, instance and services are null and
			/// change notifications do nothing.
			/// </summary>
			public GridContext(PropertyDescriptor property) { PropertyDescriptor = property; }
			public PropertyDescriptor PropertyDescriptor { get; private set; }
			public IContainer Container { get { return null; } }
			public object Instance { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService(Type serviceType) { return null; }
		}

		/// <summary>A component row: Bench.GainTest, two interfaces, made 2021-05-04 13:30, executable.</summary>
		static DataRowView Row()
		{
			DataTable table = new DataTable("ComponentList");
			table.Columns.Add("TypeName", typeof(string));
			table.Columns.Add("Interfaces", typeof(string));
			table.Columns.Add("CreationDate", typeof(DateTime));
			table.Columns.Add("ITmExecutable", typeof(bool));
			// Interfaces is one comma-separated string, which the "any of" and "all of" cases
			// match against.
			table.Rows.Add("Bench.GainTest", "Bench.IPowerPath, Bench.IGain", new DateTime(2021, 5, 4, 13, 30, 0), true);
			return table.DefaultView[0];
		}

		/// <summary>Types the text into the parameter as the property grid does; returns what the converter stored.</summary>
		static string Type(FilterParameters parameters, string property, string text)
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(parameters)[property];
			// The converter normalizes as it parses: "all of IGain,IPowerPath" is stored as "all
			// of IGain, IPowerPath", "true" as "True" and "any of INoise" as "INoise". The
			// converted string is stored, not the raw text.
			string expression = (string)descriptor.Converter.ConvertFrom(new GridContext(descriptor), CultureInfo.CurrentCulture, text);
			descriptor.SetValue(parameters, expression);
			return expression;
		}

		static bool Match(FilterParameters parameters)
		{
			// A new evaluator for each match, so no state carries over between calls.
			FilterEvaluator evaluator = new FilterEvaluator();
			evaluator.SetParameters(parameters);
			return evaluator.Match(Row());
		}

		/// <summary>
		/// Plain text matches anywhere regardless of case ("gain" in Bench.GainTest), while "^Gain"
		/// does not. "like" must fit the whole name, so "like Gain*" fails on the leading "Bench.".
		/// "not" inverts, and "*Te?t" fits GainTest, so "not like *Te?t" fails. "(none)" is stored
		/// unchanged and the row matches.
		/// </summary>
		[Theory]
		[InlineData("TypeName", "gain", "gain", true)]
		[InlineData("TypeName", "^Gain", "^Gain", false)]
		[InlineData("TypeName", "not gain", "not gain", false)]
		[InlineData("TypeName", "not noise", "not noise", true)]
		[InlineData("TypeName", "like bench.gain*", "like bench.gain*", true)]
		[InlineData("TypeName", "like Gain*", "like Gain*", false)]
		[InlineData("TypeName", "not like *Te?t", "not like *Te?t", false)]
		[InlineData("Interfaces", "any of IGain, INoise", "any of IGain, INoise", true)]
		[InlineData("Interfaces", "all of IGain, INoise", "all of IGain, INoise", false)]
		[InlineData("Interfaces", "all of IGain,IPowerPath", "all of IGain, IPowerPath", true)]
		[InlineData("Interfaces", "any of INoise", "INoise", false)]
		[InlineData("Interfaces", "like *.IGain", "like *.IGain", true)]
		[InlineData("ITmExecutable", "true", "True", true)]
		[InlineData("ITmExecutable", "False", "False", false)]
		[InlineData("ITmExecutable", "(none)", "(none)", true)]
		public void Strings_string_arrays_and_Booleans_match_as_their_converter_wrote_them(string property, string text, string stored, bool matches)
		{
			ComponentFilterParameters parameters = new ComponentFilterParameters();

			Assert.Equal(stored, Type(parameters, property, text));
			Assert.Equal(matches, Match(parameters));
		}

		/// <summary>
		/// A day alone compares by day, so "=" on the row's day matches despite its time. With a
		/// time, "&lt;=" a whole hour before the row's minute still matches, while "&gt;=" one
		/// minute after it does not.
		/// </summary>
		[Theory]
		[InlineData(">2021-05-01", true)]
		[InlineData("<2021-05-01", false)]
		[InlineData("=2021-05-04", true)]
		[InlineData("!=2021-05-04", false)]
		[InlineData("<>2021-05-05", true)]
		[InlineData("2021-05-04 13:30", true)]
		[InlineData("<2021-05-04 13:00", false)]
		[InlineData("<=2021-05-04 13:00", true)]
		[InlineData(">=2021-05-04 13:31", false)]
		public void Dates_compare_at_the_precision_the_expression_gives(string text, bool matches)
		{
			ComponentFilterParameters parameters = new ComponentFilterParameters();
			string stored = Type(parameters, "CreationDate", text);

			// The stored expression keeps the typed operator: the text before the first '2', where
			// every date here begins, such as ">=" or nothing for a bare date.
			Assert.StartsWith(text.Substring(0, text.IndexOf('2')), stored);
			Assert.Equal(matches, Match(parameters));
		}

		[Theory]
		[InlineData("TypeName", "not (")]
		[InlineData("Interfaces", "any of IGain, (")]
		[InlineData("CreationDate", "=>2021-05-04")]
		[InlineData("CreationDate", ">yesterday")]
		[InlineData("ITmExecutable", "maybe")]
		public void A_converter_rejects_what_cannot_be_evaluated(string property, string text)
		{
			// Any exception type passes; the point is that each text fails at conversion, before
			// anything is stored.
			Assert.ThrowsAny<Exception>(() => Type(new ComponentFilterParameters(), property, text));
		}

		[Theory]
		[InlineData(Matching.All, false)]
		[InlineData(Matching.Any, true)]
		public void All_needs_every_expression_to_match_and_Any_one(Matching matching, bool matches)
		{
			// "gain" matches the row but "False" does not, so All fails and Any succeeds.
			ComponentFilterParameters parameters = new ComponentFilterParameters { Matching = matching };
			Type(parameters, "TypeName", "gain");
			Type(parameters, "ITmExecutable", "False");

			Assert.Equal(matches, Match(parameters));
		}
	}
}
