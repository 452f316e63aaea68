using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Explorers
{
	/// <summary>
	/// A service manager under a <see cref="TestShell"/>, its component and data folders in a temporary folder set
	/// through the services' own properties. Restores the trace switches and listeners the services change.
	/// </summary>
	internal sealed class ExplorerHost : IDisposable
	{
		public readonly TempFolder Folder = new TempFolder();
		public readonly TestShell Shell = new TestShell();
		public readonly BaseServiceManager Services;
		/// <summary>
		/// The trace switches the services change; their levels are restored on dispose.
		/// </summary>
		private readonly TmTraceSwitch[] m_switches = { TmTraceSwitch.StationSwitch, TmTraceSwitch.SystemSwitch, TmTraceSwitch.DataSwitch, TmTraceSwitch.AssetSwitch };
		private readonly TmTraceLevel[] m_levels;
		/// <summary>
		/// Snapshot taken before the services exist, so dispose removes only the listeners added
		/// since.
		/// </summary>
		private readonly ArrayList m_listeners = new ArrayList(Trace.Listeners);

		public ExplorerHost()
		{
			// Levels are read before the service manager is built, which may change them.
			m_levels = Array.ConvertAll(m_switches, s => s.Level);
			Services = new BaseServiceManager(Shell);
			// The catalog watches the same folder Compile writes to.
			ComponentAssembly.Catalog(Services, Folder["Components"]);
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

		public void Dispose()
		{
			// The shell closes before the services, and the folder is deleted only after both.
			Shell.Dispose();
			// Closing the services asks whether to save unsaved equipment: a test that did not answer discards it.
			using (Dialogs.WhenShown<Form>(f => f.Text == "T&M Equipment", "No"))
			{
				Services.Dispose();
			}
			for (int i = 0; i < m_switches.Length; i++)
				m_switches[i].Level = m_levels[i];
			// Iterates a copy, because removing from Trace.Listeners while enumerating it would
			// fail.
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
			// Loading from bytes leaves the file unlocked, so the folder can be deleted on
			// dispose.
			return Assembly.Load(File.ReadAllBytes(CompileTo(Folder["Components"], source)));
		}

		/// <summary>Compiles C# source (its types in namespace Bench) into an assembly of a unique name.</summary>
		public static string CompileTo(string folder, string source, params string[] references)
		{
			Directory.CreateDirectory(folder);
			// A GUID in each name keeps repeated compiles in one folder from colliding, and gives
			// each assembly its own identity.
			return ComponentAssembly.Compile(Path.Combine(folder, "Bench" + Guid.NewGuid().ToString("N") + ".dll"),
				"using System.ComponentModel; using Agilent.TMFramework.ComponentModel; namespace Bench {" + source + "}", references);
		}

		/// <summary>Pumps the message loop until the condition holds (a generous time out fails the test).</summary>
		public static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
				// DoEvents runs posted UI work; the short sleep keeps the poll from spinning.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static T Get<T>(object target, string field)
		{
			// Only non-public instance fields are found. A wrong name gives null and fails with a
			// NullReferenceException.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>Clicks a toolbar button of a control (its field name), as the user does.</summary>
		public static void Click(Control control, string toolBar, string button)
		{
			ToolBarButton toolBarButton = Get<ToolBarButton>(control, button);
			// A toggle flips Pushed before ButtonClick, as a user's click does, so handlers see
			// the new state.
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
			// Raised by hand, as an edit in the grid would, so the filter is applied.
			NonPublic.Call(dualEvaluatorControl, "OnParametersChanged", null, null);
			return evaluator;
		}
	}
}
