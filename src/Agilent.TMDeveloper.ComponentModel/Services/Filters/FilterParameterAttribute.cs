/*
 * Marks a FilterParameters property as a filter field that FilterEvaluator compiles and
 * DualEvaluator lists in its grid.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	[AttributeUsage(AttributeTargets.Property)]
	public class FilterParameterAttribute:Attribute
	{
		private bool m_value = true;
		public bool Value
		{
			get{return m_value;}
			set{m_value = value;}
		}
	}
}
