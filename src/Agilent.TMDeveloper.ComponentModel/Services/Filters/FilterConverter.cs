/*
 * Base for converters that accept filter expressions typed as strings and build a
 * FilterFieldEvaluator testing one named row field against that expression. FilterEvaluator finds
 * them through each filter property's TypeConverter.
 */
using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	/// <summary>
	/// Description for FilterConverter.
	/// </summary>
	abstract class FilterConverter:TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string));
		}

		#region	FilterItemEvaluators

		public abstract class FilterFieldEvaluator
		{
			public bool IsEmpty = false;
			public string Name = string.Empty;

			public FilterFieldEvaluator(string name)
			{
				Name = name;
			}

			public abstract bool Match(object val);

			/// <summary>
			/// Turns a like pattern into an anchored regex: * becomes .* and ? becomes a
			/// single-character dot, so ab* yields ^ab.*$. Other characters pass through as regex
			/// syntax.
			/// </summary>
			protected internal static string PrepRegexForLike(string val)
			{
				val = val.Replace("*",".*");
				val = val.Replace("?",".");
				val = "^" + val + "$";
				return val;

			}
		}

		#endregion

		public abstract FilterFieldEvaluator GetEvaluator(string name, string expression);
	}
}
