/*
 * Holds fixed VISA session settings for a JediDriver: whether the resource is locked at open, the
 * open timeout and the I/O timeout. Equality and hashing extend the base configuration with these
 * three values.
 */
using System;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	[global::System.ComponentModel.TypeConverter(typeof(JediDriverSessionConfigurationConverter))]
	public class JediDriverSessionConfiguration : DriverSessionConfiguration
	{
		private readonly bool m_LockedAtOpen;

		/// <summary>
		/// The only constructor overwrites both timeout initializers, so the 3000 values never
		/// show.
		/// </summary>
		private readonly int m_OpenTimeout = 3000;
		
		private readonly int m_Timeout = 3000;
		
		#region Constructors
		public JediDriverSessionConfiguration(string description, string visaResourceName, bool lockedAtOpen, 
			int openTimeout, int timeout, TypeInformation driverType)
			:
			base(description, visaResourceName, driverType)
		{
			m_LockedAtOpen = lockedAtOpen;
			m_Timeout = timeout;
			m_OpenTimeout = openTimeout;
		}

		#endregion
		
		#region Public Properties
		public int OpenTimeout
		{
			get
			{
				return m_OpenTimeout;
			}
		}

		public int Timeout
		{
			get
			{
				return m_Timeout;
			}
		}

		public bool LockedAtOpen
		{
			get
			{
				return m_LockedAtOpen;
			}
		}

		#endregion
		
		/// <summary>
		/// The base equality check, both timeouts and the lock flag must all match. Any mismatch
		/// returns false.
		/// </summary>
		private bool EqualToValue(JediDriverSessionConfiguration s)
		{
			if (base.Equals(s))
			{
				if (s.m_OpenTimeout.Equals(this.m_OpenTimeout))
				{
					if (s.m_Timeout.Equals(this.m_Timeout))
					{
						if (s.m_LockedAtOpen.Equals(this.m_LockedAtOpen))
							return true;
					}
				}
			}
			return false;
		}
								
		public override bool Equals(object obj)
		{
			return obj is JediDriverSessionConfiguration && this.EqualToValue(obj as JediDriverSessionConfiguration);
		}
    
		/// <summary>
		/// int hashes are the values themselves, so an OpenTimeout and a Timeout of 3000 each give
		/// 3000^3000=0 and add nothing to the hash.
		/// </summary>
		public override int GetHashCode()
		{
			int val = base.GetHashCode();
			val ^= m_OpenTimeout.GetHashCode();
			val ^= m_Timeout.GetHashCode();
			val ^= m_LockedAtOpen.GetHashCode();
			return val;
		}

	}
}
