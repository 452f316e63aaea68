namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Collects data to be tracked.
    /// </summary>
    public class TrackedCalibrationDataResultField : ResultField
    {
        /// <summary>
        /// Agency value
        /// </summary>
        string m_agency = string.Empty;

        /// <summary>
        /// Assemble qualified name value
        /// </summary>
        string m_assemblyQualifiedName = string.Empty;

        /// <summary>
        /// Description value
        /// </summary>
        string m_description = string.Empty;

        /// <summary>
        /// Expiration value
        /// </summary>
        string m_expiration = string.Empty;

        /// <summary>
        /// Label value
        /// </summary>
        string m_label = string.Empty;

        /// <summary>
        /// Procedure name
        /// </summary>
        string m_procedureName = string.Empty;

        /// <summary>
        /// Caller locator
        /// </summary>
        string m_requestorLocator = string.Empty;

        /// <summary>
        /// Subject of calibration value
        /// </summary>
        string m_subjectOfCalibration = string.Empty;

        /// <summary>
        /// Table name
        /// </summary>
        string m_tableName = string.Empty;

        /// <summary>
        /// Timestamp value
        /// </summary>
        string m_timeStamp = string.Empty;

        /// <summary>
        /// Unique identifier value
        /// </summary>
        string m_uniqueIdentifier = string.Empty;

        /// <summary>
        /// Version value
        /// </summary>
        string m_version = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackedCalibrationDataResultField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
        internal TrackedCalibrationDataResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
        {

        }

        /// <summary>
        /// Subfield keys read by AddInitialize. AssembleQualifiedName is the stored spelling and
        /// differs from the AssemblyQualifiedName property. Renaming any of these strings stops
        /// existing results from being picked up.
        /// </summary>
        public class WellKnownNames : ResultField.WellKnownNames
        {
            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Agency = "Agency";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string AssembleQualifiedName = "AssembleQualifiedName";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Description = "Description";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Expiration = "Expiration";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Label = "Label";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string ProcedureName = "ProcedureName";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string RequestorLocator = "RequestorLocator";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string SubjectOfCalibration = "SubjectOfCalibration";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string TableName = "TableName";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string TimeStamp = "TimeStamp";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string UniqueIdentifier = "UniqueIdentifier";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Version = "Version";
        }

        /// <summary>
        /// Requestor fixed locator
        /// </summary>
        public string RequestorLocator
        {
            // Every getter here returns string.Empty until AddInitialize finds a subfield of that
            // name with a non-null, non-DBNull Value.
            get
            {
                return this.m_requestorLocator;
            }
        }

        /// <summary>
        /// Assemble qualified name of requestor
        /// </summary>
        public string AssemblyQualifiedName
        {
            get
            {
                return this.m_assemblyQualifiedName;
            }
        }

        /// <summary>
        /// Agency providing/administering calibration standards
        /// </summary>
        public string Agency
        {
            get
            {
                return this.m_agency;
            }
        }

        /// <summary>
        /// A description of activities
        /// </summary>
        public string Description
        {
            get
            {
                return this.m_description;
            }
        }

        /// <summary>
        /// Version of requestor
        /// </summary>
        public string Version
        {
            get
            {
                return this.m_version;
            }
        }

        /// <summary>
        /// Label
        /// </summary>
        public string Label
        {
            get
            {
                return this.m_label;
            }
        }

        /// <summary>
        /// Expiration
        /// </summary>
        public string Expiration
        {
            get
            {
                return this.m_expiration;
            }
        }

        /// <summary>
        /// Name of calibration procedure
        /// </summary>
        public string ProcedureName
        {
            get
            {
                return this.m_procedureName;
            }
        }

        /// <summary>
        /// Name of data from calibration table
        /// </summary>
        public string DataTableName
        {
            // Filled from the TableName subfield, not from a key named DataTableName.
            get
            {
                return this.m_tableName;
            }
        }

        /// <summary>
        /// Subject of calibration
        /// </summary>
        public string SubjectOfCalibration
        {
            get
            {
                return this.m_subjectOfCalibration;
            }
        }

        /// <summary>
        /// Unique identifier
        /// </summary>
        public string UniqueIdentifier
        {
            get
            {
                return this.m_uniqueIdentifier;
            }
        }

        /// <summary>
        /// Timestamp
        /// </summary>
        public string TimeStamp
        {
            get
            {
                return this.m_timeStamp;
            }
        }

        /// <summary>
        /// Hook to get subfield shortcuts
        /// </summary>
        /// <param name="resultField"></param>
        protected override void AddInitialize(ResultField resultField)
        {
            // The base hook runs first. The lookups below go through this field's indexer, not the
            // resultField argument, so every call re-reads all twelve subfields whichever child
            // was just added.
            base.AddInitialize(resultField);
            // A subfield is copied only when it exists and its Value is neither null nor DBNull.
            // FormattedValue is stored, not Value, so the cache holds display text. A cached value
            // is replaced by a later usable one and is never cleared back to empty.
            ResultField requestorLocator = this[WellKnownNames.RequestorLocator];
            if (requestorLocator != null)
                if (requestorLocator.Value != null)
                    if (requestorLocator.Value != System.DBNull.Value)
                        this.m_requestorLocator = requestorLocator.FormattedValue;

            // Go by the key and target field here, not the local name: this block fills
            // m_assemblyQualifiedName from AssembleQualifiedName.
            ResultField version = this[WellKnownNames.AssembleQualifiedName];
            if (version != null)
                if (version.Value != null)
                    if (version.Value != System.DBNull.Value)
                        this.m_assemblyQualifiedName = version.FormattedValue;

            // Despite the local name, this block fills m_version from the Version subfield.
            ResultField assemblyQualifiedName = this[WellKnownNames.Version];
            if (assemblyQualifiedName != null)
                if (assemblyQualifiedName.Value != null)
                    if (assemblyQualifiedName.Value != System.DBNull.Value)
                        this.m_version = assemblyQualifiedName.FormattedValue;

            ResultField description = this[WellKnownNames.Description];
            if (description != null)
                if (description.Value != null)
                    if (description.Value != System.DBNull.Value)
                        this.m_description = description.FormattedValue;

            ResultField tableName = this[WellKnownNames.TableName];
            if (tableName != null)
                if (tableName.Value != null)
                    if (tableName.Value != System.DBNull.Value)
                        this.m_tableName = tableName.FormattedValue;

            ResultField agency = this[WellKnownNames.Agency];
            if (agency != null)
                if (agency.Value != null)
                    if (agency.Value != System.DBNull.Value)
                        this.m_agency = agency.FormattedValue;

            ResultField label = this[WellKnownNames.Label];
            if (label != null)
                if (label.Value != null)
                    if (label.Value != System.DBNull.Value)
                        this.m_label = label.FormattedValue;

            ResultField procedureName = this[WellKnownNames.ProcedureName];
            if (procedureName != null)
                if (procedureName.Value != null)
                    if (procedureName.Value != System.DBNull.Value)
                        this.m_procedureName = procedureName.FormattedValue;

            ResultField expiration = this[WellKnownNames.Expiration];
            if (expiration != null)
                if (expiration.Value != null)
                    if (expiration.Value != System.DBNull.Value)
                        this.m_expiration = expiration.FormattedValue;

            ResultField subjectOfCalibration = this[WellKnownNames.SubjectOfCalibration];
            if (subjectOfCalibration != null)
                if (subjectOfCalibration.Value != null)
                    if (subjectOfCalibration.Value != System.DBNull.Value)
                        this.m_subjectOfCalibration = subjectOfCalibration.FormattedValue;

            ResultField uniqueIdentifier = this[WellKnownNames.UniqueIdentifier];
            if (uniqueIdentifier != null)
                if (uniqueIdentifier.Value != null)
                    if (uniqueIdentifier.Value != System.DBNull.Value)
                        this.m_uniqueIdentifier = uniqueIdentifier.FormattedValue;

            // TimeStamp and Expiration are kept as formatted text and never parsed, so their date
            // format is whatever FormattedValue produces.
            ResultField timeStamp = this[WellKnownNames.TimeStamp];
            if (timeStamp != null)
                if (timeStamp.Value != null)
                    if (timeStamp.Value != System.DBNull.Value)
                        this.m_timeStamp = timeStamp.FormattedValue;
        }
    }
}
