using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Provides access to VISA I/O, and Jedi technology drivers.
    /// </summary>
    public class StandardDriverTechnologyAdapter : DriverTechnologyAdapter
    {
        /// <exclude/>
        public StandardDriverTechnologyAdapter()
        {
            // Add our driver analyzers on contruction
            m_driverAnalyzers.Add(new DriverVisaIOAnalyzer());
            // Analyzers are returned by DriverAnalyzers in this order.
            m_driverAnalyzers.Add(new JediDriverModuleAnalyzer());
            m_driverAnalyzers.Add(new DriverDirectIOAnalyzer());
            m_driverAnalyzers.Add(new DriverIviComAnalyzer());
        }

        /// <summary>
        /// Specifies whether COM objects are created and associated with a driver as multi-threaded or single threaded. 
        /// When the value is set to true objects are created in a multi-threaded apartment.  When return false objects
        /// are created as STA (single threaded apartment).
        /// </summary>
        [DefaultValue(false)]
        [Description("Controls whether IVI-COM driver objects are created within a multi-threaded apartment.")]
        public bool UseMultiThreadedApartment
        {
            get
            {
                return m_UseMultiThreadedApartment;
            }
            set
            {
                // Only the IVI-COM, VISA IO and Direct IO factories take the apartment setting;
                // the Jedi factory is not told. The factories are created by field initializers,
                // so they already exist whenever this runs.
                if (m_IviComDriverFactory != null)
                {
                    m_IviComDriverFactory.UseMultiThreadedApartment = value;
                }

                if (m_VisaIODriverFactory != null)
                {
                    m_VisaIODriverFactory.UseMultiThreadedApartment = value;
                }

                if(m_DirectDriverIOFactory != null)
                {
                    m_DirectDriverIOFactory.UseMultiThreadedApartment = value;
                }

                // The stored value is only reported back by the getter; factories get the setting
                // at set time.
                m_UseMultiThreadedApartment = value;
            }
        }

        /// <summary>
        /// Gets the driver type analyzers for all of the implemented technologies.
        /// </summary>
        public override DriverTypeAnalyzer[] DriverAnalyzers
        {
            get
            {
                // A new array is built on each call, so callers cannot change the adapter's
                // analyzer list through it.
                return (DriverTypeAnalyzer[])m_driverAnalyzers.ToArray(typeof(DriverTypeAnalyzer));
            }
        }

        /// <summary>
        /// Returns whether the specified type is a supported driver session type.
        /// </summary>
        public override bool IsDriverSessionTypeSupported(Type driverSessionType)
        {
            // Subclasses of each configuration type are accepted too. A null type matches nothing
            // and returns false.
            if (typeof(VisaIOSessionConfiguration).IsAssignableFrom(driverSessionType))
            {
                return true;
            }
            else if (typeof(JediDriverSessionConfiguration).IsAssignableFrom(driverSessionType))
            {
                return true;
            }
            else if(typeof(DirectIOSessionConfiguration).IsAssignableFrom(driverSessionType))
            {
                return true;
            }
            else if( typeof(IviComSessionConfiguration).IsAssignableFrom(driverSessionType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns  a <seealso cref="Bitmap">Bitmap</seealso> for the specified resource name.
        /// </summary>
        /// <param name="resourceName">The name specifying the embedded resource to get from this assembly.</param>
        /// <returns>
        /// A <seealso cref="Bitmap">Bitmap</seealso> initalized with the specified resource, otherwise null
        /// is returned.
        /// </returns>

        private Bitmap GetBitmap(string resourceName)
        {
            Bitmap icon = null;

            // Load our bitmaps only on demand...
            string fullResourceName = String.Format(Platform.Culture,
                "Agilent.TMDeveloper.ComponentModel.Services.Explorers.Bitmaps.{0}",
                resourceName);

            if (fullResourceName.Length > 0)
            {
                // Returns null when no resource of that name is embedded in this assembly.
                Stream stream = this.GetType().Assembly.GetManifestResourceStream(fullResourceName);

                if (stream != null)
                {
                    icon = new Bitmap(stream);

                    if (icon != null)
                    {
                        return icon;
                    }
                }
            }

            return icon;
        }

        /// <summary>
        /// Sets the icons for the specified driver session configuration type.
        /// </summary>
        /// <param name="sessionType"> Driver session configuration type.</param>
        /// <param name="sessionIcon"> Output parameter for the driver session configuration icon. </param>
        /// <param name="sessionErrorIcon">Output parameter for the driver session configuration error icon. This is a
        /// variation on the icon chosen for driver session configuration, and is used to visually enhance error states. </param>

        public override void SetDriverSessionConfigurationIcons(Type sessionType, out Bitmap sessionIcon,
                                                                out Bitmap sessionErrorIcon)
        {
            // Jedi Technology
            if ((sessionType == typeof(DirectIOSessionConfiguration))
                || (sessionType == typeof(VisaIOSessionConfiguration))
                || (sessionType == typeof(JediDriverSessionConfiguration)))
            {
                // Both icons of a pair are loaded together on first use. If either one could not
                // be found, both are looked up again on every later call.
                if ((m_DirectIOSessionIcon == null) || (m_DirectIOSessionErrorIcon == null))
                {
                    m_DirectIOSessionIcon = GetBitmap("directio.bmp");
                    m_DirectIOSessionErrorIcon = GetBitmap("directio_err.bmp");
                }

                // VISA IO and Jedi sessions show the same icons as Direct IO.
                sessionIcon = m_DirectIOSessionIcon;
                sessionErrorIcon = m_DirectIOSessionErrorIcon;
            }
            else if (sessionType == typeof (IviComSessionConfiguration))
            {
                // Only the exact IviComSessionConfiguration type gets these icons. Subclasses fall
                // through to the base implementation.
                if ((m_IvicomSessionIcon == null) || (m_IvicomSessionErrorIcon == null))
                {
                    m_IvicomSessionIcon = GetBitmap("ivi.bmp");
                    m_IvicomSessionErrorIcon = GetBitmap("ivi_err.bmp");
                }

                sessionIcon = m_IvicomSessionIcon;
                sessionErrorIcon = m_IvicomSessionErrorIcon;
            }
            else
            {
                base.SetDriverSessionConfigurationIcons(sessionType, out sessionIcon,
                                                        out sessionErrorIcon);
            }
        }

        /// <summary>
        /// Determines whether the specified type is a supported driver type.
        /// </summary>
        /// <param name="driverType">The <see cref="Type"/> of the driver for which support is queried.</param>
        /// <returns>
        /// True if driverType is supported by this adapter; otherwise false.
        /// </returns>
        public override bool IsDriverTypeSupported(Type driverType)
        {
            // The factories are asked in the same order as in CreateDriver and DisposeDriver.
            if (m_VisaIODriverFactory.IsDriverTypeSupported(driverType))
            {
                return true;
            }

            if (m_JediDriverFactory.IsDriverTypeSupported(driverType))
            {
                return true;
            }

            if (m_DirectDriverIOFactory.IsDriverTypeSupported(driverType))
            {
                return true;
            }

            if (m_IviComDriverFactory.IsDriverTypeSupported(driverType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create a session configuration for a given driver type or technology.
        /// </summary>
        /// <param name="technologyData"> Technology data (from the module type):  Jedi, VISAIO. </param>
        /// <param name="driverType">The <see cref="TypeInformation"/> of the driver.</param>
        /// <param name="visaResourceName">VISA resource name.</param>
        /// <param name="assetInfo">Information about the asset.</param>
        /// <returns>
        /// Returns the driver session configuration.
        /// </returns>
        /// <exception cref="InstrumentDriverTypeException">
        /// The <paramref name="technologyData"/> and/or <paramref name="driverType"/> is invalid.
        /// </exception>
        public override DriverSessionConfiguration CreateSessionConfiguration(
            string technologyData,
            TypeInformation driverType,
            string visaResourceName,
            AssetInfo assetInfo)
        {
            // A null driver type gives null even when technologyData names a technology.
            if (driverType == null)
            {
                return null;
            }

            // If we can resolve to a type, try to figure out a session from the type
            if ((String.IsNullOrEmpty(technologyData))
                && (driverType.ResolveToType(false, false) != null))
            {
                // This path is taken only when technologyData is null or empty and the type
                // resolves. A resolved type no factory supports falls through to the name checks
                // below.
                Type resolvedType = driverType.ResolveToType(false, false);

                // VISA IO
                if (m_VisaIODriverFactory.IsDriverTypeSupported(resolvedType))
                {
                    // These are the same defaults used for each technology on the name path below.
                    return new VisaIOSessionConfiguration(
                        String.Empty, visaResourceName, false, 3000, 3000);
                }

                // JediDriver
                if (m_JediDriverFactory.IsDriverTypeSupported(resolvedType))
                {
                    return new JediDriverSessionConfiguration(
                        String.Empty, visaResourceName, false, 3000, 3000, driverType);
                }
                
                // Direct IO
                if (m_DirectDriverIOFactory.IsDriverTypeSupported(resolvedType))
                {
                    return new DirectIOSessionConfiguration(
                        String.Empty, visaResourceName, false, 3000, 3000);
                }

                // IVI-COM
                if (m_IviComDriverFactory.IsDriverTypeSupported(resolvedType))
                {
                    return new IviComSessionConfiguration(
                        String.Empty, visaResourceName, false, false, String.Empty, driverType);
                }
            }

            // Null technology data here means the type did not resolve, or no factory accepted it.
            if (technologyData == null)
            {
                return null;
            }

            // VISA IO
            if (technologyData.Equals(DriverVisaIOAnalyzer.TechnologyName))
            {
                return new VisaIOSessionConfiguration(String.Empty, visaResourceName, false, 3000, 3000);
            }
            
            // JediDriver module technology
            if (technologyData.Equals(JediDriverModuleAnalyzer.TechnologyName))
            {
                return new JediDriverSessionConfiguration(
                    String.Empty, visaResourceName, false, 3000, 3000, driverType);
            }

            // Direct IO Driver module technology
            if (technologyData.Equals(DriverDirectIOAnalyzer.TechnologyName))
            {
                return new DirectIOSessionConfiguration(String.Empty, visaResourceName, false, 3000, 3000);
            }

            // IVI-COM
            if (technologyData.Equals(DriverIviComAnalyzer.TechnologyName))
            {
                return new IviComSessionConfiguration(
                    String.Empty, visaResourceName, false, false, String.Empty, driverType);
            }

            // An unrecognized technology name gives null, not an exception.
            return null;
        }

        /// <summary>
        /// Creates a new instance of the specified driver instance.
        /// </summary>
        /// <param name="sessionConfiguration">The <see cref="DriverSessionConfiguration"/> used to create the driver.</param>
        /// <param name="driverType">The <see cref="Type"/> of the driver to create.</param>
        /// <param name="assetInfo">Information about the asset.</param>
        /// <returns>
        /// A new driver instance of the specified type.
        /// </returns>
        /// <exception cref="InstrumentDriverTypeException">
        /// The <paramref name="sessionConfiguration"/> does not match the driver type specified.
        /// </exception>
        public override object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, AssetInfo assetInfo)
        {
            // This overload always throws when no factory accepts driverType.
            return CreateDriver(sessionConfiguration, driverType, assetInfo, true);
        }

        /// <summary>
        /// Creates a new instance of the specified driver instance.
        /// </summary>
        /// <param name="sessionConfiguration">The <see cref="DriverSessionConfiguration"/> used to create the driver.</param>
        /// <param name="driverType">The <see cref="Type"/> of the driver to create.</param>
        /// <param name="assetInfo">Information about the asset.</param>
        /// <param name="throwException"> Whether this method should throw an exception. </param>
        /// <returns>
        /// A new driver instance of the specified type.
        /// </returns>
        /// <exception cref="InstrumentDriverTypeException">
        /// The <paramref name="sessionConfiguration"/> does not match the driver type specified.
        /// </exception>
        public override object CreateDriver(DriverSessionConfiguration sessionConfiguration, 
            Type driverType, 
            AssetInfo assetInfo,
            bool throwException)
        {
            // VISA IO
            if (m_VisaIODriverFactory.IsDriverTypeSupported(driverType))
            {
                // The first factory that accepts the type builds the driver. Keeping this order
                // the same as in DisposeDriver means a type claimed by several factories is
                // disposed by the factory that created it.
                return m_VisaIODriverFactory.CreateDriver(sessionConfiguration, driverType, assetInfo, throwException);
            }
            
            // Jedi driver
            if (m_JediDriverFactory.IsDriverTypeSupported(driverType))
            {
                return m_JediDriverFactory.CreateDriver(sessionConfiguration, driverType, assetInfo, throwException);
            }

            // Direct IO driver
            if (m_DirectDriverIOFactory.IsDriverTypeSupported(driverType))
            {
                return m_DirectDriverIOFactory.CreateDriver(sessionConfiguration, driverType, assetInfo, throwException);
            }

            // IVI-COM
            if (m_IviComDriverFactory.IsDriverTypeSupported(driverType))
            {
                return m_IviComDriverFactory.CreateDriver(sessionConfiguration, driverType, assetInfo, throwException);
            }

            // With throwException false, an unsupported driver type gives null.
            if (throwException)
            {
                Exception e = new InstrumentDriverTypeException(
                    String.Format(Resources.Culture, Resources.IncompatibleDriverType, sessionConfiguration, driverType));
                throw e;
            }

            return null;
        }

        /// <summary>
        /// Dispose the specified driver.
        /// </summary>
        /// <param name="driver">The driver that you want disposed.</param>
        /// <param name="driverType">The type of the driver.</param>
        /// <returns>
        /// Returns true if the driver is successfully disposed; otherwise false.
        /// </returns>
        public override bool DisposeDriver(object driver, Type driverType)
        {
            // VISA IO
            if (m_VisaIODriverFactory.IsDriverTypeSupported(driverType))
            {
                // Uses the same order as CreateDriver, so each driver goes back to the factory
                // that created it.
                return m_VisaIODriverFactory.DisposeDriver(driver);
            }

            // Jedi
            if (m_JediDriverFactory.IsDriverTypeSupported(driverType))
            {
                return m_JediDriverFactory.DisposeDriver(driver);
            }

            // Direct IO
            if (m_DirectDriverIOFactory.IsDriverTypeSupported(driverType))
            {
                return m_DirectDriverIOFactory.DisposeDriver(driver);
            }

            // IVI-COM
            if (m_IviComDriverFactory.IsDriverTypeSupported(driverType))
            {
                return m_IviComDriverFactory.DisposeDriver(driver);
            }

            // No factory claims the type, so nothing was disposed.
            return false;
        }

        /// <summary>
        /// Icons are loaded on first request and kept for the adapter's lifetime.
        /// </summary>
        private Bitmap m_DirectIOSessionErrorIcon;
        private Bitmap m_DirectIOSessionIcon;
        private Bitmap m_IvicomSessionErrorIcon;
        private Bitmap m_IvicomSessionIcon;

        private readonly ArrayList m_driverAnalyzers = new ArrayList();
        /// <summary>
        /// There is one factory per technology, created with the adapter and never replaced.
        /// </summary>
        private readonly DirectIODriverFactory m_DirectDriverIOFactory = new DirectIODriverFactory();
        private readonly IviComDriverFactory m_IviComDriverFactory = new IviComDriverFactory();
        private readonly JediDriverFactory m_JediDriverFactory = new JediDriverFactory();
        private readonly VisaIODriverFactory m_VisaIODriverFactory = new VisaIODriverFactory();

        private bool m_UseMultiThreadedApartment = false;
    }
}
