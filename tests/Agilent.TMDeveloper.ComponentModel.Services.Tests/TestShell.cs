using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// The host shell as the explorers expect it: a form that shows their tool windows (ITmShell), takes their
	/// selection (ITmSelectionService), resolves types and names the active designer (IDesignerEventService); it is
	/// the parent service provider of the service manager, and gives the other host services put in it.
	/// </summary>
	internal sealed class TestShell : Form, ITmShell, ITmSelectionService, IDesignerEventService, IServiceProvider
	{
		public readonly Dictionary<Guid, Control> ToolWindows = new Dictionary<Guid, Control>();
		public readonly Hashtable Services = new Hashtable();
		public object Selection;
		private IDesignerHost m_activeDesigner;
		private readonly List<DesignSurface> m_documents = new List<DesignSurface>();

		public TestShell()
		{
			Width = 500;
			Height = 600;
		}

		public void ShowToolWindow(Guid toolWindowGuid, Control hostedControl)
		{
			// A hosted control that uses a selection service gets this shell before it is added
			// and shown, so its selection lands in Selection.
			ITmSelectionServiceUser user = hostedControl as ITmSelectionServiceUser;
			if (user != null)
			{
				user.SetSelectionService(this);
			}
			hostedControl.Dock = DockStyle.Fill;
			Controls.Add(hostedControl);
			// A second window of the same guid replaces the first in this map.
			ToolWindows[toolWindowGuid] = hostedControl;
			Show();
		}

		/// <summary>Finds a type of the loaded assemblies by its assembly-qualified name.</summary>
		Type ITmShell.GetType(string typeName)
		{
			// Splits only at the first comma: "Ns.Type, Asm, Version=1.0" gives "Ns.Type" and "
			// Asm, Version=1.0", of which only "Asm" is compared. With no comma, every loaded
			// assembly is searched and the first match wins.
			string[] parts = typeName.Split(new char[] { ',' }, 2);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (parts.Length == 1 || assembly.GetName().Name == parts[1].Split(',')[0].Trim())
				{
					Type type = assembly.GetType(parts[0].Trim());
					if (type != null)
						return type;
				}
			}
			return null;
		}

		public void SetSelection(ICollection selectableObjects, ICollection selectedObject)
		{
			// Only the selected objects are kept; the selectable ones are dropped.
			Selection = selectedObject;
		}

		public void SetSelection(object selectedObject)
		{
			Selection = selectedObject;
		}

		/// <summary>Opens a document of a <see cref="PickingRoot"/> as the active designer.</summary>
		public PickingDesigner Open()
		{
			// The Designer attribute of PickingRoot makes PickingDesigner the root designer, which
			// the cast below relies on.
			DesignSurface surface = new DesignSurface(typeof(PickingRoot));
			// Kept so that Dispose disposes every opened surface.
			m_documents.Add(surface);
			IDesignerHost document = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
			ActiveDesigner = document;
			return (PickingDesigner)document.GetDesigner(document.RootComponent);
		}

		/// <summary>Tells that a document's designer is disposed, as closing the document does.</summary>
		public void Close(IDesignerHost document)
		{
			// Only raises the event: the active designer and the surface stay as they are.
			if (DesignerDisposed != null)
				DesignerDisposed(this, new DesignerEventArgs(document));
		}

		public IDesignerHost ActiveDesigner
		{
			get { return m_activeDesigner; }
			set
			{
				// The event fires on every set, even when the value is the same.
				IDesignerHost old = m_activeDesigner;
				m_activeDesigner = value;
				if (ActiveDesignerChanged != null)
					ActiveDesignerChanged(this, new ActiveDesignerEventArgs(old, value));
			}
		}

		public DesignerCollection Designers
		{
			// Lists at most the active designer, never other opened documents.
			get { return new DesignerCollection(m_activeDesigner == null ? new IDesignerHost[0] : new IDesignerHost[] { m_activeDesigner }); }
		}

		public event ActiveDesignerEventHandler ActiveDesignerChanged;
		public event DesignerEventHandler DesignerCreated;
		public event DesignerEventHandler DesignerDisposed;
		public event EventHandler SelectionChanged;

		object IServiceProvider.GetService(Type serviceType)
		{
			// The three services the shell implements resolve to itself; any other type is looked
			// up in Services, giving null when absent.
			return serviceType == typeof(ITmShell) || serviceType == typeof(ITmSelectionService) ||
				serviceType == typeof(IDesignerEventService) ? this : Services[serviceType];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (DesignSurface document in m_documents)
					document.Dispose();
				m_documents.Clear();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The root designer of a test document: requires the "Test" category and keeps the tool picked.
	/// </summary>
	[ToolboxItemFilter("Test", ToolboxItemFilterType.Require)]
	public class PickingDesigner : IRootDesigner, IToolboxUser
	{
		public IComponent Component { get; private set; }
		public ToolboxItem Picked;
		public DesignerVerbCollection Verbs { get { return new DesignerVerbCollection(); } }
		public ViewTechnology[] SupportedTechnologies { get { return new ViewTechnology[] { ViewTechnology.Default }; } }
		public void Initialize(IComponent component) { Component = component; }
		public void DoDefaultAction() { }
		public object GetView(ViewTechnology technology) { return null; }
		public bool GetToolSupported(ToolboxItem tool) { return true; }
		public void ToolPicked(ToolboxItem tool) { Picked = tool; }
		public void Dispose() { }

		/// <summary>The document the designer is the root designer of.</summary>
		public IDesignerHost Document
		{
			// Needs a sited component, as a design surface's root is.
			get { return (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost)); }
		}
	}

	[Designer(typeof(PickingDesigner), typeof(IRootDesigner))]
	public class PickingRoot : Component
	{
	}
}
