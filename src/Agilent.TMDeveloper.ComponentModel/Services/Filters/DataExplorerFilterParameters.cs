/*
 * Defines editable filter criteria for four kinds of explorer items: calibration data, components,
 * connections and driving data. An abstract base holds the Matching mode, which starts as All, and
 * the category names used in attributes. Each subclass adds string criteria tagged with the
 * Parameters category, FilterParameter and a converter type. SetQuickFilter calls the subclass's
 * UpdateQuickFilter, which copies one search text into a chosen set of fields, empties all the
 * others and switches Matching to Any.
 */
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
    /// <summary>
    /// Shared filtering parameter definition.
    /// </summary>
    [DefaultProperty("QuickFilter")]
    public abstract class FilterParameters
    {
        /// <summary>
        /// Starts as All. Each UpdateQuickFilter here sets it to Any, and none of them sets it
        /// back.
        /// </summary>
        private Matching m_matching = Matching.All;

        /// <summary>
        /// Behavior is the constant declared below. Attribute arguments must be compile-time
        /// constants, which is why the category names are const fields.
        /// </summary>
        [Category(Behavior), Description("Indicates if displayed components meet All filter criteria, or Any one of the filter criteria.")]
        public Matching Matching
        {
            get
            {
                return m_matching;
            }
            set
            {
                m_matching = value;
            }
        }

        /// <summary>
        /// This is the internal entry point for a quick search. It only delegates, so every field
        /// change comes from the subclass override.
        /// </summary>
        internal void SetQuickFilter(string value)
        {
            UpdateQuickFilter(value);
        }

        /// <summary>
        /// Each override shown writes every backing field of its subclass directly and then sets
        /// Matching. One call therefore replaces all earlier criteria, and fields not given the
        /// search text end up empty.
        /// </summary>
        protected abstract void UpdateQuickFilter(string value);

        #region nested category strings

        /// <summary>
        /// These category names are passed to CategoryAttribute on the filter properties.
        /// </summary>
        public const string Actions    = "Actions";
        public const string Behavior   = "Behavior";
        public const string Parameters = "Parameters";
        #endregion
    }

    /// <summary>
    /// Criteria for calibration data: six string fields, all starting empty.
    /// </summary>
    public class CalibrationDataFilterParameters : FilterParameters
    {
        /// <summary>
        /// The empty string, not null, is the starting value of each criterion. The setters store
        /// whatever they are given, null included, without checks.
        /// </summary>
        private string m_Adapter           = string.Empty;
        private string m_AdapterKey        = string.Empty;
        private string m_AssemblyName      = string.Empty;
        private string m_Identifier        = string.Empty;
        private string m_TypeName          = string.Empty;
        private string m_UniqueIdentifier  = string.Empty;
        
        /// <summary>
        /// Every criterion property in these subclasses carries the same three attributes: the
        /// Parameters category, FilterParameter and a converter named for the kind of text it
        /// holds. In this class all of them use FilterExpressionStringConverter.
        /// </summary>
        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Adapter
        {
            get
            {
                return m_Adapter;
            }
            set
            {
                m_Adapter = value;
            }
        }

        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AdapterKey
        {
            get
            {
                return m_AdapterKey;
            }
            set
            {
                m_AdapterKey = value;
            }
        }

        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AssemblyName
        {
            // AssemblyName exists in all four subclasses, and every quick filter empties it.
            get 
            { 
                return m_AssemblyName;
            }
            set 
            {
                m_AssemblyName = value;
            }
        }
        
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Identifier
        {
            get
            {
                return m_Identifier;
            }
            set
            {
                m_Identifier = value;
            }
        }

        /// <summary>
        /// TypeName exists in all four subclasses, and every quick filter copies the search text
        /// into it.
        /// </summary>
        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string TypeName
        {
            get
            {
                return m_TypeName;
            }
            set
            {
                m_TypeName = value;
            }
        }

        /// <summary>
        /// This field exists only in the calibration criteria. It is the third field the quick
        /// filter fills here.
        /// </summary>
        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string UniqueIdentifier
        {
            get
            {
                return m_UniqueIdentifier;
            }
            set
            {
                m_UniqueIdentifier = value;
            }
        }

        #region FilterParameters Members

        /// <summary>
        /// Trace with "Temp": Identifier, TypeName and UniqueIdentifier become "Temp", while
        /// Adapter, AdapterKey and AssemblyName become empty. Matching becomes Any, and the earlier
        /// values of all six fields are lost. A null argument leaves those three fields null rather
        /// than empty.
        /// </summary>
        protected override void UpdateQuickFilter(string value)
        {
            m_Adapter           = string.Empty;
            m_AdapterKey        = string.Empty;
            m_AssemblyName      = string.Empty;
            m_Identifier        = value;
            m_TypeName          = value;
            m_UniqueIdentifier  = value;

            Matching = Matching.Any;
        }

        #endregion
    }

    /// <summary>
    /// Criteria for components: 17 fields, the widest set here, mixing string, date, string-array
    /// and boolean converters.
    /// </summary>
    public class ComponentFilterParameters : FilterParameters
    {
        private string m_Adapter            = string.Empty;
        private string m_AssemblyName       = string.Empty;
        private string m_AssemblyVersion    = string.Empty;
        private string m_Author             = string.Empty;
        private string m_Category           = string.Empty;
        private string m_CodeBase           = string.Empty;
        private string m_CreationDate       = string.Empty;
        private string m_Description        = string.Empty;
        private string m_DocumentLocation   = string.Empty;
        private string m_Interfaces         = string.Empty;
        private string m_ITmExecutable      = string.Empty;
        private string m_Keywords           = string.Empty;
        private string m_ModifiedDate       = string.Empty;
        private string m_TypeName           = string.Empty;
        private string m_ResourceKind       = string.Empty;
        private string m_SourceVersion      = string.Empty;
        private string m_Organization       = string.Empty;

        /// <summary>
        /// Adapter exists in all four subclasses, and every quick filter empties it.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Adapter
        {
            get
            {
                return m_Adapter;
            }
            set
            {
                m_Adapter = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AssemblyName
        {
            get
            {
                return m_AssemblyName;
            }
            set
            {
                m_AssemblyName = value;
            }
        }

        /// <summary>
        /// This is separate from the driving-data Version field. The quick filter empties this one
        /// as well.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AssemblyVersion
        {
            get 
            { 
                return m_AssemblyVersion;
            }
            set
            {
                m_AssemblyVersion = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Author
        {
            get
            { 
                return m_Author;
            }
            set
            {
                m_Author = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        /// <summary>
        /// CodeBase appears in the component, connection and driving-data criteria, and each of
        /// their quick filters empties it.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string CodeBase
        {
            get
            {
                return m_CodeBase;
            }
            set
            {
                m_CodeBase = value;
            }
        }

        /// <summary>
        /// This is a date criterion held as text, and FilterExpressionDatetimeConverter is the
        /// converter a property grid uses for it. The quick filter empties it rather than copying
        /// the search text into it.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionDatetimeConverter))]
        public string CreationDate
        {
            get
            {
                return m_CreationDate;
            }
            set
            {
                m_CreationDate = value;
            }
        }

        /// <summary>
        /// Description appears in the component and driving-data criteria, and in both it receives
        /// the search text.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string DocumentLocation
        {
            get
            {
                return m_DocumentLocation;
            }
            set
            {
                m_DocumentLocation = value;
            }
        }

        /// <summary>
        /// This uses the string-array converter, yet the quick filter still copies the plain search
        /// text into it as a single string.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringArrayConverter))]
        public string Interfaces
        {
            get
            {
                return m_Interfaces;
            }
            set
            {
                m_Interfaces = value;
            }
        }

        /// <summary>
        /// This is a boolean criterion held as text. The quick filter always empties it.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionBooleanConverter))]
        public string ITmExecutable
        {
            get
            {
                return m_ITmExecutable;
            }
            set
            {
                m_ITmExecutable = value;
            }
        }

        /// <summary>
        /// It uses the same string-array converter as Interfaces and likewise receives the
        /// quick-filter text.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringArrayConverter))]
        public string Keywords
        {
            get { return m_Keywords; }
            set { m_Keywords = value; }
        }

        /// <summary>
        /// This is the second date criterion, and the quick filter empties it like CreationDate.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionDatetimeConverter))]
        public string ModifiedDate
        {
            get 
            { 
                return m_ModifiedDate;
            }
            set
            {
                m_ModifiedDate = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string TypeName
        {
            get
            {
                return m_TypeName;
            }
            set
            {
                m_TypeName = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string ResourceKind
        {
            get
            {
                return m_ResourceKind;
            }
            set
            {
                m_ResourceKind = value;
            }
        }

        /// <summary>
        /// Unlike AssemblyVersion, this version field does receive the quick-filter text.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string SourceVersion
        {
            get
            {
                return m_SourceVersion;
            }
            set
            {
                m_SourceVersion = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Organization
        {
            get
            {
                return m_Organization;
            }
            set
            {
                m_Organization = value;
            }
        }

        #region FilterParameters Members

        /// <summary>
        /// Of the 17 fields, nine receive the search text: Author, Category, Description,
        /// Interfaces, Keywords, TypeName, ResourceKind, SourceVersion and Organization. The other
        /// eight are emptied, including both dates and ITmExecutable. Example: a quick filter of
        /// "Scope" leaves TypeName and Keywords as "Scope" and CreationDate empty, with Matching
        /// set to Any.
        /// </summary>
        protected override void UpdateQuickFilter(string value)
        {
            m_Adapter				= string.Empty;
            m_AssemblyName          = string.Empty;
            m_AssemblyVersion       = string.Empty;
            m_Author				= value;
            m_Category				= value;
            m_CodeBase              = string.Empty;
            m_CreationDate			= string.Empty;
            m_Description			= value;
            m_DocumentLocation		= string.Empty;
            m_Interfaces			= value;
            m_ITmExecutable			= string.Empty;
            m_Keywords				= value;
            m_ModifiedDate			= string.Empty;
            m_TypeName				= value;
            m_ResourceKind			= value;
            m_SourceVersion			= value;
            m_Organization			= value;

            Matching = Matching.Any;
        }

        #endregion
    }

    /// <summary>
    /// Criteria for connections: seven text fields, all using the plain string converter.
    /// </summary>
    public class ConnectionFilterParameters : FilterParameters
    {
        private string m_AcquisitionName    = string.Empty;
        private string m_Adapter            = string.Empty;
        private string m_AdapterKey         = string.Empty;
        private string m_AssemblyName       = string.Empty;
        private string m_CodeBase           = string.Empty;
        private string m_DataSource         = string.Empty;
        private string m_TypeName           = string.Empty;

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AcquisitionName
        {
            get
            {
                return m_AcquisitionName;
            }
            set
            {
                m_AcquisitionName = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Adapter
        {
            get
            {
                return m_Adapter;
            }
            set
            {
                m_Adapter = value;
            }
        }

        /// <summary>
        /// AdapterKey appears in the calibration, connection and driving-data criteria, and the
        /// quick filter empties it in each.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AdapterKey
        {
            get
            {
                return m_AdapterKey;
            }
            set
            {
                m_AdapterKey = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AssemblyName
        {
            get
            {
                return m_AssemblyName;
            }
            set
            {
                m_AssemblyName = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string CodeBase
        {
            get
            {
                return m_CodeBase;
            }
            set
            {
                m_CodeBase = value;
            }
        }

        /// <summary>
        /// With AcquisitionName and TypeName, this is one of the three connection fields the quick
        /// filter fills.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string DataSource
        {
            get
            {
                return m_DataSource;
            }
            set
            {
                m_DataSource = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string TypeName
        {
            get
            {
                return m_TypeName;
            }
            set
            {
                m_TypeName = value;
            }
        }

        #region FilterParameters Members

        /// <summary>
        /// Trace with "Bench": AcquisitionName, DataSource and TypeName become "Bench". Adapter,
        /// AdapterKey, AssemblyName and CodeBase become empty, and Matching becomes Any.
        /// </summary>
        protected override void UpdateQuickFilter(string value)
        {
            m_Adapter			= string.Empty;
            m_AdapterKey		= string.Empty;
            m_AssemblyName		= string.Empty;
            m_CodeBase			= string.Empty;
            m_AcquisitionName	= value;
            m_DataSource		= value;
            m_TypeName			= value;

            Matching			= Matching.Any;
        }

        #endregion
    }

    /// <summary>
    /// Criteria for driving data: eight text fields, all using the plain string converter.
    /// </summary>
    public class DrivingDataFilterParameters : FilterParameters
    {
        private string m_Adapter        = string.Empty;
        private string m_AdapterKey     = string.Empty;
        private string m_AssemblyName   = string.Empty;
        private string m_CodeBase       = string.Empty;
        private string m_Description    = string.Empty;
        private string m_Identifier     = string.Empty;
        private string m_TypeName       = string.Empty;
        private string m_Version        = string.Empty;
        
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Adapter
        {
            get
            {
                return m_Adapter;
            }
            set
            {
                m_Adapter = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AdapterKey
        {
            get
            {
                return m_AdapterKey;
            }
            set
            {
                m_AdapterKey = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string AssemblyName
        {
            get
            {
                return m_AssemblyName;
            }
            set
            {
                m_AssemblyName = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string CodeBase
        {
            get
            {
                return m_CodeBase;
            }
            set
            {
                m_CodeBase = value;
            }
        }

        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Description
        {
            get 
            { 
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }  
        
        /// <summary>
        /// Identifier also exists in the calibration criteria, and in both it receives the
        /// quick-filter text.
        /// </summary>
        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Identifier
        {
            get 
            {
                return m_Identifier;
            }
            set
            {
                m_Identifier = value;
            }
        }


        [Category(Parameters), FilterParameter, 
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string TypeName
        {
            get
            {
                return m_TypeName;
            }
            set
            {
                m_TypeName = value;
            }
        }
        
        /// <summary>
        /// Version is one of the fields the quick filter empties, unlike Description, Identifier
        /// and TypeName.
        /// </summary>
        [Category(Parameters), FilterParameter,
         TypeConverter(typeof (FilterExpressionStringConverter))]
        public string Version
        {
            get 
            { 
                return m_Version;
            }
            set
            {
                m_Version = value;
            }
        }

        #region FilterParameters Members

        /// <summary>
        /// Trace with "Ramp": Description, Identifier and TypeName become "Ramp". The other five
        /// fields, Version included, become empty, and Matching becomes Any.
        /// </summary>
        protected override void UpdateQuickFilter(string value)
        {
            m_Adapter			= string.Empty;
            m_AdapterKey		= string.Empty;
            m_AssemblyName		= string.Empty;
            m_CodeBase			= string.Empty;
            m_Description		= value;
            m_Identifier		= value;
            m_TypeName			= value;
            m_Version			= string.Empty;

            Matching			= Matching.Any;
        }

        #endregion
    }
}
