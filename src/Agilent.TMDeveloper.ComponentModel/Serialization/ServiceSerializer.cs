using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.Design;
using Agilent.TMFramework.ComponentModel.Services.Utility;


namespace Agilent.TMDeveloper.ComponentModel.Serialization
{
	public class ServiceSerializer : XmlDomSerializer
        , IDesignerSerializationManager
        , IServiceProvider
        , ITypeDescriptorFilterService
        , IServiceSerializationFilterService
    {
		#region internal class ServiceSerializerPropertyDescriptor
		/// <summary>
		/// A property descriptor whose default is the property's snapshot value, so a property
		/// counts as changed only when it differs from that snapshot.
		/// </summary>
		private class ServiceSerializerPropertyDescriptor : PassthroughPropertyDescriptor
		{
		    private readonly bool m_forceSerialize;

		    public ServiceSerializerPropertyDescriptor(PropertyDescriptor origDescriptor, object defaultVal, bool forceSerialize) : base(origDescriptor)
			{
			    m_forceSerialize = forceSerialize;

				// In order to properly serialize the difference from our snapshot
				// fake object, the DefaultValue attribute must be set.
				// We remove the existing DefaultValue attribute and replace it
				// with our own.
				System.Collections.ArrayList attrs = new System.Collections.ArrayList();
				// Any existing DefaultValueAttribute is dropped so that the snapshot value is the
				// one DefaultValue finds.
				foreach( Attribute attr in base.AttributeArray )
				{
					if( !( attr is DefaultValueAttribute ) )
						attrs.Add( attr );
				}
				// defaultVal is never null here, because FilterHelper only creates this descriptor
				// for non-null snapshot values.
				attrs.Add( new DefaultValueAttribute( defaultVal ) );
				base.AttributeArray = (Attribute[])attrs.ToArray( typeof( Attribute ) );
			}

			// Gets the default value for this property descriptor.
			private object DefaultValue
			{
				get
				{
					Attribute attr = Attributes[ typeof( DefaultValueAttribute ) ];
					if( attr != null )
						return ((DefaultValueAttribute)attr).Value;

					return null;
				}
			}

		    /// <summary>
			/// For services we are really only interested in the difference
			/// from our snapshot object that we stored when we were first
			/// set to the designer.  So, we override this method and compare
			/// as long as the snapshot object is different.
			/// </summary>
			/// <param name="comp"></param>
			/// <returns></returns>
			public override bool ShouldSerializeValue( object comp )
			{
			    // With SerializeAllProperties, every property that has a snapshot value is written
			    // whether or not it changed.
			    if (m_forceSerialize)
			        return true;

				// Arrays are compared element by element because the snapshot holds a clone, and
				// object.Equals on two arrays compares references. {1,2} against {1,3} is written;
				// the same length with equal elements is not.
				if ( DefaultValue is Array && GetValue(comp) is Array )
				{
					Array defaultArray = (Array)DefaultValue;
					Array targetArray = (Array)GetValue(comp);
					if ( defaultArray.Length != targetArray.Length )
						return true;
					else
					{
						for( int i = 0; i < defaultArray.Length; i++ )
							if ( !object.Equals(defaultArray.GetValue(i), targetArray.GetValue(i)) )
								return true;
						return false;
					}
				}
				else
					return !object.Equals( DefaultValue, GetValue( comp ) );
			}
   		} // class ServiceSerializerPropertyDescriptor
		#endregion

		#region AdapterCaptureInfo
		/// <summary>
		/// Where an adapter sat at snapshot time: its manager, its collection and its index. It is
		/// used to write "remove" entries and changed positions.
		/// </summary>
		private class AdapterCaptureInfo
		{
		    public readonly AdapterCollection Collection;
		    public readonly TmServiceComponent Manager;
		    public readonly int Position = -1;
		    public AdapterCaptureInfo(TmServiceComponent mgr, AdapterCollection coll, int pos)
			{
			    Manager = mgr;
			    Collection = coll;
			    Position = pos;
			}
		}  
		#endregion

		#region Member Variables
	    private readonly ContextStack m_Context;
        /// <summary>
        /// Keyed by ServiceAdapter and holding AdapterCaptureInfo.
        /// </summary>
        readonly IDictionary m_CapturedAdapters = new Hashtable();
        /// <summary>
        /// Keyed by component; each value is a Hashtable mapping property names to the values
        /// copied at snapshot time.
        /// </summary>
        IDictionary m_Snapshot = new Hashtable();
        bool m_SerializeAllProperties;
        ITmShell m_TmShell;

        /// <summary>
        /// The root element; each service is written under it as a child element named after its
        /// type.
        /// </summary>
        private static readonly string RootName = "ServiceSystem";
		#endregion
       
        #region Constructors
        /// <summary>
        /// Registering as the two filter services sends the container's property queries through
        /// FilterHelper, which swaps in the snapshot-based descriptors.
        /// </summary>
        public ServiceSerializer (IServiceContainer container)
            : base ()
        {
            container.AddService (typeof (IServiceSerializationFilterService), this);
            container.AddService (typeof (ITypeDescriptorFilterService), this);

            m_Context = new ContextStack ();
            if (ResolveName != null)
                ResolveName (null, null);
            if (SerializationComplete != null)
                SerializationComplete (null, null);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Passed to GetServices to choose whether explorers are written as well.
        /// </summary>
        public bool SerializeExplorers { get; set; }

        
		/// <summary>
		/// Indicates whether this service serializer will serialize
		/// every property of the component or just those that differ
		/// from their defaults.
		/// </summary>
		public bool SerializeAllProperties
		{
			get{ return m_SerializeAllProperties; }
			set{ m_SerializeAllProperties = value; }
		}

		/// <summary>
		/// Namespace, prefix and schema are all empty, so the document carries no namespace.
		/// </summary>
		protected override string NamespaceUri
		{
			get { return string.Empty; }
		} // property

		protected override string Prefix
		{
			get { return string.Empty; }
		} // property

		protected override string SchemaLocation
		{
			get { return string.Empty; }
		}
		#endregion

		#region Implementation of IDesignerSerializationManager

		/// <summary>
		/// Only exceptions are traced and rethrown; any other error information is ignored. Callers
		/// such as Configure and GetIndex therefore stop at the first exception they report.
		/// </summary>
		void IDesignerSerializationManager.ReportError(object errorInformation)
		{
			if( (TmTraceSwitch.SystemSwitch.TraceError) && ( errorInformation is Exception ) )
				Trace.Write( new TmTraceEntry(this, TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, (Exception)errorInformation) );

			// If the error information that is passed is an exception, we should throw it.
			// This is the behavior of the CodeDOM and WinForm Designer serializers.
			// The behavior is a bit odd...since we are passing an exception to something
			// that is reporting an error, it would make sense to assume that it failed to report
			// the error, so throwing a new exception in addition is dubious.  However, the
			// implementation seems predicated on the thought that if you pass an exception to
			// this interface, its probably a pretty bad situation.
			if(errorInformation is Exception)
				throw (Exception)errorInformation;
		}

		void IDesignerSerializationManager.AddSerializationProvider(IDesignerSerializationProvider provider)
		{
			// no-op. Services do not use additional serialization providers.
		}

		void IDesignerSerializationManager.RemoveSerializationProvider(IDesignerSerializationProvider provider)
		{
			// no-op. For our source file management, this is similar to an AddSerializationProvider
		}

		public event ResolveNameEventHandler ResolveName;

		public event EventHandler SerializationComplete;

		string IDesignerSerializationManager.GetName(object value)
		{
			//we don't support a name for services.
			return null;
		}

		ContextStack IDesignerSerializationManager.Context
		{
			get{ return m_Context; }
		}

		void IDesignerSerializationManager.SetName(object instance, string name)
		{
			//we don't support a name for services.
			return;
		}

		/// <summary>
		/// Uses the static XmlDomSerializer lookup; no state of this manager is consulted.
		/// </summary>
		public object GetSerializer(Type objectType, Type serializerType)
		{
			return XmlDomSerializer.GetSerializer (objectType, serializerType);
		}


		/// <summary>
		/// The name and addToContainer are ignored. The instance is built with the constructor that
		/// matches the arguments in order; null arguments means the parameterless one.
		/// </summary>
		object IDesignerSerializationManager.CreateInstance(Type type, System.Collections.ICollection arguments, string name, bool addToContainer)
		{
			object[] args;
			if (arguments == null)
				args = new object[0];
			else
			{
				args = new object[arguments.Count];
				arguments.CopyTo (args, 0);
			}

			return Activator.CreateInstance (type, args);
		}

		PropertyDescriptorCollection IDesignerSerializationManager.Properties
		{
			get {return new PropertyDescriptorCollection (new PropertyDescriptor[] {}); }
		}

		object IDesignerSerializationManager.GetInstance(string name)
		{
			//we don't support a name for services, so we shouldn't be asked to resolve one.
			return null;
		}

		/// <summary>
		/// Resolution order: the name as given; then "Type,Assembly" with the remaining parts
		/// dropped; then a loaded assembly whose full name matches everything after the type name;
		/// then one whose simple name matches. Only assemblies already loaded are searched, and
		/// null is returned if every step fails.
		/// </summary>
		Type IDesignerSerializationManager.GetType(string typeName)
		{
			Type result = Type.GetType (typeName);

			if (result == null)
			{
				// If we weren't able to find the type, maybe its in one of our serializing assemblies....
				// Let's load and look
				string[] names = typeName.Split(new char[]{','});
				for (int i = 0; i < names.Length; i++)
					names[i] = names[i].Trim();
				string typesName = names[0];
				string assemName = names.Length >= 2 ? names[1] : string.Empty;
				// For "N.T, A, Culture=neutral" the parts are N.T, A and Culture=neutral. This
				// gives "A, Culture=neutral", joined with ", " as in Assembly.FullName, and
				// typeAssembly becomes "N.T,A". With only two parts it stays empty.
				string extraAssemblyInfo = names.Length > 2 ?  String.Join(", ",names, 1, names.Length - 1) : string.Empty;
				string typeAssembly = names.Length >= 2 ? String.Join(",",names, 0, 2): string.Empty;

				// Before we try anything edgy, let's reconstitute the type and assembly names and retry
				if (result == null && typeAssembly != string.Empty)
					result = Type.GetType (typeAssembly);

				// If the type is still null, we need to get edgy and go up to the AppDomain level
				if (result == null)
				{
					foreach(Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
					{
						// Try several assembly name variations to insure a match...
						if(ass.FullName == extraAssemblyInfo)
						{
							result = ass.GetType(typesName);
							if (result != null)
							{
								return result;
							}
						}
					}
					foreach(Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
					{
						// Try several assembly name variations to insure a match...
						if(ass.GetName().Name == assemName)
						{
							result = ass.GetType(typesName);
							if (result != null)
							{
								return result;
							}
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region IServiceProvider Members

		public object GetService(Type serviceType)
		{
			// We don't currently support any services (nor have the need to).
			// Just return null to indicate that we couldn't find it
			return null;
		}

		#endregion

		#region Implementation of IServiceSerializationFilterService and ITypeDescriptorFilterService

		// The next 2 methods are implementations of the IServiceSerializationFilterService and  ITypeDescriptorFilterService
		// respectively.  
		// The underpinnings of their implementations are the same.
		// Since the former service is going away as of .NET Whidbey, we've lumped
		// the implementation in one combined private method.
		PropertyDescriptorCollection IServiceSerializationFilterService.GetProperties(object component,
		                                                                              PropertyDescriptorCollection originalDescriptors)
		{
			// Descriptors are rebuilt through a name-keyed table so FilterHelper can replace them
			// by name. The result follows Hashtable order, not the original order.
			IDictionary ht = new Hashtable ();
			foreach (PropertyDescriptor pd in originalDescriptors)
				ht.Add (pd.Name, pd);

			FilterHelper (component, ht);

			PropertyDescriptor[] list;
			list = new PropertyDescriptor[ht.Count];
			int i = 0;
			foreach (PropertyDescriptor pd in ht.Values)
				list[i++] = pd;
			return new PropertyDescriptorCollection (list);
		}

		/// <summary>
		/// Returning false tells TypeDescriptor not to cache the filtered set, because the defaults
		/// depend on the snapshot.
		/// </summary>
		bool ITypeDescriptorFilterService.FilterProperties(IComponent component, IDictionary properties)
		{
			FilterHelper (component, properties); 
			return false;
		}

		/// <summary>
		/// Returning true leaves attributes unfiltered and lets the result be cached.
		/// </summary>
		bool ITypeDescriptorFilterService.FilterAttributes(IComponent component, IDictionary attributes)
		{
			//don't filter anything
			return true;
		}
		bool ITypeDescriptorFilterService.FilterEvents(IComponent component, IDictionary events)
		{
			//don't filter anything
			return true;
		}

		#endregion

		/// <summary>
		/// Deserializes the set of xml nodes who represent values for 
		/// properties of the object passed in.
		/// </summary>
		/// <param name="nodes">XmlNodeList of property value XmlNodes that need to be deserialized.</param>
		/// <param name="instance">The object whose properties will be set by using the serialization
		/// data in nodes.</param>
		/// <remarks>This method simply iterates through the nodes setting their corresponding properties on the 
		/// associated object instance.
		/// </remarks>
		public void DeserializeProperties( XmlNodeList nodes, object instance )
		{
			// Each node names one property, which ReadProperty sets on the instance.
			foreach( XmlNode node in nodes )
				ReadProperty( this, node, instance, null );
		}

		public void DeserializeProperties( XmlNode[] nodes, object instance )
		{
			for( int i = 0; i < nodes.Length; i++ )
			{
				XmlNode node = nodes[i];
				ReadProperty( this, node, instance, null );
			}
		}
	
		public void DeserializeProperty( XmlNode node, object instance )
		{
			ReadProperty( this, node, instance, null );
		}

		/// <summary>
		/// Creates an instance through the parameterless constructor only when the root element has
		/// a child named after the type's short name; Configure sets its properties. A null type, a
		/// null document or no matching element gives null.
		/// </summary>
		public object CreateService(XmlDocument configuration, Type serviceType )
		{
			if (serviceType == null)
				return null;

			if (configuration == null)
				return null;

			// See if the configuration contains service information for the specified servicetype
			string serviceName = serviceType.Name;

			// The indexer returns the first child element with this name, so the document element
			// must be named ServiceSystem.
			XmlNode managerElement = configuration [RootName];

			object result = null;
			if( managerElement != null && managerElement.LocalName != null )
			{
			    XmlNode serviceNode = null;

			    foreach (XmlNode serviceSerializationElement in managerElement.ChildNodes)
			    {
			        if (serviceSerializationElement.LocalName.Equals(serviceName))
			        {
			            serviceNode = serviceSerializationElement;
			            break;
			        }
			    }

			    if (serviceNode != null)
				{
					result = Activator.CreateInstance(serviceType);
				}
			}
			return result;
		}

		/// <summary>
		/// Child elements marked kind="AdapterCollection" are applied as adapter edits to the
		/// collection property of that name. All other children are set as plain properties
		/// afterwards.
		/// </summary>
		private void Configure(object service, XmlNode mgrNode )
		{
			if (service == null)
				return;
			PropertyDescriptorCollection collection = TypeDescriptor.GetProperties (service);
			ArrayList propertyNodes = new ArrayList ();
			foreach (XmlNode propNode in mgrNode.ChildNodes)
			{
				if (propNode.Attributes != null && propNode.Attributes["kind"] != null && propNode.Attributes["kind"].InnerText == "AdapterCollection")
				{
					// ReportError throws, so a missing collection property ends configuration
					// here, before GetValue is reached.
					if ( collection[ propNode.LocalName ] == null )
						( this as IDesignerSerializationManager ).ReportError ( new Exception( String.Format( "Unable to get the named adapter collection, {0}, from, {1}.", propNode.LocalName, service.GetType().Name ) ) );

					AdapterCollection adapters =  collection[ propNode.LocalName ].GetValue( service ) as AdapterCollection;

					if ( adapters == null )
						( this as IDesignerSerializationManager ).ReportError ( new Exception( String.Format( "Unable to get the named adapter collection, {0}, from, {1}.", propNode.LocalName, service.GetType().Name ) ) );

					ProcessAdapters (adapters, propNode);
				}
				else
					propertyNodes.Add (propNode);
			}

			if (propertyNodes.Count > 0 )
			{
				XmlNode[] nodes = new XmlNode[propertyNodes.Count];
				nodes = (XmlNode[])propertyNodes.ToArray (typeof(XmlNode));
				DeserializeProperties (nodes, service);
			}
		}

		/// <summary>
		/// Only the first child element named after the service type's short name is applied, so
		/// types with the same short name in different namespaces share one element.
		/// </summary>
		public void Configure(object service,  XmlDocument configuration )
		{
			// If the service is null or the configuration contains no settings, we should bail
			if (service == null)
				return;
			if (configuration == null)
				return;

			//See if the configuration contains service information for the specified servicetype
			string serviceName = service.GetType().Name;

			XmlNode managerElement = configuration [RootName];

			if (managerElement == null)
				return;				
			foreach (XmlNode serviceSerializationElement in managerElement.ChildNodes)
			{
				// Now look for the proper service element in the managerElement
				if ( serviceName == serviceSerializationElement.LocalName )
				{
					Configure( service, serviceSerializationElement );
					break;
				}
			}
		}

		/// <summary>
		/// The document is pushed so that Serialize(manager, value) finds it as Context.Current.
		/// </summary>
		public void Serialize (BaseServiceManager mgr, XmlDocument configuration)
		{
			m_Context.Push( configuration );
			Serialize ((IDesignerSerializationManager)this, (object)mgr);
			m_Context.Pop();
		}

	    private void Serialize( object service, XmlNode parentNode )
        {
	    	Serialize( service, parentNode, null, -1 );
        }

		private void Serialize( object service, XmlNode parentNode, string nodeName, int position )
		{
			// Classes that are hidden from designer serialization are skipped.
			object[] attrs2 = service.GetType().GetCustomAttributes( typeof(ClassDesignerSerializationVisibilityAttribute), true );
			foreach (object attr in attrs2)
			{
				// A class marked Hidden writes nothing at all, not even its element.
				if( attr is ClassDesignerSerializationVisibilityAttribute && ((ClassDesignerSerializationVisibilityAttribute)attr).Visibility.Equals(DesignerSerializationVisibility.Hidden) )
						return;
			}

			string name = nodeName == null ? service.GetType ().Name : nodeName;
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties (service);
			ArrayList remainingPds = new ArrayList ();

			// Create an element node for the component being serialized and add it as a child to the parent node.
			XmlNode mgrNode = base.CreateElement (this, name);
			parentNode.AppendChild( mgrNode );

			// Loop through the set of properties serializing any IList (collection) properties.  We separate these
			// from the ("remainingPds") remaining pds so that we know exactly which are the collection properties and which
			// aren't.
			foreach (PropertyDescriptor pd in pdc)
			{
				// Adapter collections are written here instead of by WriteProperties. Their
				// element carries kind="AdapterCollection", which Configure and the adapter
				// pruning below both rely on.
				if( typeof(AdapterCollection).IsAssignableFrom( pd.PropertyType ))
				{
					XmlNode collectionNode = base.CreateElement(this, pd.Name );
					mgrNode.AppendChild (collectionNode);

					XmlAttribute kindAttr = CreateAttribute (this, collectionNode, "kind");
					kindAttr.InnerText = "AdapterCollection";
					collectionNode.Attributes.Append (kindAttr);

					// Create a node that specifies adapters that need to be removed in the new collection
					AdapterCollection coll = (AdapterCollection) pd.GetValue (service);
					// Adapters held by this manager's collection at snapshot time that no longer
					// match a current adapter are written as action="remove" elements, ahead of
					// the adapters still present.
					foreach( object key in m_Snapshot.Keys)
					{
						if( key is ServiceAdapter )
						{
							ServiceAdapter sa = (ServiceAdapter) key;
							// SnapshotComponent captures an adapter before snapshotting it, so
							// every adapter key in the snapshot has capture info.
							AdapterCaptureInfo info  = ((AdapterCaptureInfo)m_CapturedAdapters[sa]);
							if (info.Manager == service && info.Collection == coll)
							{
								bool found = false;
								foreach( ServiceAdapter adapter in coll)
								{
									// An adapter matched by reference or by AdapterName counts as
									// still present, so a different instance with the same name is
									// not written as removed.
									if (sa == adapter || sa.AdapterName == adapter.AdapterName)
									{
										found = true;
										break;
									}
								}
								if (!found)
								{
									XmlNode adapterNode = collectionNode.AppendChild(base.CreateElement(this, sa.AdapterName));
									XmlAttribute actionAttr = CreateAttribute (this, adapterNode, "action");
									actionAttr.InnerText = "remove";
									adapterNode.Attributes.Append (actionAttr);
								}
							}
						}
					}

					// Serialize each of the adapters in the collection
					foreach( ServiceAdapter adapter in coll)
						Serialize (adapter, collectionNode, adapter.AdapterName, coll.IndexOf( adapter ) );

					// If we didn't adapters, let's remove the node
					if (collectionNode.ChildNodes.Count == 0)
						mgrNode.RemoveChild(collectionNode);
				}
				else
					remainingPds.Add( pd );
			}

			// Convert  PropertyDescriptorList to a PropertyDescriptorCollection
			PropertyDescriptorCollection newPdc = new PropertyDescriptorCollection( (PropertyDescriptor[]) remainingPds.ToArray (typeof( PropertyDescriptor )) );

			// Now serialize the remaining properties
			base.WriteProperties (this, newPdc, service, mgrNode, name );


			// Check to see if the service is a ServiceAdapter and also that the node that got
			// stuck with serializing isn't an AdapterCollection; If so, then we should 
			// determine if anything on the node that has been serialized has changed; if not,
			// then we should remove the node from the XmlDocument to keep things clean
			// and have the serialized files only serialize that which is necessary.
			if (service is ServiceAdapter && parentNode.Attributes["kind"] != null && parentNode.Attributes["kind"].InnerText == "AdapterCollection" )
			{
				// Find the node that was just created previously
				XmlNode serviceNode = null;
				// An adapter element inside an adapter collection stays only if it has property
				// children, is new, has moved, or every property is being written. New adapters
				// get action="add" with their type; known ones get action="modify".
				bool newAdapter = false;
				bool dontRemove = false; 
				foreach (XmlNode node in parentNode.ChildNodes)
					if (node.LocalName == nodeName)
					{
						serviceNode = node;
						break;
					}
				if( serviceNode != null )
				{
					if( m_Snapshot[service] == null )
					{
						// This node is new
						XmlAttribute actionAttr = CreateAttribute (this, serviceNode, "action");
						actionAttr.InnerText = "add";
						CreateTypeAttribute( this, serviceNode, service.GetType(), null );
						serviceNode.Attributes.Append (actionAttr);
					
						// determine the index of the adapter and specify it as an attribute
						int index = 0;
						// The index is counted over the adapter's container components. If the
						// adapter is not found there, no position is written, but the element is
						// still kept as new.
						foreach (ServiceAdapter adapter in ((ServiceAdapter) service).Container.Components)
						{
							if (adapter == service)
							{
								dontRemove = true;
								break;
							}
							index ++;
						}
                        if (dontRemove)
						{
							XmlAttribute positionAttribute = CreateAttribute( this, serviceNode, "position" );
							positionAttribute.InnerText = index.ToString();
							serviceNode.Attributes.Append( positionAttribute );
						}
						newAdapter = true;
					}
					else
					{
                        XmlAttribute actionAttr = CreateAttribute (this, serviceNode, "action");
                        actionAttr.InnerText = "modify";
					    serviceNode.Attributes.Append (actionAttr);
					}

					// Before we remove the node determine if we should specify an index to insert it since
					// we just remove it and don't really care about the order although for the fist
					// node it might be useful to show how to create adapters instead of just modify them
					AdapterCaptureInfo info = (AdapterCaptureInfo)m_CapturedAdapters[service];
					
					if (info != null)
					{
						AdapterCollection coll = info.Collection;
						int newIdx = coll.IndexOf( service as  ServiceAdapter);

						// A position is written only when the index differs from the one captured
						// at snapshot time; an adapter captured at 2 and now at 0 gets
						// position="0". A new adapter has no capture info, so this is skipped for
						// it.
						if (newIdx != info.Position)
						{
							XmlAttribute positionAttribute = CreateAttribute( this, serviceNode, "position" );
							positionAttribute.InnerText = newIdx.ToString();
							serviceNode.Attributes.Append( positionAttribute );
							dontRemove = true;
						}
					}

					// Attributes are not child nodes, so a "modify" element holding only its
					// action attribute is removed.
					if( serviceNode.ChildNodes.Count == 0 && !newAdapter && !dontRemove && !SerializeAllProperties)					
					{
						parentNode.RemoveChild (serviceNode);
						return;
					}
				}
			}
			else if( service is TmServiceComponent || service is TmExplorer )
			{
                // If this is a TmManager, we should always serialize it.  But if it has no
                // ServiceAdapters, we should remove it from the XmlDocument to keep the
                // document clean

			    XmlNode serviceNode = null; // If was even serialized, this is the xml node for it
			    // A manager or explorer element that ended up with no child elements is removed;
			    // its attributes do not count.
			    foreach( XmlNode node in parentNode.ChildNodes )
			        if( node.LocalName == name )
			        {
			            serviceNode = node;
			            break;
			        }

			    if (serviceNode != null && serviceNode.ChildNodes.Count == 0)
			        parentNode.RemoveChild( serviceNode );
			}
		} // Serialize

		/// <summary>
		/// Applies the entries in document order; a missing action means modify, and comments are
		/// skipped. Positions are only collected here and applied after all entries, so each index
		/// refers to the collection after every add and remove.
		/// </summary>
		private void ProcessAdapters(AdapterCollection adapters, XmlNode collectionNode )
		{
			// Create a list to hold the indexes for serviceadapters that we modify or add
			IDictionary adapterIdxs = new Hashtable ();

			foreach (XmlNode node in collectionNode.ChildNodes)
			{
			    if (node.NodeType == XmlNodeType.Comment)
			        continue;
                
                int adapterIdx = -1;
				ServiceAdapter adapter = null;
				
				XmlAttribute attr = node.Attributes["action"];
				// Action values are matched case-insensitively: "Add", "ADD" and "add" behave
				// alike.
				if (attr == null || attr.InnerText.ToLower() == "modify")
				{
					// We simply pass the collectionNode as the adapters parameter to ModifyAdapter;
					// ModifyAdapter expects an AdapterCollection parameters, but the implementation
					// through the ToString chain does not depend on the type so we can do this.
					adapter = ModifyAdapter (adapters, node, ref adapterIdx);
				}
				else if (attr.InnerText.ToLower() == "add")
				{
					adapter = AddAdapter (adapters, node, ref adapterIdx);
				}
				else if (attr.InnerText.ToLower() == "remove")
				{
					RemoveAdapter (adapters, node);
					continue;  // we dont' want to try to set the index for this adapter
				}

				// An adapter without a usable position (index -1) stays where the add or modify
				// left it.
				if (adapter != null && adapterIdx >= 0)
				{
					//create a dictionary to keep track of all the serviceadapter indexes that were affected
					if (adapterIdxs.Contains (adapter))
						adapterIdxs[adapter] = adapterIdx;
					else
						adapterIdxs.Add (adapter, adapterIdx);
				}
			}
			//Now walk the AdapterCollection and see if any of the adapters need to be moved
			ServiceAdapter[] adapterList = new ServiceAdapter[adapters.Count];
			
			// The adapters are copied to an array first because MoveTo reorders the collection,
			// which the loop would otherwise be enumerating.
			int index = 0;
			foreach (ServiceAdapter adapter in adapters)
			{
				adapterList[index++] = adapter;
			}
			
			foreach (ServiceAdapter adapter in adapterList)
			{
				if (adapterIdxs.Contains(adapter))
					adapters.MoveTo( adapter, (int) adapterIdxs[adapter]);
			}
		}
				
		/// <summary>
		/// Returns the first adapter whose name matches exactly, case-sensitive, or null if none
		/// does.
		/// </summary>
		private ServiceAdapter FindAdapter( AdapterCollection adapters, string adapterName )
		{
			foreach (ServiceAdapter adapter in adapters)
				if (adapter.AdapterName.Equals (adapterName))
					return adapter;
			return null;
		}
		
		/// <summary>
		/// Records the sate of a component at this point in time so that any future serializations
		/// will diff this saved snapshot and only serialize the changes.
		/// </summary>
		/// <param name="service"></param>
		public void Snapshot ( object service )
		{
			SnapshotComponent ( service );
		}

		/// <summary>
		/// Serializes the passed in object using the serializer associated with the 
		/// base object type for that object and one other parameter.
		/// </summary>
		/// <param name="manager">Current serialization manager.</param>
		/// <param name="value">Type base object type for object to serialize.</param>
		/// <returns>Does not return an object.  Most serialization managers
		/// return an object of some type, but we dump our output to an xml file
		/// and therefore don't need to return anything.</returns>
		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			// Only a BaseServiceManager is written; any other value writes nothing. The result is
			// always null because the output goes into the document on the context stack.
			if( value is global::Agilent.TMDeveloper.ComponentModel.BaseServiceManager )
			{
				BaseServiceManager mgr = (BaseServiceManager)value;

				// This must be the XmlNode pushed by Serialize(mgr, configuration); the root
				// element is appended to it.
				XmlNode root = (XmlNode) manager.Context.Current;

				// The format is pushed for the base writer: no namespaces, property names as
				// element names, and type attributes carrying both assembly and type name. It is
				// popped in finally so the stack stays balanced after a failure.
				XmlFormatContext format = new XmlFormatContext();
				format.SuppressAllNamespaces = true;
				format.UsePropertyNamesForElements = true;
				format.TypeFormat = XmlFormatContext.TypeAttributeFormat.AttributeWithAssemblyAndTypeName;
				manager.Context.Push (format);

				XmlNode mgrNode = null;
				try
				{
					// Create the root serialization element
					mgrNode = base.CreateElement (this, RootName);
					root.AppendChild (mgrNode);
				    foreach( object service in mgr.GetServices(SerializeExplorers))
				    {
				        Serialize( service, mgrNode);
				    }
				}
				finally
				{
					manager.Context.Pop ();
				}
			}
			return null;
		}

		/// <summary>
		/// Deserializes an xml representation of a certain format into an associated object
		/// representation.
		/// </summary>
		/// <param name="manager">Current serialization manager.</param>
		/// <param name="xml">xml representation of the object.</param>
		/// <returns>This method does not return anything because we deserialize
		/// to a manager object that is already established.  Additionally, the
		/// service serialization architecture doesn't support stand-alone
		/// deserialization.
		/// </returns>
		public override object Deserialize(IDesignerSerializationManager manager, object xml)
		{
			return null;
		}

        protected internal void ClearSnapshot()
        {
            m_Snapshot = null;
        }


		/// <summary>
		/// Replaces the descriptor of each property that has a non-null snapshot value, and leaves
		/// all others as they are. A component with no snapshot is untouched. Replacements are
		/// gathered first because the dictionary cannot change while its keys are enumerated.
		/// </summary>
		private void FilterHelper( object component, IDictionary properties )
		{
			IDictionary replacements = new Hashtable();
			foreach( string key in properties.Keys )
			{
				PropertyDescriptor descriptor = properties[key] as PropertyDescriptor;
			    if (descriptor != null)
			    {
			        IDictionary props = (IDictionary) m_Snapshot[component];

			        if (props != null)
			        {
			            object defaultVal = props[key];

			            // A property whose value was null or was not copied keeps its original
			            // descriptor.
			            if( defaultVal != null )
			            {
				            PropertyDescriptor newDescriptor = new ServiceSerializerPropertyDescriptor( descriptor, defaultVal, m_SerializeAllProperties );
				            replacements.Add(key, newDescriptor );
			            }
			        }
			    }
			}
			foreach( string key in replacements.Keys )
				properties[key] = replacements[key];
		}

		ITmShell TmShell {
			get {
				if ( m_TmShell == null)
					m_TmShell = GetService ( typeof (ITmShell) ) as ITmShell;
				return m_TmShell;
			}
		}

		/// <summary>
		/// The first capture wins, so a later snapshot does not change the recorded position.
		/// </summary>
		private void CaptureAdapter(ServiceAdapter adapter, AdapterCollection coll, TmServiceComponent mgr)
		{
			if (m_CapturedAdapters.Contains (adapter) == false)
				m_CapturedAdapters.Add (adapter, new AdapterCaptureInfo(mgr, coll, coll.IndexOf (adapter)));
		}

		// Create state copy on component that's dirty
		private void SnapshotComponent( object comp )
		{
			// Records copies of a component's visible property values, keyed by component. Adapter
			// collections are walked so that each adapter is captured with its position and
			// snapshotted on its own.
			if (comp == null)
				return;

			// Only the first snapshot of a component is kept; later calls for it return here.
			if (m_Snapshot.Contains (comp) == true)
				return;

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( comp );

			// A component with no properties is not recorded, so Serialize later treats such an
			// adapter as new.
			if (properties.Count == 0)
				return;

			m_Snapshot.Add( comp, new Hashtable() );

            foreach (PropertyDescriptor property in properties)
            {
                if (property.Attributes.Contains(DesignerSerializationVisibilityAttribute.Hidden))
                {
                    continue;
                }

                object value = property.GetValue(comp);
                if (value == null)
                {
                    continue;
                }
                // The collection itself is not copied. Its owner must be a TmServiceComponent,
                // otherwise the cast throws InvalidCastException.
                if (value is AdapterCollection)
                {
                    AdapterCollection adapters = (AdapterCollection) value;
                    foreach( ServiceAdapter adapter in adapters)
                    {
                        TmServiceComponent mgr = (TmServiceComponent) comp;
                        CaptureAdapter (adapter, adapters, mgr);
                        SnapshotComponent( adapter );
                    }
                    continue;
                }
                // A read-only content property is snapshotted as a separate component, keyed by
                // its value object.
                if (property.IsReadOnly && property.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content))
                {
                    SnapshotComponent(value);
                    continue;
                }
                object newObj = null;
                // Cloning keeps the stored value from following later changes to the live object,
                // and boxing already copies a value type. Other reference values are not recorded.
                if (value is ICloneable)
                {
                    newObj = ((ICloneable) value).Clone();
                }
                else if (value is ValueType)
                {
                    newObj = value;
                }
                if (newObj == null)
                {
                    continue;
                }
                IDictionary values = (IDictionary) m_Snapshot[comp];
                values.Add(property.Name, newObj);
            }
        }

		/// <summary>
		/// The name as given is tried first. A name without a comma, meaning no assembly, is then
		/// looked up in two fixed assemblies; anything still unresolved throws.
		/// </summary>
		private Type ResolveAdapterType( string typeName )
		{
			Type type = null;
			Assembly asm = null;
			bool defaultAdapter;

			type = Type.GetType (typeName, false);
			if (type != null)
				return type;

			// Currently we assume that anything that has a type name without the assembly specified is a core implementation and
			// we should try and resolve it out of TMDE and the standard adapters.
			defaultAdapter = (typeName.IndexOf (",") < 0);
			
			if (defaultAdapter)
			{
				// Assembly.Load throws if the assembly cannot be found, so the next assembly is
				// not tried.
				asm = Assembly.Load ( "Agilent.TMDeveloper.ComponentModel.Services, Version=3.20.0.0, Culture=neutral, PublicKeyToken=66d10a1c8bddf6f9" );
				type = asm.GetType (typeName, false);
				if (type != null)
					return type;		

				asm = Assembly.Load ( "Agilent.TMAdapters.Standard, Version=3.20.0.0, Culture=neutral, PublicKeyToken=66d10a1c8bddf6f9" );
				type = asm.GetType (typeName, false);
				if (type != null)
					return type;		

				// Finally, fail on anything that doesn't fit the pattern
			}
			if (type == null)
				throw new Exception (String.Format ("Failed to load type, {0}", typeName ));

			//We shouldn't be able to get here...but a compiler warning is a compiler warning
			return null;
		}


		/// <summary>
		/// The element name is the adapter name, and the type attribute is required: without it
		/// nothing is added and null is returned. The adapter joins the collection before its
		/// properties are set. Its position comes back through adapterIndex, which stays -1 without
		/// one.
		/// </summary>
		private ServiceAdapter AddAdapter (AdapterCollection adapters, XmlNode adapterNode, ref int adapterIndex)
		{
			XmlAttribute type = adapterNode.Attributes["type"];
			XmlAttribute position = adapterNode.Attributes["position"];
			
			if (type == null)
				return null;

			string adapterName = adapterNode.LocalName;

			string typeName = type.InnerText;

			Type serviceType = ResolveAdapterType (typeName);

			// A type that does not derive from ServiceAdapter gives null, and nothing is added.
			ServiceAdapter sa = Activator.CreateInstance (serviceType) as ServiceAdapter;

			if( sa != null )
			{
				//When serializing an adapter, the adapter name has changed, and
				//any other attribute that has changed will be written; so it's
				//safe to walk across and call the set_ method on any elements contained
				//under the adapter node.
			    IContainer container = adapters;
			    container.Add(sa, adapterName);
			    DeserializeProperties( adapterNode.ChildNodes, sa );

			    if (position != null)
			    {
			        adapterIndex = GetIndex(position.InnerText);
			    }
			}
			return sa;
		}

		/// <summary>
		/// Null or "" gives -1, and "3" gives 3. A non-number or a negative number is passed to
		/// ReportError, which rethrows, so neither comes back as -1.
		/// </summary>
		private int GetIndex(string position)
		{
			int result = -1;
			if (String.Compare (position, string.Empty) > 0)
			{
				try
				{
					result = int.Parse (position);
					if (result < 0)
						throw new Exception(string.Format("Position attribute, {0}, is out of range. Must be a valid index in a zero-based collection.",result));
				}
				catch (Exception ex)
				{
					( this as IDesignerSerializationManager ).ReportError ( ex );
				}
			}
			return result;
		}


		/// <summary>
		/// A name that matches no adapter is ignored.
		/// </summary>
		private void RemoveAdapter (AdapterCollection adapters, XmlNode adapterNode)
		{
			// we get the adapter name from the xml node's name
			ServiceAdapter sa = FindAdapter (adapters, adapterNode.LocalName);
			if (sa != null)
				adapters.Remove (sa);
		}

		/// <summary>
		/// The element name selects the adapter by AdapterName. A position, if present, is returned
		/// for ProcessAdapters to apply after all entries.
		/// </summary>
		private ServiceAdapter ModifyAdapter (AdapterCollection adapters, XmlNode adapterNode, ref int adapterIndex )
		{
			ServiceAdapter sa = FindAdapter (adapters, adapterNode.LocalName);

			if (adapterNode.Attributes["position"] != null)
			{
				adapterIndex = GetIndex (adapterNode.Attributes["position"].InnerText);
			}

			DeserializeProperties(adapterNode.ChildNodes, sa);

			return sa;
		}

		private void ProcessManagerNode (XmlNode mgrNode)
		{
			// Get the type
			XmlAttribute typeAttribute = mgrNode.Attributes["type"];
		}
	} // class ServiceSerializer
}
