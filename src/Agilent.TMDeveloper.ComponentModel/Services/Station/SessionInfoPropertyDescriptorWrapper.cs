/*
 * Shows a property of a session's driver configuration as if it belonged to the DriverSessionInfo
 * that owns it. Reads go to the current configuration object. Writes clone that configuration with
 * the new value through TmTypeDescriptor.CloneAndSetValue and assign the clone back to the owning
 * session. This is how edits reach configuration types whose fields are read-only.
 */
using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class SessionInfoPropertyDescriptorWrapper : PropertyDescriptor
	{
		private readonly PropertyDescriptor m_innerDescriptor;
		private readonly DriverSessionInfo m_SessionInfo;
		public SessionInfoPropertyDescriptorWrapper(DriverSessionInfo owner, PropertyDescriptor innerDescriptor, Attribute[] attributes)
			: base(innerDescriptor, attributes)
		{
			this.m_SessionInfo = owner;
			this.m_innerDescriptor = innerDescriptor;
		}

		public override Type ComponentType
		{
			get
			{
				return m_innerDescriptor.ComponentType;
			}
		}

		/// <summary>
		/// Always false, so the grid allows editing even where the inner property has no setter.
		/// Writes never go through the inner descriptor's SetValue.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return m_innerDescriptor.PropertyType;
			}
		}

		/// <summary>
		/// Maps a session to its current configuration. Any other component is used as it is.
		/// </summary>
		private object GetInvokee(object component)
		{
			object invokee = component;
			if (component is DriverSessionInfo)
			{
				invokee = ((DriverSessionInfo) component).DriverSessionConfiguration;
			}
			return invokee;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			component = this.GetInvokee(component);			
			return m_innerDescriptor.GetValue(component);
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// The clone is assigned to the owner captured at construction, not to the component
		/// argument. The session's setter then raises Changed.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			this.m_SessionInfo.DriverSessionConfiguration = 
				(DriverSessionConfiguration) TmTypeDescriptor.CloneAndSetValue(this.GetInvokee(component), this.Name, value);
		}

		/// <summary>
		/// Returning false means these values are never reported as worth serializing.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
