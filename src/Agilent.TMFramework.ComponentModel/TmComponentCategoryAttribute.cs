using System;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Names the category a component belongs to in the component catalog, and how the toolbox filters it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
	public sealed class TmComponentCategoryAttribute : Attribute
	{
		private readonly string m_category;
		private readonly ToolboxItemFilterType m_filterType;

		/// <summary>
		/// A category whose components the toolbox allows.
		/// </summary>
		public TmComponentCategoryAttribute(string category) : this(category, ToolboxItemFilterType.Allow)
		{
		}

		/// <summary>
		/// A category with its toolbox filter type.
		/// </summary>
		public TmComponentCategoryAttribute(string category, ToolboxItemFilterType filterType)
		{
			m_category = category;
			m_filterType = filterType;
		}

		/// <summary>
		/// The category name, e.g. "Test" or "DrivingData".
		/// </summary>
		public string Category
		{
			get { return m_category; }
		}

		/// <summary>
		/// How the toolbox filters components of this category.
		/// </summary>
		public ToolboxItemFilterType FilterType
		{
			get { return m_filterType; }
		}
	}
}
