/*
 * Converter for date-time filter fields whose expression is an optional comparison operator
 * followed by text DateTime.Parse accepts. Parse splits the operator from the value and looks it
 * up in s_operatorTable. The evaluator then compares each row value against the parsed value at
 * the precision the filter value was given. ConvertFrom rewrites typed text into a normalized
 * operator plus short date, adding the time when it is not midnight.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	/// <summary>
	/// Description for FilterExpressionDatetimeConverter.
	/// </summary>
	class FilterExpressionDatetimeConverter:FilterConverter
	{
		#region FilterItemEvaluator

		private class DatetimeFilterItemEvaluator:FilterFieldEvaluator
		{
			private DateTime m_dateTime;
			private int m_operatorTableIndex;

			public DatetimeFilterItemEvaluator(string name, string expression):base(name)
			{
				// Only an empty string disables the field. Any other text goes to Parse, which
				// throws on an unknown operator or unparsable date.
				if(expression == string.Empty)
				{
					IsEmpty = true;
					return;
				}

				Parse(expression,out m_operatorTableIndex,out m_dateTime);
			}

			public override bool Match(object val)
			{
				// Values that are not DateTime, including DBNull, never match.
				if(!(val is DateTime))
					return false;

				OperatorData operatorData = s_operatorTable[m_operatorTableIndex];
				int result = Compare((DateTime)val,m_dateTime);

				// Each table entry lists which comparison outcomes satisfy its operator; != for
				// example accepts less and greater but not equal.
				return ((result == -1 && operatorData.Less) || (result == 0 && operatorData.Equal) || (result == 1 && operatorData.Greater));

			}

			private int Compare(DateTime a, DateTime b)
			{
				DateTime aa = a;
				// The row value is truncated to the precision of the filter value: each zero
				// component of b, from milliseconds up to hours, drops the same component from a.
				// For example, = with a filter value at midnight matches a row at 14:25 that day,
				// because the row value is cut to midnight before comparing.
				if(b.Millisecond == 0)
				{
					aa = new DateTime(a.Year,a.Month,a.Day,a.Hour,a.Minute,a.Second);
					if(b.Second == 0)
					{
						aa = aa.AddSeconds(-aa.Second);
						if(b.Minute == 0)
						{
							aa = aa.AddMinutes(-aa.Minute);
							if(b.Hour == 0)
								aa = aa.AddHours(-aa.Hour);
						}
					}
				}
				return DateTime.Compare(aa,b);
			}
		}

		#endregion

		private class OperatorData
		{
			public OperatorData(string token, bool less, bool equal, bool greater)
			{
				Token = token;
				Less = less;
				Equal = equal;
				Greater = greater;
			}

			public readonly string Token;
			public readonly bool Less;
			public readonly bool Equal;
			public readonly bool Greater;
		}

		/// <summary>
		/// The empty token means equality, so a bare date is treated like =.
		/// </summary>
		private static readonly OperatorData[] s_operatorTable = {new OperatorData("<",true,false,false),
			new OperatorData("<=",true,true,false),
			new OperatorData(">",false,false,true),
			new OperatorData(">=",false,true,true),
			new OperatorData("",false,true,false),
			new OperatorData("=",false,true,false),
			new OperatorData("==",false,true,false),
			new OperatorData("!=",true,false,true),
			new OperatorData("<>",true,false,true)};

		internal static void Parse(string val, out int opTableIndex, out DateTime dateTime)
		{
			opTableIndex = -1;
			val = val.TrimStart();

			int count = 0;
			// The operator is the leading run of the characters !, <, > and =. A run such as =< is
			// read as one token and rejected because it is not in the table.
			while(count < val.Length && "!<>=".IndexOf(val[count]) != -1)
				count++;

			string op = val.Substring(0,count);
			val = val.Substring(count);

			for(count = 0; count < s_operatorTable.Length; count++)
			{
				OperatorData operatorData = (OperatorData)s_operatorTable[count];
				if ( op == operatorData.Token)
				{
					opTableIndex = count;
					break;
				}
			}
			if(opTableIndex == -1)
				throw new Exception(string.Format("'{0}' is not a recognized operator.",op));

			// DateTime.Parse uses the current culture and throws FormatException on text it cannot
			// read.
			dateTime = DateTime.Parse(val);

		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (null == value)
				return null;
			if (value.GetType() == typeof(string))
			{
				string val = (string) value;
				if(val == string.Empty)
					return string.Empty;

				int opTableIndex;
				DateTime dateTime;
				Parse(val,out opTableIndex,out dateTime);

				string valString;

				// A value at midnight is written as a date only. Otherwise the short time is
				// appended, which drops seconds, so the stored expression has at most minute
				// precision.
				if(dateTime == dateTime.Date)
					valString = dateTime.ToShortDateString();
				else
					valString = string.Format("{0} {1}",dateTime.ToShortDateString(),dateTime.ToShortTimeString());

				return string.Format("{0}{1}",s_operatorTable[opTableIndex].Token,valString);
			}
			return base.ConvertFrom (context, culture, value);
		}

		public override FilterFieldEvaluator GetEvaluator(string name, string expression)
		{
			return new DatetimeFilterItemEvaluator(name, expression);
		}

	}
}
