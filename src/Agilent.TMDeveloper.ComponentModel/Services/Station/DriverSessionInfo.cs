/*
 * Represents one named driver session that belongs to an asset, and shows it in a property grid as
 * a single flat object. The acquisition name is checked through the owning asset's configuration
 * before it is stored. Each public setter reports the change back to that configuration through
 * Changed. When a session configuration is attached, its properties are added to this object's own
 * property list through wrapper descriptors, so editing one of them in the grid replaces the whole
 * configuration object. Assigning a configuration whose VISA address differs from the current one
 * resets the identity query state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	[TypeConverter(typeof(SessionInfoConverter))]
	public class DriverSessionInfo : StnDomElement, ICustomTypeDescriptor
	{
		#region Variables
		/// <summary>
		/// The getter turns a null back into an empty string, but GetComponentName reads this field
		/// directly and can still see null.
		/// </summary>
		private string m_AcquisitionName= string.Empty;

		private AssetInfo m_AssetInfo;
		
		private Exception m_QueryException;

		private QueryStatus m_QueryStatus;

		private DriverSessionConfiguration m_SessionConfiguration;

		private string m_QueryResponse= string.Empty;

		private string m_VisaResourceName= string.Empty;

		#endregion

		#region Constructors

		protected internal DriverSessionInfo()
		{
		}

		#endregion
		
		#region Public Properties
		[RefreshProperties(RefreshProperties.All)]
		[Description("Identifies a session configuration.")]
		public string AcquisitionName
		{
			get
			{
				if (m_AcquisitionName == null)
					m_AcquisitionName = string.Empty;

				return m_AcquisitionName;
			}
			// The name is checked before the change notice, so if CheckItemName throws, the old
			// name stays and no notification is raised.
			set
			{
				this.SetAcquisitionName(value);
				this.Changed();
			}
		}
		
		[Description("The status of the latest instrument identity query")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public QueryStatus QueryStatus
		{
			get
			{
				return m_QueryStatus;
			}
			set
			{
				m_QueryStatus = value;
				Changed();
			}
		}

		[Description("The response from the latest instrument identity query")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string QueryResponse
		{
			get
			{
				return m_QueryResponse;
			}
			set
			{
				m_QueryResponse = value;
				Changed();
			}
		}

		[Description("The exception occurring while attempting an instrument identity query")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Exception QueryException
		{
			get
			{
				return m_QueryException;
			}
			set
			{
				m_QueryException = value;
				Changed();
			}
		}

		[Description("The object obtained from the equipment service that matches the value of the AcquisitionName property.")]
		[Browsable(false)]
		public DriverSessionConfiguration DriverSessionConfiguration
		{
			get
			{
				return m_SessionConfiguration;
			}
			set
			{
				// The address comparison runs only when a configuration already exists, so the
				// first assignment never resets the query state.
				if (this.m_SessionConfiguration != null)
				{
					VisaAddress newVA = value.VisaResourceName;
					VisaAddress oldVA = this.m_SessionConfiguration.VisaResourceName;
					// The address counts as changed when exactly one side is null or when Equals
					// fails in either direction. For example, an old address with a new null
					// address is a change, while two nulls are not.
					if ((newVA == null && oldVA != null) || (oldVA == null && newVA != null) ||
						(newVA != null && !newVA.Equals(oldVA)) || (oldVA != null && !oldVA.Equals(newVA)) )
					{
						// The earlier identity query no longer describes the new address, so the
						// status goes back to NotAttempted and the stored exception is cleared.
						// Each of these setters raises Changed, so one replacement produces
						// several notifications.
						this.QueryStatus = QueryStatus.NotAttempted;
						this.QueryException = null;

						if (this.AssetInfo != null)
							this.AssetInfo.UpdateStatus();
					}
				}
				m_SessionConfiguration = value;
				Changed();
			}
		}

		/// <summary>
		/// This is set only through Initialize. While it is null, Changed and the name check in
		/// SetAcquisitionName do nothing.
		/// </summary>
		[Browsable(false)]
		protected internal AssetInfo AssetInfo
		{
			get
			{
				return m_AssetInfo;
			}
		}

		#endregion

		#region ICustomTypeDescriptor implementations

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}
		
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}
		
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return ((ICustomTypeDescriptor) this).GetEvents(new Attribute[0]);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return this.m_AcquisitionName;
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}
		
		/// <summary>
		/// Builds the grid's property list: first this object's own properties, then one wrapper
		/// for each property of the current configuration. DriverAssemblyName is hidden and forces
		/// a full refresh, VisaResourceName is made editable with VisaAddressConverter, and the
		/// other properties are wrapped with no extra attributes. With no configuration, only the
		/// own properties appear.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			ArrayList props = new ArrayList();
			// The true argument skips this object's custom descriptor, so the call does not
			// re-enter this method.
			props.AddRange(TypeDescriptor.GetProperties(this, attributes, true));

			if (this.m_SessionConfiguration != null)
			{
				foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this.m_SessionConfiguration, attributes))
				{
					Attribute[] attrib = new Attribute[0];
					if (prop.Name == "DriverAssemblyName")
					{
						attrib = new Attribute[]{BrowsableAttribute.No, RefreshPropertiesAttribute.All};
					}
					else if (prop.Name == "VisaResourceName")
					{
						attrib = new Attribute[]{ReadOnlyAttribute.No, new TypeConverterAttribute(typeof(VisaAddressConverter))};
					}
					props.Add(new SessionInfoPropertyDescriptorWrapper(this, prop, attrib));
				}
			}

			return new PropertyDescriptorCollection((PropertyDescriptor[]) props.ToArray(typeof(PropertyDescriptor)));
		}

	  
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor) this).GetProperties(new Attribute[0]);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			// The grid shows this fixed class name instead of the CLR type name.
			return "DriverConfiguration";
		}
		#endregion

		#region Methods

		/// <summary>
		/// Attaches the owner without checking the name. SessionInfoCollection.Add calls this after
		/// it has done its own duplicate checks.
		/// </summary>
		internal void Initialize(AssetInfo assetInfo)
		{
			m_AssetInfo = assetInfo;
		}

		/// <summary>
		/// The owner is attached first, so the name check in SetAcquisitionName runs against that
		/// owner's configuration.
		/// </summary>
		protected internal void Initialize(AssetInfo assetInfo, string acquisitionName)
		{
			m_AssetInfo = assetInfo;
			SetAcquisitionName(acquisitionName);
		}

		/// <summary>
		/// Forwards the change to the asset's configuration, passing this session. It does nothing
		/// while the asset or its configuration is missing.
		/// </summary>
		protected internal override void Changed()
		{
			if (m_AssetInfo != null && m_AssetInfo.ConfigurationInfo != null)
			{
				m_AssetInfo.ConfigurationInfo.Changed(this);
			}
		}

		/// <summary>
		/// An unchanged name skips CheckItemName, so reassigning the current name is never checked
		/// against the other names.
		/// </summary>
		private void SetAcquisitionName(string acqName)
		{
			if (acqName != this.m_AcquisitionName)
			{
				if (m_AssetInfo != null && m_AssetInfo.ConfigurationInfo != null)
				{
					m_AssetInfo.ConfigurationInfo.CheckItemName(acqName);
				}
				m_AcquisitionName = acqName;
			}
		}

		#endregion
	}

}
