/*
 * Holds the driver sessions of one asset and tells that asset about additions, removals and
 * clears. Add checks the acquisition name before storing a session. With a configuration present
 * it uses the configuration's checks; otherwise it compares the name with the asset's own
 * acquisition name and the names already in its Sessions. Each session is attached to the asset
 * before it is stored, so its later changes report to that asset.
 */
using System;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class SessionInfoCollection :  CollectionBase, IList
	{
		private readonly AssetInfo m_AssetInfo;
		internal SessionInfoCollection(AssetInfo asset)
		{
			this.m_AssetInfo = asset;
		}

		#region Public accessors

		/// <summary>
		/// Searches the list in order by exact, case-sensitive name and returns the first match, or
		/// null.
		/// </summary>
		public DriverSessionInfo this [string acquisitionName]
		{
			get
			{				
				foreach (DriverSessionInfo s in this.InnerList)
				{
					if (s.AcquisitionName.Equals(acquisitionName))
					{
						return s;
					}
				}
				return null;
			}
		}

		public DriverSessionInfo this [int index]
		{
			get
			{
				return (DriverSessionInfo) this.InnerList[index];
			}
		}

		#endregion		

		#region Overriden methods
		/// <summary>
		/// Routes untyped adds through the typed Add, so the same name checks apply.
		/// </summary>
		int IList.Add(object item)
		{
			if (!(item is DriverSessionInfo))
				throw new ArgumentException("Can't add type, " + item.GetType().Name + ", to SessionInfoCollection.");
			return this.Add(item as DriverSessionInfo);
		} 

		public int Add(DriverSessionInfo sessionInfo)
		{
			if (sessionInfo == null)
			{
				throw new ArgumentNullException();
			}

			if (m_AssetInfo.ConfigurationInfo != null)
			{
				m_AssetInfo.ConfigurationInfo.CheckRefresh();
				m_AssetInfo.ConfigurationInfo.CheckItemName(sessionInfo.AcquisitionName);
			}
			else
			{
				// Without a configuration, the name must differ from the asset's own acquisition
				// name and from every existing session's name. For example, adding "A" when a
				// session "A" exists throws DuplicateException.
				bool found = sessionInfo.AcquisitionName.Equals(m_AssetInfo.AcquisitionName);

				if (!found)
				{
					foreach (DriverSessionInfo s in m_AssetInfo.Sessions)
					{
						if (sessionInfo.AcquisitionName.Equals(s.AcquisitionName))
						{
							found = true;
							break;
						}
					}
				}

				if (found)
				{
					throw new DuplicateException( string.Format(Resources.Culture, Resources.DuplicateSession, sessionInfo.AcquisitionName));
				}
			}

			// The owner is set before insertion, so it is already in place when SessionAdded
			// receives the session.
			sessionInfo.Initialize(m_AssetInfo);
			int i = InnerList.Add(sessionInfo);

			if (m_AssetInfo.ConfigurationInfo != null)
			{
				m_AssetInfo.ConfigurationInfo.SessionAdded(sessionInfo);
			}
			m_AssetInfo.Changed();
			return i;
		}
		
		/// <summary>
		/// ArrayList.Remove ignores an item that is not in the list, but the asset is still told
		/// about the removal.
		/// </summary>
		public void Remove(DriverSessionInfo sessionInfo)
		{
			this.InnerList.Remove(sessionInfo);
			m_AssetInfo.SessionRemoved(sessionInfo);
			m_AssetInfo.Changed();
		}

		/// <summary>
		/// Runs after Clear has emptied the list, so the asset is notified once for the whole
		/// clear.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			m_AssetInfo.SessionsCleared();
			m_AssetInfo.Changed();
		}
		#endregion
	}
}
