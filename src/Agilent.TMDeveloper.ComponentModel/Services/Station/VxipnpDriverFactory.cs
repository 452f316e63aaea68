using System;
using System.Reflection;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentIO;


namespace Agilent.TMDeveloper.ComponentModel.Services.Station 
{
    /// <summary>
    /// Instrument driver factory for VXIplug&amp;play drivers.
    /// </summary>
    [Obsolete("VXI drivers are obsoleted. Please Use IviCom Drivers")]
    public class VxipnpDriverFactory : InstrumentDriverFactory {
        #region Public Methods

		/// <summary>
		/// True for VxipnpDriver and its subclasses; null throws.
		/// </summary>
		public override bool IsDriverTypeSupported(Type driverType)
		{
			if(driverType == null)
			{
				throw new ArgumentNullException("driverType");
			}

			if (!typeof(VxipnpDriver).IsAssignableFrom(driverType))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Create a driver session, don't cache.
		/// </summary>
		/// <param name="sessionConfiguration">Configuration defining the sessions.</param>
		/// <param name="driverType">Expected compile type of generated instrument driver instance.</param>
		/// <param name="throwException">Instructs factory to raise exceptions on creation errors (true) or 
		/// to suppress exceptions (false) thereby returning a null object.</param>
		/// <returns>A driver session instance.</returns>
		public override object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, AssetInfo assetInfo, bool throwException)
		{
			// Check for preconditions
			Precondition.PreconditionArgumentsNotNull(new string[]{"sessionConfiguration","driverType"},
				new object[]{sessionConfiguration, driverType});

			// Check if session configuration type is supported.

			if( !IsDriverTypeSupported( driverType ) || !typeof( VxipnpSessionConfiguration ).IsAssignableFrom(
				sessionConfiguration.GetType() ) )
			{
				// Both the driver type and the session type must fit. When the shared handler does
				// not throw, the caller gets null.
				InstrumentDriverFactory.HandleIncompatibleSessionConfigurationTypeError(
					sessionConfiguration, driverType, throwException);
				return null;
			}

            VxipnpSessionConfiguration vxipnpSession = (VxipnpSessionConfiguration)sessionConfiguration;

			if( vxipnpSession.VisaResourceName == null )
			{
				if (!throwException)
					return null;
				throw new ArgumentNullException( "VisaResourceName",
					Properties.Resources.VisaResourceNameNull );
			}


			// Handle Vxi interop driver type
			bool queryAtInit = false;
			bool resetAtInit = false;
			queryAtInit	= vxipnpSession.IdQueryAtInitialize;
			resetAtInit = vxipnpSession.ResetAtInitialize;												   

			// Setup for the driver constructor.
			object[] constructorParams = new object[]{ sessionConfiguration.VisaResourceName.ResourceName , 
				queryAtInit ,resetAtInit };

			// create an instance of this type
			object driver = null;
			// driverType needs a public constructor taking the resource name, the ID-query flag
			// and the reset flag, in that order.
			try
			{
				driver = Activator.CreateInstance( driverType, constructorParams );
			}
			catch( VisaException ex )
			{
				return HandleVisaError( sessionConfiguration, ex, throwException);
			}
			catch( Exception ex )
			{
				return HandleDriverInstantiationError( sessionConfiguration, ex, throwException);
			}

			// return this driver instance
			return driver;
		}


        /// <summary>
        /// Dispose the driver.
        /// </summary>
        /// <param name="driver"></param>
		/// <returns>True if the driver was disposed.</returns>
		public override bool DisposeDriver(object driver)
		{
			// Null and non-VXIplug&play objects are not disposed and return false.
			if (driver == null) { return false; }

			Type driverType = driver.GetType();
			if (typeof(VxipnpDriver).IsAssignableFrom(driverType))
			{
				// Dispose is found by name at run time; a driver type without a public
				// parameterless Dispose makes InvokeMember throw.
				BindingFlags methodFlags = BindingFlags.Public|BindingFlags.Instance|BindingFlags.InvokeMethod;
				driverType.InvokeMember("Dispose",methodFlags,null,driver,null);
				return true;
			}
			return false;
		}



        #endregion
    }
}
