namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Indicates the detected status of an instrument.  Used by the <see cref="InstrumentAvailabilityService"/>
    /// </summary>
    public enum DetectedStatus
    {
        /// <summary>The instrument is not detected.</summary>
        NotDetected = 0,
        /// <summary>The instrument is detected.</summary>
        Detected = 1,
        /// <summary>There was a communication error when detecting the instrument.</summary>
        CommunicationError = 2
    }
}
