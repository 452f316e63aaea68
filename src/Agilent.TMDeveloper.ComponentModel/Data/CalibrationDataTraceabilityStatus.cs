namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Tells whether calibration data can be traced back to a reference standard.
    /// </summary>
    public enum CalibrationDataTraceabilityStatus
    {
        /// <summary>The traceability of the data is not known.</summary>
        Unknown,
        /// <summary>The data are traceable to a reference standard.</summary>
        Traceable,
        /// <summary>The data are not traceable to a reference standard.</summary>
        NotTraceable
    }
}
