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

		public override bool DisposeDriver(object driver)
		{
			if (driver == null)
			{
				return false;
			}

			Type t = driver.GetType();
			if (typeof(JediDriver).IsAssignableFrom(t))
			{
				BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
				t.InvokeMember("Dispose", bf, null, driver, null);
				return true;
			}
			return false;
		}
		
		#endregion
	}
}
