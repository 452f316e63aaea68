namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Describes the operation required.
    /// </summary>
    public enum Activity
    {
        /// <summary>Perform a Find Instruments operation</summary>
        FindInstruments = 0,
        /// <summary>Perform a Query Identity operation.</summary>
        QueryIdentity = 1
    }

    /// <summary>
    /// Indicates whether instrument availability and detection is supported by the 
    /// host tool/driver for a specified session.
    /// </summary>
    public enum Availability
    {
        /// <summary>The host tool/driver does not support instrument availability and detection for the specified session.</summary>
        NotPresent = 0,
        /// <summary>The host tool/driver does support instrument availability and detection for the specified session.</summary>
        Installed = 1,
    }
}
