using System.Data;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Defines a base implementation for "adapters" that read and write resource name redirection data
    /// to and from some kind of persistent storage medium.
    /// </summary>
    public abstract class ResourceNameReadWriteAdapter: ResourceNameAdapter
    {
        /// <summary>
        /// When implemented in a derived class, this method should store the
        /// resource name redirection data in a device-specific way.
        /// </summary>
        /// <param name="data">The resource name redirection data.</param>
        protected internal abstract void Save(DataSet data);
    }
}
