/*
 * Builds a component catalog by loading assemblies in a separate AppDomain, which is unloaded when
 * the scan ends. CreateLoader makes that domain and a Loader proxy inside it. ComponentFSCrawler
 * walks directories, drops excluded files and hands each remaining file to Loader.AnalyzeTypes.
 * AnalyzeTypes runs every AnalyzerWorker over every exported type and collects the rows in the
 * Loader's own DataSet. GetList must be read before CloseLoader, because CloseLoader unloads the
 * domain after copying the Loader's errors into the adapter's ErrorInfo. ErrorInfo keeps distinct
 * error objects and is serializable, so it crosses domains by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

using Agilent.TMFramework.ComponentModel.Services.Data;
using Agilent.TMFramework.ComponentModel.Metadata;
using Agilent.TMDeveloper.ComponentModel.Services.Language;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	[System.ComponentModel.DesignerCategory("Code")]
	public abstract class ComponentAdapter : DataAdapter
	{
		#region Private Fields
		/// <summary>
		/// Domain that holds the loaded assemblies and the Loader; null when no loader is open, and
		/// reset by CloseLoader.
		/// </summary>
		private AppDomain m_AppDomain;
		/// <summary>
		/// Proxy to the Loader living in m_AppDomain; CreateLoader hands this same instance back
		/// while it is non-null.
		/// </summary>
		private Loader m_Loader;
        #endregion


		/// <summary>
		/// Scans the file system for components, performing a complete refresh operation.
		/// </summary>
		/// <param name="errors">Outputs ErrorInfo class, to be filled during refresh activity.</param>
		/// <returns>A DataSet representing the catalog for this DataAdapter</returns>
		protected internal abstract DataSet Refresh(out ErrorInfo errors);

		/// <summary>
		/// Enables the user to monitor errors throughout the Refresh operation.
		/// </summary>
		protected ErrorInfo Errors
		{
			// Returns the current buffer; ClearErrors swaps in a new instance, so a reference
			// taken earlier keeps only the old entries.
			get { return m_errors; }
		}

		private ComponentAnalyzer[] m_analyzers = new ComponentAnalyzer[]{};
		
		/// <summary>
		/// The primary task of all ComponentAdapters is to supply a cohesize
		/// collection of component records based on available TMFramework information.
		/// Some adapters share the same infrastructure.  This enables one adapter
		/// to delegate refresh activity to other adapters.
		/// </summary>
		[System.ComponentModel.Browsable (false)]
		protected internal ComponentAnalyzer[] Analyzers{
			get { return m_analyzers;}
			set { m_analyzers = value;}
		}

		ErrorInfo m_errors = new ErrorInfo();
		
		/// <summary>
		/// Clears error buffer.
		/// </summary>
		protected void ClearErrors()
		{
			m_errors = new ErrorInfo();
		}

		/// <summary>
		/// Does nothing when no domain is open; otherwise records the cancellation and closes the
		/// loader under the same lock CloseLoader takes, so the Loader's errors are merged before
		/// it goes away.
		/// </summary>
		internal void CancelRefresh()
		{
			if (m_AppDomain != null)
			{
				lock (this)
				{
					Errors.Add("Refresh cancelled");
					CloseLoader();
				}
			}
		}

		/// <summary>
		/// Returns the open Loader if there is one; otherwise creates a new domain with the current
		/// domain's setup, so it probes the same base directory and configuration, and builds the
		/// Loader inside it.
		/// </summary>
		protected ComponentAdapter.Loader CreateLoader(string appDomainName)
		{
			if (m_Loader == null)
			{
				lock (this)
				{
					Type t = typeof(Loader);
					m_AppDomain = AppDomain.CreateDomain(appDomainName, null, AppDomain.CurrentDomain.SetupInformation);
					// CreateInstanceAndUnwrap runs the Loader constructor in the new domain and
					// returns a proxy, because Loader derives from MarshalByRefObject; the
					// constructor's AssemblyResolve hook therefore attaches to the new domain.
					m_Loader = (ComponentAdapter.Loader)m_AppDomain.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName);
					// Log tracing is forwarded to the new domain only when a ResultsManager
					// service is available.
					ResultsManager resultsMgr = (ResultsManager) this.GetService(typeof(ResultsManager));
					if (resultsMgr != null)
					{
						resultsMgr.AddLogTracingToAppDomain(m_AppDomain);
					}
                    // Static fields are per domain, so the trace level has to be copied into the
                    // new domain explicitly.
                    m_Loader.SetTraceLevel(TmTraceSwitch.DataSwitch.Level);
					m_Loader.ClearErrors();
				}
			}
			return m_Loader;
		}
	
		/// <summary>
		/// Every step checks for null, so this also works when nothing is open.
		/// </summary>
		protected void CloseLoader()
		{
			lock(this)
			{
				if (m_Loader != null)
				{
					// Errors are fetched before unloading, since the proxy cannot be used once its
					// domain is gone; the ErrorInfo arrives here as a serialized copy.
					Errors.AddRange(m_Loader.Errors);
				}
				if (m_AppDomain != null)
				{
					AppDomain.Unload(m_AppDomain);
				}
				// Clearing both fields makes the next CreateLoader build a fresh domain.
				m_Loader = null;
				m_AppDomain = null;
			}
		}

		/// <summary>
		/// Lives in the scan domain; each call from the adapter goes through a proxy, and
		/// serializable arguments and results such as FileInfo, DataSet and ErrorInfo are passed as
		/// copies.
		/// </summary>
		protected class Loader : MarshalByRefObject
		{
			private readonly DataSet m_componentList;
			/// <summary>
			/// Directory of the assembly that AnalyzeTypes is loading; the resolve handler probes
			/// it first, and it is null outside that load.
			/// </summary>
			private string m_currentSearchDir;

			public Loader()
			{
				// Starts from the formatted catalog schema, which the workers then fill with rows.
				m_componentList = ComponentManager.CreateFormattedDataSet();
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			}

			private ComponentAnalyzer[] m_analyzers = new ComponentAnalyzer[]{};
			private ErrorInfo m_errors = new ErrorInfo();
			private string[] m_probePaths = new string[]{};
			private AnalyzerWorker[] m_workers = new AnalyzerWorker[]{};

			
			public ErrorInfo Errors
			{ 
				get { return m_errors; }
			}

			public void ClearErrors()
			{
				m_errors = new ErrorInfo();
			}

			public void SetAnalyzers(ComponentAnalyzer[] analyzers)
			{
				m_analyzers = analyzers;
				// One worker is created per analyzer, in the same order, on every call, so each
				// scan gets fresh workers.
				m_workers = new AnalyzerWorker[m_analyzers.Length];
				for (int idx = 0; idx < m_analyzers.Length; idx++)
				{
					m_workers[idx] = m_analyzers[idx].CreateWorker();
				}
			}

			public void SetTraceLevel(TmTraceLevel level)
			{
				TmTraceSwitch.DataSwitch.Level = level;
			}

			public void SetProbePaths(string[] paths)
			{
				m_probePaths = paths;
            }

			/// <summary>
			/// A null file is ignored. Type-load and missing-file failures are recorded as errors,
			/// while bad images and other failures are only traced; in each case the file is
			/// skipped without throwing.
			/// </summary>
			public void AnalyzeTypes(FileInfo asmFileParam)
			{
				FileInfo asmFile = null;
				if (asmFileParam != null)
				{
					// A new FileInfo is built from the path so file details such as the dates used
					// by the workers are read anew in this domain.
					asmFile = new FileInfo(asmFileParam.FullName);
				}

				if (asmFile == null)
				{
					return;
				}
				Type[] types = null;
				try
				{
					if (asmFile.Directory != null)
					{
						m_currentSearchDir = asmFile.Directory.FullName;
					}
					// LoadFile loads from the exact path; the dependencies it needs are found by
					// CurrentDomain_AssemblyResolve, which probes m_currentSearchDir first.
					types = Assembly.LoadFile(asmFile.FullName).GetExportedTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					string message = "Could not load types in assembly " + asmFile.FullName + ". Assembly containing base/interfaces may be missing.";
					m_errors.Add(message);
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, @"Caught and ignored an exception. " + message));
					return;
				}
				catch (FileNotFoundException ex)
				{
					string message = "Could not load types in assembly " + asmFile.FullName + ". " + ex.Message;
					m_errors.Add(message);
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, @"Caught and ignored an exception. " + message));
					return;
				}
				catch (BadImageFormatException ex)
				{
					string message = "Bad format in file " + asmFile.FullName + ".";
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, @"Caught and ignored an exception. " + message));
					return;
				}
				catch (Exception ex)
				{
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
						Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex, @"Caught and ignored an exception. " + 
                          "Failed to load or obtain the exported types from the assembly " + asmFile.FullName));
					return;
				}
				finally
				{
					// Cleared even on failure, so later resolutions, including those triggered
					// during analysis below, probe only the configured paths.
					m_currentSearchDir = null;
				}

				if (types == null)
				{
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
						Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, "Unable to load types from assembly " + asmFile.FullName));
					return;
				}

                if (TmTraceSwitch.DataSwitch.TraceInfo2)
                    Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info2, "Found types in the assembly " + asmFile.FullName + "."));

				foreach (Type type in types)
				{
					try
					{
						// Every worker sees every exported type; an exception from one worker
						// skips the remaining workers for that type, but the loop moves on to the
						// next type.
						foreach (AnalyzerWorker worker in m_workers)
						{
							worker.AnalyzeType(m_componentList, type, asmFile);
						}
					}
					catch (Exception ex)
					{

						if (TmTraceSwitch.DataSwitch.TraceInfo) 
							Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, ex,
								@"Caught and ignored an exception. Failed to analyze the exported type, " + type.Name + " from the assembly " + asmFile.FullName));

					}
				}
			}

			/// <summary>
			/// Returns the catalog built so far; it is only reachable while the domain is loaded.
			/// </summary>
			public System.Data.DataSet GetList()
			{
				return m_componentList;
			}

			private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
			{
				ArrayList probePaths = new ArrayList(m_probePaths.Length + 1);
				probePaths.Add(m_currentSearchDir);
				probePaths.AddRange(m_probePaths);

				foreach (string path in probePaths)
				{
					if (path != null)
					{
						string probedFile = Path.Combine(path, string.Format(@"{0}.{1}", args.Name.Split(new char[]{','})[0], @"dll"));
						if (File.Exists(probedFile))
						{
							Assembly assm = Assembly.LoadFile(probedFile);
							 return assm;
						}
					}
				}
				return null;
			}
		}

		protected class ComponentFSCrawler : FileSystemCrawler
		{
			ComponentAdapter.Loader m_componentLoader;
			/// <summary>
			/// Anchored patterns compiled by SetExclusions for the current directory crawl; set
			/// back to null when that crawl ends.
			/// </summary>
			Regex[] m_exclusions;
			/// <summary>
			/// Turns wildcard exclusions into regular expressions: ? becomes any one character, *
			/// becomes any run, and other metacharacters are escaped. The backslash row must come
			/// first, or the backslashes added by later rows would be doubled again.
			/// </summary>
			private static readonly string[,] SpecialCharacters = {
														 { @"\",	@"\\" },
														 { "?",		"."   },
														 { "^",		@"\^" },
														 { "*",		".*"  },
														 { "$",		@"\$" },
														 { "[",		@"\[" },
														 { "]",		@"\]" },
														 { "(",		@"\(" },
														 { ")",		@"\)" },
														 { "+",		@"\+" },
														 { ":",		@"\:" },
														 { "@",		@"\@" },
														 {"<",		@"\<" },
														 {">",		@"\>" },
														 {"#",		@"\#" },
														 {"{",		@"\{" },
														 {"}",		@"\}" },
														 {"~",		@"\~" } 
													 };

			/// <summary>
			/// Gives the loader its analyzers and compiles the exclusions, then crawls with
			/// ListComponents as the per-file callback. Clearing m_exclusions afterwards keeps a
			/// later single-file call from being filtered by them.
			/// </summary>
			public void GetComponentList(string[] directories, 
				string[] extensions, string[] exclusions, 
				ComponentAdapter.Loader componentLoader,
				ComponentAnalyzer[] analyzers)
			{
				m_componentLoader = componentLoader;
				componentLoader.SetAnalyzers(analyzers);

				SetExclusions(exclusions);
				base.Crawl(directories, extensions, new CrawlerCallBack(ListComponents));
				m_exclusions = null;				
			}

			private void SetExclusions(string[] exclusions)
			{
				m_exclusions = new Regex[exclusions.Length];

				//Build up Regular Expressions
				string currentExpr = string.Empty;
				for (int i = 0; i < exclusions.Length; i++)
				{
					currentExpr = exclusions[i];

					// Handle special characters as literals for Regular Expression constructor
					for (int j = 0; j <= SpecialCharacters.GetUpperBound(0); j++)
					{
						currentExpr = currentExpr.Replace(SpecialCharacters[j,0], SpecialCharacters[j,1]);
					}

					// Anchoring forces a match on the whole path; for example C:\Libs\* becomes
					// ^C\:\\Libs\\.*$, which excludes every file under that folder, subfolders
					// included.
					currentExpr = string.Format("^{0}$", currentExpr);
					m_exclusions[i] = new Regex(currentExpr);
				}
			}

			/// <summary>
			/// Analyzes one file with no user exclusion patterns, although the built-in checks in
			/// ExcludeAssembly still apply; a missing file is only traced.
			/// </summary>
			public void GetComponentList(FileInfo onefile, ComponentAdapter.Loader componentLoader, ComponentAnalyzer[] analyzers)
			{
				if (!onefile.Exists)
				{
					if (TmTraceSwitch.DataSwitch.TraceInfo) 
						Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info, "The component assembly file does not exist."));
					return;
				}
				m_componentLoader = componentLoader;
				m_componentLoader.SetAnalyzers(analyzers);
				ListComponents(onefile);
			}

			/// <summary>
			/// Returns true for every file, whether it was analyzed or excluded.
			/// </summary>
			private bool ListComponents(FileInfo file)
			{
				if (ExcludeAssembly(file))
				{
			        if (TmTraceSwitch.DataSwitch.TraceInfo2)
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info2, "Avoiding type resolution issue in separate appdomain.. " + 
				           "Not analyzing the types in the assembly " + file.FullName));
					return true;
				}

                if (TmTraceSwitch.DataSwitch.TraceInfo2)
                    Trace.Write(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info2, "Analyzing the types in the assembly " + file.FullName));

				m_componentLoader.AnalyzeTypes(file);

				return true;
			}
			
			/// <summary>
			/// Starts from whether the file is missing, then ORs in each check, so once the result
			/// is true it stays true.
			/// </summary>
			private bool ExcludeAssembly(FileInfo file)
			{
				string fileName = file.Name;
			
				bool? result = !file.Exists;

				// Default excludes based on TMF component model interfaces, and references
				result = result.Value || Regex.Match(fileName, @"^Agilent\.TMFramework\.ComponentModel").Success;
				result = result.Value || Regex.Match(fileName, @"^Agilent\.TMDeveloper\.ComponentModel").Success;
				result = result.Value || Regex.Match(fileName, @"^Microsoft\.").Success;
				result = result.Value || Regex.Match(fileName, @"^mscorlib\.").Success;
				result = result.Value || Regex.Match(fileName, @"^System\.").Success;
				
				result = result.Value || fileName.CompareTo(string.Empty) == 0;
				result = result.Value || fileName.CompareTo("Accessibility") == 0;
				result = result.Value || fileName.CompareTo("ADODB") == 0;
				result = result.Value || fileName.CompareTo("VSLangProj") == 0;
				result = result.Value || fileName.CompareTo("stdole") == 0;
				result = result.Value || fileName.CompareTo("Office") == 0;
				result = result.Value || fileName.CompareTo("EnvDTE") == 0;
				result = result.Value || fileName.CompareTo("Extensibility") == 0;

				// User exclusions are matched against the full path, not just the file name, and
				// the loop stops at the first match.
				if (m_exclusions != null)
				{
					string fullName = file.FullName;
					foreach (Regex pattern in m_exclusions)
					{
						result = result.Value || pattern.IsMatch(fullName);
						if (result.Value) break;
					}
				}

				return result.Value;
			}

		}

		/// <summary>Indicates a number of things that went wrong during refresh activities</summary>
		[Serializable]
		public class ErrorInfo
		{
			/// <summary>
			/// Guarded by locking the ErrorInfo itself, so adds and snapshots made from several
			/// threads do not interleave.
			/// </summary>
			private readonly ArrayList m_errors = new ArrayList();

			public object[] Errors
			{
				get
				{
					lock (this)
					{
						// Returns a snapshot array, so callers can iterate over it while other
						// threads keep adding.
						return m_errors.ToArray();
					}
				}
			}

			public void Add(object error)
			{
				lock (this)
				{
					// Duplicates by Equals are dropped, so the same message text reported twice is
					// kept once.
					if (!m_errors.Contains(error))
					{
						m_errors.Add(error);
					}
				}
			}

			public void AddRange(ErrorInfo errors)
			{
				lock (this)
				{
					// Takes a snapshot of the other buffer, then adds each entry through Add,
					// which takes this lock again; Monitor locks are reentrant, so the same thread
					// is not blocked.
					foreach (object error in errors.Errors)
					{
						Add(error);
					}
				}
			}
		}

		#region IDataService Members



		private DataAdapterChangedEventHandler m_dataChanged;

		[System.ComponentModel.Browsable (false)]
		internal event DataAdapterChangedEventHandler DataChanged
		{
			add
			{
				DataAdapterChangedEventHandler previousValue, currentValue;
				// Lock-free update: the combined delegate is built from a snapshot and published
				// only if the field still holds that snapshot, with a retry when another thread
				// changed it in between.
				do
				{
					currentValue = m_dataChanged;
                    DataAdapterChangedEventHandler newValue = (DataAdapterChangedEventHandler)Delegate.Combine(currentValue, value);
					previousValue = Interlocked.CompareExchange(ref m_dataChanged, newValue, currentValue);
				} 
				while (previousValue != currentValue);
			}
			remove
			{
				DataAdapterChangedEventHandler previousValue, currentValue;
				// Uses the same compare-and-swap retry as add, but removes the handler.
				do
				{
					currentValue = m_dataChanged;
                    DataAdapterChangedEventHandler newValue = (DataAdapterChangedEventHandler)Delegate.Remove(currentValue, value);
					previousValue = Interlocked.CompareExchange(ref m_dataChanged, newValue, currentValue);
				} 
				while (previousValue != currentValue);
			}
		}

		/// <summary>
		/// Raises DataChanged only when at least one handler is subscribed.
		/// </summary>
		protected internal void OnDataChanged(DataAdapterChangeType change, DataSet data, string filter)
		{
			if (m_dataChanged != null)
            {
                m_dataChanged(this, new DataAdapterChangedEventArgs(change, data, filter));
            }
		}
		

		/// <summary>
		/// Overwrites the Adapter column on every row, writing the text "null" when AdapterName is
		/// null.
		/// </summary>
		protected internal void TagDataWithAdapterName(DataSet componentList)
		{
			DataTable dt = componentList.Tables["ComponentList"];
			foreach (DataRow dr in dt.Rows)
			{
				dr["Adapter"] = AdapterName == null ? "null" : AdapterName;
			}
		}

		#endregion
	}
}
