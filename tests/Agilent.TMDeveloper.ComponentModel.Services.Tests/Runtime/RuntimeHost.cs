using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// A service manager as a test executive holds it: an optional system configuration, the configuration data file
	/// in a temporary folder, and a test component sited in a container of the manager (as created components are).
	/// </summary>
	internal sealed class RuntimeHost : IDisposable
	{
		public readonly TempFolder Folder = new TempFolder();
		public readonly BaseServiceManager Services = new BaseServiceManager();
		public readonly TmContainer Container;
		public readonly TmComponent Test = new TmComponent();

		/// <param name="configuration">The services' elements of the system configuration, or null.</param>
		public RuntimeHost(string configuration = null)
		{
			if (configuration != null)
			{
				XmlDocument document = new XmlDocument();
				// The services' elements are wrapped in the ServiceSystem root the system
				// configuration expects.
				document.LoadXml("<ServiceSystem>" + configuration + "</ServiceSystem>");
				Services.LoadSystemConfiguration(document);
			}
			// The configuration data file lives in this host's temporary folder, so no two hosts
			// share it.
			Services.ConfigurationDataFileSystemAdapter.Filename = Folder["ConfigurationData.xml"];
			Container = new TmContainer(Services);
			Test.Locator = "/Sequence/Test1";
			Container.Add(Test);
		}

		public T Get<T>() where T : class
		{
			// A service the manager does not hold gives null.
			return (T)Services.GetService(typeof(T));
		}

		/// <summary>Adds an adapter that records what the results manager tells it.</summary>
		public RecordingAdapter Record(bool storeItems = false)
		{
			RecordingAdapter adapter = new RecordingAdapter();
			adapter.StoreItems = storeItems;
			Get<ResultsManager>().Adapters.Add(adapter, "Recorder");
			return adapter;
		}

		/// <summary>
		/// Acts on each dialog of the type the UI service shows, once it is on the screen; a dialog the action leaves
		/// open (as when it fails) is closed.
		/// </summary>
		public void WhenShown<T>(Action<T> action) where T : Form
		{
			// Each call adds a handler that lives as long as the host.
			Get<UIManager>().DialogActivating += (sender, e) =>
			{
				T dialog = e.Dialog as T;
				if (dialog != null)
				{
					// Acting on Shown means the dialog is on the screen and its controls exist.
					dialog.Shown += delegate
					{
						try
						{
							action(dialog);
						}
						finally
						{
							// A result of None means the action chose nothing, for example because
							// it threw; closing keeps a modal dialog from blocking the test.
							if (dialog.DialogResult == DialogResult.None)
							{
								dialog.Close();
							}
						}
					};
				}
			};
		}

		public void Dispose()
		{
			// Components go before the services they use; the folder goes last, once its files are
			// no longer held open.
			Container.Dispose();
			Services.Dispose();
			Folder.Dispose();
		}
	}

	/// <summary>
	/// An adapter that records the fields started and published, and the trace messages routed to it.
	/// </summary>
	internal sealed class RecordingAdapter : ResultsAdapter
	{
		public readonly List<string> Calls = new List<string>();
		public readonly List<ResultField> Published = new List<ResultField>();
		public readonly List<string> Traces = new List<string>();

		public override void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
		{
			Calls.Add("Started " + resultsFieldPath);
		}

		public override void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
		{
			Calls.Add("Published " + resultsFieldPath);
			Published.Add(resultsField);
		}

		public override void WriteTrace(DateTime timeStamp, string category, string subcategory, TmTraceLevel level,
			string message, Exception exception, string callerLocator, StackFrame stackFrame, bool newLine)
		{
			// One "|"-joined record per message; null parts join as empty.
			Traces.Add(string.Join("|", category, subcategory, level, message, callerLocator, newLine));
		}
	}
}
