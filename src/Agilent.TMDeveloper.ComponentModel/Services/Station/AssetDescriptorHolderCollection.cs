/*
 * Keeps the asset descriptor holders of one AssetInfo and reports every change to that asset.
 * Items go straight into InnerList, which skips the CollectionBase insert and remove hooks. Add
 * and Remove therefore call Changed themselves, while Clear reaches the owner through
 * OnClearComplete. Each added holder is pointed at the owning asset, which its lazy descriptor
 * lookup needs in order to reach the DOM.
 */
using System;
using System.Collections;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Represents a collection of AssetDescriptorHolder objects.
    /// </summary>
    public class AssetDescriptorHolderCollection : CollectionBase, IList
    {
        internal AssetDescriptorHolderCollection(AssetInfo assetInfo)
        {
            _assetInfo = assetInfo;
        }

        public int Add(AssetDescriptorHolder holder)
        {
            if (holder == null) throw new ArgumentNullException();
            // Contains uses Equals, so adding the same holder twice throws and leaves the list
            // unchanged.
            if (InnerList.Contains(holder))
            {
                throw new ArgumentException("Duplicate asset descriptor holder in collection.");
            }
            holder.SetAssetInfo(_assetInfo);
            int rc = InnerList.Add(holder);
            _assetInfo.Changed();
            return rc;
        }

        int IList.Add(object item)
        {
            if (!(item is AssetDescriptorHolder))
            {
                throw new ArgumentException("Can't add type, " + item.GetType().Name + ", to AssetDescriptorHolderCollection.");
            }
            return Add(item as AssetDescriptorHolder);
        }

        public AssetDescriptorHolder this[int index]
        {
            get { return (AssetDescriptorHolder)InnerList[index]; }
        }

        public void Remove(AssetDescriptorHolder AssetDescriptorHolder)
        {
            // Removing a holder that is not in the list changes nothing, but Changed is still
            // raised.
            InnerList.Remove(AssetDescriptorHolder);
            _assetInfo.Changed();
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            _assetInfo.Changed();
        }

        private readonly AssetInfo _assetInfo;
    }
}
