using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms.Design;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A service adapter implementation that reads and writes .NET DataSet definitions
    /// using the local filesystem for persistent storage.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Derived classes define how the data file is read and written; this class tracks the
    /// name of the data file and raises <see cref="ResourceNameAdapter.DataChanged"/> when
    /// the file is changed on disk.
    /// </para>
    /// </remarks>
    public abstract class ResourceNameFileAdapter : ResourceNameReadWriteAdapter
    {
        // private member data
        private string m_filename = m_DefaultFilename;


        /// <summary>
        /// Also the initial value of m_filename; the constructor replaces it with a path built from
        /// DefaultNameRedirectionDataFile.
        /// </summary>
        readonly static string m_DefaultFilename = ("ResourceNameRedirection");
        FileSystemWatcher m_FileWatcher;
        bool m_IsFileSystemNotificationArmed;
        bool m_IsHandlingFileChanged;
        bool m_IsSubscribing;


        /// <summary>
        /// Default initializer
        /// </summary>
        protected ResourceNameFileAdapter()
            : base()
        {
            // This calls the virtual DefaultNameRedirectionDataFile, so an override runs before
            // the derived constructor body. The placeholder stays undecoded here; GetFilename
            // resolves it on each call.
            m_filename = Path.Combine("{TmDeveloperData}\\ResourceName", DefaultNameRedirectionDataFile);
        }


        // service adapter general properties
        #region Properties

        /// <summary>
        /// Check or set the file containing resource name redirect data,
        /// </summary>
        [TypeConverter(typeof(ResourceNameDirectoryNameConverter))]
        [Description("The name of the file containing resource name redirection data; must be a valid file name.")]
        [RefreshProperties(RefreshProperties.All)]
        public virtual string NameRedirectionFile
        {
            get
            {
                return m_filename;
            }
            set
            {
                lock (this)
                {
                    // The comparison below uses the checked path, so a value that checks to the
                    // current name leaves the watcher untouched.
                    string filename = CommonDirectories.CheckPath(value, false);

                    // Don't bother continue to process if the same string is passed in!
                    if (m_filename != filename)
                    {
                        // The old watcher must go before m_filename changes, because
                        // SubscribeFileChangeEvents does nothing while a watcher is still armed.
                        UnsubscribeFileChangeEvents();

                        // Remember the new file name.
                        m_filename = filename;

                        // Listen for changes to the data source.
                        SubscribeFileChangeEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Allow child classes to overwrite the default name specification if such a capability is
        /// supported by their host device.
        /// </summary>
        protected virtual string DefaultNameRedirectionDataFile
        {
            get
            {
                return (m_DefaultFilename);
            }
        }
        #endregion Properties



        #region IDisposable Members

        /// <summary>
        /// Releases the file watcher when disposing.
        /// </summary>
        /// <param name="disposing">if true, then dispose because user called it</param>
        protected override void Dispose(bool disposing)
        {
            // Unhooks under the same lock as the NameRedirectionFile setter, so a change of file
            // name cannot interleave with it.
            lock (this)
            {
                if (disposing)
                {
                    UnsubscribeFileChangeEvents();
                }
            }
            base.Dispose(disposing);
        }

        #endregion



        #region event handlers and event simulators

        /// <summary>
        /// Hooks up to files changed events in the current data file.
        /// </summary>
        protected void SubscribeFileChangeEvents()
        {
            // Already armed, or called again while a subscribe is in progress: nothing to do.
            if (m_IsFileSystemNotificationArmed || m_IsSubscribing)
            {
                return;
            }
            m_IsSubscribing = true;
            // A watcher left over from a failed subscribe is disposed here before a new one is
            // made.
            if (m_FileWatcher != null)
            {
                m_FileWatcher.Dispose();
            }

            // Create the File Watcher.  This is used to notify us when we need to reload.
            m_FileWatcher = new FileSystemWatcher();
            string filename = GetFilename();
            string directory = GetDirectory();
            // CreateDirectory takes the directory part of its argument; the trailing separator
            // makes it create this directory itself rather than its parent.
            if (directory[directory.Length - 1] != Path.DirectorySeparatorChar)
            {
                directory = directory + Path.DirectorySeparatorChar;
            }

            try
            {
                CreateDirectory(directory);
                this.m_FileWatcher.Path = directory;
                this.m_FileWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.LastWrite);
                // Only events for the data file's own name are raised.
                this.m_FileWatcher.Filter = Path.GetFileName(filename);
                this.m_FileWatcher.Changed += new FileSystemEventHandler(HandleFileChanged);
                this.m_FileWatcher.Created += new FileSystemEventHandler(HandleFileChanged);
                this.m_FileWatcher.Deleted += new FileSystemEventHandler(HandleFileChanged);
                this.m_FileWatcher.Renamed += new RenamedEventHandler(HandleFileRenamed);
                this.m_FileWatcher.EnableRaisingEvents = true; // required!
                m_IsFileSystemNotificationArmed = true;
            }
            catch (Exception)
            {
                // Stays unarmed so the next call tries again; the finally clears the reentry guard
                // in every case.
                m_IsFileSystemNotificationArmed = false;
                throw;
            }
            finally
            {
                m_IsSubscribing = false;
            }
        }

        /// <summary>
        /// Unhooks up from files changed events in the current data file.
        /// </summary>
        protected void UnsubscribeFileChangeEvents()
        {
            // With nothing armed there is nothing to unhook, so repeated calls return here.
            if ((!m_IsFileSystemNotificationArmed) || (m_FileWatcher == null))
            {
                return;
            }

            this.m_FileWatcher.Changed -= new FileSystemEventHandler(HandleFileChanged);
            this.m_FileWatcher.Created -= new FileSystemEventHandler(HandleFileChanged);
            this.m_FileWatcher.Deleted -= new FileSystemEventHandler(HandleFileChanged);
            this.m_FileWatcher.Renamed -= new RenamedEventHandler(HandleFileRenamed);
            this.m_FileWatcher.Dispose();
            this.m_FileWatcher = null;

            m_IsFileSystemNotificationArmed = false;
            if (m_IsHandlingFileChanged)
            {
                // Waits two seconds while a change is being handled. HandleFileChanged sets this
                // flag before calling here, so each reload through it includes this wait.
                System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Handles renames, then defers to regular events.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="e">Information about the renamed file.</param>
        private void HandleFileRenamed(object source, RenamedEventArgs e)
        {
            // Compared without case. A rename onto the data file is reported under the new name;
            // any other rename is reported under the old name, so renaming the data file away is
            // also seen.
            if (e.FullPath.ToLower().Equals(GetFilename().ToLower()))
            {
                HandleFileChanged(source, new FileSystemEventArgs(e.ChangeType, Path.GetDirectoryName(e.FullPath), e.Name));
                return;
            }
            HandleFileChanged(source, new FileSystemEventArgs(e.ChangeType, Path.GetDirectoryName(e.OldFullPath), e.OldName));
        }

        /// <summary>
        /// Defines what to do when data file is changed in some way underneath this running instance.
        /// </summary>
        /// <param name="source">Ignored.</param>
        /// <param name="e">Information about the changed file.</param>
        private void HandleFileChanged(object source, FileSystemEventArgs e)
        {
            m_IsHandlingFileChanged = true;
            // Events for other files are ignored.
            if (!e.FullPath.ToLower().Equals(GetFilename().ToLower()))
            {
                return;
            }
            // The watcher is removed while DataChanged handlers run, so their own reading or
            // writing of the file raises no further events; a new watcher is armed afterwards.
            UnsubscribeFileChangeEvents();
            OnDataChanged(EventArgs.Empty);
            // Cleared before resubscribing so later unsubscribes do not wait.
            m_IsHandlingFileChanged = false;
            SubscribeFileChangeEvents();
        }

        #endregion event handlers and event simulators



        #region methods not in interface

        /// <summary>
        /// Utility method to create the path's directory.
        /// </summary>
        /// <param name="path">A path whose directory should exist.</param>
        protected void CreateDirectory(string path)
        {
            string directoryName = string.Empty;
            // Catch and rethrow errors with useful information we have.
            try
            {
                directoryName = Path.GetDirectoryName(path);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an invalid path, is rethrown with the directory name and
                // the original exception as inner exception.
                DataComponentSerializationException dcsEx = new DataComponentSerializationException(string.Format(Resources.Culture, Resources.CreateDirectoryFailed, directoryName), ex);
                throw dcsEx;
            }
        }

        /// <summary>
        /// Returns the filename of the data file used.
        /// </summary>
        /// <returns>The full path and filename of the data file used.</returns>
        protected virtual string GetFilename()
        {
            // m_filename may hold a directory placeholder like the one set in the constructor; it
            // is decoded on every call and never stored decoded.
            string path = CommonDirectories.DecodeDirectoryName(m_filename);

            return (path);
        }

        /// <summary>
        /// Returns the directory containing the data file.
        /// </summary>
        /// <returns>The full directory containing the data file used.</returns>
        private string GetDirectory()
        {
            string dir = Path.GetDirectoryName(GetFilename());

            return (dir);
        }
        #endregion methods not in interface
    }
}
