using System;
using Agilent.TMFramework.ComponentModel.Configuration;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Services.Driver;
using System.Drawing;
using Agilent.TMDeveloper.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// This is a wrapper for use during the node upgrade transition.  It
	/// provides a basic set of capabilities to all driver technology adapter
	/// types.
	/// </summary>
	public abstract class DriverTechnologyAdapter : Agilent.TMFramework.ComponentModel.Services.Utility.ServiceAdapter
	{
        /// <summary>
        /// Provides access to the type analyzers that are supported by the driver technology.
        /// </summary>
        public abstract DriverTypeAnalyzer[] DriverAnalyzers
        {
            // GetTypeAnalyzer searches these analyzers in the order this array gives.
            get;
        }
        /// <summary>
        /// Instantiates the appropriate type of technology data driver session configuration.
        /// </summary>
        /// <param name="technologyData">The technology data from the configuration file.</param>
        /// <param name="driverType">The TypeInformation of the technology driver type.</param>
        /// <param name="visaResourceName">The VISA resource name.</param>
        /// <param name="asset">The asset with which the configuration will be associated.</param>
        /// <returns>The driver session configuration that was just loaded.</returns>
        public abstract DriverSessionConfiguration CreateSessionConfiguration(
            string technologyData, TypeInformation driverType, string visaResourceName, AssetInfo asset);
        /// <summary>
        /// Determines whether a specific type of driver session configuration object is supported by the driver technology adapter.
        /// </summary>
        /// <param name="driverSessionType">A Type object, created using the <see cref="GetType()"/> method, identifying the driver session configuration that is to be checked.</param>
        /// <returns>True if the type of driver session is supported by the driver technology adapter.</returns>
        public abstract bool IsDriverSessionTypeSupported(Type driverSessionType);
        /// <summary>
        /// Determines whether a specific driver type is supported by the driver technology adapter.
        /// </summary>
        /// <param name="driverType">A Type object, created using the <see cref="GetType()"/> method, identifying the driver type that is to be checked.</param>
        /// <returns>True if the type of driver is supported by the driver technology adapter.</returns>
        public abstract bool IsDriverTypeSupported(Type driverType);
        /// <summary>
        /// Instantiates the driver type with which the driver session configuration is associated.
        /// </summary>
        /// <param name="sessionConfiguration">The driver configuration from a configuration file.</param>
        /// <param name="driverType">This is the driver type with which the object should be cast.</param>
        /// <param name="asset">The asset that contains the driver session configuration.</param>
        /// <returns>The driver type within the configuration.</returns>
        public abstract object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, AssetInfo asset);
        /// <summary>
        /// Instantiates the driver type with which the driver session configuration is associated.
        /// </summary>
        /// <param name="sessionConfiguration">The driver configuration from a configuration file.</param>
        /// <param name="driverType">This is the driver type with which the object should be cast.
        /// The method will return null if type of the occurrence of the driver type cannot be represented
        /// by the driver type and, optionally, will throw an exception.</param>
        /// <param name="asset">The asset that contains the driver session configuration.</param>
		/// <param name="throwException">Indication of whether exceptions encountered while creating a driver should
		/// be thrown.</param>
        /// <returns>The driver type within the configuration.</returns>
        public abstract object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, AssetInfo asset, bool throwException);
        /// <summary>
        /// Disposes the driver instance object.
        /// </summary>
        /// <param name="driver">The driver instance object.</param>
        /// <param name="driverType">The driver type.</param>
        /// <returns>Success indication.</returns>
        public abstract bool DisposeDriver(object driver, Type driverType);
        /// <summary>
        /// Returns the DriverTypeAnalyzer method for the specified technology.
        /// </summary>
        /// <param name="technologyName">The technology type name</param>
        /// <returns>The type analyzer used for the technology.</returns>
        public DriverTypeAnalyzer GetTypeAnalyzer(string technologyName)
        {
            // The first analyzer listing technologyName wins, so the order of DriverAnalyzers
            // settles any overlap. The match uses string ==, which is ordinal and case-sensitive.
            foreach (DriverTypeAnalyzer analyzer in this.DriverAnalyzers)
                foreach (string tn in analyzer.GetTechnologyNames())
                    if (tn == technologyName)
                        return analyzer;

            // Null when no analyzer lists the name, so callers must check the result before use.
            return null;
        }
		/// <summary>
		/// Obtains the driver technology's icon and error icon to be displayed within the station editor 
		/// for configurations using the driver session configuration type.
		/// </summary>
		/// <param name="sessionType">Type of driver session configuration.</param>
		/// <param name="sessionIcon">Driver session icon.</param>
		/// <param name="sessionErrorIcon">Driver session error icon.</param>
		public virtual void SetDriverSessionConfigurationIcons(System.Type sessionType,
			out System.Drawing.Bitmap sessionIcon, out System.Drawing.Bitmap sessionErrorIcon)
		{
			// Both out parameters must be assigned before returning. The default supplies no
			// icons, so callers must handle null bitmaps; overrides supply icons for each session
			// type.
			sessionIcon = null;
			sessionErrorIcon = null;
		}

        /// <summary>
        /// Indication of whether the driver technology can cache.
        /// </summary>
        /// <returns></returns>
        /// <remarks>This is for use by the test health engine, only.</remarks>
        public virtual bool CanCacheDriver(DriverSessionConfiguration sessionConfiguration)
        {
            // The base allows caching for any non-null configuration; overrides can narrow this
            // for their technology.
            if (sessionConfiguration == null)
                return false;

            return true;
        }
    }
}
