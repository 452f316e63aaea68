using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A read-only configuration data adapter that reads the values from the appSettings section
    /// of the application's configuration file: the key of a value is the key of its setting.
    /// </summary>
    [DesignerCategory("Code")]
    public class ConfigurationDataAppConfigFileAdapter : ConfigurationDataAdapter
    {
        /// <summary>
        /// Gets whether the source can only be read: always true.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Retrieves the application setting of a key, converted to a type.
        /// </summary>
        /// <param name="key">The key of the setting.</param>
        /// <param name="type">The type to convert the setting to.</param>
        /// <returns>The value, or null if the application has no setting of that key.</returns>
        public override object GetData(string key, Type type)
        {
            string valueText = AppSettings[key];
            if (valueText == null)
            {
                return null;
            }
            return ResultsManager.ToValue(valueText.Trim(), type);
        }

        /// <summary>
        /// Retrieves the application settings in a section: those whose key is the section name
        /// or starts with it followed by '/'; all of them if no section is named.
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <returns>A <see cref="Hashtable"/> of the settings' keys to their text.</returns>
        public override object ListData(string sectionName)
        {
            Hashtable dataList = new Hashtable();
            NameValueCollection settings = AppSettings;
            foreach (string key in settings.AllKeys)
            {
                if (String.IsNullOrEmpty(sectionName) || key == sectionName || key.StartsWith(sectionName + "/"))
                {
                    dataList[key] = settings[key];
                }
            }
            return dataList;
        }

        /// <summary>
        /// Not supported: the application's settings can only be read.
        /// </summary>
        /// <param name="key">The key of the setting.</param>
        /// <param name="valueOfKey">The value.</param>
        public override void SetData(string key, object valueOfKey)
        {
            throw new ConfigurationDataAccessException("The application settings are read-only: '" + key + "' cannot be set.");
        }

        /// <summary>
        /// Not supported: the application's settings can only be read.
        /// </summary>
        /// <param name="key">The key of the setting.</param>
        /// <returns>Does not return.</returns>
        public override bool RemoveData(string key)
        {
            throw new ConfigurationDataAccessException("The application settings are read-only: '" + key + "' cannot be removed.");
        }

        /// <summary>
        /// Does nothing: nothing is ever written to the application's settings.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Does nothing: the application's settings are read once by the configuration system,
        /// which keeps them for the life of the application domain.
        /// </summary>
        public override void Refresh()
        {
        }

        private static NameValueCollection AppSettings
        {
            get { return ConfigurationSettings.AppSettings; }
        }
    }
}
