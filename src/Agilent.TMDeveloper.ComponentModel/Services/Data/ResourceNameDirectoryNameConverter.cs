using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// No access modifier, so this converter is internal to its assembly.
    /// </summary>
    class ResourceNameDirectoryNameConverter:AdapterDirectoryNameConverter
    {

        /// <summary>
        /// Return an <see cref="AdapterDirectoryNameConverter"/>-specific suffix
        /// that will be appended to the differential symbol "{TmDeveloperData}" that describes this host environment's
        /// user information drive.
        /// </summary>
        /// 
        /// <returns>A path fragment/suffix.</returns>
        protected override string GetSuffix()
        {
            // Changing this fragment changes the resulting directory path.
            return ("ResourceName");
        }
    }
}
