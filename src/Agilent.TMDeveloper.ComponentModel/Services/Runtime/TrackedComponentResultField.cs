namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Fields to be tracked from a specific component use
    /// </summary>
    public class TrackedComponentResultField : ResultField
    {
        /// <summary>
        /// Assemble qualified name value
        /// </summary>
        string m_assemblyQualifiedName = string.Empty;

        /// <summary>
        /// Locator
        /// </summary>
        string m_locator = string.Empty;

        /// <summary>
        /// Caller locator
        /// </summary>
        string m_requestorLocator = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackedComponentResultField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
        internal TrackedComponentResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
        { }

        /// <summary>
        /// Keys read by AddInitialize. AssembleQualifiedName is the stored spelling; changing it
        /// stops existing results from being found.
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
            public static readonly string Locator = "Locator";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string RequestorLocator = "RequestorLocator";
        }

        /// <summary>
        /// Associated qualified name
        /// </summary>
        public string AssembleQualifiedName
        {
            // Stays string.Empty until a usable AssembleQualifiedName subfield has been seen.
            get
            {
                return this.m_assemblyQualifiedName;
            }
        }

        /// <summary>
        /// Caller locator
        /// </summary>
        public string RequestorLocator
        {
            get
            {
                return this.m_requestorLocator;
            }
        }

        /// <summary>
        /// Used locator
        /// </summary>
        public string Locator
        {
            get
            {
                return this.m_locator;
            }
        }

        /// <summary>
        /// Hook to get subfield shortcuts
        /// </summary>
        /// <param name="resultField"></param>
        protected override void AddInitialize(ResultField resultField)
        {
            // Each call re-reads all three subfields through the indexer. A cached value is only
            // ever replaced by a later usable one, never cleared.
            base.AddInitialize(resultField);

            ResultField requestorLocator = this[WellKnownNames.RequestorLocator];
            if (requestorLocator != null)
                if (requestorLocator.Value != null)
                    if (requestorLocator.Value != System.DBNull.Value)
                        this.m_requestorLocator = requestorLocator.FormattedValue;

            // Local name aside, this block reads AssembleQualifiedName into
            // m_assemblyQualifiedName.
            ResultField version = this[WellKnownNames.AssembleQualifiedName];
            if (version != null)
                if (version.Value != null)
                    if (version.Value != System.DBNull.Value)
                        this.m_assemblyQualifiedName = version.FormattedValue;

            ResultField locator = this[WellKnownNames.Locator];
            if (locator != null)
                if (locator.Value != null)
                    if (locator.Value != System.DBNull.Value)
                        this.m_locator = locator.FormattedValue;
        }
    }
}
