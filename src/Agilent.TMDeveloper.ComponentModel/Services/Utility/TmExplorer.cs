using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Base of the T&amp;M explorers: services whose control a host shell shows as a tool window. An explorer
	/// reaches the other services through its service container, reports errors to the task list and hands the
	/// toolbox item selected in it to the active designer.
	/// </summary>
	public abstract class TmExplorer : ITmExplorer
	{
		#region Fields
		private readonly IServiceContainer m_services;
		private readonly ArrayList m_pendingTasks = new ArrayList();
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an explorer with a service container of its own.
		/// </summary>
		protected TmExplorer() : this(new ServiceContainer())
		{
		}

		/// <summary>
		/// Creates an explorer that reaches the other services through the given container.
		/// </summary>
		/// <param name="services">A service provider or container</param>
		protected TmExplorer(IServiceContainer services)
		{
			m_services = services;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the control that the tool window of the explorer shows.
		/// </summary>
		public abstract Control ExplorerControl { get; }

		/// <summary>
		/// Gets the GUID of the tool window of the explorer.
		/// </summary>
		public abstract Guid ToolWindowGuid { get; }

		/// <summary>
		/// Gets the designer support service, which holds the toolbox item selected in an explorer.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TmDesignerSupportService TmDesignerSupportService
		{
			get { return GetService(typeof(TmDesignerSupportService)) as TmDesignerSupportService; }
		}

		/// <summary>
		/// Gets the service container through which the explorer reaches the other services.
		/// </summary>
		protected IServiceContainer Services
		{
			get { return m_services; }
		}

		/// <summary>
		/// Gets the prefix of the explorer's task list categories.
		/// </summary>
		protected virtual string TaskListPrefix
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the text put after each of the explorer's entries in the task list.
		/// </summary>
		protected virtual string TaskListAdvice
		{
			get { return string.Empty; }
		}
		#endregion

		#region Services
		/// <summary>
		/// Adds a service to the explorer's service container.
		/// </summary>
		public void AddService(Type serviceType, object serviceInstance)
		{
			m_services.AddService(serviceType, serviceInstance);
		}

		/// <summary>
		/// Gets a service from the explorer's service container; null when there is none of the type.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return m_services.GetService(serviceType);
		}
		#endregion

		#region Showing
		/// <summary>
		/// Shows the explorer window.
		/// </summary>
		public abstract void ShowExplorer();

		/// <summary>
		/// Asks the host shell (<see cref="ITmShell"/>) to show the control as the explorer's tool window.
		/// </summary>
		protected void ShowExplorer(Control control)
		{
			ITmShell shell = GetService(typeof(ITmShell)) as ITmShell;
			if (shell == null)
			{
				throw new TmException("The explorer cannot be shown: the services hold no T&M shell (ITmShell).");
			}

			shell.ShowToolWindow(ToolWindowGuid, control);
		}
		#endregion

		#region Task list
		/// <summary>
		/// Drops the errors not yet put in the task list.
		/// </summary>
		public void ClearTaskList()
		{
			m_pendingTasks.Clear();
		}

		/// <summary>
		/// Adds an error, to be put in the task list by <see cref="UpdateTaskList"/>.
		/// </summary>
		public void AddError(Exception error)
		{
			m_pendingTasks.Add(error.Message);
		}

		/// <summary>
		/// Adds errors (exceptions or messages), to be put in the task list by <see cref="UpdateTaskList"/>.
		/// </summary>
		public void AddErrors(object[] errors)
		{
			foreach (object error in errors)
			{
				Exception exception = error as Exception;
				m_pendingTasks.Add(exception != null ? exception.Message : error.ToString());
			}
		}

		/// <summary>
		/// Puts the errors added since the last update in the task list: the T&amp;M log, where each is traced as
		/// an error of the category <see cref="TaskListPrefix"/> + "Errors", followed by <see cref="TaskListAdvice"/>.
		/// </summary>
		public void UpdateTaskList()
		{
			foreach (string message in m_pendingTasks)
			{
				Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceError,
					new TmTraceEntry(this, TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, message + TaskListAdvice), TaskListPrefix + "Errors");
			}
			m_pendingTasks.Clear();
		}
		#endregion

		#region Toolbox items
		/// <summary>
		/// Gets the short display name of a type: its name without namespace, enclosing type or assembly.
		/// </summary>
		public string GetName(string typeName)
		{
			string fullName = typeName.Split(',')[0].Trim();
			return fullName.Substring(fullName.LastIndexOfAny(new char[] { '.', '+' }) + 1);
		}

		/// <summary>
		/// Gets the toolbox bitmap of the explorer's control (its <see cref="ToolboxBitmapAttribute"/>), for the
		/// toolbox items the explorer hands out.
		/// </summary>
		public Bitmap GetBitmap()
		{
			Type controlType = ExplorerControl.GetType();
			ToolboxBitmapAttribute attribute = (ToolboxBitmapAttribute)TypeDescriptor.GetAttributes(controlType)[typeof(ToolboxBitmapAttribute)];
			return attribute.GetImage(controlType) as Bitmap;
		}

		/// <summary>
		/// Hands the selected toolbox item to the root designer of the active designer, as a double click on a
		/// toolbox item does.
		/// </summary>
		public void ToolPicked()
		{
			IDesignerEventService designerEvents = GetService(typeof(IDesignerEventService)) as IDesignerEventService;
			IDesignerHost host = designerEvents == null ? null : designerEvents.ActiveDesigner;
			TmDesignerSupportService designerSupport = TmDesignerSupportService;
			if (host == null || host.RootComponent == null || designerSupport == null)
			{
				return;
			}

			IToolboxUser toolboxUser = host.GetDesigner(host.RootComponent) as IToolboxUser;
			ToolboxItem item = designerSupport.GetSelectedToolboxItem(host);
			if (toolboxUser != null && item != null)
			{
				toolboxUser.ToolPicked(item);
			}
		}
		#endregion
	}
}
