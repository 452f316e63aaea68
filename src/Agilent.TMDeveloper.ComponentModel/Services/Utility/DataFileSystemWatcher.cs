/*
 * Creates one FileSystemWatcher for each decoded directory path and each non-empty filter,
 * watching file name and last-write changes. Each one sends Changed, Created and Deleted to the
 * caller's change handler and Renamed to the rename handler. The specializing constructor stores
 * its arguments and builds the watchers at once. The default constructor builds none, so Dispose
 * does nothing for it.
 */
using System;
using System.Collections;
using System.IO;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// An IDisposable wrapper around FileSystemWatcher.
    /// </summary>
	public class DataFileSystemWatcher: IDisposable
	{
        readonly string[] m_filters;
        readonly FileSystemEventHandler m_handleFileChanged;
        readonly RenamedEventHandler m_handleFileRenamed;
        readonly string[] m_paths;
        /// <summary>
        /// Stays null when Initialize returns early because an argument is null, empty or missing a
        /// handler.
        /// </summary>
        FileSystemWatcher[] m_fileSystemWatchers;

		/// <summary>
        /// Default initializer.
		/// </summary>
        public DataFileSystemWatcher()
        {
        }

        /// <summary>
        /// Specializing initializer.
        /// </summary>
        public DataFileSystemWatcher(string[] paths, string[]filters, FileSystemEventHandler handleFileChanged, RenamedEventHandler handleFileRenamed)
        {
            m_paths = paths;
            m_filters = filters;
            m_handleFileChanged = handleFileChanged;
            m_handleFileRenamed = handleFileRenamed;
            Initialize();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_fileSystemWatchers == null)
            {
                return;
            }
            for (int i = 0; i < m_fileSystemWatchers.Length; i++)
            {
                // Disposed entries are set to null, so calling Dispose a second time skips them.
                if (m_fileSystemWatchers[i] == null)
                {
                    continue;
                }

                m_fileSystemWatchers[i].Changed -= m_handleFileChanged;
                m_fileSystemWatchers[i].Created-= m_handleFileChanged;
                m_fileSystemWatchers[i].Deleted -= m_handleFileChanged;
                m_fileSystemWatchers[i].Renamed -= m_handleFileRenamed;
                m_fileSystemWatchers[i].Dispose();
                m_fileSystemWatchers[i] = null;
            }
        }

        #endregion

        private void Initialize()
        {
            // Both handlers and at least one path and one filter are needed; otherwise no watcher
            // is made.
            if (m_paths == null 
                || m_paths.Length == 0)
            {
                return;
            }
            if (m_filters == null 
                || m_filters.Length == 0)
            {
                return;
            }
            if (m_handleFileChanged == null
                || m_handleFileRenamed == null)
            {
                return;
            }
            ArrayList ar = new ArrayList();
            for (int i = 0; i < m_paths.Length; i++)
            {
                // Paths are decoded in place, so the caller's array ends up holding the decoded
                // directory names.
                m_paths[i] = CommonDirectories.DecodeDirectoryName(m_paths[i]);
                if (!Directory.Exists(m_paths[i]))
                {
                    // A missing directory stops the build: watchers already made for earlier paths
                    // are kept and later paths are skipped. For example, paths {A, missing, C}
                    // with two filters give two watchers, both on A.
                    m_fileSystemWatchers = (FileSystemWatcher[])ar.ToArray(typeof(FileSystemWatcher));
                    return;
                }
                for (int j = 0; j < m_filters.Length; j++)
                {
                    // Null or empty filters are skipped; if every filter is empty, the array ends
                    // up empty rather than null.
                    if ((m_filters[j] == null) || (m_filters[j] == String.Empty))
                    {
                        continue;
                    }
                    FileSystemWatcher FileSystemWatcher = new FileSystemWatcher();
                    FileSystemWatcher.Path = m_paths[i];
                    FileSystemWatcher.Filter = m_filters[j];
                    FileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
                    FileSystemWatcher.Changed += m_handleFileChanged;
                    FileSystemWatcher.Created += m_handleFileChanged;
                    FileSystemWatcher.Deleted += m_handleFileChanged;
                    FileSystemWatcher.Renamed += m_handleFileRenamed;
                    // Events are raised only once this is set, after all handlers are attached.
                    FileSystemWatcher.EnableRaisingEvents = true; // required!
                    ar.Add(FileSystemWatcher);
                }//end for j
            }//end for i
            m_fileSystemWatchers = (FileSystemWatcher[])ar.ToArray(typeof(FileSystemWatcher));
        }

	}//end class

}//end namespace
