/*
 * Pairs a driver session entry with the type information of its driver and an interface flag.
 * Entries are ordered by the driver type's name, so lists of them can be sorted.
 */
using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	internal class DriverSelection : IComparable
	{
		private readonly bool             m_IsInterface;
        private TypeInformation           m_DriverType;

        public DriverSelection(Station.DriverSessionInfo sessionInfo, TypeInformation driverType, bool isInterface)
		{
            DriverSessionInfo = sessionInfo;
            m_DriverType      = driverType;
			m_IsInterface     = isInterface;
		}

		public bool IsInterface
		{
			get
			{
				return m_IsInterface;
			}
		}

		public string Text
		{
			get
			{
				return m_DriverType.Name;
			}
		}   

		public Station.DriverSessionInfo DriverSessionInfo { get; set; }
        
        // Created so the Version Information is shown.
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TypeInformation DriverType
        {
            get
            {
                return m_DriverType;
            }
            set
            {
                m_DriverType = value;
            }
        }

		#region IComparable

		/// <summary>
		/// Null, or an object that is not a DriverSelection, returns -1, so this instance sorts
		/// first. Otherwise the culture-sensitive string.Compare of the two names decides. Text
		/// reads m_DriverType.Name, so both sides need a driver type set.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			if (obj == null)
			{
				return -1;
			}

			if (!typeof (DriverSelection).IsAssignableFrom(obj.GetType()))
			{
				return -1;
			}
			return string.Compare(Text, ((DriverSelection) obj).Text);
		}

		#endregion
	}
}
