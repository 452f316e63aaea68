using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Defines a DOM data structure to hold an AssetDescriptor. Implementations of AssetDescriptor
    /// contain other types, like MarkerList, which are not serializeable. This class defers instantiation
    /// of an AssetDescriptor until it is needed, and allows the type of the asset descriptor to be serialized
    /// to the DOM.
    /// </summary>
    [TypeConverter(typeof(AssetDescriptorHolderTypeConverter))]
    public class AssetDescriptorHolder
    {
        /// <summary>
        /// Both fields stay null here, and the AssetDescriptor getter reads both, so SetAssetInfo
        /// and AssetDescriptorType must be set before that getter is read.
        /// </summary>
        internal AssetDescriptorHolder()
        {
            _assetInfo = null;
            _assetDescriptorType = null;
        }

        internal AssetDescriptorHolder(AssetInfo assetInfo, TypeInformation assetDescriptorType)
        {
            _assetInfo = assetInfo;
            _assetDescriptorType = assetDescriptorType;
        }

        /// <summary>
        /// Returns the AssetDescriptor, lazily instantiated.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AssetDescriptor AssetDescriptor
        {
            get
            {
                Type t = null;
                // The comparison uses only full names, so a type with the base AssetDescriptor's
                // full name from any assembly resolves to the base type, and no further lookup is
                // made.
                if (typeof(AssetDescriptor).FullName.Equals(_assetDescriptorType.FullName))
                {
                    t = typeof(AssetDescriptor);
                }
                if (t == null)
                {
                    // try fast way first, in case the underlying type is available
                    t = _assetDescriptorType.ResolveToType(false, false);
                }
                // The equipment manager is asked only after the first local lookup fails. The same
                // local call with its first argument true is kept as the last resort.
                if (t == null)
                {
                    t = _assetInfo.Dom.EquipmentManager.ResolveType(_assetDescriptorType);
                }
                if (t == null)
                {
                    t = _assetDescriptorType.ResolveToType(true, false);
                }

                if (t == null)
                {
                    throw new TypeLoadException(String.Format("Unable to load the AssetDescriptor type, {0}.", _assetDescriptorType.AssemblyQualifiedName));
                }

                // Nothing is cached in this holder. Every read repeats the type resolution and
                // asks the service again, passing this holder and the asset's acquisition name.
                return (AssetDescriptor)((IAssetDescriptorService)_assetInfo.Dom.EquipmentManager).GetAssetDescriptor(this, _assetInfo.AcquisitionName, t, true);
            }
        }

        /// <summary>
        /// Gets or sets the AssetDescriptor Type.
        /// </summary>
        [ReadOnly(true)]
        [Description("Defines the type that will provide custom properties for this equipment, such as product features and product specifications.")]
        public TypeInformation AssetDescriptorType
        {
            get { return _assetDescriptorType; }
            set { _assetDescriptorType = value; }
        }

        internal AssetInfo AssetInfo
        {
            get { return _assetInfo; }
        }

        internal void SetAssetInfo(AssetInfo assetInfo)
        {
            _assetInfo = assetInfo;
        }

        private AssetInfo _assetInfo;
        private TypeInformation _assetDescriptorType;
    }
}
