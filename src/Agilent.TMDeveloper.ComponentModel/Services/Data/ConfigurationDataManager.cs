using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// The configuration data manager: reads configuration values from its adapters, asking
    /// them in order, and writes them through the adapter named by <see cref="DefaultSaveAdapter"/>.
    /// A value is named by a hierarchical key, "Section/Sub/Name".
    /// </summary>
    [DesignerCategory("Code")]
    public class ConfigurationDataManager : TmServiceComponent, IConfigurationDataService
    {
        #region Fields

        private AdapterCollection<ConfigurationDataAdapter> m_adapters;
        private string m_defaultSaveAdapter;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public ConfigurationDataManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            m_adapters = new AdapterCollection<ConfigurationDataAdapter>(ServiceContainer);

            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(IConfigurationDataService), this);
                ServiceContainer.AddService(typeof(ConfigurationDataManager), this);
            }
        }

        #endregion

        #region Finalization

        /// <summary>
        /// Releases the adapters, which write their changed values.
        /// </summary>
        /// <param name="disposing">Whether or not unmanged resources should be disposed of as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_adapters != null))
            {
                m_adapters.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the adapters, in the order in which values are looked for.
        /// </summary>
        public AdapterCollection<ConfigurationDataAdapter> Adapters
        {
            get { return m_adapters; }
        }

        /// <summary>
        /// Gets or sets the name of the adapter values are written to.
        /// </summary>
        [Description("The name of the adapter configuration values are written to.")]
        public string DefaultSaveAdapter
        {
            get { return m_defaultSaveAdapter; }
            set { m_defaultSaveAdapter = value; }
        }

        #endregion

        #region IConfigurationDataService Members

        /// <summary>
        /// Retrieves a named value from the first adapter that has it, converted to the type of
        /// the default value.
        /// </summary>
        /// <param name="requestor">The component asking for the value.</param>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <param name="defaultValue">The value returned when no adapter has one; its type is the type asked for (string if null).</param>
        /// <returns>The value, or the default value.</returns>
        public object GetData(object requestor, string key, object defaultValue)
        {
            Type type = (defaultValue == null) ? typeof(string) : defaultValue.GetType();

            foreach (ConfigurationDataAdapter adapter in m_adapters)
            {
                object value = adapter.GetData(key, type);
                if (value != null)
                {
                    return value;
                }
            }
            return defaultValue;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets a named value in the default save adapter; <see cref="Flush"/> writes it to the source.
        /// </summary>
        /// <param name="requestor">The component setting the value.</param>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <param name="value">The value.</param>
        public void SetData(object requestor, string key, object value)
        {
            ConfigurationDataAdapter adapter = m_adapters[m_defaultSaveAdapter ?? String.Empty];
            if (adapter == null || adapter.IsReadOnly)
            {
                throw new ConfigurationDataAccessException(
                    "The default save adapter '" + m_defaultSaveAdapter + "' is missing or read-only: '" + key + "' cannot be set.");
            }
            adapter.SetData(key, value);
        }

        /// <summary>
        /// Removes a named value from every adapter that can be written.
        /// </summary>
        /// <param name="requestor">The component removing the value.</param>
        /// <param name="key">The hierarchical name of the value.</param>
        /// <returns>True if an adapter removed the value.</returns>
        public bool RemoveData(object requestor, string key)
        {
            bool removed = false;
            foreach (ConfigurationDataAdapter adapter in m_adapters)
            {
                if (!adapter.IsReadOnly && adapter.RemoveData(key))
                {
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// Retrieves the values in a section from all adapters; where several adapters have a
        /// value of the same name, the first one's is kept.
        /// </summary>
        /// <param name="requestor">The component asking for the values.</param>
        /// <param name="sectionName">The name of the section.</param>
        /// <returns>A <see cref="Hashtable"/> of the values' hierarchical names to their text.</returns>
        public Hashtable ListData(object requestor, string sectionName)
        {
            Hashtable dataList = new Hashtable();
            foreach (ConfigurationDataAdapter adapter in m_adapters)
            {
                IDictionary adapterList = adapter.ListData(sectionName) as IDictionary;
                if (adapterList == null)
                {
                    continue;
                }

                foreach (DictionaryEntry entry in adapterList)
                {
                    if (!dataList.ContainsKey(entry.Key))
                    {
                        dataList.Add(entry.Key, entry.Value);
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Writes the changed values of every adapter to its source.
        /// </summary>
        public void Flush()
        {
            foreach (ConfigurationDataAdapter adapter in m_adapters)
            {
                adapter.Flush();
            }
        }

        /// <summary>
        /// Drops the values every adapter has read, so that they are read again from the sources.
        /// </summary>
        public void Refresh()
        {
            foreach (ConfigurationDataAdapter adapter in m_adapters)
            {
                adapter.Refresh();
            }
        }

        #endregion
    }
}
