using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Tells the calibration data service how to store calibration data.
    /// </summary>
    [Flags]
    public enum StorageFlags
    {
        /// <summary>
        /// The data are stored beside the data already stored.
        /// </summary>
        None = 0,

        /// <summary>
        /// The data replace the data stored for the same subject of calibration, label and type,
        /// which are invalidated first.
        /// </summary>
        Replace = 1
    }
}
