/*
 * Creates and disposes drivers derived from JediDriver. CreateDriver checks that the driver type
 * and the configuration match, creates the driver and opens a VisaIO session with the
 * configuration's address, lock flag and open timeout. It then sets the I/O timeout and passes the
 * session to the driver's Initialize. Errors go to the shared InstrumentDriverFactory helpers,
 * which return null or throw depending on throwException.
 */
using System;
using System.Reflection;

using Agilent.TMFramework.InstrumentIO;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;


namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class JediDriverFactory : InstrumentDriverFactory
	{
		#region Overridden methods

		public override bool IsDriverTypeSupported(Type driverType)
		{
			if (driverType == null)
			{
				throw new ArgumentNullException("driverType");
			}

			if (!typeof(JediDriver).IsAssignableFrom(driverType))
			{
				return false;
			}

			return true;
		}

		public override object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, 
			AssetInfo assetInfo, bool throwException)
		{
			Precondition.PreconditionArgumentsNotNull(new object[][]
				{
					new string [] {"sessionConfiguration", "driverType"},
					new object [] {sessionConfiguration, driverType}
				});

			// An unsupported type, or a configuration that is not a
			// JediDriverSessionConfiguration, is reported through the shared helper using the
			// caller's throwException.
			if (!this.IsDriverTypeSupported(driverType) || !(sessionConfiguration is JediDriverSessionConfiguration))
			{
				return InstrumentDriverFactory.HandleIncompatibleSessionConfigurationTypeError(sessionConfiguration, driverType, throwException);
			}

			JediDriverSessionConfiguration jediSessionConfig = (JediDriverSessionConfiguration) sessionConfiguration;

			if (jediSessionConfig.VisaResourceName == null)
			{
				if (!throwException)
					return null;
				throw new ArgumentNullException("VisaResourceName", Resources.VisaResourceNameNull);
			}

			try
			{
				JediDriver driver = (JediDriver) Activator.CreateInstance(driverType);
				// OpenTimeout goes to the VisaIO constructor, and Timeout is applied only after
				// the session has been opened.
				VisaIO session = new VisaIO(jediSessionConfig.VisaResourceName.ResourceName, 
					jediSessionConfig.LockedAtOpen, jediSessionConfig.OpenTimeout);
				session.Timeout = jediSessionConfig.Timeout;
				driver.Initialize(session);
				return driver;
			}
			catch (VisaException v)
			{
				return InstrumentDriverFactory.HandleVisaError(sessionConfiguration, v, throwException);
			}
			catch (Exception e)
			{
				return InstrumentDriverFactory.HandleDriverInstantiationError(sessionConfiguration, e, throwException);
			}
		}

		public override bool DisposeDriver(object driver)
		{
			if (driver == null)
			{
				return false;
			}

			Type t = driver.GetType();
			if (typeof(JediDriver).IsAssignableFrom(t))
			{
				// Dispose is found on the runtime type and called by reflection as a public
				// instance method. The result is true for any JediDriver, whatever state it is in.
				BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
				t.InvokeMember("Dispose", bf, null, driver, null);
				return true;
			}
			return false;
		}
		
		#endregion
	}
}
