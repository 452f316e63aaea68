/*
 * Hands out JediIO objects for a named acquisition, choosing between virtual IO and a real VISA
 * connection. GetIO first asks the VirtualizingManager service whether virtualizing is on. If it
 * is not, GetIO looks up the session configuration through the driver session service, builds or
 * fetches a VisaIO, and wraps it in a ConnectedIO. The helper services are fetched from the
 * container on first use and cached. The manager registers itself under IOManager and IIOService
 * when a container is present.
 */
using System;
using System.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class IOManager : TmServiceComponent, IIOService
	{
		private IDriverSessionService m_driverSessionService;
		private IJediRecorder m_recorder;
		private VirtualizingManager m_virtualizingManager;

		public IOManager()
			: base()
		{
			Initialize();
		}

		public IOManager(IServiceContainer container)
			: base(container)
		{
			Initialize();
		}

		/// <summary>
		/// Resolved on first access and cached; while the lookup returns null the field stays null,
		/// so GetService is tried again on the next access.
		/// </summary>
		private IDriverSessionService DriverSessionService
		{
			get
			{
				if (m_driverSessionService == null)
				{
					m_driverSessionService = (IDriverSessionService)GetService(typeof(IDriverSessionService));
				}
				return m_driverSessionService;
			}
		}

		private VirtualizingManager VirtualizingManager
		{
			get
			{
				if (m_virtualizingManager == null)
				{
					m_virtualizingManager = (VirtualizingManager)GetService(typeof(VirtualizingManager));
				}
				return m_virtualizingManager;
			}
		}

		private IJediRecorder JediRecorder
		{
			get
			{
				if(m_recorder==null)
				{
					m_recorder = (IJediRecorder)GetService(typeof(IJediRecorder));
				}
				return m_recorder;
			}
		}

        public JediIO GetIO(TmComponent context, String acquisitionName)
        {
			if (VirtualizingManager.Virtualizing)
			{
				return VirtualizingManager.CreateVirtualIO(acquisitionName);
			}
            DriverSessionConfiguration config = DriverSessionService.GetSessionConfiguration(context, acquisitionName);

			VisaIO io = null;

			if (config is JediDriverSessionConfiguration)
            {
                JediDriverSessionConfiguration jdsc = (JediDriverSessionConfiguration)config;
				io = new VisaIO(jdsc.VisaResourceName.ResourceName, jdsc.LockedAtOpen, jdsc.OpenTimeout);
            }
			// For a VISA IO session configuration the session service supplies the VisaIO itself
			// rather than one being constructed here.
			if (config is VisaIOSessionConfiguration)
			{
				io = (VisaIO)DriverSessionService.GetDriver(context, acquisitionName, typeof(VisaIO), true);
			}
			// Any other configuration type, or a driver lookup that yields no VisaIO, leaves io
			// null and raises IncompatibleTypeException naming both types.
			if (io == null)
			{
				throw new IncompatibleTypeException(String.Format(Resources.Culture, Resources.IncompatibleSessionConfigurationType, config.GetType(), typeof(VisaIO)));
			}

			ConnectedIO connectedIO = new ConnectedIO();
			// Passes the recorder only while VirtualizingManager.Recording is true and null
			// otherwise; the flag is read once, when the connection is created.
			connectedIO.Initialize(io, acquisitionName, VirtualizingManager.Recording ? JediRecorder : null);
			return  connectedIO;
        }
    
		private void Initialize()
		{
			if (base.ServiceContainer != null)
			{
				base.ServiceContainer.AddService(typeof(IOManager), this);
				base.ServiceContainer.AddService(typeof(IIOService), this);
			}
		}
	}
}
