using System;
using System.ComponentModel;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// A data field that describes a TestExecutive executable object.
	/// </summary>
	public class TmExecutableResultField : ResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TmExecutableResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TmExecutableResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>   
		/// The outcome.   
		/// </summary>   
		public Outcome Outcome
		{
			get { return m_outcome; }
		}


		/// <summary>   
		/// The reportingName.   
		/// </summary>   
		public string ReportingName
		{
			get { return m_reportingName; }
		}


		/// <summary>   
		/// The sourceVersion.   
		/// </summary>   
		public string SourceVersion
		{
			get { return m_sourceVersion; }
		}


		/// <summary>   
		/// The author.   
		/// </summary>   
		public string Author
		{
			get { return m_author; }
		}


		/// <summary>   
		/// The documentLocation.   
		/// </summary>   
		public string[] DocumentLocation
		{
			// The stored array is returned itself, not a copy. It is null when no DocumentLocation
			// child had a value.
			get { return m_documentLocation; }
		}


		/// <summary>   
		/// The organization.   
		/// </summary>   
		public string Organization
		{
			get { return m_organization; }
		}


		/// <summary>   
		/// The startTime.   
		/// </summary>   
		public System.DateTime StartTime
		{
			// This stays default(DateTime), which is DateTime.MinValue, when no usable StartTime
			// child exists. A missing time is indistinguishable from that value.
			get { return m_startTime; }
		}


		/// <summary>   
		/// The stopTime.   
		/// </summary>   
		public System.DateTime StopTime
		{
			// The same default rule applies as for StartTime. No ordering against StartTime is
			// checked in this class.
			get { return m_stopTime; }
		}


		/// <summary>   
		/// The condition result field collection.   
		/// </summary>   
		public ResultFieldList ConditionCollection
		{
			get { return m_conditionCollection; }
		}

		/// <summary>   
		/// The report templates that this executable has generated.  
		/// Can be null if no reports were generated.   
		/// The key is the type of program that generated the report.
		/// The value in the key/value pair is the report bytes themselves.
		/// </summary>   
		public System.Collections.Hashtable ReportTemplates
		{
			// The field is readonly and created empty with the instance, so this property never
			// returns null. The same table instance is handed out, so changes made by a caller are
			// seen by all later readers.
			get { return m_reportTemplates; }
		}

		private readonly System.Collections.Hashtable m_reportTemplates = new System.Collections.Hashtable ();

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			// The base initialization runs before any child is read here. Every subclass calls its
			// base first, so members are filled from this class downward, and a subclass can rely
			// on these being set.
			base.AddInitialize (resultField);

			// Each child is used only if it exists, is not null and is not DBNull.Value. Otherwise
			// the member keeps its default: null, or the default of a value type. Callers
			// therefore cannot tell an absent child from an empty one.
			ResultField resultFieldOutcome = this [WellKnownNames.Outcome];

			if (resultFieldOutcome != null && resultFieldOutcome.Value != null && resultFieldOutcome.Value != System.DBNull.Value)
			{
				TypeConverter converterOutcome = TypeDescriptor.GetConverter (typeof (Outcome));

				// A value that is already an Outcome is unboxed as is; anything else goes through
				// the TypeConverter registered for Outcome, using the invariant culture so the
				// result does not depend on the machine's locale. If the converter cannot handle
				// the value it throws, AddInitialize stops here, and every member read below keeps
				// its default.
				m_outcome = resultFieldOutcome.Value is Outcome
					? ((Outcome) resultFieldOutcome.Value)
					: ((Outcome) converterOutcome.ConvertFrom (null, System.Globalization.CultureInfo.InvariantCulture, resultFieldOutcome.Value));
			}

			ResultField resultFieldReportingName = this [WellKnownNames.ReportingName];

			if (resultFieldReportingName != null && resultFieldReportingName.Value != null && resultFieldReportingName.Value != System.DBNull.Value)
			{
				// A direct cast throws InvalidCastException if the child holds another type. That
				// aborts AddInitialize and leaves every later member unset.
				m_reportingName = (string) resultFieldReportingName.Value;
			}

			ResultField resultFieldSourceVersion = this [WellKnownNames.SourceVersion];

			if (resultFieldSourceVersion != null && resultFieldSourceVersion.Value != null && resultFieldSourceVersion.Value != System.DBNull.Value)
			{
				m_sourceVersion = (string) resultFieldSourceVersion.Value;
			}

			ResultField resultFieldAuthor = this [WellKnownNames.Author];

			if (resultFieldAuthor != null && resultFieldAuthor.Value != null && resultFieldAuthor.Value != System.DBNull.Value)
			{
				m_author = (string) resultFieldAuthor.Value;
			}

			ResultField resultFieldOrganization = this [WellKnownNames.Organization];

			if (resultFieldOrganization != null && resultFieldOrganization.Value != null && resultFieldOrganization.Value != System.DBNull.Value)
			{
				m_organization = (string) resultFieldOrganization.Value;
			}

			ResultField resultFieldDocumentLocation = this [WellKnownNames.DocumentLocation];

			if (resultFieldDocumentLocation != null && resultFieldDocumentLocation.Value != null && resultFieldDocumentLocation.Value != System.DBNull.Value)
			{
				// The array must really be a string[]. An object[] that happens to hold strings
				// fails this cast.
				m_documentLocation = (string[]) resultFieldDocumentLocation.Value;
			}

			ResultField resultFieldStartTime = this [WellKnownNames.StartTime];

			if (resultFieldStartTime != null && resultFieldStartTime.Value != null && resultFieldStartTime.Value != System.DBNull.Value)
			{
				// This must be a boxed DateTime. A timestamp stored as a string is not parsed and
				// throws here.
				m_startTime = (System.DateTime) resultFieldStartTime.Value;
			}

			ResultField resultFieldStopTime = this [WellKnownNames.StopTime];

			if (resultFieldStopTime != null && resultFieldStopTime.Value != null && resultFieldStopTime.Value != System.DBNull.Value)
			{
				m_stopTime = (System.DateTime) resultFieldStopTime.Value;
			}

			// Parse condition attributes.
			m_conditionCollection = GetChildren (
				new PropertyStateAttribute (PropertyState.Generated),
				new ParametricAttribute (Parametric.CollectionOnly));
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive (TmExecutableResultField) object   
		/// </summary>   
		public class WellKnownNames : ResultField.WellKnownNames
		{
			/// <summary>   
			/// The author field name.   
			/// </summary>   
			public static readonly string Author = "Author";

			/// <summary>   
			/// The documentLocation field name.   
			/// </summary>   
			public static readonly string DocumentLocation = "DocumentLocation";

			/// <summary>   
			/// The organization field name.   
			/// </summary>   
			public static readonly string Organization = "Organization";

			/// <summary>   
			/// The outcome field name.   
			/// </summary>   
			public static readonly string Outcome = "Outcome";

			/// <summary>   
			/// The reportingName field name.   
			/// </summary>   
			public static readonly string ReportingName = "ReportingName";

			/// <summary>   
			/// The report templates field name.   
			/// </summary>   
			public static readonly string ReportTemplates = "ReportTemplates";

			/// <summary>   
			/// The sourceVersion field name.   
			/// </summary>   
			public static readonly string SourceVersion = "SourceVersion";

			/// <summary>   
			/// The startTime field name.   
			/// </summary>   
			public static readonly string StartTime = "StartTime";

			/// <summary>   
			/// The stopTime field name.   
			/// </summary>   
			public static readonly string StopTime = "StopTime";
		}

		private string m_author;
		private ResultField.ResultFieldList m_conditionCollection;
		private string[] m_documentLocation;
		private string m_organization;
		private Outcome m_outcome;
		private string m_reportingName;
		private string m_sourceVersion;
		private System.DateTime m_startTime;
		private System.DateTime m_stopTime;
	}

	/// <summary>   
	/// A data field that describes a TestExecutive Test object 
	/// </summary>   
	public class TestResultField : TmExecutableResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TestResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TestResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);
		}
	}

	/// <summary>   
	/// A data field that describes a TestExecutive Sequence object 
	/// </summary>   
	public class SequenceResultField : TmExecutableResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public SequenceResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal SequenceResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);
		}
	}

	/// <summary>   
	/// A data field that describes a TestExecutive TestPoint object 
	/// </summary>   
	public class TestPointResultField : ResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TestPointResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TestPointResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);

			ResultField resultFieldOutcome = this [WellKnownNames.Outcome];

			if (resultFieldOutcome != null && resultFieldOutcome.Value != null && resultFieldOutcome.Value != System.DBNull.Value)
			{
				// Unlike TmExecutableResultField, no TypeConverter is applied here. The value must
				// already be a boxed Outcome, and a string throws InvalidCastException.
				m_outcome = (Outcome) resultFieldOutcome.Value;
			}

			// Parse limit attributes, if any.
			m_limitCollection = GetChildren ("Limit");

			// Parse condition attributes.
			m_conditionCollection = GetChildren (
				new PropertyStateAttribute (PropertyState.Generated),
				new ParametricAttribute (Parametric.CollectionOnly));
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive TestPoint object   
		/// </summary>   
		public class WellKnownNames : ResultField.WellKnownNames
		{
			/// <summary>   
			/// The outcome field name.   
			/// </summary>   
			public static readonly string Outcome = "Outcome";
		}

		private Outcome m_outcome;
		private ResultField.ResultFieldList m_conditionCollection;
		private ResultField.ResultFieldList m_limitCollection;

		/// <summary>
		/// This is assigned in every AddInitialize call from GetChildren with the literal name
		/// "Limit". TestPointResultField.WellKnownNames has no entry for that name.
		/// </summary>
		public ResultField.ResultFieldList LimitCollection
		{
			get
			{
				return (m_limitCollection);
			}
		}

		public ResultField.ResultFieldList ConditionCollection
		{
			get
			{
				return (m_conditionCollection);
			}
		}

		public Outcome Outcome
		{
			get
			{
				// This holds default(Outcome) until AddInitialize finds a usable Outcome child.
				return (m_outcome);
			}
		}

	}

	/// <summary>   
	/// A data field that describes a TestExecutive TestPointCollection object 
	/// </summary>   
	public class TestPointCollectionResultField : ResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TestPointCollectionResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TestPointCollectionResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);
		}
	}

	/// <summary>   
	/// A data field that describes a TestExecutive Limit object 
	/// </summary>   
	public class LimitResultField : ResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public LimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal LimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);

			ResultField resultFieldOutcome = this [WellKnownNames.Outcome];
			if (resultFieldOutcome != null && resultFieldOutcome.Value != null && resultFieldOutcome.Value != System.DBNull.Value)
			{
				// This is a direct cast with no conversion, so the child must already hold an
				// Outcome.
				m_outcome = (Outcome) resultFieldOutcome.Value;
			}

			ResultField resultFieldReportingName = this [WellKnownNames.ReportingName];
			if (resultFieldReportingName != null && resultFieldReportingName.Value != null && resultFieldReportingName.Value != System.DBNull.Value)
			{
				m_reportingName = (string) resultFieldReportingName.Value;
			}

			// Label is read only inside this branch. It stays null whenever Result is missing,
			// even if other children exist. A non-string Label attribute throws
			// InvalidCastException.
			ResultField resultFieldResult = this [WellKnownNames.Result];
			if (resultFieldResult != null && resultFieldResult.Value != null && resultFieldResult.Value != System.DBNull.Value)
			{
				// The child's units and format string are set from this limit before
				// FormattedValue is read, so the formatted text uses this limit's Units and
				// FormatString.
				resultFieldResult.SetUnits (Units);
				resultFieldResult.SetFormatString (FormatString);
				// Result keeps the raw value for comparison, and FormattedResult keeps the text
				// taken after the units were applied.
				m_result = resultFieldResult.Value;
				m_formattedResult = resultFieldResult.FormattedValue;

				// Get result label from the Attributes collection.
				m_label = (string) resultFieldResult.AttributeCollection [WellKnownNames.Label];
			}

			ResultField resultFieldNominalValue = this [WellKnownNames.NominalValue];
			if (resultFieldNominalValue != null && resultFieldNominalValue.Value != null && resultFieldNominalValue.Value != System.DBNull.Value)
			{
				// No units or format string are applied here, so NominalValue has no formatted
				// counterpart.
				m_nominalValue = resultFieldNominalValue.Value;
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive Limit object   
		/// </summary>   
		public class WellKnownNames : ResultField.WellKnownNames
		{
			/// <summary>   
			/// The label field name.   
			/// </summary>   
			public static readonly string Label = "Label";

			/// <summary>   
			/// The nominalValue field name.   
			/// </summary>   
			public static readonly string NominalValue = "NominalValue";

			/// <summary>   
			/// The outcome field name.   
			/// </summary>   
			public static readonly string Outcome = "Outcome";

			/// <summary>   
			/// The reportingName field name.   
			/// </summary>   
			public static readonly string ReportingName = "ReportingName";

			/// <summary>   
			/// The result field name.   
			/// </summary>   
			public static readonly string Result = "Result";
		}

		private Outcome m_outcome;
		private string m_reportingName;
		private object m_nominalValue;
		private object m_result;
		private string m_formattedResult;
		private string m_label;


		public Outcome Outcome
		{
			get
			{
				return (m_outcome);
			}
		}


		public string ReportingName
		{
			get
			{
				return (m_reportingName);
			}
		}


		/// <summary>
		/// This is the raw value only, and it is null when the NominalValue child is absent, null
		/// or DBNull.
		/// </summary>
		public object NominalValue
		{
			get
			{
				return (m_nominalValue);
			}
		}


		public object Result
		{
			get
			{
				return (m_result);
			}
		}


		public string FormattedResult
		{
			get
			{
				return (m_formattedResult);
			}
		}


		/// <summary>
		/// This is null when the Result child is absent or empty.
		/// </summary>
		public string Label
		{
			get
			{
				return (m_label);
			}
		}

	}

	/// <summary>   
	/// A data field that describes a TestExecutive EqualityLimit object 
	/// </summary>   
	public class EqualityLimitResultField : LimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public EqualityLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal EqualityLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			// The base call fills Outcome, ReportingName, Result and Label before the compare
			// value is read.
			base.AddInitialize (resultField);

			ResultField resultFieldCompareValue = this [WellKnownNames.CompareValue];
			if (resultFieldCompareValue != null && resultFieldCompareValue.Value != null && resultFieldCompareValue.Value != System.DBNull.Value)
			{
				// As with Result, units and format are applied before FormattedValue is read, so
				// FormattedCompareValue matches FormattedResult.
				resultFieldCompareValue.SetUnits (Units);
				resultFieldCompareValue.SetFormatString (FormatString);
				m_compareValue = resultFieldCompareValue.Value;
				m_formattedCompareValue = resultFieldCompareValue.FormattedValue;
			}

			ResultField resultFieldComparisonType = this [WellKnownNames.ComparisonType];
			if (resultFieldComparisonType != null && resultFieldComparisonType.Value != null && resultFieldComparisonType.Value != System.DBNull.Value)
			{
				// The child must already hold this exact type, because a direct cast does no
				// conversion. When the child is absent, ComparisonType keeps its default.
				m_comparisonType = (Agilent.TMDeveloper.ComponentModel.Limits.EqualityComparisonType) resultFieldComparisonType.Value;
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive EqualityLimit object   
		/// </summary>   
		public class WellKnownNames : LimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The compareValue field name.   
			/// </summary>   
			public static readonly string CompareValue = "CompareValue";

			/// <summary>   
			/// The comparisonType field name.   
			/// </summary>   
			public static readonly string ComparisonType = "ComparisonType";
		}

		private object m_compareValue;
		private string m_formattedCompareValue;
		private Agilent.TMDeveloper.ComponentModel.Limits.EqualityComparisonType m_comparisonType;


		public object CompareValue
		{
			get
			{
				return (m_compareValue);
			}
		}


		public string FormattedCompareValue
		{
			get
			{
				return (m_formattedCompareValue);
			}
		}


		public Agilent.TMDeveloper.ComponentModel.Limits.EqualityComparisonType ComparisonType
		{
			get
			{
				return (m_comparisonType);
			}
		}


	}

	/// <summary>   
	/// A data field that describes a TestExecutive SingleSidedLimit object 
	/// </summary>   
	public class SingleSidedLimitResultField : LimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public SingleSidedLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal SingleSidedLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);

			ResultField resultFieldLimit = this [WellKnownNames.Limit];
			if (resultFieldLimit != null && resultFieldLimit.Value != null && resultFieldLimit.Value != System.DBNull.Value)
			{
				// Units and format are applied first so that FormattedLimit is rendered the same
				// way as FormattedResult.
				resultFieldLimit.SetUnits (Units);
				resultFieldLimit.SetFormatString (FormatString);
				m_limit = resultFieldLimit.Value;
				m_formattedLimit = resultFieldLimit.FormattedValue;
			}
			ResultField resultFieldComparisonType = this [WellKnownNames.ComparisonType];
			if (resultFieldComparisonType != null && resultFieldComparisonType.Value != null && resultFieldComparisonType.Value != System.DBNull.Value)
			{
				// This is a direct cast, so the child must already hold a
				// SingleSidedComparisonType.
				m_comparisonType = (Agilent.TMDeveloper.ComponentModel.Limits.SingleSidedComparisonType) resultFieldComparisonType.Value;
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive SingleSidedLimit object   
		/// </summary>   
		public class WellKnownNames : LimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The comparisonType field name.   
			/// </summary>   
			public static readonly string ComparisonType = "ComparisonType";

			/// <summary>   
			/// The limit field name.   
			/// </summary>   
			public static readonly string Limit = "Limit";
		}

		private object m_limit;
		private string m_formattedLimit;
		private Agilent.TMDeveloper.ComponentModel.Limits.SingleSidedComparisonType m_comparisonType;


		public object Limit
		{
			get
			{
				return (m_limit);
			}
		}


		public string FormattedLimit
		{
			get
			{
				return (m_formattedLimit);
			}
		}


		public Agilent.TMDeveloper.ComponentModel.Limits.SingleSidedComparisonType ComparisonType
		{
			get
			{
				return (m_comparisonType);
			}
		}


	}

	/// <summary>   
	/// A data field that describes a TestExecutive TwoSidedLimit object 
	/// </summary>   
	public class TwoSidedLimitResultField : LimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TwoSidedLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TwoSidedLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);

			ResultField resultFieldUpperLimit = this [WellKnownNames.UpperLimit];

			if (resultFieldUpperLimit != null && resultFieldUpperLimit.Value != null && resultFieldUpperLimit.Value != System.DBNull.Value)
			{
				// Both bounds use this limit's units and format, so their formatted texts are
				// comparable. Each bound is read independently, and a missing one stays null.
				resultFieldUpperLimit.SetUnits (Units);
				resultFieldUpperLimit.SetFormatString (FormatString);
				m_upperLimit = resultFieldUpperLimit.Value;
				m_formattedUpperLimit = resultFieldUpperLimit.FormattedValue;
			}

			ResultField resultFieldLowerLimit = this [WellKnownNames.LowerLimit];

			if (resultFieldLowerLimit != null && resultFieldLowerLimit.Value != null && resultFieldLowerLimit.Value != System.DBNull.Value)
			{
				resultFieldLowerLimit.SetUnits (Units);
				resultFieldLowerLimit.SetFormatString (FormatString);
				m_lowerLimit = resultFieldLowerLimit.Value;
				m_formattedLowerLimit = resultFieldLowerLimit.FormattedValue;
			}

			ResultField resultFieldComparisonType = this [WellKnownNames.ComparisonType];

			if (resultFieldComparisonType != null && resultFieldComparisonType.Value != null && resultFieldComparisonType.Value != System.DBNull.Value)
			{
				// This is a direct cast, so the child must already hold a TwoSidedComparisonType.
				m_comparisonType = (Agilent.TMDeveloper.ComponentModel.Limits.TwoSidedComparisonType) resultFieldComparisonType.Value;
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive TwoSidedLimit object   
		/// </summary>   
		public class WellKnownNames : LimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The comparisonType field name.   
			/// </summary>   
			public static readonly string ComparisonType = "ComparisonType";

			/// <summary>   
			/// The lowerLimit field name.   
			/// </summary>   
			public static readonly string LowerLimit = "LowerLimit";

			/// <summary>   
			/// The upperLimit field name.   
			/// </summary>   
			public static readonly string UpperLimit = "UpperLimit";
		}

		private object m_upperLimit;
		private string m_formattedUpperLimit;
		private object m_lowerLimit;
		private string m_formattedLowerLimit;
		private Agilent.TMDeveloper.ComponentModel.Limits.TwoSidedComparisonType m_comparisonType;


		public object UpperLimit
		{
			get
			{
				return (m_upperLimit);
			}
		}


		public string FormattedUpperLimit
		{
			get
			{
				return (m_formattedUpperLimit);
			}
		}


		public object LowerLimit
		{
			get
			{
				return (m_lowerLimit);
			}
		}


		public string FormattedLowerLimit
		{
			get
			{
				return (m_formattedLowerLimit);
			}
		}


		public Agilent.TMDeveloper.ComponentModel.Limits.TwoSidedComparisonType ComparisonType
		{
			get
			{
				return (m_comparisonType);
			}
		}

	}

	/// <summary>   
	/// A data field that describes a TestExecutive SingleSidedGuardBandLimit object 
	/// </summary>   
	public class SingleSidedGuardBandLimitResultField : SingleSidedLimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public SingleSidedGuardBandLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal SingleSidedGuardBandLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			// The base call runs first, so Limit, ComparisonType, Outcome and Result are already
			// set before Spec and Guard are read.
			base.AddInitialize (resultField);

			ResultField resultFieldSpec = this [WellKnownNames.Spec];

			if (resultFieldSpec != null && resultFieldSpec.Value != null && resultFieldSpec.Value != System.DBNull.Value)
			{
				// Spec and Guard get the same units and format as Limit and Result before their
				// formatted text is read.
				resultFieldSpec.SetUnits (Units);
				resultFieldSpec.SetFormatString (FormatString);
				m_spec = resultFieldSpec.Value;
				m_formattedSpec = resultFieldSpec.FormattedValue;
			}

			ResultField resultFieldGuard = this [WellKnownNames.Guard];

			if (resultFieldGuard != null && resultFieldGuard.Value != null && resultFieldGuard.Value != System.DBNull.Value)
			{
				resultFieldGuard.SetUnits (Units);
				resultFieldGuard.SetFormatString (FormatString);
				m_guard = resultFieldGuard.Value;
				m_formattedGuard = resultFieldGuard.FormattedValue;
			}

			GetUncertainty ();
		}

		/// <summary>
		/// This is virtual so that a subclass can read uncertainty children under other names.
		/// AddInitialize calls it last, after the spec and guard have been read.
		/// </summary>
		protected virtual void GetUncertainty ()
		{
			ResultField resultFieldUsedExpandedUncertainty = this [WellKnownNames.UsedExpandedUncertainty];

			// Everything else in this method depends on UsedExpandedUncertainty having a usable
			// value. Without it, the measured uncertainty, coverage factor and degrees of freedom
			// all stay null, even when those children exist.
			if (resultFieldUsedExpandedUncertainty != null && resultFieldUsedExpandedUncertainty.Value != null && resultFieldUsedExpandedUncertainty.Value != System.DBNull.Value)
			{
				// The measured uncertainty is looked up only when the used uncertainty is present.
				ResultField resultFieldExpandedMeasuredUncertainty = this [WellKnownNames.ExpandedMeasuredUncertainty];

				m_usedExpandedUncertainty = resultFieldUsedExpandedUncertainty.Value;

				// Only presence is checked here, so the child's Value may be null or DBNull.Value
				// and is stored unchanged. Its FormattedValue is taken without setting units or a
				// format string first.
				if (resultFieldExpandedMeasuredUncertainty != null)
				{
					m_expandedMeasuredUncertainty = resultFieldExpandedMeasuredUncertainty.Value;
					m_formattedExpandedMeasuredUncertainty = resultFieldExpandedMeasuredUncertainty.FormattedValue;
				}

				m_formattedUsedExpandedUncertainty = resultFieldUsedExpandedUncertainty.FormattedValue;
				m_coverageFactor = Convert.ToDouble (resultFieldUsedExpandedUncertainty.AttributeCollection [WellKnownNames.CoverageFactor]);
				m_degreesOfFreedom = Convert.ToDouble (resultFieldUsedExpandedUncertainty.AttributeCollection [WellKnownNames.DegreesOfFreedom]);
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive SingleSidedGuardBandLimit object   
		/// </summary>   
		public class WellKnownNames : SingleSidedLimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The coverageFactor field name.   
			/// </summary>   
			public static readonly string CoverageFactor = "CoverageFactor";

			/// <summary>   
			/// The degreesOfFreedom field name.   
			/// </summary>   
			public static readonly string DegreesOfFreedom = "DegreesOfFreedom";

			/// <summary>   
			/// The expandedMeasuredUncertainty field name.   
			/// </summary>   
			public static readonly string ExpandedMeasuredUncertainty = "ExpandedMeasuredUncertainty";

			/// <summary>   
			/// The guard field name.   
			/// </summary>   
			public static readonly string Guard = "Guard";

			/// <summary>   
			/// The spec field name.   
			/// </summary>   
			public static readonly string Spec = "Spec";

			/// <summary>   
			/// The usedExpandedUncertainty field name.   
			/// </summary>   
			public static readonly string UsedExpandedUncertainty = "UsedExpandedUncertainty";
		}

		private object m_spec;
		private string m_formattedSpec;
		private object m_guard;
		private string m_formattedGuard;
		/// <summary>
		/// These are protected so that an overriding GetUncertainty can fill them. They stay null
		/// unless GetUncertainty assigns them, and the numeric two hold boxed doubles.
		/// </summary>
		protected object m_coverageFactor;
		protected object m_degreesOfFreedom;
		protected object m_usedExpandedUncertainty;
		protected object m_expandedMeasuredUncertainty;
		protected string m_formattedUsedExpandedUncertainty;
		protected string m_formattedExpandedMeasuredUncertainty;


		public object Spec
		{
			get
			{
				return (m_spec);
			}
		}


		public string FormattedSpec
		{
			get
			{
				return (m_formattedSpec);
			}
		}


		public object Guard
		{
			get
			{
				return (m_guard);
			}
		}


		public string FormattedGuard
		{
			get
			{
				return (m_formattedGuard);
			}
		}


		public object CoverageFactor
		{
			get
			{
				return (m_coverageFactor);
			}
		}


		public object DegreesOfFreedom
		{
			get
			{
				return (m_degreesOfFreedom);
			}
		}


		public object UsedExpandedUncertainty
		{
			get
			{
				return (m_usedExpandedUncertainty);
			}
		}


		public string FormattedUsedExpandedUncertainty
		{
			get
			{
				return (m_formattedUsedExpandedUncertainty);
			}
		}


		public object ExpandedMeasuredUncertainty
		{
			get
			{
				return (m_expandedMeasuredUncertainty);
			}
		}


		public string FormattedExpandedMeasuredUncertainty
		{
			get
			{
				return (m_formattedExpandedMeasuredUncertainty);
			}
		}

	}

	/// <summary>   
	/// A data field that describes a TestExecutive TwoSidedGuardbandLimit object 
	/// </summary>   
	public class TwoSidedGuardbandLimitResultField : TwoSidedLimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TwoSidedGuardbandLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TwoSidedGuardbandLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			base.AddInitialize (resultField);

			ResultField resultFieldLowerSpec = this [WellKnownNames.LowerSpec];

			if (resultFieldLowerSpec != null && resultFieldLowerSpec.Value != null && resultFieldLowerSpec.Value != System.DBNull.Value)
			{
				// Each of the four spec and guardband children is optional on its own, and a
				// missing one leaves only its own value and text null.
				resultFieldLowerSpec.SetUnits (Units);
				resultFieldLowerSpec.SetFormatString (FormatString);
				m_lowerSpec = resultFieldLowerSpec.Value;
				m_formattedLowerSpec = resultFieldLowerSpec.FormattedValue;
			}

			ResultField resultFieldUpperSpec = this [WellKnownNames.UpperSpec];

			if (resultFieldUpperSpec != null && resultFieldUpperSpec.Value != null && resultFieldUpperSpec.Value != System.DBNull.Value)
			{
				resultFieldUpperSpec.SetUnits (Units);
				resultFieldUpperSpec.SetFormatString (FormatString);
				m_upperSpec = resultFieldUpperSpec.Value;
				m_formattedUpperSpec = resultFieldUpperSpec.FormattedValue;
			}

			ResultField resultFieldLowerGuardband = this [WellKnownNames.LowerGuardband];

			if (resultFieldLowerGuardband != null && resultFieldLowerGuardband.Value != null && resultFieldLowerGuardband.Value != System.DBNull.Value)
			{
				resultFieldLowerGuardband.SetUnits (Units);
				resultFieldLowerGuardband.SetFormatString (FormatString);
				m_lowerGuard = resultFieldLowerGuardband.Value;
				m_formattedLowerGuard = resultFieldLowerGuardband.FormattedValue;
			}

			ResultField resultFieldUpperGuardband = this [WellKnownNames.UpperGuardband];

			if (resultFieldUpperGuardband != null && resultFieldUpperGuardband.Value != null && resultFieldUpperGuardband.Value != System.DBNull.Value)
			{
				resultFieldUpperGuardband.SetUnits (Units);
				resultFieldUpperGuardband.SetFormatString (FormatString);
				m_upperGuard = resultFieldUpperGuardband.Value;
				m_formattedUpperGuard = resultFieldUpperGuardband.FormattedValue;
			}

			// This is a virtual call. For a TwoSidedLogGuardbandLimitResultField it runs that
			// class's override rather than the method below, after the spec and guardband members
			// have been filled.
			GetUncertainty ();
		}

		/// <summary>
		/// This is not an override of the single-sided method, because this class derives from
		/// TwoSidedLimitResultField. TwoSidedLogGuardbandLimitResultField overrides this method.
		/// </summary>
		protected virtual void GetUncertainty ()
		{
			ResultField resultFieldUsedExpandedUncertainty = this [WellKnownNames.UsedExpandedUncertainty];

			if (resultFieldUsedExpandedUncertainty != null && resultFieldUsedExpandedUncertainty.Value != null && resultFieldUsedExpandedUncertainty.Value != System.DBNull.Value)
			{
				ResultField resultFieldExpandedMeasuredUncertainty = this [WellKnownNames.ExpandedMeasuredUncertainty];

				m_usedExpandedUncertainty = resultFieldUsedExpandedUncertainty.Value;

				// As in the single-sided version, only presence is checked, so a DBNull value is
				// stored as is.
				if (resultFieldExpandedMeasuredUncertainty != null)
				{
					m_expandedMeasuredUncertainty = resultFieldExpandedMeasuredUncertainty.Value;
					m_formattedExpandedMeasuredUncertainty = resultFieldExpandedMeasuredUncertainty.FormattedValue;
				}

				m_formattedUsedExpandedUncertainty = resultFieldUsedExpandedUncertainty.FormattedValue;
				// A null attribute gives 0.0, and a non-numeric string throws FormatException.
				m_coverageFactor = Convert.ToDouble (resultFieldUsedExpandedUncertainty.AttributeCollection [WellKnownNames.CoverageFactor]);
				m_degreesOfFreedom = Convert.ToDouble (resultFieldUsedExpandedUncertainty.AttributeCollection [WellKnownNames.DegreesOfFreedom]);
			}
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive TwoSidedGuardbandLimit object   
		/// </summary>   
		public class WellKnownNames : SingleSidedLimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The coverageFactor field name.   
			/// </summary>   
			public static readonly string CoverageFactor = "CoverageFactor";

			/// <summary>   
			/// The degreesOfFreedom field name.   
			/// </summary>   
			public static readonly string DegreesOfFreedom = "DegreesOfFreedom";

			/// <summary>   
			/// The expandedMeasuredUncertainty field name.   
			/// </summary>   
			public static readonly string ExpandedMeasuredUncertainty = "ExpandedMeasuredUncertainty";

			/// <summary>   
			/// The lowerGuardband field name.   
			/// </summary>   
			public static readonly string LowerGuardband = "LowerGuardband";

			/// <summary>   
			/// The lowerSpec field name.   
			/// </summary>   
			public static readonly string LowerSpec = "LowerSpec";

			/// <summary>   
			/// The upperGuardband field name.   
			/// </summary>   
			public static readonly string UpperGuardband = "UpperGuardband";

			/// <summary>   
			/// The upperSpec field name.   
			/// </summary>   
			public static readonly string UpperSpec = "UpperSpec";

			/// <summary>   
			/// The usedExpandedUncertainty field name.   
			/// </summary>   
			public static readonly string UsedExpandedUncertainty = "UsedExpandedUncertainty";
		}

		private object m_lowerSpec;
		private string m_formattedLowerSpec;
		private object m_upperSpec;
		private string m_formattedUpperSpec;
		private object m_lowerGuard;
		private string m_formattedLowerGuard;
		private object m_upperGuard;
		private string m_formattedUpperGuard;
		/// <summary>
		/// These are protected because TwoSidedLogGuardbandLimitResultField writes them, copying
		/// its upper-side values into them.
		/// </summary>
		protected object m_coverageFactor;
		protected object m_degreesOfFreedom;
		protected object m_usedExpandedUncertainty;
		protected object m_expandedMeasuredUncertainty;
		protected string m_formattedUsedExpandedUncertainty;
		protected string m_formattedExpandedMeasuredUncertainty;


		public object LowerSpec
		{
			get
			{
				return (m_lowerSpec);
			}
		}


		public string FormattedLowerSpec
		{
			get
			{
				return (m_formattedLowerSpec);
			}
		}


		public object UpperSpec
		{
			get
			{
				return (m_upperSpec);
			}
		}


		public string FormattedUpperSpec
		{
			get
			{
				return (m_formattedUpperSpec);
			}
		}


		public object LowerGuardband
		{
			get
			{
				return (m_lowerGuard);
			}
		}


		public string FormattedLowerGuardband
		{
			get
			{
				return (m_formattedLowerGuard);
			}
		}


		public object UpperGuardband
		{
			get
			{
				return (m_upperGuard);
			}
		}


		public string FormattedUpperGuardband
		{
			get
			{
				return (m_formattedUpperGuard);
			}
		}


		public object CoverageFactor
		{
			get
			{
				return (m_coverageFactor);
			}
		}


		public object DegreesOfFreedom
		{
			get
			{
				return (m_degreesOfFreedom);
			}
		}


		public object UsedExpandedUncertainty
		{
			get
			{
				return (m_usedExpandedUncertainty);
			}
		}


		public string FormattedUsedExpandedUncertainty
		{
			get
			{
				return (m_formattedUsedExpandedUncertainty);
			}
		}


		public object ExpandedMeasuredUncertainty
		{
			get
			{
				return (m_expandedMeasuredUncertainty);
			}
		}


		public string FormattedExpandedMeasuredUncertainty
		{
			get
			{
				return (m_formattedExpandedMeasuredUncertainty);
			}
		}

	}

	/// <summary>   
	/// A data field that describes a TestExecutive TwoSidedLogGuardbandLimit object 
	/// </summary>   
	public class TwoSidedLogGuardbandLimitResultField : TwoSidedGuardbandLimitResultField
	{
		/// <summary>   
		/// Constructor.   
		/// </summary>   
		public TwoSidedLogGuardbandLimitResultField ()
		: base ()
		{
		}

		/// <summary>   
		/// Constructor.   
		/// </summary>   
		/// <param name="resultsManager">The resultsManager.</param>   
		/// <param name="fieldPath">The fieldPath.</param>   
		internal TwoSidedLogGuardbandLimitResultField (ResultsManager resultsManager, string fieldPath)
		: base (resultsManager, fieldPath)
		{
		}

		/// <summary>
		/// Initialize method for the field, called once when a ResultField is added to the ResultsManager.
		/// This method is called after all other ResultField members are initialized, but BEFORE the ResultsManager has been updated.
		/// The purpose of the method is to force derived ResultFields to interpret the ResultFieldList children.
		/// </summary>
		protected override void AddInitialize (ResultField resultField)
		{
			// Only the base call runs here. The log-specific parsing happens because the base
			// AddInitialize calls the overridden GetUncertainty.
			base.AddInitialize (resultField);
		}

		/// <summary>
		/// This replaces the base GetUncertainty entirely, and the base version is never called.
		/// The base AddInitialize calls GetUncertainty virtually, so for this type this method runs
		/// in its place. Lower and upper values are stored separately, and then the upper ones are
		/// mirrored into the inherited fields.
		/// </summary>
		protected override void GetUncertainty ()
		{
			// Each of the four children is checked on its own, and a missing one only leaves its
			// own pair of members null. Unlike the base version, the measured uncertainties here
			// also require a value that is not DBNull.
			ResultField resultFieldUsedExpandedLowerUncertainty = this [WellKnownNames.UsedExpandedLowerUncertainty];

			if (resultFieldUsedExpandedLowerUncertainty != null && resultFieldUsedExpandedLowerUncertainty.Value != null && resultFieldUsedExpandedLowerUncertainty.Value != System.DBNull.Value)
			{
				m_usedExpandedLowerUncertainty = resultFieldUsedExpandedLowerUncertainty.Value;
				m_formattedUsedExpandedLowerUncertainty = resultFieldUsedExpandedLowerUncertainty.FormattedValue;
			}

			ResultField resultFieldUsedExpandedUpperUncertainty = this [WellKnownNames.UsedExpandedUpperUncertainty];

			if (resultFieldUsedExpandedUpperUncertainty != null && resultFieldUsedExpandedUpperUncertainty.Value != null && resultFieldUsedExpandedUpperUncertainty.Value != System.DBNull.Value)
			{
				m_usedExpandedUpperUncertainty = resultFieldUsedExpandedUpperUncertainty.Value;
				m_formattedUsedExpandedUpperUncertainty = resultFieldUsedExpandedUpperUncertainty.FormattedValue;
				// Coverage factor and degrees of freedom are read only from the upper
				// uncertainty's attributes. When the upper child is missing they stay null, even
				// if the lower child carries those attributes. The keys come from
				// SingleSidedGuardBandLimitResultField.WellKnownNames and have the same strings as
				// the base keys.
				m_coverageFactor = Convert.ToDouble (resultFieldUsedExpandedUpperUncertainty.AttributeCollection [SingleSidedGuardBandLimitResultField.WellKnownNames.CoverageFactor]);
				m_degreesOfFreedom = Convert.ToDouble (resultFieldUsedExpandedUpperUncertainty.AttributeCollection [SingleSidedGuardBandLimitResultField.WellKnownNames.DegreesOfFreedom]);
			}

			ResultField resultFieldExpandedLowerMeasuredUncertainty = this [WellKnownNames.ExpandedLowerMeasuredUncertainty];

			if (resultFieldExpandedLowerMeasuredUncertainty != null && resultFieldExpandedLowerMeasuredUncertainty.Value != null && resultFieldExpandedLowerMeasuredUncertainty.Value != System.DBNull.Value)
			{
				m_expandedLowerMeasuredUncertainty = resultFieldExpandedLowerMeasuredUncertainty.Value;
				m_formattedExpandedLowerMeasuredUncertainty = resultFieldExpandedLowerMeasuredUncertainty.FormattedValue;
			}

			ResultField resultFieldExpandedUpperMeasuredUncertainty = this [WellKnownNames.ExpandedUpperMeasuredUncertainty];

			if (resultFieldExpandedUpperMeasuredUncertainty != null && resultFieldExpandedUpperMeasuredUncertainty.Value != null && resultFieldExpandedUpperMeasuredUncertainty.Value != System.DBNull.Value)
			{
				m_expandedUpperMeasuredUncertainty = resultFieldExpandedUpperMeasuredUncertainty.Value;
				m_formattedExpandedUpperMeasuredUncertainty = resultFieldExpandedUpperMeasuredUncertainty.FormattedValue;
			}

			// These four fields are always set from the upper side, whether or not the upper
			// children were found. This lets the inherited single-value properties report the
			// upper uncertainty. For example, if UsedExpandedUpperUncertainty holds 0.5, both
			// UsedExpandedUncertainty and UsedExpandedUpperUncertainty return 0.5. If only the
			// lower child exists, the inherited properties return null.
			m_usedExpandedUncertainty = m_usedExpandedUpperUncertainty;
			m_formattedUsedExpandedUncertainty = m_formattedUsedExpandedUpperUncertainty;
			m_expandedMeasuredUncertainty = m_expandedUpperMeasuredUncertainty;
			m_formattedExpandedMeasuredUncertainty = m_formattedExpandedUpperMeasuredUncertainty;
		}

		/// <summary>   
		/// A ResultField representing a TestExecutive TwoSidedLogGuardbandLimit object   
		/// </summary>   
		public class WellKnownNames : SingleSidedGuardBandLimitResultField.WellKnownNames
		{
			/// <summary>   
			/// The expandedLowerMeasuredUncertainty field name.   
			/// </summary>   
			public static readonly string ExpandedLowerMeasuredUncertainty = "ExpandedLowerMeasuredUncertainty";

			/// <summary>   
			/// The expandedUpperMeasuredUncertainty field name.   
			/// </summary>   
			public static readonly string ExpandedUpperMeasuredUncertainty = "ExpandedUpperMeasuredUncertainty";

			/// <summary>   
			/// The usedExpandedLowerUncertainty field name.   
			/// </summary>   
			public static readonly string UsedExpandedLowerUncertainty = "UsedExpandedLowerUncertainty";

			/// <summary>   
			/// The usedExpandedUpperUncertainty field name.   
			/// </summary>   
			public static readonly string UsedExpandedUpperUncertainty = "UsedExpandedUpperUncertainty";
		}

		private object m_expandedLowerMeasuredUncertainty;
		private object m_expandedUpperMeasuredUncertainty;
		private string m_formattedExpandedLowerMeasuredUncertainty;
		private string m_formattedExpandedUpperMeasuredUncertainty;
		private string m_formattedUsedExpandedLowerUncertainty;
		private string m_formattedUsedExpandedUpperUncertainty;
		private object m_usedExpandedLowerUncertainty;
		private object m_usedExpandedUpperUncertainty;


		public object UsedExpandedUpperUncertainty
		{
			get
			{
				return (m_usedExpandedUpperUncertainty);
			}
		}


		public string FormattedUsedExpandedUpperUncertainty
		{
			get
			{
				return (m_formattedUsedExpandedUpperUncertainty);
			}
		}


		public object UsedExpandedLowerUncertainty
		{
			get
			{
				return (m_usedExpandedLowerUncertainty);
			}
		}


		public string FormattedUsedExpandedLowerUncertainty
		{
			get
			{
				return (m_formattedUsedExpandedLowerUncertainty);
			}
		}


		public object ExpandedLowerMeasuredUncertainty
		{
			get
			{
				return (m_expandedLowerMeasuredUncertainty);
			}
		}


		public object ExpandedUpperMeasuredUncertainty
		{
			get
			{
				return (m_expandedUpperMeasuredUncertainty);
			}
		}


		public string FormattedExpandedUpperMeasuredUncertainty
		{
			get
			{
				return (m_formattedExpandedUpperMeasuredUncertainty);
			}
		}


		public string FormattedExpandedLowerMeasuredUncertainty
		{
			get
			{
				return (m_formattedExpandedLowerMeasuredUncertainty);
			}
		}

	}

}
