using System.ComponentModel.Design.Serialization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Describes the format to use when saving data.
    /// </summary>
    public enum SaveFormat
    {
        /// <summary>
        /// Save as comma-separated-values text file.
        /// </summary>
        Csv = 0,

        /// <summary>
        /// Save as XML file.
        /// </summary>
        Xml = 1,
    }
}
