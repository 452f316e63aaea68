/*
 * Serialization manager used when reading an equipment configuration from file. It creates asset,
 * session and descriptor-holder objects through the station DOM instead of deferring to the base
 * manager. It exposes the configuration under the name "ConfigurationInfo". It collects
 * deserialization problems as FileDeserializationException entries rather than throwing them.
 * Callers inspect Errors once deserialization is done, and each recorded error is also traced when
 * the station trace switch has error tracing on.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Serialization;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    internal class EquipmentConfigurationSerializationManager : SimpleManager
    {
        private readonly ConfigurationInfo m_ConfigurationInfo;
        private readonly StnDom m_Dom;
        /// <summary>
        /// Holds one FileDeserializationException per reported Exception or string; entries
        /// accumulate across calls and are never cleared here.
        /// </summary>
        private readonly ArrayList m_Errors = new ArrayList();

        public EquipmentConfigurationSerializationManager(StnDom dom, ConfigurationInfo configInfo)
        {
            if (dom == null)
            {
                throw new ArgumentNullException("dom");
            }
            if (configInfo == null)
            {
                throw new ArgumentNullException("configInfo");
            }
            m_Dom = dom;
            m_ConfigurationInfo = configInfo;
        }

        public ArrayList Errors
        {
            get
            {
                return m_Errors;
            }
        }

		public override void ReportError(object errorInformation)
		{
			Exception appException = null;

			EquipmentConfigurationFileAdapter fileAdapter = m_ConfigurationInfo.Adapter as EquipmentConfigurationFileAdapter;
			// The stored file name is decoded first so that both the message and the exception
			// name the resolved path.
			string configFilePath = CommonDirectories.DecodeDirectoryName(fileAdapter.EquipmentConfigurationFile); 
			string text = string.Empty;
			if (errorInformation is Exception)
			{
				text = string.Format("{0} During deserialization from file {1}.", ((Exception)errorInformation).Message, configFilePath);
				appException = new FileDeserializationException(configFilePath, 0, text, (Exception)errorInformation);
			}
			else
			{
				if (errorInformation is string)
				{
					text = string.Format("{0} During deserialization from file {1}.", errorInformation, configFilePath);
					appException = new FileDeserializationException(configFilePath, 0, (string)errorInformation, null);
				}
				else
				{
					// Error information of any other type is dropped: nothing is recorded and
					// nothing is traced.
					return;
				}
			}
			this.Errors.Add(appException);
			if (TmTraceSwitch.StationSwitch.TraceError)
			{
				Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, appException, text));
			}
		}

		public override object GetInstance(string name)
        {
					// Lets deserialized objects look up the active configuration by this fixed
					// name; any other name falls through to the base manager.
					if (name == "ConfigurationInfo")
					{
						return m_ConfigurationInfo;
					}
					return base.GetInstance(name);
        }

        public override object CreateInstance(Type type, ICollection arguments, string name, bool addToContainer)
        {
            // The checks run in this order, so a type matching more than one base gets the first
            // branch; arguments, name and addToContainer are ignored for DOM-created objects.
            if (typeof(AssetInfo).IsAssignableFrom(type))
            {
                return m_Dom.CreateAssetInfo(type);
            }
            if (typeof(DriverSessionInfo).IsAssignableFrom(type))
            {
                return m_Dom.CreateSessionInfo(type);
            }
            if (typeof(AssetDescriptorHolder).IsAssignableFrom(type))
            {
                return m_Dom.CreateAssetDescriptorHolder();
            }
            return base.CreateInstance(type, arguments, name, addToContainer);
        }
    }
}
