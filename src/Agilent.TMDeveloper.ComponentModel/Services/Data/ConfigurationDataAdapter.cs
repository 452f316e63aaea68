using System;
using System.ComponentModel;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Base of the adapters through which the configuration data manager reads and writes
    /// configuration values. A value is named by a hierarchical key, "Section/Sub/Name".
    /// </summary>
    [DesignerCategory("Code")]
    public abstract class ConfigurationDataAdapter : ServiceAdapter
    {
        /// <summary>
        /// Gets whether the adapter's source can only be read.
        /// </summary>
        public abstract bool IsReadOnly { get; }

        /// <summary>
        /// Retrieves a named value.
        /// </summary>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <param name="type">The type to convert the value to.</param>
        /// <returns>The value, or null if the source has no value of that name.</returns>
        public abstract object GetData(string key, Type type);

        /// <summary>
        /// Retrieves the values in a section.
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <returns>A dictionary of the values' hierarchical names to their text.</returns>
        public abstract object ListData(string sectionName);

        /// <summary>
        /// Sets a named value.
        /// </summary>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <param name="valueOfKey">The value.</param>
        public abstract void SetData(string key, object valueOfKey);

        /// <summary>
        /// Removes a named value.
        /// </summary>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <returns>True if the value was removed, false if the source has no value of that name.</returns>
        public abstract bool RemoveData(string key);

        /// <summary>
        /// Writes the changed values to the source.
        /// </summary>
        public abstract void Flush();

        /// <summary>
        /// Drops the values read, so that they are read again from the source.
        /// </summary>
        public abstract void Refresh();
    }
}
