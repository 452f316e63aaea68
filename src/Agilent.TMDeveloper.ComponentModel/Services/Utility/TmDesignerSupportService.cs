/*
 * Coordinates design-time toolbox selection and per-designer filtering for the component explorer,
 * and persists a settings dictionary through a custom XML serializer. TmDesignerSupportService
 * registers itself in its service container and stores filter parameter arrays keyed by root
 * designer. Typed properties expose the filters for the active designer. Changing filters or the
 * active designer raises FilterRequest. A selection made from a TmExplorer is held locally and
 * takes priority over IToolboxService, which is the fallback for the selected item, cursor and
 * drag data. SettingsDictionaryXmlDomSerializer writes each entry as an "Item" element and reads
 * entries back into a dictionary supplied through the serialization context.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility {
    using System;
    using System.Collections;
	using System.Data;
    using System.Windows.Forms;
    
    using System.ComponentModel;
    using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;

    using Agilent.TMDeveloper.ComponentModel.Services.Filters;
    using Agilent.TMDeveloper.ComponentModel.Serialization;

    using EnvDTE;
    using System.Drawing.Design;
	using Agilent.TMFramework.ComponentModel.Services.Utility;

	public delegate void TmDesignerSupportServiceEventHandler(object sender, TmDesignerSupportServiceEventArgs e);

	/// <summary>
	/// Carries the explorer whose pending toolbox selection was just consumed.
	/// </summary>
	public class TmDesignerSupportServiceEventArgs: EventArgs {
		public readonly TmExplorer TmExplorer;

		public TmDesignerSupportServiceEventArgs(TmExplorer tmExplorer) {
			TmExplorer = tmExplorer;
		}

	}


    #region designer support service - used to control the toolbox designer for the tmAddin.
    /// <summary>
    /// Ties SettingsDictionary to the serializer below, so the XML DOM serializer handles its
    /// contents.
    /// </summary>
    [DesignerSerializer(typeof(SettingsDictionaryXmlDomSerializer), typeof(XmlDomSerializer))]
    internal class SettingsDictionary : Hashtable { 
    }

    internal class SettingsDictionaryXmlDomSerializer : XmlDomSerializer {

        /// <summary>
        /// Gives each pair named Key and Value properties so the base WriteProperties and
        /// ReadProperty can process it through property descriptors.
        /// </summary>
        private class Entry {
            public string Key { get; set; }
            public object Value { get; set; }
        }

        /// <summary>
        /// Produces one "Item" node per dictionary entry and returns null for anything that is not
        /// an IDictionary. A non-string key fails the cast with an InvalidCastException.
        /// </summary>
        public override object Serialize(IDesignerSerializationManager manager, object value) {

            if (value is IDictionary) {
                ArrayList nodes = new ArrayList();
        
                foreach(DictionaryEntry d in (IDictionary)value) { 
                    System.Xml.XmlNode node = CreateElement(manager, "Item");
                    Entry e = new Entry();
                    e.Key = (string)d.Key;
                    e.Value = d.Value;

                    WriteProperties(manager, TypeDescriptor.GetProperties(e), e, node, null);

                    nodes.Add(node);
                }

                return nodes.ToArray(typeof(System.Xml.XmlNode));
            }

            return null;
        }

        public override object Deserialize(IDesignerSerializationManager manager, object xml) {
            System.Xml.XmlNode node = xml as System.Xml.XmlNode;

            if (node == null) {
                return null;
            }

            // The caller must push the target SettingsDictionary onto the manager's context stack
            // before deserializing. Entries are added to that dictionary, which is then returned.
            SettingsDictionary dict = (SettingsDictionary)manager.Context[typeof(SettingsDictionary)];

            if (dict == null) throw new Exception("Context is missing required content value.");

            foreach(System.Xml.XmlNode n in node.ChildNodes) { 
                Entry e = new Entry();
                
                foreach(System.Xml.XmlNode p in n.ChildNodes) {
                    ReadProperty(manager, p, e, null);
                }

                // An "Item" without a readable key is rejected rather than added under a null key.
                if (e.Key == null) {
                    throw new Exception("Missing key node");
                }

                // Hashtable.Add throws on a duplicate key, so a repeated key in the XML, or one
                // already in the context dictionary, stops the load.
                dict.Add(e.Key, e.Value);
            }

            return dict;
        }
    }

    public partial class TmDesignerSupportService: TmServiceComponent {


        /// <summary>
        /// Data format name under which CreateDataObject packs items and which ExtractToolboxItem
        /// and IsToolboxItem check first.
        /// </summary>
        private const string m_payloadFormatName = "TmToolboxItem";

        private IDesignerEventService m_designerEventService;
        private TmExplorer m_selectedExplorer;
        private ToolboxItem m_selectedItem;
        private EnvDTE.SolutionEvents m_solutionEvents;
        private IToolboxService m_toolboxSvc;
        private readonly SettingsDictionary m_Settings = new SettingsDictionary();

        public TmDesignerSupportService() {
            Initialize();
        }

        public TmDesignerSupportService(IServiceContainer services) : base(services) {
            Initialize();
        }

        /// <summary>
        /// Content visibility makes the designer serializer write the dictionary's entries; the
        /// property itself has no setter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public IDictionary Settings {
            get {
                return m_Settings;
            }
        }

        /// <summary>
        /// Looked up lazily and cached once found. It stays null and is retried while there is no
        /// container or no such service.
        /// </summary>
        private IToolboxService ToolboxService {
            get {
                if (m_toolboxSvc == null && ServiceContainer != null) {
                    m_toolboxSvc = (IToolboxService)ServiceContainer.GetService(typeof(IToolboxService));
                }

                return m_toolboxSvc;
            }
        }

        /// <summary>
        /// Calls InitializeDesignerEventService on every read before returning the field.
        /// </summary>
        private IDesignerEventService DesignerEventService {
            get {
                InitializeDesignerEventService();
                return m_designerEventService;
            }
        }

        #region Explorer Support
        [Browsable(false)]
		public event TmDesignerSupportServiceEventHandler SelectedItemUsed;
        [Browsable(false), Obsolete("This event has been replaced by the FilterRequest event.") ]
        public event EventHandler ClearFilterRequest;
        [Browsable(false)]
        internal event EventHandler FilterRequest;
        #endregion

        /// <summary>
        /// Registering under its own type lets other code find this instance with
        /// GetService(typeof(TmDesignerSupportService)).
        /// </summary>
        private void Initialize() {

            if (ServiceContainer != null) {
                ServiceContainer.AddService(typeof(TmDesignerSupportService), this);
            }
        }

		protected virtual void OnSelectedItemUsed(TmDesignerSupportServiceEventArgs e) { 
			if(SelectedItemUsed != null) { 
					SelectedItemUsed(this, e);
			}
		}


        #region explorer support
        private void DesignerEventService_ActiveDesignerChanged(object sender, ActiveDesignerEventArgs e) {
            // A designer switch changes which stored filters apply, so listeners are asked to
            // refilter.
            OnFilterRequest(new EventArgs());
        }

        /// <summary>
        /// Drops the disposed root designer's filters so m_filters does not keep them alive. Any
        /// exception while looking up the designer is swallowed.
        /// </summary>
        private void DesignerEventService_DesignerDisposed(object sender, DesignerEventArgs e) {
            try {
                if (e.Designer != null && e.Designer.RootComponent != null) {
                    IDesigner designer = e.Designer.GetDesigner(e.Designer.RootComponent);
                    if (designer != null) {
                        m_filters.Remove(e.Designer.GetDesigner(e.Designer.RootComponent));
                    }
                }
            }
            catch { }
        }

        // Used to store the filters assigned to any timing windows.
        private readonly Hashtable m_filters = new Hashtable();
        /// <summary>
        /// Returns the first ComponentFilterParameters stored for the active document's root
        /// designer. It returns null if there is no event service, active host, root component or
        /// designer, or if no such entry exists. The three properties below repeat this lookup for
        /// their own parameter types.
        /// </summary>
        internal ComponentFilterParameters ComponentFilterParameters {
            get {
                if (DesignerEventService != null) {
                    IDesignerHost host = DesignerEventService.ActiveDesigner;
                    if (host != null) {
                        if (host.RootComponent != null) {
                            IDesigner designer = host.GetDesigner(host.RootComponent);
                            if (designer != null) {
                                object[] filters = (object[])m_filters[designer];

                                if (filters != null) {
                                    foreach (object f in filters) {
                                        if (f is ComponentFilterParameters) {
                                            return (ComponentFilterParameters)f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return null;
            }
        }
        internal ConnectionFilterParameters ConnectionFilterParameters {
            get {
                if (DesignerEventService != null) {
                    IDesignerHost host = DesignerEventService.ActiveDesigner;
                    if (host != null) {
                        if (host.RootComponent != null) {
                            IDesigner designer = host.GetDesigner(host.RootComponent);
                            if (designer != null) {
                                object[] filters = (object[])m_filters[designer];

                                if (filters != null) {
                                    foreach (object f in filters) {
                                        if (f is ConnectionFilterParameters) {
                                            return (ConnectionFilterParameters)f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }
        internal DrivingDataFilterParameters DrivingDataFilterParameters {
            get {
                if (DesignerEventService != null) {
                    IDesignerHost host = DesignerEventService.ActiveDesigner;
                    if (host != null) {
                        if (host.RootComponent != null) {
                            IDesigner designer = host.GetDesigner(host.RootComponent);
                            if (designer != null) {
                                object[] filters = (object[])m_filters[designer];

                                if (filters != null) {
                                    foreach (object f in filters) {
                                        if (f is DrivingDataFilterParameters) {
                                            return (DrivingDataFilterParameters)f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }
        internal CalibrationDataFilterParameters CalibrationDataFilterParameters {
            get {
                if (DesignerEventService != null) {
                    IDesignerHost host = DesignerEventService.ActiveDesigner;
                    if (host != null) {
                        if (host.RootComponent != null) {
                            IDesigner designer = host.GetDesigner(host.RootComponent);
                            if (designer != null) {
                                object[] filters = (object[])m_filters[designer];

                                if (filters != null) {
                                    foreach (object f in filters) {
                                        if (f is CalibrationDataFilterParameters) {
                                            return (CalibrationDataFilterParameters)f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the ToolboxItemFilterAttribute set declared on the active root designer's class,
        /// falling back to an empty array rather than null.
        /// </summary>
        internal ToolboxItemFilterAttribute[] ToolboxItemFilterAttributes {
            get {
                if (DesignerEventService != null) {
                    IDesignerHost host = DesignerEventService.ActiveDesigner;
                    if (host != null) {
                        if (host.RootComponent != null) {
                            IDesigner designer = host.GetDesigner(host.RootComponent);
                            if (designer != null) {
                                return (ToolboxItemFilterAttribute[])Attribute.GetCustomAttributes(designer.GetType(), typeof(ToolboxItemFilterAttribute));
                            }
                        }
                    }
                }

                return new ToolboxItemFilterAttribute[0];
            }
        }

        /// <summary>
        /// Replaces any earlier filters for this designer, and a null argument stores an empty
        /// array. The key must be the same instance that host.GetDesigner(RootComponent) returns,
        /// or the getters above will not find it.
        /// </summary>
        public void SetExplorerFiltering(IRootDesigner designer, FilterParameters[] filterParameters) {

            ArrayList list = new ArrayList();

            if (filterParameters != null) {
                list.AddRange(filterParameters);
            }
            m_filters[designer] = list.ToArray();

            OnFilterRequest(new EventArgs());
        }
        protected void OnFilterRequest(EventArgs e) {
            if (FilterRequest != null) {
                FilterRequest(this, e);
            }
        }

		/// <summary>
		/// The item reference is cleared in every case. An explorer selection is consumed locally
		/// by raising SelectedItemUsed and clearing the explorer, and the toolbox service is not
		/// told. Otherwise the toolbox service is notified.
		/// </summary>
		public void SelectedToolboxItemUsed() {
			m_selectedItem = null;

			if(m_selectedExplorer != null) {
				OnSelectedItemUsed(new TmDesignerSupportServiceEventArgs(m_selectedExplorer));
				m_selectedExplorer = null;
				return;
			}

			if(ToolboxService != null) {
					ToolboxService.SelectedToolboxItemUsed();
			}
		}
		/// <summary>
		/// Stays in effect until SelectedToolboxItemUsed clears it, overriding the toolbox
		/// service's selection meanwhile.
		/// </summary>
		public void SetSelectedToolboxItem(TmExplorer explorer, ToolboxItem toolboxItem) {
			m_selectedExplorer = explorer;
			m_selectedItem = toolboxItem;
		}

		public ToolboxItem GetSelectedToolboxItem() {
            return GetSelectedToolboxItem(null);
        }

        /// <summary>
        /// A locally set item wins. Otherwise a null host uses the toolbox service's
        /// host-independent overload.
        /// </summary>
        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) {

			if(m_selectedItem != null) { 
					return m_selectedItem;
			}

            if (ToolboxService != null) {
				return (host == null) ? ToolboxService.GetSelectedToolboxItem() : ToolboxService.GetSelectedToolboxItem(host);
            }
            return null;
        }

        /// <summary>
        /// Returns true when the cursor is handled. With an explorer selection it shows the default
        /// cursor and returns true. Without a toolbox service it shows the default cursor and
        /// returns false.
        /// </summary>
        public bool SetCursor() {

			if(m_selectedExplorer != null) { 
				Cursor.Current = Cursors.Default;
				return true;
			}

            if (ToolboxService != null) {
                return ToolboxService.SetCursor();
            }
            else {
                Cursor.Current = Cursors.Default;
                return false;
            }
        }

        /// <summary>
        /// This service's own format is checked first. Only when it is absent and a host is given
        /// does the toolbox service decide and deserialize.
        /// </summary>
        public ToolboxItem ExtractToolboxItem(IDataObject dataObject, IDesignerHost host) {

            ToolboxItem item = null;

            if (dataObject.GetDataPresent(m_payloadFormatName)) {
                item = dataObject.GetData(m_payloadFormatName) as ToolboxItem;
                return item;
            }
            else if (host != null) {
                if ((ToolboxService != null) && ToolboxService.IsToolboxItem(dataObject, host)) {
                    item = ToolboxService.DeserializeToolboxItem(dataObject, host);
                    return item;
                }
            }

            return null;
        }

        public bool IsToolboxItem(IDataObject dataObject, IDesignerHost host) {

            if (dataObject.GetDataPresent(m_payloadFormatName)) {
                return true;
            }
            else if (host != null) //use toolbox
            {
                if (ToolboxService != null) {
                    if (ToolboxService.IsToolboxItem(dataObject, host)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Packs the item under the custom format so ExtractToolboxItem and IsToolboxItem recognize
        /// it without the toolbox service.
        /// </summary>
        public DataObject CreateDataObject(TmToolboxItem toolboxItem) {

            DataObject dataObject = new DataObject(m_payloadFormatName, toolboxItem);
            return dataObject;
        }
        #endregion

    }
    #endregion
}
