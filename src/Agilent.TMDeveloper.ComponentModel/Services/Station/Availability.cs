using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Indicates whether equipment hardware is available, and whether its availability is determined by
    /// detecting it via an I/O scan, or by an Operator attesting to its presence.
    /// </summary>
    /// <remarks>The "Configured" status indicates the operator has attested that the hardware is installed.
    /// The "Detected" status indicates equipment hardware is installed and has been identified as a result
    /// of running the I/O Scan procedure.</remarks>
    public enum Availability : int
    {
        /// <summary>
        /// This hardware asset is not present in the test system, or is available via another installed asset.
        /// </summary>
        NotPresent = 0,

        /// <summary>
        /// This hardware asset is installed in the test system, and is available for use, but its availability
        /// has not been verified by an I/O Scan.
        /// </summary>
        Installed = 1
    }  // End Enum Availability
} // End Namespace Agilent.TMDeveloper.ComponentModel.Services.Station
