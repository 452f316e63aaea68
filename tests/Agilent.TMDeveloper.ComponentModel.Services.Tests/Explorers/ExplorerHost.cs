using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Microsoft.CSharp;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// The host shell as the explorers expect it: a form that shows their tool windows (ITmShell), takes their
	/// selection (ITmSelectionService), resolves types and names the active designer (IDesignerEventService); it is
	/// the parent service provider of the service manager.
	/// </summary>
	internal sealed class TestShell : Form, ITmShell, ITmSelectionService, IDesignerEventService, IServiceProvider
	{
		public readonly Dictionary<Guid, Control> ToolWindows = new Dictionary<Guid, Control>();
		public object Selection;
		private IDesignerHost m_activeDesigner;

		public TestShell()
		{
			Width = 500;
			Height = 600;
		}

		public void ShowToolWindow(Guid toolWindowGuid, Control hostedControl)
		{
			ITmSelectionServiceUser user = hostedControl as ITmSelectionServiceUser;
			if (user != null)
			{
				user.SetSelectionService(this);
			}
			hostedControl.Dock = DockStyle.Fill;
			Controls.Add(hostedControl);
			ToolWindows[toolWindowGuid] = hostedControl;
			Show();
		}

		/// <summary>Finds a type of the loaded assemblies by its assembly-qualified name.</summary>
		Type ITmShell.GetType(string typeName)
		{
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
			Selection = selectedObject;
		}

		public void SetSelection(object selectedObject)
		{
			Selection = selectedObject;
		}

		public IDesignerHost ActiveDesigner
		{
			get { return m_activeDesigner; }
			set
			{
				IDesignerHost old = m_activeDesigner;
				m_activeDesigner = value;
				if (ActiveDesignerChanged != null)
					ActiveDesignerChanged(this, new ActiveDesignerEventArgs(old, value));
			}
		}

		public DesignerCollection Designers
		{
			get { return new DesignerCollection(m_activeDesigner == null ? new IDesignerHost[0] : new IDesignerHost[] { m_activeDesigner }); }
		}

		public event ActiveDesignerEventHandler ActiveDesignerChanged;
		public event DesignerEventHandler DesignerCreated;
		public event DesignerEventHandler DesignerDisposed;
		public event EventHandler SelectionChanged;

		object IServiceProvider.GetService(Type serviceType)
		{
			return serviceType == typeof(ITmShell) || serviceType == typeof(ITmSelectionService) ||
				serviceType == typeof(IDesignerEventService) ? this : null;
		}
	}

	/// <summary>The root designer of a test designer: requires the "Test" category and keeps the tool picked.</summary>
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
	}

	[Designer(typeof(PickingDesigner), typeof(IRootDesigner))]
	public class PickingRoot : Component
	{
	}

	/// <summary>
	/// A service manager under a <see cref="TestShell"/>, its component and data folders in a temporary folder set
	/// through the services' own properties. Restores the trace switches and listeners the services change.
	/// </summary>
	internal sealed class ExplorerHost : IDisposable
	{
		public readonly TempFolder Folder = new TempFolder();
		public readonly TestShell Shell = new TestShell();
		public readonly BaseServiceManager Services;
		private readonly TmTraceSwitch[] m_switches = { TmTraceSwitch.StationSwitch, TmTraceSwitch.SystemSwitch, TmTraceSwitch.DataSwitch, TmTraceSwitch.AssetSwitch };
		private readonly TmTraceLevel[] m_levels;
		private readonly ArrayList m_listeners = new ArrayList(Trace.Listeners);
		private DesignSurface m_surface;

		public ExplorerHost()
		{
			m_levels = Array.ConvertAll(m_switches, s => s.Level);
			Services = new BaseServiceManager(Shell);
			((ComponentFileSystemAdapter)Services.ComponentManager.Adapters["Default"]).Directories = new string[] { Folder["Components"] };
			((TmDataFileSystemAdapter)Services.TmDataManager.Adapters["Default"]).DrivingDataDirectory = Folder["Data"];
		}

		public TmDesignerSupportService DesignerSupport
		{
			get { return Services.TmDesignerSupportService; }
		}

		/// <summary>The explorer as a host gets it, shown in the shell and filled from its manager.</summary>
		public T Show<T>() where T : TmExplorer
		{
			T explorer = (T)Services.GetService(typeof(T));
			Assert.NotNull(explorer);
			explorer.ShowExplorer();
			Assert.Same(explorer.ExplorerControl, Shell.ToolWindows[explorer.ToolWindowGuid]);
			return explorer;
		}

		/// <summary>Makes a designer of a <see cref="PickingRoot"/> the active designer.</summary>
		public PickingDesigner ActivateDesigner()
		{
			m_surface = new DesignSurface(typeof(PickingRoot));
			IDesignerHost designerHost = (IDesignerHost)m_surface.GetService(typeof(IDesignerHost));
			Shell.ActiveDesigner = designerHost;
			return (PickingDesigner)designerHost.GetDesigner(designerHost.RootComponent);
		}

		public void Dispose()
		{
			Shell.Dispose();
			if (m_surface != null)
				m_surface.Dispose();
			// Closing the services asks whether to save unsaved equipment: a test that did not answer discards it.
			using (WhenShown<Form>(f => f.Text == "T&M Equipment", "No"))
			{
				Services.Dispose();
			}
			for (int i = 0; i < m_switches.Length; i++)
				m_switches[i].Level = m_levels[i];
			foreach (TraceListener listener in new ArrayList(Trace.Listeners))
				if (!m_listeners.Contains(listener))
					Trace.Listeners.Remove(listener);
			Folder.Dispose();
		}

		/// <summary>
		/// Compiles C# source (its types in namespace Bench) into a component assembly of a unique name in the
		/// components folder; returns the assembly loaded as a host's project has it (from its bytes: the catalog
		/// reads the file in a domain of its own).
		/// </summary>
		public Assembly Compile(string source)
		{
			return Assembly.Load(File.ReadAllBytes(CompileTo(Folder["Components"], source)));
		}

		/// <summary>Compiles C# source (its types in namespace Bench) into an assembly of a unique name.</summary>
		public static string CompileTo(string folder, string source, params string[] references)
		{
			Directory.CreateDirectory(folder);
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", "System.Data.dll", "System.Xml.dll",
				Path.Combine(bin, "Agilent.TMDeveloper.ComponentModel.Services.dll") });
			parameters.ReferencedAssemblies.AddRange(references);
			parameters.OutputAssembly = Path.Combine(folder, "Bench" + Guid.NewGuid().ToString("N") + ".dll");
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, "using System.ComponentModel; using Agilent.TMFramework.ComponentModel; namespace Bench {" + source + "}");
				foreach (CompilerError error in results.Errors)
					Assert.True(error.IsWarning, error.ToString());
			}
			return parameters.OutputAssembly;
		}

		/// <summary>Pumps the message loop until the condition holds (a generous time out fails the test).</summary>
		public static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Calls a private member of the first commit's code, as its own event handlers do.</summary>
		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Invoke(target, args);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>Clicks a toolbar button of a control (its field name), as the user does.</summary>
		public static void Click(Control control, string toolBar, string button)
		{
			ToolBarButton toolBarButton = Get<ToolBarButton>(control, button);
			if (toolBarButton.Style == ToolBarButtonStyle.ToggleButton)
				toolBarButton.Pushed = !toolBarButton.Pushed;
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Get<ToolBar>(control, toolBar), new object[] { new ToolBarButtonClickEventArgs(toolBarButton) });
		}

		/// <summary>Types a quick filter in the property grid of a filter control, as the user does.</summary>
		public static object QuickFilter(Control dualEvaluatorControl, string text)
		{
			object evaluator = dualEvaluatorControl.GetType().GetProperty("DualEvaluator").GetValue(dualEvaluatorControl);
			TypeDescriptor.GetProperties(evaluator)["QuickFilter"].SetValue(evaluator, text);
			Call(dualEvaluatorControl, "OnParametersChanged", null, null);
			return evaluator;
		}

		/// <summary>
		/// Answers the first dialog of the type that shows the button: acts on it, then clicks the button. Disposing
		/// the timer returned stops waiting.
		/// </summary>
		public static IDisposable WhenShown<T>(Func<T, bool> isIt, string button, Action<T> before = null) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					Button found = form.Visible && form is T && isIt((T)form) ? Controls<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == button) : null;
					if (found != null)
					{
						timer.Dispose();
						if (before != null)
							before((T)form);
						found.PerformClick();
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		public static IEnumerable<T> Controls<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (T grandChild in Controls<T>(child))
					yield return grandChild;
			}
		}
	}
}
