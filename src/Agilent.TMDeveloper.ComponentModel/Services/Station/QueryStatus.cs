namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Indicates the query response.  Used by the <see cref="InstrumentAvailabilityService"/>
    /// </summary>
    public enum QueryStatus
    {
        /// <summary>No query operation was performed.</summary>
        NotAttempted = 0,
        /// <summary>The query operation was successful and identity was retrieved.</summary>
        Success = 1,
        /// <summary>The query operation was successful, but no response was received (no identity retreived).</summary>
        Failed = 2
    }
}
