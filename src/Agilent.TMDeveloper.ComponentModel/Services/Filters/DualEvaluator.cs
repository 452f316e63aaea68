/*
 * Combines a user-editable set of FilterParameters (primary) and a designer-set one (secondary),
 * and compiles each into its own FilterEvaluator. For each DataRowView, Match picks which of the
 * two to apply according to FilterSource. The class also acts as its own type descriptor, so a
 * PropertyGrid shows the primary parameters' filter fields alongside Matching, DesignerParameters,
 * FilterSource and QuickFilter as if they all belonged to one object. Edits made through the grid
 * land on the primary FilterParameters, so its evaluator must be rebuilt with
 * UpdatePrimaryParameters before Match sees them. Setting FilterSource, QuickFilter or Matching
 * raises StateChanged so a host can refresh its display.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
	/// <summary>
	/// Description for DualEvaluator. 
	/// This class has the ability to accept two
	/// sets of FilterParameters:  PrimaryParameters,
	/// and SecondaryParamters.  The PrimaryParameters
	/// has the potential to be updated by user
	/// intervention.  The SecondaryParameters
	/// is set by a designer.  
	/// </summary>
	[DefaultProperty("QuickFilter")]
	internal class DualEvaluator : ICustomTypeDescriptor
	{

		#region Implementations of ICustomTypeDescriptor

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			// Passing true skips this class's own descriptor methods, so the default reflected
			// result is returned without calling back into the ICustomTypeDescriptor members.
			return TypeDescriptor.GetConverter(this,true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this,attributes,true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this,true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this,true);
		}

		///<summary>
		/// This function defines the owner of the given properties.  It exists
		/// to allow the display of the FilterParameter settings through a property grid
		/// as if they were properties of primary evaluator, and those of DualEvaluator.
		/// Property that are fixed in this way include "QuickFilter", "Matching", and
		/// "FilterSource".
		///</summary>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// Only these four names belong to DualEvaluator itself, and a null descriptor also
			// resolves to this. Any other descriptor comes from the primary FilterParameters, so
			// the grid reads and writes that property on m_primary.
			ArrayList fixedProperties = new ArrayList(new string[]{"FilterSource","QuickFilter","Matching","DesignerParameters"});
			if(pd == null || fixedProperties.Contains(pd.Name))
				return this;
			else
				return m_primary;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this,true);
		}


		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// The true flag bypasses this custom GetProperties, so the reflected descriptors of
			// DualEvaluator itself are fetched without recursing into this method.
			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(this,true);

			ArrayList newDesriptors;
            // With no primary parameters, or in quick-filter mode (the default), the grid lists
            // only FilterSource and QuickFilter.
            if(m_primary == null || m_quickFilterMode)
                newDesriptors = new ArrayList();
            else
            {
                ArrayList newAttributes = new ArrayList(attributes);
                // Adding FilterParameterAttribute to the caller's attributes limits the primary's
                // properties to those marked as filter fields.
                newAttributes.Add(new FilterParameterAttribute());
                newDesriptors = new ArrayList(TypeDescriptor.GetProperties(m_primary,(Attribute[])newAttributes.ToArray(typeof(Attribute))));

                newDesriptors.Add(descriptors["Matching"]);
                newDesriptors.Add(descriptors["DesignerParameters"]);
            }
			// FilterSource and QuickFilter are appended last in both branches, so they are present
			// whatever the mode.
			newDesriptors.Add(descriptors["FilterSource"]);
			newDesriptors.Add(descriptors["QuickFilter"]);

			return new PropertyDescriptorCollection((PropertyDescriptor[])newDesriptors.ToArray(typeof(PropertyDescriptor)));
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
		}


		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this,editorBaseType,true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this,true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this,true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this,true);
		}

		#endregion

		private FilterSource m_filterSource;

		private FilterParameters m_primary;
		private FilterParameters m_secondary;

		/// <summary>
		/// Each evaluator holds fields compiled at its last SetParameters call. Later changes to
		/// the FilterParameters object are not seen until it is rebuilt.
		/// </summary>
		private readonly FilterEvaluator m_primaryEvaluator =  new FilterEvaluator();
		private readonly FilterEvaluator m_secondaryEvaluator =  new FilterEvaluator();

		private string m_quickFilter = string.Empty;

        /// <summary>
        /// Starts true, so a new instance exposes only the quick-filter properties until
        /// SetQuickFilterMode(false) is called.
        /// </summary>
        private bool m_quickFilterMode = true;

		/// <summary>
		/// Constructor for class.
		/// </summary>
		public DualEvaluator()
		{
		}

		public DualEvaluator(FilterParameters primary)
			: this()
		{
			PrimaryParameters = primary;
		}

		public DualEvaluator(FilterParameters primary, FilterParameters secondary)
			: this(primary)
		{
			SecondaryParameters = secondary;
		}

		public FilterParameters PrimaryParameters
		{
			set
			{
				// A null value is stored but the evaluator keeps its previous fields; Match checks
				// m_primary for null before using the evaluator.
				m_primary = value;
				if(value != null)
					m_primaryEvaluator.SetParameters(value);
			}
			get{return m_primary;}
		}

		public FilterParameters SecondaryParameters
		{
			set
			{
				m_secondary = value;
				if(value != null)
					m_secondaryEvaluator.SetParameters(value);
			}
			get{return m_secondary;}
		}

		/// <summary>
		/// Indicates if Match should take into account filter parameters of the user,
		/// filter parameters of the designer, or both when making determining
		/// a true or false return value.
		/// </summary>
        [Category("Behavior")][Description("Indicates if displayed components meet All filter criteria, or displayed components meet Any one of the filter criteria.")]
        public FilterSource FilterSource
		{
            get{return m_filterSource;}
            set
            {
                m_filterSource = value;
                OnStateChanged();
            }
		}

		[Category("Actions")][Description("A value searched for in any one of the primary parameters of the component information.")]
		public string QuickFilter
		{
			get{return m_quickFilter;}
			set
			{
				m_quickFilter = value;
				// The text is passed on to the primary parameters. The primary evaluator itself is
				// rebuilt only by UpdatePrimaryParameters or by assigning PrimaryParameters.
				if(m_primary != null)
					m_primary.SetQuickFilter(value);
                OnStateChanged();
			}
		}

        [Description("Indicates if displayed components meet All filter criteria, or Any one of the filter criteria.")][Category("Behavior")]
        public Matching Matching
		{
			// Without primary parameters the getter reports All, and the setter only raises
			// StateChanged.
			get{return m_primary != null ? m_primary.Matching : Matching.All;}
			set
			{
				if(m_primary != null)
					m_primary.Matching = value;
                OnStateChanged();
			}
		}


        [Category("Behavior")][Description("Filter parameters set by a designer.")]
        [TypeConverter(typeof(DesignerParametersConverter))]
		public FilterParameters DesignerParameters
		{
			// Returns the same object as SecondaryParameters. There is no setter, and the nested
			// converter shows its contents read-only.
			get{return m_secondary;}
		}

        /// <summary>
        /// Shows the designer-set filter parameters in the property grid
        /// as read-only values, summarized as "(set)" or "(none)".
        /// </summary>
        class DesignerParametersConverter:ExpandableObjectConverter
        {
            /// <summary>
            /// Wraps every child descriptor with ReadOnlyAttribute(true), so the designer
            /// parameters can be expanded and viewed in the grid but not edited.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes){
                PropertyDescriptorCollection descriptors = base.GetProperties (context, value, attributes);
                ArrayList newDescriptors = new ArrayList();

                foreach(PropertyDescriptor descriptor in descriptors)
                    newDescriptors.Add(TypeDescriptor.CreateProperty (value.GetType(), descriptor, new ReadOnlyAttribute(true)));

                return new PropertyDescriptorCollection((PropertyDescriptor[])newDescriptors.ToArray(typeof(PropertyDescriptor)));
            }
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Only string display is replaced with the summary text; other destination types
                // go to the ExpandableObjectConverter base.
                if(destinationType == typeof(string))
                {
                    if(value != null)
                        return "(set)";
                    else
                        return "(none)";
                }
                else
                    return base.ConvertTo (context, culture, value, destinationType);
            }
        }

		/// <summary>
		/// Rebuilds the primary evaluator from the current state of m_primary. Call it after the
		/// primary parameters have been edited in place, such as through the property grid.
		/// </summary>
		public void UpdatePrimaryParameters()
		{
			if(m_primary != null)
				m_primaryEvaluator.SetParameters(m_primary);
		}

		public bool Match(DataRowView row)
		{
			// A missing parameter set counts as matching, so with neither set every handled
			// FilterSource lets the row through.
			switch(m_filterSource)
			{
				case FilterSource.UserSet:
					return m_primary != null ? m_primaryEvaluator.Match(row) : true;
				case FilterSource.DesignerSet:
					return m_secondary != null ? m_secondaryEvaluator.Match(row) : true;
				// Merged requires both sets to accept the row. For example, if the user fields
				// match but a designer field fails, the result is false.
				case FilterSource.Merged:
				{
					bool userSet = true;
					bool designerSet = true;
					if(m_primary != null)
						userSet = m_primaryEvaluator.Match(row);
					if(m_secondary != null)
						designerSet = m_secondaryEvaluator.Match(row);
                    return userSet && designerSet;
				}
				default:
					// A FilterSource value outside the three handled cases rejects every row.
					return false;
			}
		}

        internal void SetQuickFilterMode(bool quickFilter)
        {
            // GetProperties reads this flag, so it changes the listed properties only the next
            // time the descriptors are requested.
            m_quickFilterMode = quickFilter;
        }

        internal event EventHandler StateChanged;

        private void OnStateChanged()
        {
            if(StateChanged != null)
                StateChanged(this,new EventArgs());
        }
	
	}
}
