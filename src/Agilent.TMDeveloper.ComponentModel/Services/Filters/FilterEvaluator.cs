/*
 * Compiles a FilterParameters object into one field evaluator per property marked with
 * FilterParameterAttribute, then tests DataRowView rows against them with All or Any semantics.
 * SetParameters must run before Match; until then the list is empty and every row matches.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	public class FilterEvaluator
	{
        private ArrayList m_fieldEvaluators = new ArrayList();
        private bool m_matchAll = true;

        public void SetParameters(FilterParameters filterParameters)
        {
            m_fieldEvaluators = new ArrayList();

            // A Matching value other than All or Any leaves m_matchAll as it was.
            switch(filterParameters.Matching)
            {
                case Matching.All:
                    m_matchAll = true;
                    break;
                case Matching.Any:
                    m_matchAll = false;
                    break;
            }
            foreach(PropertyDescriptor prop in TypeDescriptor.GetProperties(filterParameters,new Attribute[]{new FilterParameterAttribute()}))
            {
                FilterConverter converter = prop.Converter as FilterConverter;
                // Every filter property must use a FilterConverter subclass, and its value is read
                // as the expression string.
                if(converter == null)
                    throw new Exception("Missing required stuff on parameters.");

                string filterExpression = (string)prop.GetValue(filterParameters);
                FilterConverter.FilterFieldEvaluator evaluator = converter.GetEvaluator(prop.Name,filterExpression);

                m_fieldEvaluators.Add(evaluator);
            }
        }

        public bool Match(DataRowView row)
        {
            // Stays true only while every evaluator is empty, in which case the row matches.
            bool matchFound = true;

            foreach(FilterConverter.FilterFieldEvaluator evaluator in m_fieldEvaluators)
            {
                if(!evaluator.IsEmpty)
                {
                    matchFound = false;
                    // Any exception while reading or testing the field is swallowed and that
                    // evaluator is skipped, though it has already counted as non-empty.
                    try
                    {
                        object val = row[evaluator.Name];
                        // A null field value ends the test: false under All, true under Any.
                        if(val == null)
                            return !m_matchAll;

                        bool result = evaluator.Match(val);

                        // Sufficient is true when one result alone decides the outcome: a false
                        // result under All, or a true result under Any.
                        if(Sufficient(result))
                            return !m_matchAll;
                    }
                    catch{}
                }
            }

            // Reached when no field decided early. Under All every tested field matched, so the
            // result is true; under Any none did, so it is false. For example, Any with two fields
            // that both fail returns false.
            return matchFound ? true : m_matchAll;
        }

        private bool Sufficient(bool match)
        {
            return !(match == m_matchAll);
        }
	}
}
