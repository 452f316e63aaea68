/*
 * Holds one piece of station equipment: its name in a configuration, its availability, its
 * detection and identity-query state, its descriptive records, and its driver sessions and asset
 * descriptor holders. Property setters and both child collections report edits through Changed.
 * Those edits reach the owning ConfigurationInfo only after Initialize or AssetInfoCollection.Add
 * has set it. The custom type descriptor merges the manufacturer record's properties into this
 * object's own property list. UpdateStatus derives the detection state from the detected VISA
 * address and the sessions' query results. ApplyQueryResponse copies the fields of a
 * comma-separated identity reply into the manufacturer record.
 */
using System.ComponentModel;
using System;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    [TypeConverter(typeof(AssetInfoTypeConverter))]
    public class AssetInfo : StnDomElement, ICustomTypeDescriptor
    {
        /// <summary>
        /// Both collections receive this asset so that their edits reach Changed. Availability
        /// starts at NotPresent, matching its DefaultValue attribute, and the query state starts as
        /// not attempted with no exception.
        /// </summary>
        protected internal AssetInfo()
        {
            _AssetDescriptorHolders = new AssetDescriptorHolderCollection(this);
            _Sessions = new SessionInfoCollection(this);
            _ManufacturerInformation = new ManufacturerInformation();
            _EnvironmentalConditions = new EnvironmentalConditions();
            _CalibrationStatus = new CalibrationStatus();
            _TrackingInformation = new EquipmentTrackingInformation();
            m_Availability = Availability.NotPresent;
            _QueryStatus = QueryStatus.NotAttempted;
            _QueryException = null;
        }

        private readonly AssetDescriptorHolderCollection _AssetDescriptorHolders;
        private readonly SessionInfoCollection _Sessions;
        /// <summary>
        /// Stays null until a name is set or read; the getter turns null into an empty string.
        /// </summary>
        private string _AcquisitionName;
        private Availability m_Availability;
        private CalibrationStatus _CalibrationStatus;
        private ConfigurationInfo _ConfigurationInfo;
        private DetectedStatus _DetectedStatus;
        private VisaAddress _DetectedVisaResourceName;
        private EnvironmentalConditions _EnvironmentalConditions;
        private ManufacturerInformation _ManufacturerInformation;
        private Exception _QueryException;
        private string _QueryResponse;
        private QueryStatus _QueryStatus;
        private EquipmentTrackingInformation _TrackingInformation;

        /// <summary>
        /// Gets or sets the unique name of the asset in a configuration
        /// </summary>
        [Description("An acquisition identifier that is suitable for identitying the configuration of an equipment asset.")]
        public string AcquisitionName
        {
            get
            {
                // A null name reads as an empty string, so callers can call Equals on the result
                // without a null check.
                if (_AcquisitionName == null) _AcquisitionName = string.Empty;
                return _AcquisitionName;
            }
            set
            {
                // Runs the duplicate-name check, which throws before anything is stored.
                this.SetAcquisitionName(value);
            }
        }


        /// <summary>
        /// Gets whether this asset is an instrument, i.e. has sessions or a detected VISA address
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsInstrument
        {
            get {
                // Either a session or a detected VISA address is enough to count as an instrument.
                if (Sessions.Count > 0) return true;
                if (DetectedVisaResourceName != null) return true;
                return false;
            }
        }

        /// <summary>
        /// Get/Set whether or not the session is online
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true), ReadOnly(true)]
        public DetectedStatus DetectedStatus
        {
            get
            {
                return _DetectedStatus;
            }
            set
            {
                // Unlike UpdateStatus, which writes the field directly, this setter raises Changed
                // on every assignment.
                _DetectedStatus = value;
                Changed();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The response from the latest instrument identity query")]
        public string QueryResponse
        {
            get {
                // A null response reads as empty here. ApplyQueryResponse reads the field itself
                // and skips both null and empty.
                if (_QueryResponse == null) _QueryResponse = string.Empty;
                return _QueryResponse;
            }
            set {
                _QueryResponse = value;
                Changed();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("The exception occurring while attempting an instrument identity query")]
        public Exception QueryException
        {
            get {
                return _QueryException;
            }
            set {
                _QueryException = value;
                Changed();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The status of the latest instrument identity query")]
        [ReadOnly(true)]
        public QueryStatus QueryStatus
        {
            get {
                return _QueryStatus;
            }
            set {
                _QueryStatus = value;
                Changed();
            }
        }

        /// <summary>
        /// Get/Set whether or not the equipment asset is present or not.
        /// </summary>
        [Description("Indicates whether equipment hardware is available, and whether its availability is determined by detecting it via an I/O scan, or by an Operator attesting to its presence.")]
        [DefaultValue(Availability.NotPresent)]
        public Availability Availability
        {
            get { return m_Availability; }
            set {
                m_Availability = value;
                Changed();
            }
        }

        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter(typeof(Utility.VisaAddressConverter))]
        public VisaAddress DetectedVisaResourceName
        {
            get { return _DetectedVisaResourceName; }
            set
            {
                // Any assignment, including null, also forces Availability to Installed. It does
                // this by writing the field directly, so the Availability setter is bypassed and
                // only the one Changed below fires.
                _DetectedVisaResourceName = value;
                m_Availability = Availability.Installed;
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets ManufacturerInformation for equipment asset
        /// </summary>
        [Description("Information that describes a product, which is provided by the manufacturer.")]
        [Browsable(false)]
        public ManufacturerInformation ManufacturerInformation
        {
            get {
                // If a null was assigned, a fresh record is created on the next read, so readers
                // never get null. This lazy creation raises no Changed. The three properties below
                // follow the same pattern.
                if (_ManufacturerInformation == null)
                {
                    _ManufacturerInformation = new ManufacturerInformation();
                }
                return _ManufacturerInformation; 
            }
            set
            { 
                _ManufacturerInformation = value;
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets EnvironmentalConditions for equipment asset
        /// </summary>
        [Description("The environmental conditions to which this equipment hardware is subjected.")]
        public EnvironmentalConditions EnvironmentalConditions
        {
            get 
            {
                if (_EnvironmentalConditions == null)
                {
                    _EnvironmentalConditions = new EnvironmentalConditions();
                }
                return _EnvironmentalConditions; 
            }
            set
            { 
                _EnvironmentalConditions = value;
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets CalibrationStatus for equipment asset
        /// </summary>
        [Description("The calibration status of this equipment hardware.")]
        public CalibrationStatus CalibrationStatus
        {
            get
            {
                if (_CalibrationStatus == null)
                {
                    _CalibrationStatus = new CalibrationStatus();
                }
                return _CalibrationStatus;
            }
            set
            {
                _CalibrationStatus = value;
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets TrackingInformation for equipment asset
        /// </summary>
        [Description("Information used to track a product or equipment hardware within the test environment where it is used.")]
        public EquipmentTrackingInformation TrackingInformation
        {
            get
            {
                if (_TrackingInformation == null)
                {
                    _TrackingInformation = new EquipmentTrackingInformation();
                }
                return _TrackingInformation;
            }
            set
            {
                _TrackingInformation = value;
                Changed();
            }
        }

        /// <summary>
        /// Gets AssetDescriptorHolders for equipment asset
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AssetDescriptorHolderCollection AssetDescriptorHolders
        {
            // The collection object lasts as long as the asset. The Content visibility makes the
            // designer serialize its items rather than assign a new collection.
            get { return _AssetDescriptorHolders; }
        }

        /// <summary>
        /// Gets Sessions for equipment asset
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public SessionInfoCollection Sessions
        {
            get { return _Sessions; }
        }

        /// <summary>
        /// Used only by serialization
        /// </summary>
        internal ConfigurationInfo ConfigurationInfo
        {
            // Set by Initialize or AssetInfoCollection.Add. While it is null, Changed reports
            // nothing and name checks fall back to this asset's own sessions.
            get { return _ConfigurationInfo; }
            set { _ConfigurationInfo = value; }
        }

        #region ICustomTypeDescriptor Members

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return ((ICustomTypeDescriptor)this).GetEvents(new Attribute[0]);
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            // Returns the raw field, so an unnamed asset gives null here even though
            // AcquisitionName reads as empty.
            return _AcquisitionName;
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            AttributeCollection attributes = TypeDescriptor.GetAttributes(this, true);
            return attributes;
        }

        /// <summary>
        /// Starts from this class's own properties, filtered by the given attributes. It then
        /// appends every property of the manufacturer record, each wrapped so that a property grid
        /// shows it as a property of this asset and sends edits back through it.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            ArrayList properties = new ArrayList();

            // include standard properties from this class
            PropertyDescriptorCollection pdc1 = TypeDescriptor.GetProperties(this, attributes, true);

            // Reads the field rather than the lazy property, so the current record's properties
            // are used. The wrapper later redirects reads and writes to ManufacturerInformation.
            PropertyDescriptorCollection pdc2 = TypeDescriptor.GetProperties(_ManufacturerInformation, attributes);

            properties.AddRange(pdc1);

            foreach (PropertyDescriptor documentPropertyDescriptor in pdc2)
            {
                // The wrapper is given an empty attribute array, so each wrapped property keeps
                // the inner descriptor's attributes.
                properties.Add(new AssetInfoPropertyDescriptorWrapper(this, documentPropertyDescriptor, new Attribute[0]));
            }
            return new PropertyDescriptorCollection((PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            // This name is what designers and property grids see as the class name, regardless of
            // the CLR type name.
            return "EquipmentInfo";
        }
        #endregion

        /// <summary>
        /// The configuration is stored before the name is set, so the configuration checks the name
        /// and receives the resulting change notice.
        /// </summary>
        protected internal void Initialize(ConfigurationInfo configurationInfo, string acquisitionName)
        {
            _ConfigurationInfo = configurationInfo;
            SetAcquisitionName(acquisitionName);
        }

        /// <summary>
        /// @Exclude
        /// </summary>
        public void ApplyQueryResponse()
        {
            // string.Compare orders null before every string and treats empty as equal to empty.
            // Only a non-empty response is applied; otherwise nothing changes and no Changed
            // fires.
            if (string.Compare(_QueryResponse, String.Empty) > 0) {
                ManufacturerInformation qrMfgInformation = _ManufacturerInformation;
                // Fields are taken by position: manufacturer, model, serial, then firmware
                // version. Extra fields are ignored, missing ones keep their old values, and
                // nothing is trimmed. For the reply A,B,C,D all four values are replaced; for A,B
                // only the manufacturer and model are. Split always returns at least one part, so
                // the manufacturer is always replaced.
                string[] responseParts = _QueryResponse.Split(',');
                if (responseParts.Length > 0) {
                    string manufacturer = responseParts[0];
                    // The record is rebuilt rather than edited, copying every other field from the
                    // stored record. Each step reads the record stored by the previous step, so
                    // earlier replacements are kept.
                    qrMfgInformation = new ManufacturerInformation(manufacturer, _ManufacturerInformation.Model, 
                        _ManufacturerInformation.Serial, 
                        _ManufacturerInformation.Options, 
                        _ManufacturerInformation.FirmwareVersion, 
                        _ManufacturerInformation.HardwareRevision,
                        _ManufacturerInformation.AbbreviatedManufacturer,
                        _ManufacturerInformation.BrandingName,
                        _ManufacturerInformation.Description);
                    _ManufacturerInformation = qrMfgInformation;
                }
                if (responseParts.Length > 1) {
                    string model = responseParts[1];
                    qrMfgInformation = new ManufacturerInformation(_ManufacturerInformation.Manufacturer, 
                        model, _ManufacturerInformation.Serial,
                        _ManufacturerInformation.Options, 
                        _ManufacturerInformation.FirmwareVersion, 
                        _ManufacturerInformation.HardwareRevision,
                        _ManufacturerInformation.AbbreviatedManufacturer,
                        _ManufacturerInformation.BrandingName,
                        _ManufacturerInformation.Description);
                    _ManufacturerInformation = qrMfgInformation;
                }
                if (responseParts.Length > 2) {
                    string serial = responseParts[2];
                    qrMfgInformation = new ManufacturerInformation(_ManufacturerInformation.Manufacturer, 
                        _ManufacturerInformation.Model, serial, 
                        _ManufacturerInformation.Options, 
                        _ManufacturerInformation.FirmwareVersion, 
                        _ManufacturerInformation.HardwareRevision,
                        _ManufacturerInformation.AbbreviatedManufacturer,
                        _ManufacturerInformation.BrandingName,
                        _ManufacturerInformation.Description);
                    _ManufacturerInformation = qrMfgInformation;
                }
                if (responseParts.Length > 3) {
                    string firmwareVersion = responseParts[3];
                    qrMfgInformation = new ManufacturerInformation(_ManufacturerInformation.Manufacturer, 
                        _ManufacturerInformation.Model, 
                        _ManufacturerInformation.Serial, 
                        _ManufacturerInformation.Options, 
                        firmwareVersion, _ManufacturerInformation.HardwareRevision,
                        _ManufacturerInformation.AbbreviatedManufacturer,
                        _ManufacturerInformation.BrandingName,
                        _ManufacturerInformation.Description);
                    _ManufacturerInformation = qrMfgInformation;
                }
                // Stores the final record and raises a single Changed for the whole update.
                _ManufacturerInformation = qrMfgInformation;
                Changed();
            }
        }

        /// <summary>
        /// Overrides the DOM-level notice without calling the base, so notices go only to the
        /// owning configuration, which is passed this asset. With no configuration set, edits are
        /// not reported at all.
        /// </summary>
        protected internal override void Changed()
        {
            if (_ConfigurationInfo != null)
            {
                _ConfigurationInfo.Changed(this);
            }
        }

        internal void SessionsCleared()
        {
            UpdateStatus();
        }

        /// <summary>
        /// Recomputes the detection state first, so the asset reflects its remaining sessions, and
        /// then tells the DOM which session left which configuration.
        /// </summary>
        internal void SessionRemoved(DriverSessionInfo sessionInfo)
        {
            UpdateStatus();
            Dom.SessionRemoved(_ConfigurationInfo, sessionInfo);
        }

        /// <summary>
        /// Derives DetectedStatus and the three query fields. It writes the fields directly, so the
        /// single Changed at the end is the only notice raised.
        /// </summary>
        internal void UpdateStatus()
        {
            // Without a detected address, the state comes only from the sessions. The fields are
            // reset, then each session in order copies its query results in. A failed session sets
            // CommunicationError and stops the scan; a successful one sets Detected and the scan
            // continues. For sessions Success then NotAttempted, the result is Detected with the
            // second session's query fields. With no sessions, the result is NotDetected with
            // empty query fields.
            if (_DetectedVisaResourceName == null)
            {
                _QueryStatus = QueryStatus.NotAttempted;
                _QueryResponse = String.Empty;
                _QueryException = null;
                _DetectedStatus = DetectedStatus.NotDetected;
                foreach (DriverSessionInfo sessionInfo in _Sessions)
                {
                    _QueryStatus = sessionInfo.QueryStatus;
                    _QueryResponse = sessionInfo.QueryResponse;
                    _QueryException = sessionInfo.QueryException;

                    if (sessionInfo.QueryStatus == QueryStatus.Failed)
                    {
                        _DetectedStatus = DetectedStatus.CommunicationError;
                        break;
                    }
                    if (sessionInfo.QueryStatus == QueryStatus.Success)
                    {
                        _DetectedStatus = DetectedStatus.Detected;
                        continue;
                    }
                }
            } else {
                // With a detected address, the asset's own query status decides first. A status
                // not tested below leaves DetectedStatus as it was.
                if (_QueryStatus == QueryStatus.Failed) {
                    _DetectedStatus = DetectedStatus.CommunicationError;
                } else if (_QueryStatus == QueryStatus.Success) {
                    _DetectedStatus = DetectedStatus.Detected;
                    // After a successful query of its own, the asset still takes its query fields
                    // from each session in order. The first failed session turns the result into
                    // CommunicationError; if none fails, the fields come from the last session.
                    foreach (DriverSessionInfo sessionInfo in _Sessions) {
                        _QueryStatus = sessionInfo.QueryStatus;
                        _QueryResponse = sessionInfo.QueryResponse;
                        _QueryException = sessionInfo.QueryException;
                        
                        if (sessionInfo.QueryStatus == QueryStatus.Failed)
                        {
                            _DetectedStatus = DetectedStatus.CommunicationError;
                            break;
                        }
                    }
                } else if (_QueryStatus == QueryStatus.NotAttempted) {
                    _DetectedStatus = DetectedStatus.NotDetected;
                }
            }
            Changed();
        }

        /// <summary>
        /// Validates before storing, so a rejected name leaves the old name in place.
        /// </summary>
        private void SetAcquisitionName(string acqName)
        {

            // First throw any exceptions
            if (_ConfigurationInfo != null)
            {
                _ConfigurationInfo.CheckItemName(acqName);
            }
            else
            {
                // When the asset is not attached to a configuration, the name only has to differ
                // from its own sessions' names. The comparison is Equals, which is case-sensitive.
                foreach (DriverSessionInfo item in Sessions)
                {
                    if (item.AcquisitionName.Equals(acqName))
                    {
                        throw new DuplicateException(String.Format(Resources.Culture, Resources.DuplicateAsset, acqName));
                    }
                }
            }

            _AcquisitionName = acqName;

            Changed();
        }


    }
} // End Namespace
