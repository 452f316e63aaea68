/*
 * Holds the equipment assets of one ConfigurationInfo, which checks names and records additions
 * and removals. Lookups, adds and removes call the configuration's CheckRefresh first. An asset
 * can be found by its own acquisition name or by the name of any of its sessions. Adding an asset
 * links it to the configuration, so the asset's later Changed notices reach that configuration.
 */
using System;
using System.Collections;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    public class AssetInfoCollection : CollectionBase, IList
    {

        private readonly ConfigurationInfo _ConfigurationInfo;

        internal AssetInfoCollection(ConfigurationInfo configurationInfo)
        {
            _ConfigurationInfo = configurationInfo;
        }

        public AssetInfo this[string acquisitionName]
        {
            get
            {
                _ConfigurationInfo.CheckRefresh();
                foreach (AssetInfo info in InnerList)
                {
                    // Assets are scanned in list order, and each asset's own name is tested before
                    // its sessions' names. The first asset that matches either way is returned; if
                    // nothing matches, the result is null.
                    if (info.AcquisitionName.Equals(acquisitionName))
                    {
                        return info;
                    }

                    foreach (DriverSessionInfo session in info.Sessions) {
                        if (session.AcquisitionName.Equals(acquisitionName)) { 
                            return info; 
                        }
                    }
                }
                return null;
            }
        }

        public AssetInfo this[int index]
        {
            get
            {
                _ConfigurationInfo.CheckRefresh();
                return (AssetInfo)InnerList[index];
            }
        }

        int IList.Add(object item)
        {
            if (!(item is AssetInfo)) { throw new System.ArgumentException("Can't add type, " + item.GetType().Name + ", to AssetInfoCollection."); }
            return Add(item as AssetInfo);
        }

        public int Add(AssetInfo assetInfo)
        {
            if (assetInfo == null) { throw new ArgumentNullException(); }

            _ConfigurationInfo.CheckRefresh();
            // Every name is checked before the list is touched, so a duplicate throws and leaves
            // the collection and the asset unchanged.
            _ConfigurationInfo.CheckItemName(assetInfo.AcquisitionName);
            // Make sure Session names are unique within this configuration
            foreach (DriverSessionInfo session in assetInfo.Sessions) {
                _ConfigurationInfo.CheckItemName(session.AcquisitionName);
            }

            // Linking the configuration first lets the asset's Changed calls reach it. After the
            // insert, the configuration is told about the asset and then about each of its
            // sessions.
            assetInfo.ConfigurationInfo = _ConfigurationInfo;
            {
							int count = InnerList.Add(assetInfo);
                // update DOM with equipment:
                _ConfigurationInfo.AssetAdded(assetInfo);
                // update DOM with sessions:
                foreach (DriverSessionInfo session in assetInfo.Sessions) {
                    _ConfigurationInfo.SessionAdded(session);
                }

                return count;
            }
        }

        public void Remove(AssetInfo assetInfo)
        {
            _ConfigurationInfo.CheckRefresh();

				    // Removing an asset that is not in the list leaves the list as it is, but the
				    // configuration is still told of a removal and a change.
				    InnerList.Remove(assetInfo);
            _ConfigurationInfo.AssetRemoved(assetInfo);

            _ConfigurationInfo.Changed();
        }


        protected override void OnClearComplete()
        {
            // Clear goes through CollectionBase and reaches this hook. Add and Remove write to
            // InnerList and report to the configuration themselves.
            base.OnClearComplete();

            this._ConfigurationInfo.Changed();
        }
    }
}
