/*
 * Converter for text fields holding comma-separated values, filtered by an expression of the form
 * [like] [any of | all of] item, item. Parse strips the keywords and splits out the items, and
 * each item becomes a case-insensitive regex, either raw or built from a like pattern. The
 * evaluator splits the row value on commas too, and requires any or all items to match at least
 * one part. ConvertFrom checks that every item forms a valid regex and rewrites the text in a
 * normalized form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Permissions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	class FilterExpressionStringArrayConverter:FilterConverter
	{
		#region FilterItemEvaluators
		private class StringArrayFilterItemEvaluator:FilterFieldEvaluator
		{
			public StringArrayFilterItemEvaluator(string name, string expression):base(name)
			{

				if(expression == string.Empty)
				{
					IsEmpty = true;
					return;
				}

				bool any,like;
                string val = expression;
				string[] items;
				// Without an any or all keyword hasAny stays true, so plain a, b means any of
				// them.
				Parse(val,out any,out like,out items);

                ArrayList regexs = new ArrayList();
                foreach(string val2 in items)
                {
				    if (like) 
					    regexs.Add(new Regex(PrepRegexForLike(val2),RegexOptions.IgnoreCase));
				    else
					    regexs.Add(new Regex(val2,RegexOptions.IgnoreCase));
                }
                m_regexs = (Regex[])regexs.ToArray(typeof(Regex));
                m_any = any;
			}
			private readonly bool m_any;
			private readonly Regex[] m_regexs;

			public override bool Match(object val)
			{
				if (!(val is string))
					return false;

				// Each comma-separated part of the row value is trimmed before testing.
				string[] compareString = ((string)val).Split(',');

                bool returnVal;
                foreach(Regex regex in m_regexs)
                {
                    returnVal = false;
                    foreach(string val2 in compareString)
                    {
				        bool isMatch = regex.IsMatch(val2.Trim());
				        returnVal |= isMatch;
				        if(returnVal)
					        break;
                    }
				    // Under any, the first item that matches a part ends with true; under all, the
				    // first item that matches no part ends with false. For example, all of a, b
				    // against the value a, c returns false at item b, since neither a nor c
				    // matches it.
				    if((returnVal && m_any) || (!returnVal && !m_any))
					    return returnVal;
                }
                // Reached when no item decided early: true under all, false under any.
                return !m_any;
			}
		}

		#endregion

		#region Parse




		internal static void Parse(string value, out bool hasAny, out bool hasLike, out string[] items)
		{
			string val = value;

			// Only this first round sets hasAny and hasLike. The loop below keeps stripping
			// keywords with throwaway flags until a round finds none.
			Parse(ref val, out hasAny, out hasLike);
			bool isAllorAny, isSuchAs;
			do
			{
			}while(!Parse(ref val, out isAllorAny, out isSuchAs));

			// Items are split on commas and trimmed of spaces and double quotes.
			items = val.Split(',');
			for(int count = 0; count < items.Length; count++)
				items[count] = items[count].Trim(new char[]{' ','\"'});
		}



		/// <summary>
		/// Strips at most one like, then one any or any of, then one all or all of, in that order,
		/// and returns true when none was found. For example, all of x, y leaves x, y with hasAny
		/// false. After like, a leading space remains until the final TrimStart, so a keyword that
		/// follows it is removed only in the next round.
		/// </summary>
		private static bool Parse(ref string val,out bool hasAny, out bool hasLike)
		{
			bool isAllorAny = true;
			hasAny = true;
			hasLike = false;

			if(val.ToLower().StartsWith("like"))
			{
				isAllorAny = false;
				hasLike = true;
				val = val.Substring(4);
			}
			if(val.ToLower().StartsWith("any of"))
			{
				isAllorAny = false;
				hasAny = true;
				val = val.Substring(6);
			}
			else if(val.ToLower().StartsWith("any"))
			{
				isAllorAny = false;
				hasAny = true;
				val = val.Substring(3);
			}
			if(val.ToLower().StartsWith("all of"))
			{
				isAllorAny = false;
				hasAny = false;
				val = val.Substring(6);
			}
			else if(val.ToLower().StartsWith("all"))
			{
				isAllorAny = false;
				hasAny = false;
				val = val.Substring(3);
			}
			val = val.TrimStart(' ');

			return isAllorAny;

		}
		#endregion

		#region overridden ConvertTo/From methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (null == value)
				return null;
			if (value.GetType() == typeof(string))
			{
				string strValue = (string) value;

				bool hasAny, hasLike;
				string[] items;
				Parse(strValue, out hasAny, out hasLike, out items);

				if(items.Length == 0)
					strValue = string.Empty;

				if(items.Length == 1)
				{
					try
					{
						// check that a valid Regular Expression can be formed from the user's input.
						Regex reg = new Regex(hasLike ? FilterFieldEvaluator.PrepRegexForLike(items[0]) : items[0], RegexOptions.IgnoreCase);
					}
					catch (Exception ex)
					{
						// A bad pattern is reported as an ArgumentException naming the property
						// being edited.
						throw new ArgumentException(String.Format("Unable to form a valid Regular Expression from the input value.\n{0}", ex.Message), context.PropertyDescriptor.Name, ex);
					}
					// With a single item, any and all give the same result, so the keyword is
					// dropped and only like is kept.
					strValue = (hasLike ? "like " : "") + items[0];
				}
				else
				{
					// check that a valid Regular Expression can be formed from the user's input.
					for(int count = 0; count < items.Length; count++)
					{
						try
						{
						Regex reg = new Regex(hasLike ? FilterFieldEvaluator.PrepRegexForLike(items[count]) : items[count], RegexOptions.IgnoreCase);
						}
						catch (Exception ex)
						{
						throw new ArgumentException(String.Format("Unable to form a valid Regular Expression from the input value.\n{0}", ex.Message), context.PropertyDescriptor.Name, ex);
						}

					}
					// Several items are written back with an explicit any of or all of, joined by
					// a comma and a space.
					strValue = string.Format("{0}{1}{2}",hasLike? "like " : "",hasAny? "any of " : "all of ",string.Join(", ",items));
				}


				return strValue;
			}
			return base.ConvertFrom (context, culture, value);
		}
		#endregion

		public override FilterFieldEvaluator GetEvaluator(string name, string expression)
		{
			return new StringArrayFilterItemEvaluator(name, expression);
		}
	}

}
