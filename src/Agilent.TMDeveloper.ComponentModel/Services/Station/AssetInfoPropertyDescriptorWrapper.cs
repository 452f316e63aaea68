/*
 * Presents one property of an asset's ManufacturerInformation as a property of the AssetInfo
 * itself, as built by AssetInfo.GetProperties. Reads are redirected from the asset to its
 * manufacturer record. Writes pass through TmTypeDescriptor.CloneAndSetValue, and the result is
 * stored on the owning asset, whose setter raises Changed. The property is always reported as
 * writable, cannot be reset and is never marked for serialization.
 */
using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    public class AssetInfoPropertyDescriptorWrapper : PropertyDescriptor
    {
        private readonly AssetInfo _assetInfo;
        private readonly PropertyDescriptor _innerDescriptor;

        public AssetInfoPropertyDescriptorWrapper(AssetInfo owner, PropertyDescriptor innerDescriptor, Attribute[] attributes) : base(innerDescriptor, attributes)
        {
            _assetInfo = owner;
            _innerDescriptor = innerDescriptor;

            // This is an example of how to inspect an attribute
            Attribute attribute = innerDescriptor.Attributes[typeof(BrowsableAttribute)];
            attribute.ToString();
        }

        public override Type ComponentType
        {
            get { return _innerDescriptor.ComponentType; }
        }

        public override bool IsReadOnly
        {
            // Reported as writable whatever the inner descriptor says, because SetValue replaces
            // the whole record on the asset rather than setting the inner property.
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return _innerDescriptor.PropertyType; }
        }

        private object GetInvokee(object component)
        {
            object invokee = component;
            // A component that is not an AssetInfo is passed to the inner descriptor unchanged.
            if (component is AssetInfo) {
                invokee = ((AssetInfo)component).ManufacturerInformation;
            }
            return invokee;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Object GetValue(Object component)
        {
            component = GetInvokee(component);
            return _innerDescriptor.GetValue(component);
        }

        public override void ResetValue(Object component)
        {
            // do nothing
        }

        public override void SetValue(Object component, Object value)
        {
            // The result is stored on the owner given to the constructor, not on the component
            // argument. It goes through the ManufacturerInformation setter, so Changed fires.
            _assetInfo.ManufacturerInformation = (ManufacturerInformation)TmTypeDescriptor.CloneAndSetValue(GetInvokee(component), this.Name, value);
        }

        public override bool ShouldSerializeValue(Object component)
        {
            // do not persist
            return false;
        }
    }
} // End Namespace Agilent.TMDeveloper.ComponentModel.Services.Station
