using System;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using System.Diagnostics;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The provides the rules for creating a specific instrument technology.  There is one derived 
	/// class of the factory for each instrument technology type.  The factory will instantiate an object
	/// of the type specified in the session configuration or in a type/driver scenario (such as IVI-COM)
	/// create an object of the specified driver type.
	/// </summary>
	public abstract class InstrumentDriverFactory
	{
		/// <summary>
		/// Indication of whether the factory supports the driver type.
		/// </summary>
		/// <param name="driverType"></param>
		/// <returns></returns>
		public abstract bool IsDriverTypeSupported(Type driverType);
		/// <summary>
		/// Instantiate the driver type associated with a session configuration.
		/// </summary>
		/// <param name="sessionConfiguration"></param>
		/// <param name="driverType">Expected driver type with which the driver object should be cast.
		/// This parameter is ignored for some technologies so it should not be relied upon. There are some 
		/// some cases where:
		///		1) the user specifies a driver type in a driver session configuration and does not provide a driver
		///		        type when creating a driver; in this case, the driver type from the session configuration
		///		        will be used
		///		2) the driver type from the driver session configurationis of type DataTypeNotSpecified.  In this 
		///		        case the type in this parameter will be used
		///		3) the driver type from the driver session configurationis of type DataTypeIsApiSelected.  In this 
		///		        case the type in this parameter will be used
		/// You should compare the DriverType property on the driver session configuration with the type in this
		/// parameter to determine the type that was actually used to instantiate the driver.
		/// </param>
		/// <param name="assetInfo">The AssetInfo.Description value will be set to this string if not null or empty.</param>
		/// <param name="throwException">Indication of whether exceptions encountered while creating a driver should
		/// be thrown.</param>
		/// <returns></returns>
		public abstract object CreateDriver(DriverSessionConfiguration sessionConfiguration, Type driverType, AssetInfo assetInfo, bool throwException);
		/// <summary>
		/// Disposes the driver object.  Disposes of the driver's underlying resources, such as aborting an IViSwig driver.
		/// Does not normally call Dispose on the driver itself.
		/// </summary>
		/// <param name="driver">The driver instance or proxy object</param>
		/// <returns>True if the type of the first argument is supported by the factory, otherwise false</returns>
		public abstract bool DisposeDriver(Object driver);

		#region Common error handling methods

		/// <summary>
		/// Each handler returns null when throwException is false and otherwise always throws. A
		/// caller can therefore write return Handle...(...) in both modes; the object return type
		/// never carries a value.
		/// </summary>
		protected internal static object HandleDriverInstantiationError(DriverSessionConfiguration s, Exception inner, 
			bool throwException)
		{
			if (throwException == false)
			{
				return null;
			}

			// With no session configuration there is no driver type or VISA name to report, so a
			// separate message is used.
			if (s == null)
			{
				// do NOT print the technology name and/or VISA name ... this method simply cannot portend to accurately
				// know what it is
				throw new InstrumentDriverInstantiationException(
					string.Format(Resources.Culture, Resources.InstrumentDriverInstantiationNullSessionConfiguration),
					inner);
			}

			// The inner exception is kept so the original cause stays visible.
			throw new InstrumentDriverInstantiationException(
				string.Format(Resources.Culture, Resources.InstrumentDriverInstantiation, 
					s.DriverType.AssemblyQualifiedName, s.VisaResourceName), inner);
		}
		/// <summary>
		/// Same rules as the overload above, for failures with no underlying exception.
		/// </summary>
		protected internal static object HandleDriverInstantiationError(DriverSessionConfiguration s, 
			bool throwException)
		{
			if (throwException == false)
			{
				return null;
			}

			if (s == null)
			{
				// do NOT print the technology name and/or VISA name ... this method simply cannot portend to accurately
				// know what it is
				throw new InstrumentDriverInstantiationException(
					string.Format(Resources.Culture, Resources.InstrumentDriverInstantiationNullSessionConfiguration));
			}

			throw new InstrumentDriverInstantiationException(
				string.Format(Resources.Culture, Resources.InstrumentDriverInstantiation, 
				s.DriverType.AssemblyQualifiedName, s.VisaResourceName));
		}

		protected internal static object HandleDriverTypeError(DriverSessionConfiguration s, Exception inner, 
			bool throwException)
		{
			if (throwException == false)
			{
				return null;
			}

			// The null-configuration case drops inner; only the other path wraps it.
			if (s == null)
			{
				throw new InstrumentDriverTypeException(
					string.Format(Resources.Culture, Resources.InstrumentDriverInstantiationNullSessionConfiguration));
			}

			throw new InstrumentDriverTypeException(
				string.Format(Resources.Culture, Resources.InstrumentDriverType, 
					s.DriverType.AssemblyQualifiedName), inner);
		}
		/// <summary>
		/// No null check here: string.Format renders a null sessionConfiguration as an empty
		/// string.
		/// </summary>
		protected internal static object HandleDriverTypeError(
			DriverSessionConfiguration sessionConfiguration, Type expectedType, bool throwException)
		{
			if (throwException == false)
			{
				return null;
			}

			throw new InstrumentDriverTypeException(
				string.Format(Resources.Culture, Resources.IncompatibleDriverType, 
				sessionConfiguration, expectedType));
		}
		protected internal static object HandleIncompatibleSessionConfigurationTypeError(
			DriverSessionConfiguration s, Type driverType, bool throwException)
		{
			// Unlike the other handlers, the silent path still writes a warning trace, so the
			// dropped error leaves a record. The switch is tested first, so no entry is built when
			// that level is off.
			if (throwException == false)
			{
                if (s == null)
                {
                    if (TmTraceSwitch.StationSwitch.TraceWarning)
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, "DriverSessionConfiguration object is null. This error will not be propogated as an exception."));
                }
                else
                {
                    if (TmTraceSwitch.StationSwitch.TraceWarning)
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, "The type of the session configuration, " + s.GetType() + ", is incompatible with the requested driver type, " + driverType + "."));
                }

				return null;
			}

			if (s == null)
			{
                if (TmTraceSwitch.StationSwitch.TraceError)
                    Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, "DriverSessionConfiguration object is null."));

				throw new IncompatibleTypeException(Resources.SessionConfigurationIsNull);
			}

            if (TmTraceSwitch.StationSwitch.TraceError)
                Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, "DriverSessionConfiguration is an incompatible type for the driver type."));

			throw new IncompatibleTypeException(
				string.Format(Resources.Culture, Resources.IncompatibleSessionConfigurationType, s.GetType(), driverType));
		}

		/// <summary>
		/// VISA errors map to exceptions: ResourceNotFound becomes InstrumentSessionOpenException,
		/// Timeout becomes InstrumentTimeoutException, and any other code becomes
		/// InstrumentDriverInstantiationException. e is always kept as the inner exception.
		/// </summary>
		protected internal static object HandleVisaError(DriverSessionConfiguration s, 
				Agilent.TMFramework.InstrumentIO.VisaException e, bool throwException)
		{
			// Ignored VISA errors are traced as warnings with the exception attached.
			if (throwException == false)
			{
                if (TmTraceSwitch.StationSwitch.TraceWarning)
                    Trace.Write(new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, e, "VISA exception being ignored."));

				return null;
			}

			// The VISA name is empty in messages when the configuration has no resource name. s
			// itself must not be null on this path.
			string visaName = string.Empty;

			if (s.VisaResourceName != null)
				visaName = s.VisaResourceName.ResourceName;

			if (e.ErrorCode == Agilent.TMFramework.InstrumentIO.VisaStatusCode.ErrorResourceNotFound)
				throw new InstrumentSessionOpenException(
					string.Format(Resources.Culture, Resources.InstrumentSessionOpenFail, visaName), e);

			if (e.ErrorCode == Agilent.TMFramework.InstrumentIO.VisaStatusCode.ErrorTimeout)
				throw new InstrumentTimeoutException(
					string.Format(Resources.Culture, Resources.InstrumentTimedOutNoTimeoutSpecified, visaName), e);

				throw new InstrumentDriverInstantiationException(
					string.Format(Resources.Culture, Resources.InstrumentDriverInitialization, visaName), e);
		}

		#endregion
	}
}
