using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace TmServicesHost
{
	/// <summary>
	/// The host's main window. It is the T&amp;M shell (each explorer's tool window in a tab) and the selection
	/// service (the selection in a property grid), and hands both to the service manager as its parent provider.
	/// </summary>
	public class HostWindow : Form, IServiceProvider, ITmShell, ITmSelectionService
	{
		private readonly BaseServiceManager m_services;
		private readonly string m_userConfigurationFile;
		private readonly Hashtable m_toolWindows = new Hashtable();
		private readonly TabControl m_tabs = new TabControl();
		private readonly PropertyGrid m_propertyGrid = new PropertyGrid();

		/// <summary>
		/// Creates the window and its service manager, configured from the given files (either may be null).
		/// </summary>
		public HostWindow(string systemConfigurationFile, string userConfigurationFile)
		{
			Text = "T&M Services Host";
			ClientSize = new Size(1000, 650);
			m_tabs.Dock = DockStyle.Fill;
			m_propertyGrid.Dock = DockStyle.Right;
			m_propertyGrid.Width = 320;
			Controls.Add(m_tabs);
			Controls.Add(new Splitter { Dock = DockStyle.Right });
			Controls.Add(m_propertyGrid);

			m_userConfigurationFile = userConfigurationFile;
			m_services = new BaseServiceManager(this);
			if (systemConfigurationFile != null)
				m_services.LoadSystemConfiguration(systemConfigurationFile);
			if (userConfigurationFile != null)
				m_services.LoadUserConfiguration(userConfigurationFile);
		}

		/// <summary>
		/// Shows the explorers, each of which the service manager creates on demand.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			foreach (Type type in new Type[] { typeof(ComponentExplorer), typeof(DataExplorer), typeof(EquipmentExplorer),
				typeof(ConnectionExplorer), typeof(LoggingExplorer) })
			{
				((TmExplorer)m_services.GetService(type)).ShowExplorer();
			}
			m_tabs.SelectedIndex = 0;
		}

		/// <summary>
		/// Keeps the user's configuration changes in the user configuration file, and ends the services.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (m_userConfigurationFile != null)
				m_services.Save().Save(m_userConfigurationFile);
			m_services.Dispose();
			base.OnFormClosed(e);
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(ITmShell) || serviceType == typeof(ITmSelectionService))
				return this;
			return null;
		}

		void ITmShell.ShowToolWindow(Guid toolWindowGuid, Control hostedControl)
		{
			TabPage page = (TabPage)m_toolWindows[toolWindowGuid];
			if (page == null)
			{
				page = new TabPage(hostedControl.GetType().Name.Replace("Control", string.Empty));
				hostedControl.Dock = DockStyle.Fill;
				page.Controls.Add(hostedControl);
				m_tabs.TabPages.Add(page);
				m_toolWindows[toolWindowGuid] = page;

				ITmSelectionServiceUser user = hostedControl as ITmSelectionServiceUser;
				if (user != null)
					user.SetSelectionService(this);
			}
			m_tabs.SelectedTab = page;
		}

		Type ITmShell.GetType(string typeName)
		{
			// A type of an assembly given by its path: "<type name>,<assembly path>".
			int comma = typeName.IndexOf(',');
			if (comma > 0 && File.Exists(typeName.Substring(comma + 1).Trim()))
				return Assembly.LoadFrom(typeName.Substring(comma + 1).Trim()).GetType(typeName.Substring(0, comma).Trim());
			return Type.GetType(typeName);
		}

		void ITmSelectionService.SetSelection(ICollection selectableObjects, ICollection selectedObjects)
		{
			object[] selection = new object[selectedObjects == null ? 0 : selectedObjects.Count];
			if (selectedObjects != null)
				selectedObjects.CopyTo(selection, 0);
			m_propertyGrid.SelectedObjects = selection;
		}

		void ITmSelectionService.SetSelection(object selectedObject)
		{
			m_propertyGrid.SelectedObject = selectedObject;
		}
	}
}
