#define TRACE
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;
using System.Data;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using Agilent.TMDeveloper.ComponentModel.Common;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// The DataAdapter for the component manifest.  Handles searching filesystem for components.
    /// </summary>
    [DesignerCategory("Code")]
    public class ComponentFileSystemAdapter : ComponentAdapter
    {
        private const string VSObjExclusion="*\\obj\\*";

        private string[] m_directories = new string[] { "{TmDeveloperData}\\Components" };
        private string[] m_exclusions = new string[] { VSObjExclusion};
        private string[] m_extensions = new string[] { "dll" };
        private bool m_searchGac = false;
        /// <summary>
        /// This starts true, so the first FastRefresh scans. Only a successful Refresh sets it
        /// false.
        /// </summary>
        private bool m_needsRefresh = true;
        private List<FileSystemWatcher> m_watchers = new List<FileSystemWatcher>();
        /// <summary>
        /// One listener is shared by all instances, so this class adds it to Trace.Listeners at
        /// most once.
        /// </summary>
        private static readonly TextWriterTraceListener s_consoleListener = new TextWriterTraceListener(Console.Out);

        /// <summary>
        /// Creates the adapter; it watches the default component folder.
        /// </summary>
        public ComponentFileSystemAdapter()
        {
            // Watchers exist from construction on, for the default directory list.
            SubscribeFilesystemNotification();
        }

        /// <summary>
        /// True if a fs watcher event has happened since the last refresh
        /// </summary>
        public override bool NeedsRefresh
        {
            get { return m_needsRefresh; }
        }

        /// <summary>
        /// List of directories to search for components.
        /// If directory is invalid it is ignored.
        /// </summary>
        [DefaultValue(new string[] { "{TmDeveloperData}\\Components" }),
        TypeConverter(typeof(TmStringArrayTypeConverter))]
        public string[] Directories
        {
            get { return m_directories; }
            set
            {
                // Null becomes an empty array. A full scan then covers no directory except the
                // GAC, when that is enabled.
                m_directories = CopyNonEmptyStrings(value);
                // This rebuilds the watchers for the new list. Exclusions and Extensions need no
                // rebuild, because GetList and FSChanged read those fields when they run.
                SubscribeFilesystemNotification();
            }
        }

        /// <summary>
        /// Optional list of wildcard string which describe directories/files to exclude.
        /// Example:  %\someproject\obj\*.*
        /// </summary>
        [DefaultValue(new string[]{VSObjExclusion}),
        TypeConverter(typeof(TmStringArrayTypeConverter)),
        Browsable(false)]
        public string[] Exclusions
        {
            get { return m_exclusions; }
            set
            {
                m_exclusions = CopyNonEmptyStrings(value);
            }
        }

        /// <summary>
        /// File extensions that describe which file types are searched, ex: .dll, .tmc, .exe
        /// </summary>
        [DefaultValue(new string[] { "dll" }),
        TypeConverter(typeof(TmStringArrayTypeConverter)),
        Browsable(false)]
        public string[] Extensions
        {
            get { return m_extensions; }
            set
            {
                if (value != null)
                {
                    for (int i = 0; i < value.GetLength(0); i++)
                    {
                        // A leading dot is added, so "dll" becomes ".dll". FSChanged then matches
                        // "a.dll" but not a name such as "adll".
                        if (!value[i].StartsWith("."))
                            value[i] = value[i].Insert(0, ".");
                    }
                }
                m_extensions = CopyNonEmptyStrings(value);
            }
        }

        /// <summary>
        /// Indicates whether the ADO should search the Windows Global Assembly Cache for matching files.
        /// </summary>
        [DefaultValue(false)]
        public bool SearchGlobalAssemblyCache
        {
            get { return m_searchGac; }
            set { m_searchGac = value; }
        }

        internal System.Data.DataSet GetTypeList(System.IO.FileInfo fileInfo)
        {
            return GetList(fileInfo);
        }

        /// <summary>
        /// Requests the complete, current data from the underlying source.
        /// </summary>
        /// <param name="errors"></param>
        /// <returns>the newly refreshed dataset</returns>
        protected internal override System.Data.DataSet Refresh(out ErrorInfo errors)
        {
            ClearErrors();
            errors = this.Errors;
            try
            {
                System.Data.DataSet refreshedDataset = GetList(null);
                // This is set only after a scan that did not throw. After a failure, NeedsRefresh
                // keeps its value, so the next FastRefresh tries again.
                m_needsRefresh = false;
                return refreshedDataset;
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceError, new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Error, ex,
                                                                string.Format("Error refreshing component adapter {0}.", this.AdapterName)), "Component Manager");
            }
            // Null tells the manager to keep the rows it already has for this adapter. The
            // exception is only traced here.
            return null;
        }

        private System.Data.DataSet GetList(System.IO.FileInfo afile)
        {
            System.Data.DataSet dataset = null;
            // One scan at a time: a file watcher's events come at once on several threads, and a scan must not
            // see the loader domain of another scan unloaded.
            lock (this)
            {
                try
                {
                    // There is one loader domain per adapter name. CloseLoader in the finally runs
                    // even when the crawl throws, so no scan leaves the domain open.
                    string domainName = string.Format("Domain-{0}", this.AdapterName);
                    // Will search and parse assemblies in their own AppDomain using Loader class.
                    Loader l = CreateLoader(domainName);

                    // Crawl and search.
                    ComponentFSCrawler crawler = new ComponentFSCrawler();

                    // With afile null, every directory is crawled (plus the GAC when enabled).
                    // Otherwise only that one file is parsed.
                    if (afile == null)
                    {
                        crawler.GetComponentList(CheckGac(m_directories), m_extensions, m_exclusions, l, Analyzers);
                    }
                    else
                    {
                        crawler.GetComponentList(afile, l, Analyzers);
                    }

                    // Retrieve results from the Loader class and stash in a dataset.
                    dataset = l.GetList();
                }
                finally
                {
                    // Close the AppDomain used to parse assemblies.
                    CloseLoader();
                }
            }

            // This runs outside the lock, since the dataset belongs to this call alone.
            TagDataWithAdapterName(dataset);

            return dataset;
        }

        /// <summary>
        /// Override Dispose so that we can flush everything.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Watchers are stopped first, so no file event reaches this adapter while the base
            // class disposes it.
            if (disposing)
            {
                UnsubscribeFilesystemNotification();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Iterates through the one parameter and copies any non-empty string over to the return parameter.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string[] CopyNonEmptyStrings(string[] val)
        {
            // Null yields an empty array, never null. Empty entries are dropped, so {"a","","b"}
            // becomes {"a","b"}.
            if (val == null)
                return new string[0];

            string[] retString = new string[0];

            System.Collections.ArrayList retList = new System.Collections.ArrayList();
            foreach (string item in val)
            {
                if (item.Length > 0)
                    retList.Add(item);
            }

            if (retList.Count > 0)
            {
                retString = new string[retList.Count];
                Array.Copy(retList.ToArray(typeof(string)), retString, retList.Count);
            }

            return retString;
        }

        /// <summary>
        /// Modifies the user supplied search path by adding %SYSROOT%\Assembly\GAC\ if SearchGac is set.
        /// * If SearchGac is not set, then the input directories array is just returned.
        /// * If the user set SearchGac, then the directory %SYSROOT%\Assembly\GAC is obtained 
        ///   by performing a case insensative replacement on System32 with Assembly\GAC.
        ///   This means that useful directories like %SysRoot%\DotNet\\ will never conflict.
        /// </summary>
        /// <param name="directories">string[] that is returned if GAC is to be ignored</param>
        /// <returns></returns>
        private string[] CheckGac(string[] directories)
        {
            if (!m_searchGac)
                return directories;

            // On a system folder ending in System32, such as C:\Windows\System32, this gives
            // C:\Windows\Assembly\GAC. The match is anchored at the end and ignores case.
            string gacDirectory = Regex.Replace(Environment.SystemDirectory,
                                                "System32$",
                                                string.Concat("Assembly", Path.DirectorySeparatorChar, "GAC"),
                                                RegexOptions.IgnoreCase);
            string gacSearchString = string.Empty;

            // The entries are joined with '|' and split back, so {"a","b"} becomes {"a","b",gac}.
            // Entries must not contain '|', or one entry comes back as two.
            foreach (string d in directories)
                gacSearchString += d + '|';

            gacSearchString += gacDirectory;

            return gacSearchString.Split('|');
        }

        /// <summary>
        /// Invoke once to start listening for fs events in the directories specified.
        /// </summary>
        private void SubscribeFilesystemNotification()
        {
            // Current watchers are dropped first, so repeated calls replace watchers rather than
            // add more.
            UnsubscribeFilesystemNotification();
            foreach (string name in m_directories)
            {
                string directory;
                try
                {
                    directory = Utility.CommonDirectories.DecodeDirectoryName(name);
                }
                catch (IOException)
                {
                    // A name that fails to decode gets no watcher, but it is still handed to the
                    // crawler as stored.
                    continue;
                }
                // A folder that does not exist yet is not watched until Directories is set again.
                if (Directory.Exists(directory))
                {
                    try
                    {
                        FileSystemWatcher fsw = new FileSystemWatcher();
                        fsw.Path = directory;
                        fsw.IncludeSubdirectories = true;
                        // Only writes and file name changes raise events. With
                        // IncludeSubdirectories set, files anywhere below the folder count.
                        fsw.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                        fsw.Changed += new FileSystemEventHandler(FSChanged);
                        fsw.Created += new FileSystemEventHandler(FSChanged);
                        fsw.Deleted += new FileSystemEventHandler(FSChanged);
                        fsw.EnableRaisingEvents = true;
                        m_watchers.Add(fsw);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Turns off file watchers and gets rid of them.
        /// </summary>
        private void UnsubscribeFilesystemNotification()
        {
            foreach (FileSystemWatcher fsw in m_watchers)
            {
                try
                {
                    fsw.Changed -= new FileSystemEventHandler(FSChanged);
                    fsw.Created -= new FileSystemEventHandler(FSChanged);
                    fsw.Deleted -= new FileSystemEventHandler(FSChanged);
                    // Events are turned off before Dispose. A watcher that fails here does not
                    // stop the rest from being released.
                    fsw.EnableRaisingEvents = false;
                    fsw.Dispose();
                }
                catch { }
            }
            m_watchers.Clear();
        }

        /// <summary>
        /// This is the method called when we get fs notification.
        /// Only notify if the file that changed is a file we are looking for (m_extensions).
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void FSChanged(object source, FileSystemEventArgs e)
        {
            // This runs on a thread-pool thread for each event. GetList's lock serializes the
            // rescans that several events can start at once.
            foreach (string ext in m_extensions)
            {
                if (e.Name.EndsWith(ext))
                {
                    // Several events can arrive together, so the check and the add are locked and
                    // the listener is added once.
                    lock (s_consoleListener)
                    {
                        if (!Trace.Listeners.Contains(s_consoleListener))
                            Trace.Listeners.Add(s_consoleListener); // Writes to stdout
                    }
                    Trace.AutoFlush = true;
                    Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo, "file system event");
                    switch (e.ChangeType)
                    {
                        case WatcherChangeTypes.Changed:
                            // Only the changed file is rescanned, and its dataset goes to the
                            // manager with the change type.
                            OnDataChanged(DataAdapterChangeType.Change, GetList(new FileInfo(e.FullPath)), null);
                            break;
                        case WatcherChangeTypes.Created:
                            OnDataChanged(DataAdapterChangeType.Create, GetList(new FileInfo(e.FullPath)), null);
                            break;
                        case WatcherChangeTypes.Deleted:
                            string deleted_assembly_codebase = "CodeBase='file:///" + e.FullPath.TrimStart('/') + "'";
                            deleted_assembly_codebase = deleted_assembly_codebase.Replace("\\", "/");
                            OnDataChanged(DataAdapterChangeType.Delete, null, deleted_assembly_codebase);
                            break;
                    }                    
                }
            }
        }
    }
}
