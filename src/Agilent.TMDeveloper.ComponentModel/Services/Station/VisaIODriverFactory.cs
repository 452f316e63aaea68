using System;
using System.Diagnostics;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using System.ComponentModel;
using System.Threading;


namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
/// <summary>
/// Instrument Driver Factory
/// </summary>
internal class VisaIODriverFactory : InstrumentDriverFactory 
{
	/// <summary>
	/// These fields carry one CreateDriver call's settings into the parameterless MTA thread body
	/// and its result back out, so calls on one instance must not overlap.
	/// </summary>
	VisaIOSessionConfiguration m_dioSession;
	int m_openTimeout = 200;
	VisaIO m_driverMta;
	Exception m_driverMtaException;
	bool m_locked = false;

    private bool m_UseMultiThreadedApartment = false;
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

#region IInstrumentDriverFactory Members

	/// <summary>
	/// Determines if driver type is valid.
	/// </summary>
	/// <param name="driverType">Type of driver.</param>
	/// <returns>True if driver type is valid</returns>
	
	public override bool IsDriverTypeSupported(Type driverType)
	{	
		if (driverType == null)
		{
			throw new ArgumentNullException("driverType");
		}

		// True for VisaIO and any type derived from it.
		if (!typeof(VisaIO).IsAssignableFrom(driverType))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Create a driver session, don't cache the instrument object.
	/// </summary>
	/// <param name="sessionConfiguration">Configuration defining the sessions.</param>
	/// <param name="expectedDriverType">Expected compile type of generated instrument driver instance.</param>
	/// <param name="throwException">Instructs factory to raise exceptions on creation errors (true) or 
	/// to suppress exceptions (false) thereby returning a null object.</param>
	/// <returns>A driver session instance.</returns>
	public override object CreateDriver(DriverSessionConfiguration sessionConfiguration,
									Type expectedDriverType, AssetInfo assetInfo, bool throwException)
	{
		// Check for preconditions
		Precondition.PreconditionArgumentsNotNull(new string[]{"sessionConfiguration"},new object[]{sessionConfiguration});

		
		// A session of another type is traced and then either thrown or answered with null,
		// depending on throwException.
		if (!(sessionConfiguration is VisaIOSessionConfiguration))
		{
				ArgumentException ex = new IncompatibleTypeException(
					string.Format(Properties.Resources.Culture,
					Properties.Resources.IncompatibleSessionConfigurationType ,
					sessionConfiguration.GetType() ,expectedDriverType ) );

				string statement = string.Empty;
				if (!throwException)
					statement = "Exception will be ignored and a null object will be returned.";

				if (throwException)
				{
					if (TmTraceSwitch.StationSwitch.TraceError)
					{
						Trace.Write( new TmTraceEntry( this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, ex, statement ) );
					}
					throw ex; 
				}
				else
				{
					if (TmTraceSwitch.StationSwitch.TraceWarning)
					{
						Trace.Write( new TmTraceEntry( this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, ex, statement ) );
					}
				return null;
				}
            
		}
		else
			m_dioSession = (VisaIOSessionConfiguration)sessionConfiguration;

		// Copied into fields rather than passed, because the MTA thread body takes no arguments.
		m_locked = m_dioSession.LockedAtOpen;
		m_openTimeout = m_dioSession.OpenTimeout;

		VisaIO instrument = null;
		if( m_dioSession.VisaResourceName == null )
		{
			if (!throwException)
				return null;
			throw new ArgumentNullException( "VisaResourceName",
						Properties.Resources.VisaResourceNameNull );
		}

		try
		{
            // Join blocks the caller until the driver exists. An exception caught on the worker
            // thread is rethrown here so the catch blocks below still sort VISA errors from other
            // failures.
            if (m_UseMultiThreadedApartment)
            {
                // Wrap this code in a new thread whose ApartmentState is MTA to guarantee
                // that the new driver object will reside within an MTA...
                Thread thread = new Thread(CreateDriver);
                thread.ApartmentState = ApartmentState.MTA;
                thread.Start();
                thread.Join();
                if (m_driverMtaException != null)
                    throw m_driverMtaException;
                instrument = m_driverMta;
            }
            else
            {
                instrument = new VisaIO(m_dioSession.VisaResourceName.ResourceName
                    , m_locked, m_openTimeout);
            }
            // Both paths set the I/O timeout only after the session is open; the open itself uses
            // m_openTimeout.
            instrument.Timeout = m_dioSession.Timeout;
			return instrument;

		}
		catch( VisaException ex )
		{

			return HandleVisaError( sessionConfiguration, ex, throwException);
		}
		catch( Exception ex )
		{
			return HandleDriverInstantiationError( sessionConfiguration, ex, throwException);
		}

	}


	/// <summary>
	/// Provide a mechanism to dispose of a driver type.
	/// </summary>
	/// <param name="driver">Driver object to dispose of.</param>
	/// <returns>True if dispose operation supported, false otherwise.</returns>
	public override bool DisposeDriver(object driver)
	{
		// Only DirectIO objects are disposed here; anything else returns false and is left to the
		// caller.
		if( driver is DirectIO )
		{
			// Dispose here
			(driver as DirectIO).Dispose();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Actual instrument I/O session construction.
	/// Uses a Thread wrapper to force creation within an MTA.
	/// The created driver object is stored in the member m_driverMta.
	/// </summary>
	private void CreateDriver()
	{
		// Cleared first so a driver or exception left over from an earlier call is never reported
		// for this one.
		m_driverMta = null;
		m_driverMtaException = null;
		try
		{
		m_driverMta = new VisaIO( m_dioSession.VisaResourceName.ResourceName
			,m_locked,m_openTimeout);
		}
		catch (Exception e)
		{
			m_driverMtaException = e;
		}
    
	}

#endregion

}
}
