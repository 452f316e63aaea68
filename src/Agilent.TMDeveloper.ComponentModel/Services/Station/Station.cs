using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station {
	#region "StnDom"
	// \brief The Dom type station object model
	// 
	// Both designer and runtime use this concrete type of station object
	// 
	// \par
	// A Station is defined by a collection of configurations.  Each
	// configuration holds the assets (equipment), and each asset holds
	// the driver sessions that encapsulate the driver.
	// 
	// \sa Configurations
	public class StnDom {
        #region Private Constructor
        // \brief Configurations in this DOM
        private readonly ConfigurationInfoCollection m_Configurations;
        private readonly EquipmentManager m_Mgr;
        private readonly Hashtable m_AssetsAddCount = new Hashtable();
        private readonly Mutex m_Mutex = new Mutex();
        private readonly Hashtable m_SessionsAddCount = new Hashtable();
        private bool m_TransactionInProgress;
        public StnDom(EquipmentManager mgr) {
            m_Mgr = mgr;
            m_Configurations = new ConfigurationInfoCollection(this);
            m_TransactionInProgress = false;
        }
        #endregion
        #region Public Properties
		// 
		// \brief Expose ConfigurationInfo 
		// Only those exposed through ConfigurationInfoCollection
		// should be visible and supported by the designer
		// 
		// \sa ConfigurationInfoCollection
		// 
		[Browsable(false)]
        public ConfigurationInfoCollection Configurations{
			get{
				return m_Configurations;
			}
		}
		#endregion
        #region Public Raise Events
        // \brief Event for dom changed notification
        public event System.EventHandler Changed;
        #endregion
        #region Public Methods

        public void BeginTransaction() {
            m_Mutex.WaitOne();

            if (m_TransactionInProgress) {
                m_Mutex.ReleaseMutex();
                throw new Exception("Transactions cannot be nested.");
            }

            m_TransactionInProgress = true;
        }

        public void EndTransaction() {
            m_TransactionInProgress = false;

            m_Mutex.ReleaseMutex();

            // Notify observers that a change has occured.
            OnDomChanged(EventArgs.Empty);
        }
        public AssetDescriptorHolder CreateAssetDescriptorHolder(AssetInfo assetInfo, TypeInformation assetDescriptorType) {
            AssetDescriptorHolder assetDescriptorHolder =
                new AssetDescriptorHolder(assetInfo, assetDescriptorType);
            if (assetInfo != null) assetInfo.AssetDescriptorHolders.Add(assetDescriptorHolder);
            return assetDescriptorHolder;
        }

        // 
        // \brief CreateSessionInfo Method for a DriverSessionInfo, Of the type Specified, and associates it with the
        // given asset.
        // 
        // \param assetInfo AssetInfo that will own the DriverSessionInfo
        // \param sessionInfoType Type of DriverSessionInfo to create
        // \return DriverSessionInfo Object of type sessionInfoType owned by assetInfo
        // 
        // \sa AssetInfo, DriverSessionInfo
        // 
        // 
        public DriverSessionInfo CreateSessionInfo(AssetInfo assetInfo, Type sessionInfoType) {
            string acquisitionName =
                GenerateAcquisitionName(sessionInfoType, assetInfo.ConfigurationInfo);
            // Delegate to the overload passing the acquisition name.
            return CreateSessionInfo(assetInfo, acquisitionName, sessionInfoType);
        }

        public DriverSessionInfo CreateSessionInfo(AssetInfo assetInfo, string acquisitionName
                                                   , Type sessionInfoType) {
            if (!typeof (DriverSessionInfo).IsAssignableFrom(sessionInfoType))
                throw new ArgumentException
                    ("Argument, sessionInfoType, is an unsupported type. It must inherit from DriverSessionInfo");

            DriverSessionInfo sessionInfo = CreateInstanceSessionInfo(sessionInfoType);

            // initialize the session with the asset and acquisition name.
            sessionInfo.Initialize(assetInfo, acquisitionName);

            // Notify sub-collections that they have been
            // added to an instantiated dom.
            sessionInfo.ConnectToDom(this);

            // Add the session info to the session info collection of the asset
            // info.
            assetInfo.Sessions.Add(sessionInfo);

            return sessionInfo;
        }

        // 
        // \brief CreateAssetInfo Method for an AssetInfo, Of the type Specified, and associates it with the
        // given Configuration.
        // 
        // \param configurationInfo ConfigurationInfo that will own the AssetInfo
        // \param assetInfoType Type of AssetInfo to create
        // \return AssetInfo Object of type assetInfoType owned by configurationInfo
        // 
        // \sa ConfigurationInfo, AssetInfo
        // 
        // 
        public AssetInfo CreateAssetInfo(ConfigurationInfo configurationInfo, Type assetInfoType) {
            string acquisitionName =
                GenerateAcquisitionName(assetInfoType, configurationInfo);
            return CreateAssetInfo(configurationInfo, acquisitionName, assetInfoType);
        }

        public AssetInfo CreateAssetInfo(ConfigurationInfo configurationInfo, string acquisitionName
                                         , Type assetInfoType) {
            if (!typeof (AssetInfo).IsAssignableFrom(assetInfoType))
                throw new ArgumentException
                    ("Argument, assetInfoType, is an unsupported type. It must inherit from AssetInfo");
            AssetInfo assetInfo = CreateInstanceAssetInfo(assetInfoType);
            // initialize the asset with the configuration and acquisition name.
            assetInfo.Initialize(configurationInfo, acquisitionName);

            // Notify sub-collections that they have been
            // added to an instantiated dom.
            assetInfo.ConnectToDom(this);

            // Add the asset info to the asset collection of the configuration
            // info.
            configurationInfo.Assets.Add(assetInfo);
            return assetInfo;
        }

        // 
        // \brief Create DriverSessionInfo object of the type specified and return it.
        // 
        // \param sessionInfoType Type of object being created
        // \return DriverSessionInfo An instance of type sessionInfoType
        // 
        // \sa DriverSessionInfo
        // 
        // 
        private DriverSessionInfo CreateInstanceSessionInfo(Type sessionInfoType) {
            // check if the type is valid
            if (sessionInfoType == null)
                throw new ArgumentNullException("sessionInfoType");

            // check if the type is a DriverSessionInfo-derived type
            if (!typeof (DriverSessionInfo).IsAssignableFrom(sessionInfoType))
                throw new ArgumentException("Type must be assignable to DriverSessionInfo",
                                            "sessionInfoType");

            DriverSessionInfo sessionInfo = null;

            if (sessionInfoType == typeof (DriverSessionInfo))
                sessionInfo = new DriverSessionInfo();
            else {
                // create an instance of the type
                try {
                    sessionInfo = Activator.CreateInstance(sessionInfoType) as DriverSessionInfo;

                    if (sessionInfo == null)
                        throw new
                            ArgumentException(
                            string.Format(CultureInfo.InvariantCulture,
                            "Failed to create instance of the type, {0}.", sessionInfoType),
                            "sessionInfoType");
                } catch (Exception ex) {
                    throw
                        new ArgumentException
                        (string.Format(CultureInfo.InvariantCulture,
                         "Failed to create instance of the type, {0}.", sessionInfoType),
                         ex);
                }
            }

            return sessionInfo;
        }

        // 
        // \brief Create AssetInfo object of the type specified and return it.
        // 
        // \param assetInfoType Type of object being created
        // \return AssetInfo An instance of type assetInfoType
        // 
        // \sa AssetInfo
        // 
        // 
        private AssetInfo CreateInstanceAssetInfo(Type assetInfoType) {
            // check if the type is valid
            if (assetInfoType == null)
                throw new ArgumentNullException("assetInfoType");

            // check if the type is a AssetInfo-derived type
            if (!typeof (AssetInfo).IsAssignableFrom(assetInfoType))
                throw new ArgumentException("Type must be assignable to AssetInfo",
                                            "assetInfoType");

            AssetInfo assetInfo = null;

            if (assetInfoType == typeof (AssetInfo))
                assetInfo = new AssetInfo();
            else {
                // create an instance of the type
                try {
                    assetInfo = Activator.CreateInstance(assetInfoType) as AssetInfo;

                    if (assetInfo == null)
                        throw new
                            ArgumentException(
                            string.Format(CultureInfo.InvariantCulture,
                            "Failed to create instance of the type, {0}.", assetInfoType),
                            "assetInfoType");
                } catch (Exception ex) {
                    throw
                        new ArgumentException
                        (string.Format(CultureInfo.InvariantCulture,
                         "Failed to create instance of the type, {0}.", assetInfoType),
                         ex);
                }
            }

            return assetInfo;
        }

        // 
        // \brief Finds the ConfigurationInfo associated with the Adapter provided
        // 
        // \return ConfigurationInfo associated with the Adapter, or null
        // 
        // 
        public ConfigurationInfo GetConfiguration(EquipmentConfigurationAdapter adapter) {
            foreach (ConfigurationInfo info in m_Configurations) {
                if (info.Adapter == adapter) {
                    return info;
                }
            }
            // no ConfigurationInfo is associated with the specified adapter
            return null;
        }

        #endregion
        #region Internal Properties
		// 
		// \brief The equipment manager associated with this dom instance
		// 
		// \internalonly
		// 
		// 
        internal EquipmentManager EquipmentManager{
			get{
				return m_Mgr;
			}
		}
		#endregion
        #region Internal Methods

        internal void ConfigurationRemoved(ConfigurationInfo configuration) {
            m_Mgr.ConfigurationRemoved(configuration);
        }

        internal void ConfigurationAdded(ConfigurationInfo configuration) {
            m_Mgr.ConfigurationAdded(configuration);
        }

        // 
        // \brief Raises Changed unless a transaction is in progress.
        // 
        // 
        internal void DomChanged() {
            if (!m_TransactionInProgress) {
                // Notify observers that a change has occured.
                OnDomChanged(EventArgs.Empty);
            }
        }

        internal AssetDescriptorHolder CreateAssetDescriptorHolder() {
            var assetDescriptorHolder = new AssetDescriptorHolder();
            return assetDescriptorHolder;
        }

        internal DriverSessionInfo CreateSessionInfo(Type sessionInfoType) {
            // create an instance of the type
            DriverSessionInfo sessionInfo = CreateInstanceSessionInfo(sessionInfoType);

            // connect to DOM.
            sessionInfo.ConnectToDom(this);

            return sessionInfo;
        }

        internal AssetInfo CreateAssetInfo(Type assetInfoType) {
            AssetInfo assetInfo = null;

            // create an instance of the type
            assetInfo = CreateInstanceAssetInfo(assetInfoType);

            // connect to DOM.  
            assetInfo.ConnectToDom(this);

            return assetInfo;
        }

        #endregion
        #region Private Raise Events
		// 
		// \brief Raise for Changed Event
		// 
		// 
		private void OnDomChanged( EventArgs args )
		{
			if( Changed != null )
				Changed( this, args );
		}

		#endregion
        #region Private Methods
        internal ConfigurationInfo CreateConfigurationInfo(EquipmentConfigurationAdapter adapter) {
            ConfigurationInfo configuration = null;
            configuration = new ConfigurationInfo(adapter);
            // Set up configuration's identity.
            int identity = Configurations.Count;
            for (int i = 0; i < Configurations.Count; ++i) {
                ConfigurationInfo config = Configurations[i];
                int configId = config.Identity;
                if (configId >= identity) {
                    identity = configId + 1;
                }
            }
            configuration.ConnectToDom(this);
            configuration.Identity = identity;
            m_Configurations.Add(configuration);
            m_AssetsAddCount[configuration] = -1;
            m_SessionsAddCount[configuration] = -1;
            return configuration;
        }

        private enum ElementType {
            Asset,
            Session
        }
        
        private string EndDigitString(string val) {
            int digCount = 0;
            for (int i = val.Length - 1; i >= 0; --i) {
                if (!Char.IsDigit(val[i])) break;
                digCount++;
            }
            return val.Substring(val.Length - digCount);
        }

        private int GetMax(string baseName, string fullName, int max) {
            string digString = EndDigitString(fullName);
            if (digString.Length > 0 && fullName.Equals(baseName + digString)) {
                var converter = TypeDescriptor.GetConverter(typeof (Int32));
                max = Math.Max(max, (Int32) converter.ConvertFromInvariantString(digString));
            }
            return max;
        }

        private string GenerateAcquisitionName(Type t, ConfigurationInfo configurationInfo) {
            ElementType tp;
            string result = string.Empty;
            if (typeof (AssetInfo).IsAssignableFrom(t)) {
                tp = ElementType.Asset;
                result = "Equipment";
            } else if (typeof (DriverSessionInfo).IsAssignableFrom(t)) {
                tp = ElementType.Session;
                result = "DriverSession";
            } else {
                throw new ArgumentException("Unsupported configuration element type, " + t);
            }
            int index = -1;
            foreach (AssetInfo asset in configurationInfo.Assets) {
                if (tp == ElementType.Session) {
                    foreach (DriverSessionInfo session in asset.Sessions) {
                        index = GetMax(result, session.AcquisitionName, index);
                    }
                } else {
                    index = GetMax(result, asset.AcquisitionName, index);
                }
            }
            index++;
            return result + Math.Max(index, 0);
        }

        internal void AssetAdded(ConfigurationInfo configurationInfo) {
            m_AssetsAddCount[configurationInfo] = (int) m_AssetsAddCount[configurationInfo] + 1;
        }

        internal void SessionAdded(ConfigurationInfo configurationInfo) {
            m_SessionsAddCount[configurationInfo] = (int) m_SessionsAddCount[configurationInfo] + 1;
        }

        internal void AssetRemoved(ConfigurationInfo configurationInfo, AssetInfo assetInfo) {
        }

        internal void SessionRemoved(ConfigurationInfo configurationInfo, DriverSessionInfo sessionInfo) {
        }
        #endregion
    }

	#endregion
}
