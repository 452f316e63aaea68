namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	#region Using Directives

	using System;
	using Agilent.TMFramework;
	using Agilent.TMFramework.ComponentModel.Configuration;
	using Agilent.TMFramework.ComponentModel.Services.Driver;
	using Agilent.TMDeveloper.ComponentModel.Services.Utility; 
	using Agilent.TMDeveloper.ComponentModel.Exceptions;
	using System.ComponentModel.Design.Serialization;
	using System.ComponentModel;
	using System.Xml;
	using Agilent.TMDeveloper.ComponentModel.Serialization;
	using Agilent.TMDeveloper.ComponentModel.Services.Components;
	using Agilent.TMDeveloper.ComponentModel.Services;
	using Agilent.TMDeveloper.ComponentModel.Services.Properties;
    using Agilent.TMDeveloper.ComponentModel.Services.ComponentMerge;

	#endregion

	/// <summary>
	/// Holds instrument configuration information.
	/// </summary>
	[DesignerSerializer(typeof(ConfigurationInfoXmlDomSerializer), typeof(XmlDomSerializer))]
	public class ConfigurationInfo : StnDomElement
	{
		#region "Private Member Variables"

		readonly private EquipmentConfigurationAdapter m_Adapter;
		readonly private AssetInfoCollection m_Assets;

		// flag for UpdateNotification only: set if SaveSolution() should do write
		// StationManager.SaveSolution() checks the flag on all configurations in StnDom 
		// and writes to the xml file if a least one has IsDirty.
		private bool m_IsDirty = false;
		// Controls whether configuration is actively refreshed by the station model.
		private bool m_Activated = true;
		// True when a refresh has been done or is in progress.
		private bool m_IsRefreshed = false;
		// True when a refresh is in progress.
		private bool m_IsRefreshing = false;
		
		#endregion

		#region "Public Properties"
		/// <summary>
		/// Provides access to the EquipmentConfigurationAdapter that is associated with the ConfigurationInfo.
		/// </summary>
		public EquipmentConfigurationAdapter Adapter 
		{
			get { return m_Adapter; }
		}
		/// <summary>
		/// Provides the name of the configuration.
		/// </summary>
		public string Name 
		{ 
			get
			{
				// Without an adapter the name is this fixed placeholder text, so name lookups in
				// ConfigurationInfoCollection compare against it.
				if (m_Adapter != null)
					return m_Adapter.AdapterName;
                return "Configuration <adapter is null>";
			}
		}
		/// <summary>
		/// Controls whether the configuration is active.
		/// </summary>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool Activated 
		{ 
			get
			{
				return m_Activated;
			}
			set
			{
				m_Activated = value;
				// Changing Activated counts as a change: it sets IsDirty, so this alone lets the
				// solution save.
				Changed();
			}
		}
		/// <summary>
		/// UpdateNotification only: Returns the value of the private m_IsDirty.
		/// DomChangedCode will set the flag anytime anything here, except IsDirty, changes.
		/// StationManager.SaveSolution will check the flags on all configurations
		/// before doing a write to the XML file. At least one configuration must have IsDirty, otherwise
		/// the solution will not save.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool IsDirty { get { return m_IsDirty; } }

		// is a refresh in progress?
		internal bool IsRefreshing
		{
			get { return m_IsRefreshing; }
			set { m_IsRefreshing = value; }
		}

		// has it been refreshed already?
		internal bool IsRefreshed
		{
			get { return m_IsRefreshed; }
			set { m_IsRefreshed = value; }
		}

		/// <summary>
		/// Provides access to the collection of AssetInfo objects.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public AssetInfoCollection Assets
		{	get { CheckRefresh(); return m_Assets; }	}
		
		#endregion

		#region "Constructors"
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected internal ConfigurationInfo(EquipmentConfigurationAdapter adapter)
		{
			m_Adapter = adapter;
			// The asset collection gets this configuration as its owner. Adapter may be null,
			// which Name and CheckRefresh both allow for.
			m_Assets = new AssetInfoCollection(this);
		}
		#endregion

		#region "Internal Properties"

		internal int Identity { get; set; }
		
		#endregion
		
		#region "Internal/Protected Methods"
		/// <summary>
		/// A change has occurred in a child element - just call <see cref="Changed()"/>.
		/// </summary>
		/// <param name="element">The child element that has changed state.</param>
		internal void Changed(StnDomElement element)
		{
			// The element argument is not used; any child change dirties the whole configuration.
			Changed();
		}

		/// <summary>
		/// Called by any child that has changed - marks the configuration dirty
		/// and passes the change on to the base class.
		/// </summary>
		protected internal override void Changed()
		{
			// The flag is set before the base is notified, so anything reacting to the base
			// notification already sees IsDirty as true.
			m_IsDirty = true;
			base.Changed();
		}
		/// <summary>
		/// Called to signal an item was added to the asset collection.
		/// </summary>
		/// <param name="assetInfo"></param>
		internal void AssetAdded(AssetInfo assetInfo)
		{
			// The Dom is told of the addition before the configuration marks itself dirty.
			Dom.AssetAdded(this);
			Changed();
		}
		/// <summary>
		/// Called to signal an item was added to the DriverSession collection.
		/// </summary>
		/// <param name="sessionInfo"></param>
		internal void SessionAdded(DriverSessionInfo sessionInfo)
		{
			Dom.SessionAdded(this);
			Changed();
		}
		/// <summary>
		/// Called to signal an item was removed from the asset collection.
		/// </summary>
		/// <param name="assetInfo"></param>
		internal void AssetRemoved(AssetInfo assetInfo)
		{
			Dom.AssetRemoved(this, assetInfo);
		}

		/// <summary>
		/// If station not refreshed, force a refresh to ensure Assets and DriverSessions collections are fully populated.
		/// With UpdateNotification, just asset information (not DriverSession information) is updated.
		/// </summary>
		internal void CheckRefresh()
		{
			// Reading Assets calls this, so any access can start a refresh. The IsRefreshing check
			// keeps a read made during a refresh from starting another, and a null adapter never
			// refreshes. This method only reads the two flags; they change only through the
			// internal setters.
			if (!m_IsRefreshing && Adapter != null && !m_IsRefreshed)
			{
				Dom.EquipmentManager.Refresh(m_Adapter, Dom.EquipmentManager.EnableServiceExceptions);
			}
		}
		/// <summary>
		/// Checks to ensure the item's name is valid in this collection.
		/// </summary>
		/// <param name="name">New item name to check.</param>
		internal void CheckItemName(string name)
		{
			// make sure this is a valid item name

			if (string.Compare(name,String.Empty) <= 0)
				throw new ArgumentNullException("AcquisitionName","AcquisitionName is missing or null.");

			// By here name is non-empty: string.Compare ranks null below the empty string, so null
			// and "" both threw above. Indexing Assets goes through CheckRefresh, so the duplicate
			// test can trigger a refresh first.
			if (Assets[name] != null)
				throw new DuplicateException(
					string.Format(Resources.Culture, Resources.DuplicateAsset, name));
				
				// Checked last, so an empty, null or duplicate name is reported before this rule.
				if (name.IndexOf("&&") >=0)
				throw new ArgumentException(string.Format("The character sequence, {0}, is not allowed in Asset AcquisitionName","&&"));
		}

        /// <summary>
        /// Sets the configuration IsDirty flag to false.
        /// Allows SaveSolutionCode to detect whether any nodes have changed since last call to SaveSolution() and avoid a disk write.
        /// </summary>
        public void ClearIsDirty()
        {
            // Calls base.Changed() directly rather than the override, so the base is still
            // notified while the flag stays false.
            m_IsDirty = false;
            base.Changed();
        }

        #endregion
	}

	/// <summary>
    /// Used to serialize objects from configuration to xml and deserialize a string representation back into objects.
	/// </summary>
	public class ConfigurationInfoXmlDomSerializer : XmlDomSerializer
	{
		/// <summary>
		/// Serializes a configuration to text.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			XmlNode node = CreateElement(manager, "ConfigurationInfo","","");
			
			// The cast throws InvalidCastException for anything other than a ConfigurationInfo.
			// Reading config.Assets below goes through CheckRefresh, so serializing can refresh
			// the configuration.
			ConfigurationInfo config = (ConfigurationInfo) value;

            // n = the number of asset nodes...not used any more
			int n = config.Assets.Count;

			// Rebuild the XML node by value
			WriteProperties(manager,TypeDescriptor.GetProperties(value),value,node,null);  
			return node;
		}

		/// <summary>
		/// Deserializes a string representation of a DesignerData object into object instance.
		/// </summary>
		/// <param name="manager">Serialization context.</param>
		/// <param name="xml">Serialize object.</param>
		/// <returns>Re-instantiated object.</returns>
		public override object Deserialize(IDesignerSerializationManager manager, object xml)
		{
			// No new object is built. Properties are read onto the instance the manager holds
			// under the name "ConfigurationInfo", so that instance must be registered before this
			// call. xml must be an XmlNode; otherwise the as-cast yields null and the foreach
			// throws.
			ConfigurationInfo config = (ConfigurationInfo) manager.GetInstance("ConfigurationInfo");
			foreach (XmlNode node in xml as XmlNode)  
				ReadProperty(manager,node,config);  
			return config;
		}
	}
}
