using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;
using System.Xml;
using EnvDTE;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	public class BaseServiceManagerDesigner : ComponentDesigner
	{
		/// <summary>
		/// These keys must match the designer's own property names, because CreateProperty binds
		/// descriptors by name and PostFilterProperties keeps only entries with these keys.
		/// </summary>
		private static string SystemConfigurationFileProperty = "SystemConfigurationFile";
		private static string UserConfigurationFileProperty = "UserConfigurationFile";
		private string m_SystemConfigurationFile = string.Empty;
		private string m_UserConfigurationFile = "res://ServiceConfig.xml";

		[Editor(typeof (FileNameEditor), typeof (UITypeEditor))]
		[DesignOnly(true)]
		public string UserConfigurationFile
		{
			get
			{
				return m_UserConfigurationFile;
			}
			set
			{
				m_UserConfigurationFile = value;
			}
		}

		[Editor(typeof (FileNameEditor), typeof (UITypeEditor))]
		[DesignOnly(true)]
		public string SystemConfigurationFile
		{
			get
			{
				return m_SystemConfigurationFile;
			}
			set
			{
				m_SystemConfigurationFile = value;
			}
		}

		private string ResolvedConfigFile
		{
			get
			{
				if (UserConfigurationFile.StartsWith("res://"))
				{
					return GetFileFromProject(UserConfigurationFile.Substring("res://".Length));
				}
				else
				{
					return UserConfigurationFile;
				}
			}
		}

		#region Initialize Methods and Property Filtering

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Only register child dialog if we're really dealing with a service manager type
			if (component is BaseServiceManager)
			{
				// Add the designer verb that opens the service configuration dialog
				DesignerVerb configSvcVerb = new DesignerVerb("Configure Services", new EventHandler(Configure));
				// Configure casts Component to BaseServiceManager, and that cast holds because the
				// verb is added only for that type.
				Verbs.Add(configSvcVerb);
			}
		}

		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);

			// Remove any properties we don't want here
			string[] keys = new string[properties.Count];
			// Keys are copied out first because removing entries while enumerating the
			// dictionary's live key collection would break the enumeration.
			properties.Keys.CopyTo(keys, 0);

			// Add or remove filters to properties if desired
			foreach (string key in keys)
			{
				if (key != UserConfigurationFileProperty &&
					key != SystemConfigurationFileProperty)
				{
					properties.Remove(key);
				}
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			string systemConfigDesc = "The location of an XML file that defines the base service configuration. " +
									  "Services are first configured from this file, then they are further " +
									  "configured with the UserConfigurationFile.";

			string userConfigDesc = "By default, the name of an embedded resource file, but the location " +
									"of an external XML file can also be specified. The file specifies a " +
									"user service configuration that is applied after the SystemConfigurationFile.";


			// The descriptors are created on the designer's own type, so the grid reads and writes
			// this designer's two properties rather than members of the component.
			Attribute[] attrs = new Attribute[] {new DescriptionAttribute(systemConfigDesc)};

			properties.Add(SystemConfigurationFileProperty,
						   TypeDescriptor.CreateProperty(GetType(),
														 SystemConfigurationFileProperty,
														 typeof (string),
														 attrs));

			attrs = new Attribute[] {new DescriptionAttribute(userConfigDesc)};

			properties.Add(UserConfigurationFileProperty,
						   TypeDescriptor.CreateProperty(GetType(),
														 UserConfigurationFileProperty,
														 typeof (string),
														 attrs));
		}

		#endregion

		#region Properties

		private string GetFileFromProject(string filename)
		{
			// Depends on the design host offering an EnvDTE ProjectItem; without one, or without a
			// FullPath project property, the bare file name is returned unchanged.
			ProjectItem projectItem = GetService(typeof (ProjectItem)) as ProjectItem;
			if (projectItem != null &&
				projectItem.ContainingProject.Properties.Item("FullPath") != null)
			{
				string projectPath = projectItem.ContainingProject.Properties.Item("FullPath").Value.ToString();
				return Path.Combine(projectPath, filename);
			}
			else
			{
				return filename;
			}
		}

		#endregion

		#region Configure methods

		private void Configure(object sender, EventArgs e)
		{
			BaseServiceManager mgr = (BaseServiceManager) Component;

			// Attempt to get a UIService for reporting errors
			IUIService uiSvc = mgr.GetService(typeof (IUIService)) as IUIService;

			XmlTextWriter writer = null;
			try
			{
				// The system configuration must load before the user configuration, which is
				// applied on top of it; a failure in either returns before the dialog opens.
				mgr.LoadSystemConfiguration(SystemConfigurationFile);
			}
			catch (Exception ex)
			{
				if (uiSvc != null)
				{
					uiSvc.ShowError(this, ex,
									string.Format("Unable to configure the service manager, {0}, with the system configuration file, {1}.",
												  mgr.GetType().Name,
												  SystemConfigurationFile));
				}
				return;
			}
			try
			{
				mgr.LoadUserConfiguration(ResolvedConfigFile);
			}
			catch (Exception ex)
			{
				if (uiSvc != null)
				{
					uiSvc.ShowError(this, ex,
									string.Format("Unable to configure the service manager, {0}, with the user configuration file, {1}.",
												  mgr.GetType().Name,
												  ResolvedConfigFile));
				}
				return;
			}
			var sd = new ServiceManagerDesignerForm(mgr);

			// Only OK writes anything, and only to the user file; the system configuration file is
			// never written here.
			if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					XmlDocument doc = mgr.Save();
					// Overwrites the resolved user file with indented XML; the finally block
					// closes the writer even when the save throws.
					writer = new XmlTextWriter(ResolvedConfigFile, null);
					writer.Formatting = Formatting.Indented;
					doc.Save(writer);
				}
				catch (Exception ex)
				{
					if (uiSvc != null)
					{
						uiSvc.ShowError(this, ex,
										string.Format("Unable to save the configuration of the service manager, {0}, to the file, {1}.",
													  mgr.GetType().Name,
													  ResolvedConfigFile));
					}
				}
				finally
				{
					if (writer != null)
						writer.Close();
				}
			}
		}

		#endregion
	}
}
