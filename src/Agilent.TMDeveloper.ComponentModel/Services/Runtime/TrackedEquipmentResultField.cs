/*
 * Caches the values of an equipment record's well-known subfields in typed, read-only properties.
 * The nested WellKnownNames class holds the subfield names. The AddInitialize override looks up
 * each name through the inherited indexer and copies any usable value into the matching property.
 * Only AddInitialize assigns these properties, through their private setters, so they show the
 * subfields as they were at its latest run. Every property except Expiration holds the subfield's
 * FormattedValue string.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Fields to be tracked from a specific equipment use
    /// </summary>
    public class TrackedEquipmentResultField : ResultField
    {
        /// <summary>
        /// Well known names for fields
        /// </summary>
        public class WellKnownNames : ResultField.WellKnownNames
        {
            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string AcquisitionName = "AcquisitionName";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Description = "Description";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string FirmwareVersion = "FirmwareVersion";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string HardwareVersion = "HardwareVersion";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Manufacturer = "Manufacturer";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Model = "Model";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Options = "Options";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string RequestorLocator = "RequestorLocator";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string Serial = "Serial";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string CalibrationTraceIdentitify = "CalibrationTraceIdentitify";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string ExpirationDate = "ExpirationDate";

            /// <summary>
            /// Well known name
            /// </summary>
            public static readonly string TrackingInformation = "TrackingInformation";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackedEquipmentResultField()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resultsManager"></param>
        /// <param name="fieldPath"></param>
        internal TrackedEquipmentResultField(ResultsManager resultsManager, string fieldPath)
            : base(resultsManager, fieldPath)
        {
        }

        /// <summary>
        /// Requester locator
        /// </summary>
        public string RequestorLocator
        {
            // These auto-properties have no initializer, so each string stays null, not empty,
            // until AddInitialize finds a usable subfield. Callers should test for null rather
            // than for an empty string.
            get;
            private set;
        }

        /// <summary>
        /// Manufacturer name
        /// </summary>
        public string Manufacturer
        {
            get;
            private set;
        }

        /// <summary>
        /// Description text
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Firmware version object
        /// </summary>
        public String FirmwareVersion
        {
            // Holds the FirmwareVersion subfield's formatted text as a plain String. No version
            // object is parsed or kept.
            get;
            private set;
        }

        /// <summary>
        /// Hardware version object
        /// </summary>
        public String HardwareVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Model name
        /// </summary>
        public string Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Options string
        /// </summary>
        public string Options
        {
            get;
            private set;
        }

        /// <summary>
        /// Serial number
        /// </summary>
        public string Serial
        {
            get;
            private set;
        }

        /// <summary>
        /// Expiration date
        /// </summary>
        public DateTime Expiration
        {
            // Unlike the other properties, this is a DateTime that holds the subfield's raw value.
            // It reads as default(DateTime), which is DateTime.MinValue, until an ExpirationDate
            // subfield with a value has been seen.
            get;
            private set;
        }

        /// <summary>
        /// Traceability identity
        /// </summary>
        public string CalibrationIdentity
        {
            // Filled from the subfield named CalibrationTraceIdentitify. The property name and the
            // well-known name differ, so renaming one does not rename the other.
            get;
            private set;
        }
 
        /// <summary>
        /// Customer tracked information
        /// </summary>
        public string TrackingInformation
        {
            // Filled from the TrackingInformation subfield. Like the other strings, it stays null
            // when that subfield never carries a value.
            get;
            private set;
        }

        /// <summary>
        /// Acquisition name used to access instrument
        /// </summary>
        public string AcquisitionName
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds a collection of fields to the result field
        /// </summary>
        /// <param name="resultField"></param>
        protected override void AddInitialize(Agilent.TMDeveloper.ComponentModel.Services.Runtime.ResultField resultField)
        {
            // The base hook runs first. Everything below reads subfields only through the
            // inherited indexer, so what that indexer returns decides which properties change.
            base.AddInitialize(resultField);

            // Each lookup applies the same three checks. A missing subfield (null from the
            // indexer), a null Value or DBNull.Value all leave the property untouched, so a value
            // set by an earlier run survives. For example, if AcquisitionName was set to a string
            // earlier and its subfield's Value is now DBNull, the earlier string stays.
            ResultField acquisitionName = this[WellKnownNames.AcquisitionName];
            if (acquisitionName != null)
                if (acquisitionName.Value != null)
                    if (acquisitionName.Value != System.DBNull.Value)
                        this.AcquisitionName = acquisitionName.FormattedValue;

            // RequestorLocator comes from the subfield of the same name, which the other tracked
            // field types also use.
            ResultField requestorLocator = this[WellKnownNames.RequestorLocator];
            if (requestorLocator != null)
                if (requestorLocator.Value != null)
                    if (requestorLocator.Value != System.DBNull.Value)
                        this.RequestorLocator = requestorLocator.FormattedValue;

            ResultField manufacturer = this[WellKnownNames.Manufacturer];
            // Manufacturer, Description, Model, Options and Serial each map one-to-one onto a
            // subfield with the same name.
            if (manufacturer != null)
                if (manufacturer.Value != null)
                    if (manufacturer.Value != System.DBNull.Value)
                        this.Manufacturer = manufacturer.FormattedValue;

            ResultField description = this[WellKnownNames.Description];
            if (description != null)
                if (description.Value != null)
                    if (description.Value != System.DBNull.Value)
                        this.Description = description.FormattedValue;

            base.AddInitialize(resultField);
            // Firmware and hardware versions are copied as formatted strings, the same way as the
            // descriptive fields.
            ResultField firmwareVersion = this[WellKnownNames.FirmwareVersion];
            if (firmwareVersion != null)
                if (firmwareVersion.Value != null)
                    if (firmwareVersion.Value != System.DBNull.Value)
                        this.FirmwareVersion = firmwareVersion.FormattedValue;

            ResultField hardwareVersion = this[WellKnownNames.HardwareVersion];
            if (hardwareVersion != null)
                if (hardwareVersion.Value != null)
                    if (hardwareVersion.Value != System.DBNull.Value)
                        this.HardwareVersion = hardwareVersion.FormattedValue;

            ResultField model = this[WellKnownNames.Model];
            if (model != null)
                if (model.Value != null)
                    if (model.Value != System.DBNull.Value)
                        this.Model = model.FormattedValue;

            base.AddInitialize(resultField);
            ResultField options = this[WellKnownNames.Options];
            if (options != null)
                if (options.Value != null)
                    if (options.Value != System.DBNull.Value)
                        this.Options = options.FormattedValue;

            ResultField serial = this[WellKnownNames.Serial];
            if (serial != null)
                if (serial.Value != null)
                    if (serial.Value != System.DBNull.Value)
                        this.Serial = serial.FormattedValue;

            // Expiration is read from the subfield named ExpirationDate and takes Value itself,
            // unboxed with a cast rather than formatted. If that Value is not a boxed DateTime,
            // the cast throws InvalidCastException and the two lookups after it do not run.
            ResultField expiration = this[WellKnownNames.ExpirationDate];
            if (expiration != null)
                if (expiration.Value != null)
                    if (expiration.Value != System.DBNull.Value)
                        this.Expiration = (DateTime)expiration.Value;

            ResultField calibrationTraceIdentitify = this[WellKnownNames.CalibrationTraceIdentitify];
            if (calibrationTraceIdentitify != null)
                if (calibrationTraceIdentitify.Value != null)
                    if (calibrationTraceIdentitify.Value != System.DBNull.Value)
                        this.CalibrationIdentity = calibrationTraceIdentitify.FormattedValue;

            // The blocks do not depend on one another. Their order only matters when the cast
            // above throws, because that leaves CalibrationIdentity and TrackingInformation
            // unchanged.
            ResultField trackingInformation = this[WellKnownNames.TrackingInformation];
            if (trackingInformation != null)
                if (trackingInformation.Value != null)
                    if (trackingInformation.Value != System.DBNull.Value)
                        this.TrackingInformation = trackingInformation.FormattedValue;
        }
    }
}
