using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Tracked information container
    /// </summary>
    public class TrackedInformationResultField : ResultField
    {
        /// <summary>
        /// Calibration data information container
        /// </summary>
        private ResultFieldList m_TrackedCalibrationDataCollection = null;

        /// <summary>
        /// Component information container
        /// </summary>
        private ResultFieldList m_TrackedComponentCollection = null;

        /// <summary>
        /// Connection information container
        /// </summary>
        private ResultFieldList m_TrackedConnectionCollection = null;

        /// <summary>
        /// Data information container
        /// </summary>
        private ResultFieldList m_TrackedDataCollection = null;

        /// <summary>
        /// Equipment information container
        /// </summary>
        private ResultFieldList m_TrackedEquipmentCollection = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackedInformationResultField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
        internal TrackedInformationResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
        {
        }

        /// <summary>
        /// Container keys read by AddInitialize; each names a subfield whose children hold one kind
        /// of tracked entry.
        /// </summary>
        public class WellKnownNames : ResultField.WellKnownNames
        {
            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly String CalibrationDataInformation = "CalibrationDataInformation";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly String ComponentInformation = "ComponentInformation";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly String ConnectionInformation = "ConnectionInformation";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly String DataInformation = "DataInformation";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly String EquipmentInformation = "EquipmentInformation";
        }

        /// <summary>
        /// Shortcut to treated data information
        /// </summary>
        public ResultFieldList TrackedDataCollection
        {
            // Each collection getter returns null until AddInitialize sees a usable container of
            // that kind, so callers must check for null.
            get
            {
                return this.m_TrackedDataCollection;
            }
        }

        /// <summary>
        /// Shortcut to calibration data information
        /// </summary>
        public ResultFieldList TrackedCalibrationDataCollection
        {
            get
            {
                return this.m_TrackedCalibrationDataCollection;
            }
        }

        /// <summary>
        /// Shortcut to Equipment information
        /// </summary>
        public ResultFieldList TrackedEquipmentCollection
        {
            get
            {
                return this.m_TrackedEquipmentCollection;
            }
        }

        /// <summary>
        /// Shortcut to Component information
        /// </summary>
        public ResultFieldList TrackedComponentCollection
        {
            get
            {
                return this.m_TrackedComponentCollection;
            }
        }

        /// <summary>
        /// Shortcut to Connection information
        /// </summary>
        public ResultFieldList TrackedConnectionCollection
        {
            get
            {
                return this.m_TrackedConnectionCollection;
            }
        }

        /// <summary>
        /// Hook to get subfield shortcuts
        /// </summary>
        /// <param name="resultField"></param>
        protected override void AddInitialize(ResultField resultField)
        {
            // Every call re-checks all five containers. A shortcut, once found, is never reset to
            // null here.
            base.AddInitialize(resultField);

            // checking shortcut for calibration
            ResultField calibrationDataInfo = this[WellKnownNames.CalibrationDataInformation];
            // The shortcut is taken only when the container's own Value is non-null and
            // non-DBNull, even though only its ChildFields are kept. A container with children but
            // no Value leaves the shortcut null.
            if (calibrationDataInfo != null)
                if (calibrationDataInfo.Value != null)
                    if (calibrationDataInfo.Value != DBNull.Value)
                        this.m_TrackedCalibrationDataCollection = calibrationDataInfo.ChildFields;

            // checking shortcut for data information
            ResultField dataInfo = this[WellKnownNames.DataInformation];
            if (dataInfo != null)
                if (dataInfo.Value != null)
                    if (dataInfo.Value != DBNull.Value)
                        this.m_TrackedDataCollection = dataInfo.ChildFields;

            // checking shortcut for equipment index
            ResultField equipmentInfo = this[WellKnownNames.EquipmentInformation];
            if (equipmentInfo != null)
                if (equipmentInfo.Value != null)
                    if (equipmentInfo.Value != DBNull.Value)
                        this.m_TrackedEquipmentCollection = equipmentInfo.ChildFields;

            // checking shortcut for component index
            ResultField componentInfo = this[WellKnownNames.ComponentInformation];
            if (componentInfo != null)
                if (componentInfo.Value != null)
                    if (componentInfo.Value != DBNull.Value)
                        this.m_TrackedComponentCollection = componentInfo.ChildFields;

            // checking shortcut for connection index
            ResultField connectionInfo = this[WellKnownNames.ConnectionInformation];
            if (connectionInfo != null)
                if (connectionInfo.Value != null)
                    if (connectionInfo.Value != DBNull.Value)
                        this.m_TrackedConnectionCollection = connectionInfo.ChildFields;
        }
    }
}
