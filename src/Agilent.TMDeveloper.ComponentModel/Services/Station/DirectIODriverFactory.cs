/*
 * Builds DirectIO drivers from DirectIOSessionConfiguration objects, either directly or on a
 * separate multi-threaded-apartment thread. The public CreateDriver checks the session type and
 * resource name, then copies the session's lock flag and open timeout into instance fields. The
 * private CreateDriver reads those fields on the worker thread and returns its driver or exception
 * through two more fields. Failures are thrown or turned into null, depending on throwException.
 */
using System;
using Agilent.TMFramework.ComponentModel.Services.Driver;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using System.Threading;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	class DirectIODriverFactory : InstrumentDriverFactory
    {
        #region DirectIO MTA properties

        /// <summary>
        /// Controls whether DirectIO driver objects are created within a multi-threaded apartment.
        /// </summary>
        [Description("Controls whether DirectIO driver objects are created within a multi-threaded apartment.")]
        [DefaultValue(false)]
        public bool UseMultiThreadedApartment
        {
            get { return m_UseMultiThreadedApartment; }
            set { m_UseMultiThreadedApartment = value; }
        }

        #endregion

        #region InstrumentDriverFactory Members

		public override bool IsDriverTypeSupported(Type driverType)
		{
			if (driverType == null)
				throw new ArgumentNullException("driverType");

			// IsAssignableFrom accepts DirectIO itself and any type derived from it.
			if (!typeof(DirectIO).IsAssignableFrom(driverType))
				return false;

			return true;
		}

		public override object CreateDriver(Station.DriverSessionConfiguration sessionConfiguration,
                Type expectedDriverType, AssetInfo assetInfo, bool throwException)
		{
			Agilent.TMDeveloper.ComponentModel.Services.Precondition.PreconditionArgumentsNotNull(
				new string[] { "sessionConfiguration" },
				new object[] { sessionConfiguration });

			Exception ex;
			string s;

			// With throwException false, the mismatch is only traced as a warning and null is
			// returned; otherwise it is traced as an error and thrown.
			if (!(sessionConfiguration is DirectIOSessionConfiguration))
			{
				ex = new IncompatibleTypeException(
					string.Format(Resources.Culture, Resources.IncompatibleSessionConfigurationType, 
						sessionConfiguration.GetType(), expectedDriverType));

				s = string.Empty;
				if (throwException == false)
					s = "Exception will be ignored and a null object will be returned.";

				if (throwException)
				{
                    if (TmTraceSwitch.StationSwitch.TraceError)
                        System.Diagnostics.Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex, s));

					throw ex;
				}

                if (TmTraceSwitch.StationSwitch.TraceWarning)
                    System.Diagnostics.Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex, s));

				return null;
			}

			// These values go into fields because the thread entry point takes no arguments and
			// must read them from the instance.
			dioSession = (DirectIOSessionConfiguration)sessionConfiguration;

			this.locked = dioSession.LockedAtOpen;
			this.openTimeout = dioSession.OpenTimeout;

			DirectIO driver = null;

			// A null resource name is checked before the try block, so it escapes as
			// ArgumentNullException rather than passing through the error handlers below.
			if (dioSession.VisaResourceName == null)
			{
				if (!throwException)
					return null;
				throw new ArgumentNullException(
					"VisaResourceName", Resources.VisaResourceNameNull);
			}

			try
			{
				if (this.UseMultiThreadedApartment)
				{
					// Join blocks until the worker finishes, so driverMta and driverMtaException
					// are set before they are read. A stored exception is rethrown here so the
					// catch blocks below map it.
					Thread thread = new Thread(CreateDriver);
                    thread.ApartmentState = ApartmentState.MTA;
					thread.Start();
					thread.Join();
					if (driverMtaException != null)
						throw driverMtaException;
					driver = driverMta;
				}
				else
                    driver = new DirectIO(dioSession.VisaResourceName.ResourceName, locked, openTimeout);
                // The I/O timeout is applied after construction on both paths; openTimeout only
                // governs the open itself.
                driver.Timeout = dioSession.Timeout;
				return driver;
			}
			catch (VisaException e)
			{
				// This catch comes before the general one, so VISA failures get VISA-specific
				// exceptions.
				return HandleVisaError(sessionConfiguration, e, throwException);
			}
			catch (Exception e)
			{
				return HandleDriverInstantiationError(sessionConfiguration, e, throwException);
			}
		}

		public override bool DisposeDriver(object driver)
		{
			if (driver is DirectIO)
			{
				((DirectIO)driver).Dispose();
				return true;
			}
			// Any other object is left undisposed.
			return false;
		}

		#endregion

		#region Private members

		DirectIOSessionConfiguration dioSession = null;
		/// <summary>
		/// This default is overwritten on every CreateDriver call that reaches construction.
		/// </summary>
		int openTimeout = 200;
        DirectIO driverMta = null;
        Exception driverMtaException = null;
        bool locked;
        bool m_UseMultiThreadedApartment = false;

        private void CreateDriver()
        {
            // Results are reset first, so values from an earlier call are never returned.
            driverMta = null;
            driverMtaException = null;
            try
            {
                driverMta = new DirectIO(dioSession.VisaResourceName.ResourceName, locked, openTimeout);
            }
            catch (Exception e)
            {
                // Every exception is kept for the calling thread instead of escaping on the worker
                // thread.
                driverMtaException = e;
            }
        }
        #endregion
    }
}
