/*
 * Converter for boolean filter fields whose expression is True, False, empty, or the (none) marker
 * meaning no filter. ConvertFrom normalizes typed text through BooleanConverter, so the stored
 * expression uses the same spelling that bool.ToString produces. The evaluator then compares
 * against that spelling exactly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Permissions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	/// <summary>
	/// Description for FilterExpressionBooleanConverter.
	/// </summary>
	class FilterExpressionBooleanConverter:FilterConverter
	{

		private readonly BooleanConverter m_booleanConverter = new BooleanConverter();

		#region FilterItemEvaluators

		private class BooleanFilterItemEvaluator:FilterFieldEvaluator
		{
			private readonly string m_value = string.Empty;

			public BooleanFilterItemEvaluator(string name, string expression):base(name)
			{
				// Either an empty string or the (none) marker disables this field, so
				// FilterEvaluator skips it.
				if(expression == string.Empty || expression == Empty)
				{
					IsEmpty = true;
					return;
				}
				m_value = expression;
			}

			public override bool Match(object val)
			{
				string val2;
                // String values are trimmed and bool values become True or False. Any other type,
                // including DBNull, fails to match.
                if (val is string)
                {
                    val2 = ((string)val).Trim();
                }
                else if (val is bool)
                {
                    val2 = ((bool)val).ToString() ;
                }
                else
                    return false;

                // Ordinal, case-sensitive comparison, which is why ConvertFrom stores the
                // normalized spelling.
                return m_value == val2;
			}

		}

		#endregion

		#region overridden ConvertTo/From methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (null == value)
				return null;
			if (value.GetType() == typeof(string))
			{
				if(value.Equals(string.Empty))
					return string.Empty;
				if(value.Equals(Empty))
					return Empty;

				// Text such as true becomes True here; text BooleanConverter cannot parse throws.
				return m_booleanConverter.ConvertFrom(context,culture,value).ToString();
			}
			return base.ConvertFrom (context, culture, value);
		}

		#endregion

		#region Standard Values Support

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return this.m_booleanConverter.GetStandardValuesSupported(context);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList values = new ArrayList();

			// The (none) marker is listed first, followed by the boolean standard values as
			// strings.
			values.Add(Empty);
			foreach(bool booleanValue in this.m_booleanConverter.GetStandardValues(context))
				values.Add(booleanValue.ToString());
	
			return new StandardValuesCollection(values);			
		}
	
		#endregion

		public const string Empty = "(none)";

		public override FilterFieldEvaluator GetEvaluator(string name, string expression)
		{
			return new BooleanFilterItemEvaluator(name, expression);
		}
	}
}
