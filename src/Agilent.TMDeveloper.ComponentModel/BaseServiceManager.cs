using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.InstrumentIO.App_Config;
using Agilent.TMFramework.ComponentModel.Services.Data;
using Agilent.TMFramework.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Serialization;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Xml;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Text;

namespace Agilent.TMDeveloper.ComponentModel
{
/// <summary>
/// Summary description for BaseServiceManager.
/// </summary>
[ToolboxItem(true)]
[DesignerCategory("Code")]
[Designer(typeof(Agilent.TMDeveloper.ComponentModel.Services.Utility.BaseServiceManagerDesigner))]
public partial class BaseServiceManager : Component, ITmServiceManager, IServiceContainer, IServiceProvider
{

	#region Fields
    private readonly IServiceProvider m_parentProvider;
    private TmContainer m_ActivatedManagers;
    private ServiceContainer m_serviceContainer;
    /// <summary>
    /// Holds explorer services kept apart from m_ActivatedManagers. It is set to null on dispose.
    /// </summary>
    private ArrayList m_Explorers;
    private ServiceSerializer m_Serializer;
    private XmlDocument m_SystemConfiguration;
    private XmlDocument m_UserConfiguration;
    #endregion


	#region Properties
    [Browsable(false)]
    public ServiceContainer ServiceContainer
    {
        get
        {
            // Created on first use. With a parent provider, lookups this container cannot satisfy
            // go to that parent. This getter is not under the lock, only GetService is.
            if (m_serviceContainer == null)
            {
                if (m_parentProvider == null)
                {
                    m_serviceContainer = new ServiceContainer();
                }
                else
                {
                    m_serviceContainer = new ServiceContainer(m_parentProvider);
                }
            }
            return m_serviceContainer;
        }
    }
    /// <summary>
    /// Determines the service that manages the station equipment.
    /// </summary>
    /// <value>The equipment manager service.</value>
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public virtual EquipmentManager EquipmentManager
    {
        get
        {
            // Each service property resolves through GetService, so the first read creates and
            // configures the service.
            return (EquipmentManager)GetService(typeof(EquipmentManager));
        }
    }
    /// <summary>
    /// Determines the service that configures CLS compliant data file access using Xml.
    /// </summary>
    /// <value>The Xml data file manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual EquipmentConfigurationXmlFileAdapter EquipmentConfigurationXmlFileAdapter
    {
        get
        {
            // as yields null when the entry under "LocalConfiguration" is some other type.
            // CreateService sets up this key.
            return EquipmentManager.EquipmentConfigurationAdapters["LocalConfiguration"] as EquipmentConfigurationXmlFileAdapter;
        }
    }
    /// <summary>
    /// Determines the service that creates objects using the standard driver technology
    /// </summary>
    /// <value>The Windows standard driver manager service.</value>
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public virtual StandardDriverTechnologyAdapter StandardDriverTechnologyAdapter
    {
        get
        {
            return EquipmentManager.DriverTechnologyAdapters["StandardDriverTechnologyAdapter"] as StandardDriverTechnologyAdapter;
        }
    }
    /// <summary>
    /// Determines the service that allows access to the TestEnivronment (i.e., the executive).
    /// </summary>
    /// <value>The test environment manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual TestEnvironmentManager TestEnvironmentManager
    {
        get
        {
            return (TestEnvironmentManager)GetService(typeof(TestEnvironmentManager));
        }
    }
    /// <summary>
    /// Determines the service for creating components for the instrument driver technology.
    /// </summary>
    /// <value>The instrument driver component manager service.</value>
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public virtual ComponentManager ComponentManager
    {
        get
        {
            return (ComponentManager)GetService(typeof(ComponentManager));
        }
    }
    /// <summary>
    /// Determines the default file system adapter of the component manager service.
    /// </summary>
    /// <value>The component file system adapter.</value>
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public virtual ComponentFileSystemAdapter ComponentFileSystemAdapter
    {
        get
        {
            return ComponentManager.Adapters["Default"] as ComponentFileSystemAdapter;
        }
    }
    /// <summary>
    /// Determines the service for accessing calibration data.
    /// </summary>
    /// <value>The measurement calibration data manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual CalibrationDataManager CalibrationDataManager
    {
        get
        {
            return (CalibrationDataManager)GetService(typeof(CalibrationDataManager));
        }
    }

    /// <summary>
    /// Determines the service for accessing test configuration data.
    /// </summary>
    /// <value>The test configuration data manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ConfigurationDataManager ConfigurationDataManager
    {
        get
        {
            return (ConfigurationDataManager)GetService(typeof(ConfigurationDataManager));
        }
    }
    /// <summary>
    /// Determines the service that configures CLS compliant data file access using applications settings.
    /// </summary>
    /// <value>The app config data file manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ConfigurationDataAppConfigFileAdapter ConfigurationDataAppConfigFileAdapter
    {
        get
        {
            return ConfigurationDataManager.Adapters["AppConfigAdapter"] as ConfigurationDataAppConfigFileAdapter;
        }
    }
    /// <summary>
    /// Determines the service that configures CLS compliant data file access using Xml.
    /// </summary>
    /// <value>The Xml data file manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ConfigurationDataFileSystemAdapter ConfigurationDataFileSystemAdapter
    {
        get
        {
            return ConfigurationDataManager.Adapters["Default"] as ConfigurationDataFileSystemAdapter;
        }
    }
    /// <summary>
    /// Determines the service for accessing test configuration data.
    /// </summary>
    /// <value>The test configuration data manager service.</value>
    [Obsolete("Use 'TmDataManager' instead")]
    [Browsable(false)]
    public virtual TmDataManager DrivingDataManager
    {
        // Resolves the same TmDataManager instance as the TmDataManager property.
        get
        {
            return (TmDataManager)GetService(typeof(TmDataManager));
        }
    }
    /// <summary>
    /// Determines the service for accessing test configuration data.
    /// </summary>
    /// <value>The test configuration data manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual TmDataManager TmDataManager
    {
        get
        {
            return (TmDataManager)GetService(typeof(TmDataManager));
        }
    }
    /// <summary>
    /// Determines the service used to manage test results.
    /// </summary>
    /// <value>The results manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ResultsManager ResultsManager
    {
        get
        {
            return (ResultsManager)GetService(typeof(ResultsManager));
        }
    }

    /// <summary>
    /// Determines the service that manages resource names.
    /// </summary>
    /// <value>The resource name manager.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ResourceNameManager ResourceNameManager
    {
        get
        {
            return (ResourceNameManager)GetService(typeof(ResourceNameManager));
        }
    } 
    /// <summary>
    /// Determines the service used to manage run information.
    /// </summary>
    /// <value>The run info manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual RunInfoManager RunInfoManager
    {
        get
        {
            return (RunInfoManager)GetService(typeof(RunInfoManager));
        }
    }

    /// <summary>
    /// Determines the service used to pause and resume an active test run.
    /// </summary>
    /// <value>The pause manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual PauseManager PauseManager
    {
        get
        {
            return (PauseManager) GetService(typeof(PauseManager));
        }
    }
 
    /// <summary>
    /// Determines the service used to manage test status.
    /// </summary>
    /// <value>The test status manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual TestStatusManager TestStatusManager
    {
        get
        {
            return (TestStatusManager)GetService(typeof(TestStatusManager));
        }
    }

    /// <summary>
    /// Determines the service that provides lazy instrument driver assembly references.
    /// </summary>
    /// <value>The TM designer support service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual TmDesignerSupportService TmDesignerSupportService
    {
        get
        {
            return (TmDesignerSupportService)GetService(typeof(TmDesignerSupportService));
        }
    }

    /// <summary>
    /// Determines the service used by an application to display its components.
    /// </summary>
    /// <value>The component explorer service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ComponentExplorer ComponentExplorer
    {
        get
        {
            return (ComponentExplorer)GetService(typeof(ComponentExplorer));
        }
    }

    /// <summary>
    /// Determines the service used by an application to display its equipment settings.
    /// </summary>
    /// <value>The equipment explorer service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual EquipmentExplorer EquipmentExplorer
    {
        get
        {
            return (EquipmentExplorer)GetService(typeof(EquipmentExplorer));
        }
    }

	/// <summary>
	/// Determines the service used by an application to display its output file data.
	/// </summary>
	/// <value>The data explorer service.</value>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[TypeConverter(typeof(FrameworkItemTypeConverter))]
	public virtual DataExplorer DataExplorer
	{
		get
		{
			return (DataExplorer)GetService(typeof(DataExplorer));
		}
	}

    /// <summary>
    /// Determines the service that manages user interface dialogs.
    /// </summary>
    /// <value>The UI manager service.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual UIManager UIManager
    {
        get
        {
            return (UIManager)GetService(typeof(UIManager));
        }
    }

    /// <summary>
    /// Determines the service that evaluates a math expression.
    /// </summary>
    /// <value>The expression manager.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual ExpressionManager ExpressionManager
    {
        get
        {
            return (ExpressionManager)GetService(typeof(ExpressionManager));
        }
    }

    /// <summary>
    /// Determines the service that can evaluate measurements using test limits and return a pass-fail result.
    /// </summary>
    /// <value>The judgment manager.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(FrameworkItemTypeConverter))]
    public virtual JudgmentManager JudgmentManager
    {
        get
        {
            return (JudgmentManager)GetService(typeof(JudgmentManager));
        }
    }
    #endregion


    #region Constructors
    public BaseServiceManager(IContainer container)
    {
        // The manager joins the container, and so gets its site, before Initialize and MakeDefault
        // run.
        container.Add(this);
        Initialize();
    }
    public BaseServiceManager()
    {
        Initialize();
    }
    public BaseServiceManager(IServiceProvider parentProvider)
    {
        m_parentProvider = parentProvider;
        Initialize();
    }
    #endregion


    #region Methods
    protected virtual void MakeDefault()
    {
        // The first manager constructed becomes the process-wide default. Later managers never
        // replace a default that is already set.
        if (!TmDefaultServiceProvider.HasDefaultServiceProvider)
        {
            TmDefaultServiceProvider.DefaultServiceProvider = this;
        }
    }
    protected virtual void RemoveDefault()
    {
        if (TmDefaultServiceProvider.HasDefaultServiceProvider && TmDefaultServiceProvider.DefaultServiceProvider == this)
        {
            TmDefaultServiceProvider.DefaultServiceProvider = null;
        }
    }
	private static Stream GetServiceConfiguration(Type formType, string serviceManagerName, string resourceKey)
	{
		// Null and empty names are rejected, and both raise ArgumentNullException. String.Compare
		// against String.Empty returns 0 for an empty string and a negative value for null, so the
		// <= 0 test catches both.
		if (formType == null)
		{
			throw new ArgumentNullException("formType", "Need the Type of the Windows Forms application that is using the service manager to be configured.");
		}
		else if (String.Compare(serviceManagerName, String.Empty) <= 0)
		{
			throw new ArgumentNullException("serviceManagerName","Need the field name of the service manager child component used by the Windows Forms application.");
		}

		ResourceManager resourceManager = new ResourceManager(formType);
		if (resourceManager != null)
		{
			// For example, serviceManagerName "serviceManager1" with resourceKey
			// "SystemConfigurationFile" looks up "serviceManager1.SystemConfigurationFile" in the
			// form's resources.
			string identifier = String.Format("{0}.{1}", serviceManagerName, resourceKey);
			string resource = resourceManager.GetString(identifier);
			// A missing or empty resource string fails this test, and the method returns null.
			if (String.Compare(resource, String.Empty) > 0)
			{
				// Is the resource pointing to a file in the file system or to an embedded resource?
				const string resourcePreamble = "res://";
				if (resource.StartsWith(resourcePreamble))
				{
					// Need to load the service configuration from an embedded resource.
					string manifestName = String.Concat(formType.Namespace, "." + resource.Substring(resourcePreamble.Length));
					Stream fileStream = formType.Assembly.GetManifestResourceStream(manifestName);
					return fileStream;
				}
				else
				{
					// Need to load the service configuration from the file system.
					Stream fileStream = File.OpenRead(resource);
					return fileStream;
				}
			}
		}

		return null;
	}
    /// <summary>
    /// Gets the service of the given type.
    /// </summary>
    /// <remarks>
    /// This is the primary means of acquiring services in the TM SDNET Framework,
    /// and should only be called on objects implementing ITmServiceManager.
    /// It will create a service instance if one has not yet been created.
    /// </remarks>
	public virtual object GetService(Type serviceType)
	{
		// Serializes lookups so two threads cannot create and configure the same service twice.
		// Code that locks this instance elsewhere contends with every service lookup.
		lock(this)
		{
			// Returns null before the container or site is consulted, so a parent provider's menu
			// command service is never handed out.
			if (serviceType == typeof(IMenuCommandService))
			{
				return null;
			}
			else if (serviceType == typeof(ITmServiceManager))
			{
				return this;
			}
			else if (serviceType == typeof(IServiceContainer))
			{
				return this;
			}
			else
			{
				// A service already in the container is returned as it is. Configuration runs only
				// here, on first creation. Services added through AddService, or created before a
				// Load*Configuration call, never receive system or user settings from this
				// manager.
				object service = ServiceContainer.GetService(serviceType);
				if (service == null)
				{
					service = CreateService(serviceType);
					if (service == null)
					{
						// This is the fallback when CreateService has no branch for the type or
						// its construction threw. The serializer builds the service from the
						// system configuration document, which is null if none was loaded. Only
						// this path adds the new instance to the container itself.
						service = Serializer.CreateService(ServiceConfiguration, serviceType);
						if (service != null) ServiceContainer.AddService(serviceType, service);
					}

					if (service != null)
					{
						PreConfigureService(service);

						// Apply the system configuration first, then take a snapshot of the service.
						ApplySystemConfiguration(service);
						// The snapshot is taken between the two configuration passes, so it holds
						// the system-configured state without user settings. Taking it after
						// ApplyUserConfiguration would fold the user values into it.
						SnapshotService(service);

						// Then configure service based on user settings.
						ApplyUserConfiguration(service);
						PostConfigureService(service);

						// Keep an index of all the currently activated services.
						if (service is TmServiceComponent && ((TmServiceComponent)service).Site == null)
						{
							m_ActivatedManagers.Add((TmServiceComponent)service, service.GetType().FullName);
						}
						// Keep an index of explorer services. Do not want to serialize them.
						else if (service is TmExplorer)
						{
							m_Explorers.Add(service);
						}
					}

					// The caller gets whatever the service container holds for serviceType after
					// configuration, not the local instance. This method never adds an instance
					// from CreateService to the container. If nothing else registered one, this
					// returns null and the lookup falls through to the site below.
					service = ServiceContainer.GetService(serviceType);;
				}

				if (service == null)
				{
					// The last resort is the component's own site. Component.GetService returns
					// null when there is no site.
					service = base.GetService(serviceType);
				}

				return service;
			}
		}
	}
	/// <summary>
	/// Reads the form resource "&lt;serviceManagerName&gt;.SystemConfigurationFile" and returns
	/// null when it is absent or empty.
	/// </summary>
	public static Stream GetSystemServiceConfiguration(Type formType, string serviceManagerName)
	{
		return GetServiceConfiguration(formType, serviceManagerName, "SystemConfigurationFile");
	}
	public static Stream GetUserServiceConfiguration(Type formType, string serviceManagerName)
	{
		return GetServiceConfiguration(formType, serviceManagerName, "UserConfigurationFile");
	}
	/// <summary>
	/// Creates a client sink channel in the .NET channel services of the current application domain.
	/// </summary>
	/// <remarks>
	/// This is not a .NET Framework API method, but a convenient for this class. This method will create,
	/// then register a new channel in the .NET channel services for the current application domain.
	/// Callers are unlikely to call this method, and should use the RegisterClientSinkChannel method found
	/// in the NET Wrapper TM Developer Reference Classes. This allows easier access to the .NET Channel
	/// Services using Visual Basic. Both methods perform the same thing, but the method in NET Wrapper
	/// is easier to use in Visual Basic than the method found below.
	/// </remarks>
	public static void RegisterClientSinkChannel()
	{
		try
		{
            Hashtable properties = new Hashtable();
            properties["name"] = null;
            // Port 0 lets the runtime pick a free port, so several processes can register this
            // channel without clashing on a fixed port.
            properties["port"] = 0;

            TcpChannel channel = new TcpChannel(properties, null, null);
            ChannelServices.RegisterChannel(channel);
		}
		catch (Exception)
		{
			throw;
		}
	}
	/// <summary>
	/// Returns a list of all the service currently known to the service manager.
	/// </summary>
	/// <remarks>
	/// This operation can be used to find a service other than using IServiceProvider.GetService and specifying
	/// the service type. This can be used when the Type of a service is unknown, such as when the user of a
	/// service creates their own interface, but the service hands back an instance of the user interface.
	/// </remarks>
	/// <param name="includeExplorers">Indicates whether to include TM explorers in the list of components.</param>
	/// <returns></returns>
	public ICollection GetServices(bool includeExplorers)
	{
		if (includeExplorers)
		{
			ArrayList services = new ArrayList();
			// Copies into a fresh list and skips duplicates. Contains is linear, so this is
			// quadratic in the number of services.
			foreach (IComponent service in m_ActivatedManagers.Components)
			{
				if (!services.Contains(service))
				{
					services.Add(service);
				}
			}

			foreach (TmExplorer explorer in m_Explorers)
			{
				if (!services.Contains(explorer))
				{
					services.Add(explorer);
				}
			}
			return services;
		}
		else
		{
			// Explorers are absent here because they are kept only in m_Explorers.
			return m_ActivatedManagers.Components;
		}
	}
	/// <summary>
	/// Activate all core services.
	/// </summary>
	/// <remarks>
	/// This method is equivalent to calling GetService with each available service in the main
	/// TM C# Developer Reference.
	/// 
	/// Services are created and remoted in no specific order. This is intentional in order to discover
	/// subtle interdependency issues. In most environments, services should be called on-demand rather
	/// than creating them all at once or when an application is created.
	/// </remarks>
	public virtual void ActivateServices()
	{
		// Each service is created and configured once, and later calls reuse the container's
		// instance. LoggingExplorer, ConnectionExplorer and JudgmentManager are not activated here
		// and stay on demand.
		GetService(typeof(EquipmentManager));
		GetService(typeof(Agilent.TMDeveloper.ComponentModel.Services.Station.IOManager));
		GetService(typeof(Agilent.TMDeveloper.ComponentModel.Services.VirtualizingManager));
		GetService(typeof(ComponentManager));
		GetService(typeof(CalibrationDataManager));
		GetService(typeof(TmDataManager));
		GetService(typeof(ResourceNameManager));
		GetService(typeof(ExpressionManager));
		GetService(typeof(ResultsManager));
		GetService(typeof(RunInfoManager));
		GetService(typeof(TestEnvironmentManager));
		GetService(typeof(TestStatusManager));
		GetService(typeof(UIManager));
		GetService(typeof(ConfigurationDataManager));
        GetService(typeof(PauseManager));
		GetService(typeof(Agilent.TMDeveloper.ComponentModel.Services.Utility.TmDesignerSupportService));
		GetService(typeof(ComponentExplorer));
		GetService(typeof(DataExplorer));
		GetService(typeof(EquipmentExplorer));
	}
	/// <summary>
	/// Only services created after this call are configured from the new document. Existing
	/// services keep their settings.
	/// </summary>
	public void LoadUserConfiguration(string filename)
	{
		// The old user configuration is replaced before loading. An empty filename, a zero-length
		// file or a load error therefore leaves an empty document, not the previous one.
		this.m_UserConfiguration = new XmlDocument();

		LoadConfiguration(filename, this.m_UserConfiguration);
	}

	/// <summary>
	/// Loads the user configuration from a binary style stream.
	/// </summary>
	/// <param name="stream"></param>
	/// <remarks>
	/// The provided stream must be in Xml format. The stream will be wrapped in an Xml documented.
	/// </remarks>
	public void LoadUserConfiguration(Stream stream)
	{
		// A null stream leaves the current configuration untouched, unlike the filename overload.
		if (stream == null)
		{
			return;
		}

		this.m_UserConfiguration = new XmlDocument();
		// Without a resolver, external DTDs and entities referenced by the document are not
		// fetched.
		m_UserConfiguration.XmlResolver = null;
		m_UserConfiguration.Load(stream);
	}

	/// <summary>
	/// Loads the user configuration from the provided Xml document.
	/// </summary>
	/// <param name="configuration">The user configuration as an Xml document.</param>
	public void LoadUserConfiguration(XmlDocument configuration)
	{
		// Stores the caller's document by reference, so edits the caller makes later are seen by
		// services created afterwards.
		this.m_UserConfiguration = configuration;
	}

	/// <summary>
	/// Loads the service configuration contained within an Xml document
	/// </summary>
	/// <param name="filename">The filename.</param>
	public void LoadSystemConfiguration(string filename)
	{
		// Replaced first, as in the user filename overload. This document is also what
		// Serializer.CreateService reads in GetService.
		m_SystemConfiguration = new XmlDocument();

		LoadConfiguration(filename, m_SystemConfiguration);
	}

	/// <summary>
	/// Loads the service configuration contained within an Xml document.
	/// </summary>
	/// <param name="stream">The stream.</param>
	public void LoadSystemConfiguration(Stream stream)
	{
		if (stream == null)
		{
			return;
		}

		m_SystemConfiguration = new XmlDocument();
		m_SystemConfiguration.XmlResolver = null;
		m_SystemConfiguration.Load(stream);
	}

	/// <summary>
	/// Loads the service configuration contained within an Xml document
	/// </summary>
	/// <param name="configuration">The configuration.</param>
	public void LoadSystemConfiguration(XmlDocument configuration)
	{
		m_SystemConfiguration = configuration;
	}

	/// <summary>
	/// Saves all user configuration data to an xml dom document.
	/// </summary>
	/// <returns>The Xml DOM document.</returns>
	public virtual XmlDocument Save()
	{
		XmlDocument document = new XmlDocument();
		Serializer.Serialize(this, document);

		// Add back any user data in custom user configuration settings that are other
		// than what the service manager needs to configured existing services.
		if (document != null)
		{
			// Top-level user nodes whose local name equals the short type name of an active
			// service or explorer are not copied. All other nodes are carried over. For example,
			// with a ResultsManager active, a <ResultsManager> node is dropped and a <MySettings>
			// node is appended to the saved root. If the serializer produced no root element,
			// nothing is copied.
			if (document.DocumentElement != null && UserConfiguration != null && UserConfiguration.DocumentElement != null)
			{
				XmlNode root = document.DocumentElement;
				XmlNode userRootNode = UserConfiguration.DocumentElement;
				foreach (XmlNode node in userRootNode.ChildNodes)
				{
					bool configurable = false;
					// The service list is rebuilt for every user node, so the cost grows with
					// nodes times services.
					foreach (object instance in this.GetServices(true))
					{
						if (instance.GetType().Name.Equals(node.LocalName))
						{
							configurable = true;
							break;
						}
					}

					if (!configurable)
					{
						// Import the child node into the new document.
						XmlNode importedNode = document.ImportNode(node, true);
						document.DocumentElement.AppendChild(importedNode);
					}
				}

			}
		}

		return document;
	}
	#endregion


    #region Properties
    /// <summary>
    /// Gets the service configuration.
    /// </summary>
    /// <value>The service configuration.</value>
    protected XmlDocument ServiceConfiguration
    {
        get
        {
            return m_SystemConfiguration;
        }
    }

	/// <summary>
	/// Gets the user configuration.
	/// </summary>
	/// <value>The user configuration.</value>
	public XmlDocument UserConfiguration
	{
		get
		{
			return m_UserConfiguration;
		}
	}
    /// <summary>
    /// Gets the serializer used to serialize and deserialize services.
    /// </summary>
    /// <value>The serializer.</value>
    protected ServiceSerializer Serializer
    {
        get
        {
            if (m_Serializer == null)
            {
                m_Serializer = CreateSerializer(this);
            }
            return m_Serializer;
        }
    }
    #endregion


    #region Helper Methods
    private void LoadConfiguration(string filename, XmlDocument configuration)
	{
		// Null and empty filenames both compare <= 0 and are ignored.
		if (String.Compare(filename, String.Empty) <= 0)
		{
            return;
		}

        FileStream fileStream = null;

        try
        {
            // OpenOrCreate turns a missing file into an empty one on disk, which then takes the
            // zero-length return. The finally block closes this probe stream before XmlDocument
            // reopens the file by name.
            fileStream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
            if (fileStream.Length == 0)
            {
                return;
            }
        }
        finally
        {
            if (fileStream != null)
                fileStream.Close();
        }
		try
		{
			configuration.XmlResolver = null;
			// Parse errors go to the serializer's designer serialization manager and are not
			// thrown to the caller.
			configuration.Load(filename);
		}
		catch (Exception e)
		{
			((IDesignerSerializationManager)Serializer).ReportError(e);
		}
	}
	private void ApplySystemConfiguration(object service)
	{
		if (m_SystemConfiguration != null)
		{
			Serializer.Configure(service, m_SystemConfiguration);
		}
	}
	private void ApplyUserConfiguration(object service)
	{
		if (m_UserConfiguration != null)
		{
			Serializer.Configure(service, m_UserConfiguration);
		}
	}
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			// The Serializer getter creates a serializer if none exists, so disposal may build one
			// just to clear its snapshot.
			m_Explorers = null;
			Serializer.ClearSnapshot();
			m_ActivatedManagers.Dispose();
			// Clears the process-wide default only if it still points at this manager. A manager
			// constructed afterwards can then claim it.
			RemoveDefault();
		}
		base.Dispose( disposing );
	}
	/// <summary>
	/// Creates the appropriate instance of service for this manager.
	/// </summary>
    protected virtual object CreateService(Type type)
	{
        object service = null;

		try
		{
			// Data Management
			//
            if (type == typeof(ComponentManager) || type == typeof(IComponentService))
			{
				ComponentManager fileManager = new ComponentManager(this);
				ComponentFileSystemAdapter xmlFileSystemAdapter = new ComponentFileSystemAdapter();
                TmDeveloperComponentAdapter tmdevAdapter = new TmDeveloperComponentAdapter();
                
				// The "Default" key must stay equal to the one the ComponentFileSystemAdapter
				// property looks up.
				fileManager.Adapters.Add(xmlFileSystemAdapter, "Default");
                fileManager.Adapters.Add(tmdevAdapter, "TMDeveloperAdapter");

				service = fileManager;
			}
            else if (type == typeof(TmDesignerSupportService))
            {
                service = new TmDesignerSupportService(this);
            }

			// User Interface
			//
			else if (type == typeof(LoggingExplorer))
			{
				service = new LoggingExplorer(this);
			}
			else if (type == typeof(ComponentExplorer))
			{
				service = new ComponentExplorer(this);
			}
			else if (type == typeof(EquipmentExplorer))
			{
				service = new EquipmentExplorer(this);
			}
			else if (type == typeof(DataExplorer))
			{
				service = new DataExplorer(this);
			}
			else if (type == typeof(ConnectionExplorer))
			{
				service = new ConnectionExplorer(this);
			}
			// Station Configuration
			//
			else if (type == typeof(ResourceNameManager) || type == typeof(IResourceNameService))
			{
				service = new ResourceNameManager(this);
			}
			else if (type == typeof(EquipmentManager)    || type == typeof(IAssetDescriptorService) || type == typeof(IAssetInformationService) || type == typeof(IEquipmentService) || type == typeof(IDriverSessionService) || type == typeof(IDriverAnalysisService) || type == typeof(IConnectionService))
			{
				EquipmentManager config = new EquipmentManager(this);

				EquipmentConfigurationXmlFileAdapter localAdapter = new EquipmentConfigurationXmlFileAdapter();
				// "LocalConfiguration" and "StandardDriverTechnologyAdapter" must match the
				// lookups in the EquipmentConfigurationXmlFileAdapter and
				// StandardDriverTechnologyAdapter properties.
				localAdapter.AdapterName = "LocalConfiguration";
				config.EquipmentConfigurationAdapters.Add(localAdapter);

				StandardDriverTechnologyAdapter standardDriverTechAdapter  = new StandardDriverTechnologyAdapter();
				config.DriverTechnologyAdapters.Add(standardDriverTechAdapter, "StandardDriverTechnologyAdapter");
				service = config;
			}
			else if (type == typeof(IIOService)          || type == typeof(Agilent.TMDeveloper.ComponentModel.Services.Station.IOManager))
			{
				service = new Agilent.TMDeveloper.ComponentModel.Services.Station.IOManager(this);
			}
			// Virtualizing
			//
			else if (type == typeof(IJediRecorder)          || type == typeof(Agilent.TMDeveloper.ComponentModel.Services.VirtualizingManager))
			{
				service = new VirtualizingManager(this);
			}
			// Data Management
			//
			else if (type == typeof(CalibrationDataManager) || type == typeof(ICalibrationDataService))
			{
				service = new CalibrationDataManager(this);
			}
			// Test Executive
			//
			else if (type == typeof(UIManager) || type == typeof(IUIService))
			{
				service = new UIManager(this);
			}
			else if (type == typeof(TmDataManager)          || type == typeof(ITmDataService) || type == typeof(IDrivingDataService))
			{
				service = new TmDataManager(this);
			}
            else if (type == typeof(ConfigurationDataManager) || type == typeof(IConfigurationDataService))
            {
				ConfigurationDataManager manager = new ConfigurationDataManager(this);
				// The ConfigurationDataFileSystemAdapter and ConfigurationDataAppConfigFileAdapter
				// properties read "Default" and "AppConfigAdapter" back. DefaultSaveAdapter names
				// the first of them.
				manager.Adapters.Add(new ConfigurationDataFileSystemAdapter(), "Default");
				manager.Adapters.Add(new ConfigurationDataAppConfigFileAdapter(), "AppConfigAdapter");
				manager.DefaultSaveAdapter = "Default";

                service = manager;
            }
            else if (type == typeof(ResultsManager) || type == typeof(IResultsService))
            {
                service = new ResultsManager(this);
            }
            else if (type == typeof(RunInfoManager)         || type == typeof(IRunInfoService))
            {
                service = new RunInfoManager(this);
            }
            else if (type == typeof(PauseManager)         || type == typeof(IPauseService))
            {
                service = new PauseManager(this);
            }
            else if (type == typeof(TestStatusManager)      || type == typeof(ITestStatusService))
            {
				// The hash code is thrown away. Reading the property makes the results manager get
				// created and configured before the test status manager is built. That nested
				// GetService call runs inside the lock the outer call already holds, and it works
				// only because a monitor is re-entrant on the same thread.
				ResultsManager.GetHashCode();
                service = new TestStatusManager(this);
            }
			else if (type == typeof(TestEnvironmentManager)  || type == typeof(ITestEnvironmentService))
			{
				service = new TestEnvironmentManager(this);
			}
            else if (type == typeof(ExpressionManager)      || type == typeof(IExpressionService))
            {
                service = new ExpressionManager(this);
            }
            else if (type == typeof(JudgmentManager)        || type == typeof(IJudgmentService))
            {
                service = new JudgmentManager(this);
            }
		}
		catch (Exception e)
		{
			// Construction failures are traced as a warning and swallowed. The null result sends
			// GetService on to the serializer path instead of throwing.
			if (TmTraceSwitch.StationSwitch.TraceWarning)
			{
				Trace.Write(
					new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning,
					e, "An exception was thrown while attempting to create a service of type, " + type.Name + "."));
			}	
		}

		return service;
	}
    /// <summary>
    /// Runs before any configuration is applied, and PostConfigureService runs after the user pass.
    /// Both run only for a service newly created in GetService.
    /// </summary>
    protected virtual void PreConfigureService(object service)
	{
	}
    protected virtual void PostConfigureService(object service)
	{
	}
	private void Initialize()
	{
		m_ActivatedManagers = new TmContainer(this);
		m_Explorers = new ArrayList();
		InitializeComponent();
		MakeDefault();
	}
	private void SnapshotService(object service)
	{
		Serializer.Snapshot(service);
	}
    /// <summary>
    /// Override point for a custom serializer. The Serializer property calls it once, lazily.
    /// </summary>
    protected virtual ServiceSerializer CreateSerializer(IServiceContainer services)
	{
        ServiceSerializer serializer = new ServiceSerializer(this);
		return serializer;
	}
	private void StartRemoteFramework()
	{
		// Starts the remote framework only when no process of that name is running, then waits
		// 3000 ms. Start failures are traced and rethrown.
		Process[] instances = Process.GetProcessesByName(m_remoteFrameworkName);
		// assume that only one instance can run at a time
		if (instances.Length < 1)
		{
			string remoteExeName = GetRemoteServiceManagerFileName();
			try
			{
				Process.Start(remoteExeName);
				// give clients a chance to run
				Thread.Sleep(3000);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceError, 
					new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Error, e, 
					"Cannot start the remote service framework."));
				throw;
			}
		}
	}

	private string GetRemoteServiceManagerFileName()
	{
		string origName = "";
		Assembly [] all_assemblies = AppDomain.CurrentDomain.GetAssemblies();
		
		foreach (Assembly asm in all_assemblies)
		{
			// Takes the location of the first loaded assembly whose full name contains
			// "BaseServiceManager". If none matches, origName stays empty and the check below
			// throws.
			if (asm.FullName.IndexOf("BaseServiceManager") >= 0)
			{
				origName = asm.Location;
				break;
			}
		}
		// Assume this is the one we wrote. Come up with the EXE name and the project directory string
		StringBuilder manager = new StringBuilder( origName );
		int index = origName.LastIndexOf(@"src\");
		if (index < 0)
		{
			TmException ex = new TmException("Cannot find remote service framework.");

			Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceError, 
				new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Error, ex));
			throw ex;
		}
		// For example, "D:\tree\src\lib\x.dll" is cut at its last "src\" to "D:\tree\", and the
		// appends give
		// "D:\tree\src\builtcomponents\debug\Agilent.TMDeveloper.ComponentModel.Services.RemoteServiceManager.exe".
		manager.Remove(index, origName.Length-index);
		manager.Append(@"src\builtcomponents\debug\");
		manager.Append(m_remoteFrameworkName);
		manager.Append(".exe");
		
		return manager.ToString();
	}
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
	}
    #endregion


    #region Constants
    private static readonly string m_remoteFrameworkName = "Agilent.TMDeveloper.ComponentModel.Services.RemoteServiceManager";
    #endregion


    #region ServiceContainer Methods
    /// <summary>
    /// These methods delegate straight to the inner container, outside the GetService lock.
    /// Services added through them are later returned without system or user configuration.
    /// </summary>
    public void RemoveService(Type serviceType, bool promote)
    {
        ServiceContainer.RemoveService(serviceType, promote);
    }
    public void RemoveService(Type serviceType)
    {
        ServiceContainer.RemoveService(serviceType);
    }
    public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
    {
        ServiceContainer.AddService(serviceType, callback, promote);
    }
    public void AddService(Type serviceType, ServiceCreatorCallback callback)
    {
        ServiceContainer.AddService(serviceType, callback);
    }
    public void AddService(Type serviceType, object serviceInstance, bool promote)
    {
        ServiceContainer.AddService(serviceType, serviceInstance, promote);
    }
    public void AddService(Type serviceType, object serviceInstance)
    {
        ServiceContainer.AddService(serviceType, serviceInstance);
    }
    #endregion
}
}
