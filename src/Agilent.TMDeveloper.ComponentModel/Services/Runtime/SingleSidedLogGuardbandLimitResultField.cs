using System;
using System.Xml.XPath;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// This is a ResultField that provides basic information about
    /// a one-sided guard banded result.  Specifically, it provides information
    /// about the measured value, used limits, and guardband.
	/// It also provides access to the underlying XmlField
	/// collection that is the source of the data behind the result.
	/// </summary>
	public class SingleSidedLogGuardbandLimitResultField : SingleSidedGuardBandLimitResultField
	{

		// well known names; note that we are inheriting from the base set of well known names
		#region WellKnownNames
		public new class WellKnownNames : SingleSidedGuardBandLimitResultField.WellKnownNames
		{
		    /// <summary>
		    /// Keys under which GetUncertainty looks up the child result fields. They extend the
		    /// inherited set, which still supplies the CoverageFactor and DegreesOfFreedom
		    /// attribute names.
		    /// </summary>
		    public static readonly string ExpandedLowerMeasuredUncertainty = "ExpandedLowerMeasuredUncertainty";
            public static readonly string ExpandedUpperMeasuredUncertainty = "ExpandedUpperMeasuredUncertainty";
            public static readonly string UsedExpandedLowerUncertainty     = "UsedExpandedLowerUncertainty";
		    public static readonly string UsedExpandedUpperUncertainty     = "UsedExpandedUpperUncertainty";
		}
		#endregion // WellKnownNames

		#region members
		/// <summary>
		/// All eight stay null until GetUncertainty finds a matching child field that holds a real
		/// value.
		/// </summary>
		private object m_expandedLowerMeasuredUncertainty;
		private object m_expandedUpperMeasuredUncertainty;
		private string m_formattedExpandedLowerMeasuredUncertainty;
		private string m_formattedExpandedUpperMeasuredUncertainty;
		private string m_formattedUsedExpandedLowerUncertainty;
		private string m_formattedUsedExpandedUpperUncertainty;
		private object m_usedExpandedLowerUncertainty;
		private object m_usedExpandedUpperUncertainty;
		#endregion // members

		#region ctors

		/// <summary>
		/// Creates an uninitialized instance used in the creation of derived types.
		/// </summary>
		public SingleSidedLogGuardbandLimitResultField()
			: base()
		{
		}

		/// <summary>
		/// Internal constructor overload to support the creation of a new instance of this class
		/// from the ResultsManager and XmlField source.
		/// </summary>
		/// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
		internal SingleSidedLogGuardbandLimitResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
		{
		}
        #endregion //ctors

		#region read only properties

        /// <summary>
        /// Gets the used expanded upper uncertainty of the result as an object.
        /// </summary>
        public Object UsedExpandedUpperUncertainty
        {
            get
            {
                return this.m_usedExpandedUpperUncertainty;
            }
        }

        /// <summary>
        /// Gets the used expanded upper uncertainty of the result as a string.
        /// </summary>
        public String FormattedUsedExpandedUpperUncertainty
        {
            get
            {
                return this.m_formattedUsedExpandedUpperUncertainty;
            }
        }

        /// <summary>
        /// Gets the used expanded lower uncertainty of the result as an object.
        /// </summary>
        public Object UsedExpandedLowerUncertainty
        {
            get
            {
                return this.m_usedExpandedLowerUncertainty;
            }
        }

        /// <summary>
        /// Gets the used expanded lower uncertainty of the result as a string.
        /// </summary>
        public String FormattedUsedExpandedLowerUncertainty
        {
            get
            {
                return this.m_formattedUsedExpandedLowerUncertainty;
            }
        }

        /// <summary>
        /// Gets the expanded lower measured uncertainty of the result as an object.
        /// </summary>
        public Object ExpandedLowerMeasuredUncertainty
        {
            get
            {
                return this.m_expandedLowerMeasuredUncertainty;
            }
        }

        /// <summary>
        /// Gets the expanded upper measured uncertainty of the result as an object.
        /// </summary>
        public Object ExpandedUpperMeasuredUncertainty
        {
            get
            {
                return this.m_expandedUpperMeasuredUncertainty;
            }
        }

        /// <summary>
        /// Gets the expanded upper measured uncertainty of the result as a string.
        /// </summary>
        public String FormattedExpandedUpperMeasuredUncertainty
        {
            get
            {
                return this.m_formattedExpandedUpperMeasuredUncertainty;
            }
        }

        /// <summary>
        /// Gets the expanded lower measured uncertainty of the result as a string.
        /// </summary>
        public String FormattedExpandedLowerMeasuredUncertainty
        {
            get
            {
                return this.m_formattedExpandedLowerMeasuredUncertainty;
            }
        }

        #endregion // read only properties

		#region ResultField
        /// <summary>
		/// Completes the initialization of the GuardbandLimitResultField from the specified
		/// ResultField.
		/// </summary>
		/// <param name="resultField"></param>
		protected override void AddInitialize(ResultField resultField)
		{
			// initialize the ResultField
            base.AddInitialize(resultField);
		}

        /// <summary>
        /// Populates all the fields that are specific to this derived result from the underlying
        /// XmlField instance that is cached within the ResultsManager.
        /// </summary> 
        protected override void GetUncertainty()
        {
            ResultField resultField;

            // Each block is skipped when the field is absent or its value is null or DBNull. The
            // member then keeps whatever it already held: null on a fresh instance, otherwise the
            // value from an earlier call.
            resultField = this[WellKnownNames.UsedExpandedLowerUncertainty];
            if ((resultField != null) && (resultField.Value != null) && (resultField.Value != DBNull.Value))
            {
                m_usedExpandedLowerUncertainty = resultField.Value;
                m_formattedUsedExpandedLowerUncertainty = resultField.FormattedValue;
            }

            resultField = this[WellKnownNames.UsedExpandedUpperUncertainty];
            if ((resultField != null) && (resultField.Value != null) && (resultField.Value != DBNull.Value))
            {
                m_usedExpandedUpperUncertainty = resultField.Value;
                m_formattedUsedExpandedUpperUncertainty = resultField.FormattedValue;
                m_coverageFactor = Convert.ToDouble(resultField.AttributeCollection[WellKnownNames.CoverageFactor]);
                m_degreesOfFreedom = Convert.ToDouble(resultField.AttributeCollection[WellKnownNames.DegreesOfFreedom]);
            }

            resultField = this[WellKnownNames.ExpandedLowerMeasuredUncertainty];
            if ((resultField != null) && (resultField.Value != null) && (resultField.Value != DBNull.Value))
            {
                m_expandedLowerMeasuredUncertainty = resultField.Value;
                m_formattedExpandedLowerMeasuredUncertainty = resultField.FormattedValue;
            }

            resultField = this[WellKnownNames.ExpandedUpperMeasuredUncertainty];
            if ((resultField != null) && (resultField.Value != null) && (resultField.Value != DBNull.Value))
            {
                m_expandedUpperMeasuredUncertainty = resultField.Value;
                m_formattedExpandedUpperMeasuredUncertainty = resultField.FormattedValue;
            }

            // The base class's single-valued uncertainty members mirror the upper side, so code
            // reading them through the base type sees the upper values. The lower values are
            // reachable only through this class's own properties. This copy runs unconditionally,
            // so if the upper fields were never found, the base members are set to null.
            m_usedExpandedUncertainty = m_usedExpandedUpperUncertainty;
            m_formattedUsedExpandedUncertainty = m_formattedUsedExpandedUpperUncertainty;
            m_expandedMeasuredUncertainty = m_expandedUpperMeasuredUncertainty;
            m_formattedExpandedMeasuredUncertainty = m_formattedExpandedUpperMeasuredUncertainty;
        }
        #endregion //ResultField
	}
}
