namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Collects data to be tracked
    /// </summary>
    public class TrackedDataResultField : ResultField
    {
        /// <summary>
        /// Assemble qualified name value
        /// </summary>
        string m_assemblyQualifiedName = string.Empty;

        /// <summary>
        /// Description value
        /// </summary>
        string m_description = string.Empty;

        /// <summary>
        /// Caller locator
        /// </summary>
        string m_requestorLocator = string.Empty;

        /// <summary>
        /// Table name
        /// </summary>
        string m_tableName = string.Empty;

        /// <summary>
        /// Version value
        /// </summary>
        string m_version = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackedDataResultField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
        internal TrackedDataResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
        { 
        }

        /// <summary>
        /// Keys read by AddInitialize. AssembleQualifiedName is the stored spelling; there is no
        /// DataTableName key, since TableName backs that property.
        /// </summary>
        public class WellKnownNames : ResultField.WellKnownNames
        {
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
            public static readonly string RequestorLocator = "RequestorLocator";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string TableName = "TableName";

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
            // All getters return string.Empty until AddInitialize finds a usable subfield of that
            // name.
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
        /// Requestor version
        /// </summary>
        public string Version
        {
            get
            {
                return this.m_version;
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
        /// Name of data table
        /// </summary>
        public string DataTableName
        {
            // Backed by the TableName subfield.
            get
            {
                return this.m_tableName;
            }
        }

        /// <summary>
        /// Hook to get subfield shortcuts
        /// </summary>
        /// <param name="resultField"></param>
        protected override void AddInitialize(ResultField resultField)
        {
            // Every call re-reads all five keys through the indexer. A subfield whose Value is
            // null or DBNull leaves the cached string unchanged rather than clearing it.
            base.AddInitialize(resultField);

            ResultField requestorLocator = this[WellKnownNames.RequestorLocator];
            if (requestorLocator != null)
                if (requestorLocator.Value != null)
                    if (requestorLocator.Value != System.DBNull.Value)
                        this.m_requestorLocator = requestorLocator.FormattedValue;

            // The local named version reads AssembleQualifiedName into m_assemblyQualifiedName.
            ResultField version = this[WellKnownNames.AssembleQualifiedName];
            if (version != null)
                if (version.Value != null)
                    if (version.Value != System.DBNull.Value)
                        this.m_assemblyQualifiedName = version.FormattedValue;

            // The local named assemblyQualifiedName reads the Version subfield into m_version.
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

            // The local named locator reads the TableName subfield into m_tableName.
            ResultField locator = this[WellKnownNames.TableName];
            if (locator != null)
                if (locator.Value != null)
                    if (locator.Value != System.DBNull.Value)
                        this.m_tableName = locator.FormattedValue;
        }
    }
}
