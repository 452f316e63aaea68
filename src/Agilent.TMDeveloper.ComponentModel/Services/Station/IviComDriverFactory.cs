/*
 * Creates, initializes and closes IVI-COM instrument drivers for a session configuration.
 * CreateDriver checks that the driver type implements IIviDriver and that the configuration is an
 * IviComSessionConfiguration. It then creates the driver, either on the calling thread or on a
 * temporary MTA thread, and calls Initialize with the VISA resource name, ID-query flag, reset
 * flag and options. Failures go to error helpers that return null or throw, depending on the flag
 * passed to them. The MTA path passes the driver type, the new object and any exception between
 * threads through instance fields, so each call overwrites the values of the previous one.
 */
using System;
using System.Threading;
using System.ComponentModel;

using Agilent.TMFramework.InstrumentIO;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Ivi.Driver.Interop;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class IviComDriverFactory : InstrumentDriverFactory
	{
		/// <summary>
		/// These fields pass data to and from the worker thread. The caller writes m_driverType
		/// before starting the thread and reads the result and the exception only after Join
		/// returns.
		/// </summary>
		private object m_driverMta = null;

		private Exception m_driverMtaException = null;

		private System.Type m_driverType = null;

		private bool m_UseMultiThreadedApartment = false;

		#region Properties
		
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
				m_UseMultiThreadedApartment = value;
			}
		}

		#endregion
		
		#region Overridden methods

		/// <summary>
		/// Only types that can be assigned to IIviDriver are supported. A null type throws instead
		/// of returning false.
		/// </summary>
		public override bool IsDriverTypeSupported(Type driverType)
		{
			if (driverType == null)
			{
				throw new ArgumentNullException("driverType");
			}

			if (!typeof(Ivi.Driver.Interop.IIviDriver).IsAssignableFrom(driverType))
			{
				return false;
			}

			return true;
		}

		public override object CreateDriver(
			DriverSessionConfiguration sessionConfiguration, 
			Type driverType, 
			AssetInfo assetInfo,
			bool throwException)
		{
			// Throws before any work if either argument is null or an empty string. The names
			// array and the values array must stay the same length and in the same order.
			Precondition.PreconditionArgumentsNotNull(new object[][]
				{
					new string [] {"sessionConfiguration", "driverType"},
					new object [] {sessionConfiguration, driverType}
				});

			object driver = null;
			IviComSessionConfiguration iviSessionConfig = null;

			// An unsupported driver type and a configuration that is not an
			// IviComSessionConfiguration or a subclass of it are both reported as incompatible.
			if ( (!this.IsDriverTypeSupported(driverType)) || 
				!(typeof(IviComSessionConfiguration)).IsAssignableFrom(sessionConfiguration.GetType()))
			{
				return InstrumentDriverFactory.HandleIncompatibleSessionConfigurationTypeError(sessionConfiguration, driverType, true);
			}

			iviSessionConfig = (IviComSessionConfiguration) sessionConfiguration;

			try
			{	
				if (m_UseMultiThreadedApartment)
				{
					m_driverType = driverType;
					// ApartmentState must be set before Start. Join makes the call synchronous, so
					// the result fields are complete when they are read below.
					Thread thrMta = new Thread(new ThreadStart(this.CreateDriver));
					thrMta.ApartmentState = ApartmentState.MTA;
					thrMta.Start();
					thrMta.Join();
					// The worker thread stores its exception instead of letting it escape.
					// Rethrowing it here sends it to the same catch blocks as the direct path.
					if (m_driverMtaException != null)
						throw m_driverMtaException;
					driver = m_driverMta;
				}
				else
				{
					driver = Activator.CreateInstance(driverType);
				}
			}
			catch(TypeLoadException t)
			{
				return  InstrumentDriverFactory.HandleDriverTypeError(sessionConfiguration, t, true);
			}
			catch(System.IO.FileNotFoundException fnf)
			{
				return  InstrumentDriverFactory.HandleDriverTypeError(sessionConfiguration, fnf, true);
			}
			catch(System.ArgumentNullException argNull)
			{
				return HandleIviComDriverError(sessionConfiguration, argNull, true);
			}
			catch(System.MissingMethodException mm)
			{
				return HandleIviComDriverError(sessionConfiguration, mm, true);
			}
			catch(System.MethodAccessException ma)
			{
				return HandleIviComDriverError(sessionConfiguration, ma, true);
			}
			catch(System.NotSupportedException ns)
			{
				return HandleIviComDriverError(sessionConfiguration, ns, true);
			}
			catch(System.Security.SecurityException se)
			{
				return HandleIviComDriverError(sessionConfiguration, se, true);
			}
			catch(System.AppDomainUnloadedException adu)
			{
				return HandleIviComDriverError(sessionConfiguration, adu, true);
			}
			catch(System.Runtime.InteropServices.COMException ce)
			{
				// A COM error during creation follows throwException, so with false it yields null
				// instead of an exception.
				return HandleIviComDriverError(sessionConfiguration, ce, throwException);
			}
			catch(Exception e)
			{
				return HandleIviComDriverError(sessionConfiguration, e, true);
			}
			
			// A null result with no exception is treated as an instantiation error.
			if (driver == null)
			{
				return InstrumentDriverFactory.HandleDriverInstantiationError(sessionConfiguration, throwException);
			}

			Ivi.Driver.Interop.IIviDriver iviDriver = null;

			if (driver is Ivi.Driver.Interop.IIviDriver)
			{
				iviDriver = driver as Ivi.Driver.Interop.IIviDriver;
			}
			else
			{
				return InstrumentDriverFactory.HandleDriverTypeError(sessionConfiguration, typeof(Ivi.Driver.Interop.IIviDriver), true);
			}
			
			Boolean idQuery = false, reset = false;
			String options = String.Empty;
		
			idQuery = iviSessionConfig.IdQueryAtInitialize;
			reset = iviSessionConfig.ResetAtInitialize;
			options = iviSessionConfig.Options;

			if (sessionConfiguration.VisaResourceName == null)
			{
				if (!throwException)
					return null;
				throw new ArgumentNullException("VisaResourceName", Resources.VisaResourceNameNull);
			}

			try
			{
				// On success, the driver is returned already initialized. COM, VISA and other
				// errors each go to their own helper, all following throwException.
				iviDriver.Initialize(
					sessionConfiguration.VisaResourceName.ResourceName, 
					idQuery, 
					reset, 
					options
					);
				return driver;
			}
			catch (System.Runtime.InteropServices.COMException ce)
			{
				return HandleIviComDriverError(sessionConfiguration, ce, throwException);
			}
			catch (VisaException v)
			{
				return InstrumentDriverFactory.HandleVisaError(sessionConfiguration, v, throwException);
			}
			catch(Exception e)
			{
				return InstrumentDriverFactory.HandleDriverInstantiationError(sessionConfiguration, e, throwException);
			}
		}

		/// <summary>
		/// Returns true only when the object is an IIviDriver that reports Initialized and has just
		/// been closed. Null, other types and uninitialized drivers return false.
		/// </summary>
		public override bool DisposeDriver(object driver)
		{
			if (driver == null)
			{
				return false;
			}

			if (typeof(Ivi.Driver.Interop.IIviDriver).IsAssignableFrom(driver.GetType()))
			{
				Ivi.Driver.Interop.IIviDriver iviDriver = driver as Ivi.Driver.Interop.IIviDriver;

				if (iviDriver != null && iviDriver.Initialized)
				{
					iviDriver.Close();
					return true;
				}
			}			
			return false;
		}


		/// <summary>
		/// With throwException false, this returns null, which the caller returns directly.
		/// Otherwise it wraps the inner exception in InstrumentIviComDriverException. The message
		/// names the driver's assembly-qualified type and the VISA address when a configuration is
		/// present.
		/// </summary>
		protected static object HandleIviComDriverError(DriverSessionConfiguration s, Exception inner, bool throwException)
		{
			if (!throwException)
			{
				return null;
			}
			if (s == null)
			{
				throw new InstrumentIviComDriverException(Resources.InstrumentDriverInstantiationNullSessionConfiguration, inner);
			}
			
			throw new InstrumentIviComDriverException(string.Format(Resources.Culture, Resources.InstrumentDriverInstantiation, 
				s.DriverType.AssemblyQualifiedName, s.VisaResourceName), inner);
		}
		
		#endregion

		/// <summary>
		/// Runs on the MTA worker thread. It clears both result fields first, so values left from
		/// an earlier call are never read as this call's result.
		/// </summary>
		private void CreateDriver()
		{
			m_driverMta = null;
			m_driverMtaException = null;
			try
			{
			m_driverMta = Activator.CreateInstance(m_driverType);
			}
			catch (Exception e)
			{
				m_driverMtaException = e;
			}
		}

	}
}
