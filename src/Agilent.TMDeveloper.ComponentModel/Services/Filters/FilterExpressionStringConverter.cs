/*
 * Turns filter text such as "not like abc*" into a normalized filter string and builds evaluators
 * that test string values against it. ConvertFrom strips optional leading "not" and "like"
 * keywords with Parse. It then checks that the rest forms a valid regular expression and rebuilds
 * the string with lowercase keywords. GetEvaluator passes an expression to
 * StringFilterItemEvaluator, which runs the same Parse, compiles a case-insensitive Regex, and
 * inverts the match result when "not" was present.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Filters {
    using System.Text.RegularExpressions;

 
    internal class FilterExpressionStringConverter : FilterConverter {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {

            if (value == null) {
                return null;
            }
            else if (value.GetType() == typeof(string)) { 
                string stringVal = (string)value;

               
                bool hasNot; 
                bool hasLike;
                Parse(ref stringVal, out hasNot, out hasLike);

                try {
                    // Building the Regex serves as the validity check, so a bad pattern throws
                    // here. In like mode "*" becomes ".*" and "?" becomes ".", so "te?t*" is
                    // tested as "te.t.*".
                    Regex r = new Regex(hasLike ? stringVal.Replace("*", ".*").Replace("?", ".") : stringVal,  RegexOptions.IgnoreCase);
                }
                catch(System.Exception error) {
                    // Rethrows as an ArgumentException naming the edited property, with the parser
                    // error kept as the inner exception.
                    throw new System.ArgumentException( string.Format("Unable to form a valid Regular Expression from the input value. \n{0}", error.Message), context.PropertyDescriptor.Name, error);
                }


                // The stored text keeps the original wildcards, not the regex form. Example: "NOT
                // Like \"abc*\"" parses to hasNot, hasLike and "abc*", and is returned as "not
                // like abc*".
                stringVal = string.Format("{0}{1}{2}", 					hasNot ? "not " : "", hasLike ? "like " : "", stringVal);

                return stringVal;
             
            }
            else { 
                return base.ConvertFrom(context, culture, value);
            }

        }

        /// <summary>
        /// Keywords are matched case-insensitively as the first space-separated word, and only in
        /// the order "not" then "like". So "like not abc" sets only hasLike and leaves "not abc" as
        /// the pattern. Spaces and double quotes are trimmed from both ends of the remainder last.
        /// </summary>
        internal static void Parse(ref string val, out bool hasNot, out bool hasLike) {
			hasNot = false;
			hasLike = false;

			if( val.Split(new char[] { ' ' }, 2)[0].ToLower() == "not") {
				hasNot = true;
				val = val.Split(new char[] { ' ' }, 2)[1];
			}

			if( val.Split(new char[] { ' ' }, 2)[0].ToLower() == "like") {
				hasLike = true;
				val = val.Split(new char[] { ' ' }, 2)[1];
			}

            val = val.Trim(new char[] { ' ', '\"' });
        }

        public override FilterConverter.FilterFieldEvaluator GetEvaluator(string name, string expression) {
            return new StringFilterItemEvaluator(name, expression);
        }

        private class StringFilterItemEvaluator : FilterConverter.FilterFieldEvaluator {

            private readonly bool m_not;
            private readonly System.Text.RegularExpressions.Regex m_regex;

            public StringFilterItemEvaluator(string name, string expression) :
                base(name) {

                // An empty expression marks the evaluator empty and builds no regex and no
                // negation.
                if (expression == string.Empty) {
                    IsEmpty = true;
                    return;
                }

                // Take the raw expression and break it into pieces
                // [not] test* [like]
                bool hasNot;
                bool hasLike;
                string rawExpression = expression;
				FilterExpressionStringConverter.Parse(ref rawExpression, out hasNot, out hasLike);

                if (hasLike) {
                    rawExpression = PrepRegexForLike(rawExpression);
                }

                // The rawExpression now is completely formed and just requires the creation of the regex object.
                m_regex = new System.Text.RegularExpressions.Regex(rawExpression, RegexOptions.IgnoreCase);
                m_not = hasNot;
            }

            public override bool Match(object val) {
                string s = val as string;

                if (s == null)
                    return false;

                // The XOR inverts the result when "not" was given. With pattern "abc" and not,
                // "xabc" gives true ^ true = false. Non-string values return false before
                // negation, so they never match.
                return (m_not ^ m_regex.IsMatch(s));
            }

        }
    }
}
