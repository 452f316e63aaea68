using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	internal class StationAdapterDirectoryNameConverter : AdapterDirectoryNameConverter
	{
		/// <summary>
		/// Gets the suffix to apply to the last folder name in the default path.
		/// </summary>
		protected override string GetSuffix()
		{
			// On Windows this yields "EquipmentConfiguration\EquipmentConfiguration".
			return Path.Combine("EquipmentConfiguration", "EquipmentConfiguration");

		}
	}

	/// <summary>
	/// Provides access to a file based data source.
	/// </summary>
	public abstract class EquipmentConfigurationFileAdapter : EquipmentConfigurationReadWriteAdapter
	{
		/// <summary>
		/// Used as the designer default value and kept equal to the DefaultFile result. An override
		/// of DefaultFile makes the two differ.
		/// </summary>
		private const string c_DefaultFilenameWithPath =
			@"{TmDeveloperData}\EquipmentConfiguration\LocalEquipmentConfiguration.xml";

		private static readonly string m_DefaultFilename = "LocalEquipmentConfiguration.xml";

		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationFileAdapter"/> class.
		/// </summary>
		protected EquipmentConfigurationFileAdapter()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationFileAdapter"/> class.
		/// </summary>
		protected EquipmentConfigurationFileAdapter(IServiceContainer serviceContainer)
			: base(serviceContainer)
		{
			Initialize();
		}

		/// <summary>
		/// Gets or sets the default storage file for EquipmentConfiguration.
		/// </summary>
		[Description("The name of the file containing station configuration data; must be a valid file name.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(c_DefaultFilenameWithPath)]
		[TypeConverter(typeof (StationAdapterDirectoryNameConverter))]
		[Editor(typeof (System.Windows.Forms.Design.FileNameEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public virtual string EquipmentConfigurationFile
		{
			get
			{
				return m_filename;
			}
			set
			{
				lock (this)
				{
					// The path is normalized before the comparison, so a different spelling of the
					// same path is not treated as a change.
					string newTheFile = CommonDirectories.CheckPath(value, false);

					if (m_filename != newTheFile)
					{
						ConfigurationInfo configurationInfo =
							EquipmentManager.Dom.GetConfiguration(this);

                        if (configurationInfo != null && configurationInfo.IsDirty)
                        {
                                // Stand by - if the StationManager is running then 
                                // new station configuration should not be allowed!
                                if (EquipmentManager.GetAllowDirtyConfigurationSourceChange())
                                {
                                    configurationInfo.ClearIsDirty();
                                }
                                else
                                {
                                    return;
                                }
                            
                        }

						// m_filename must be assigned before subscribing, because
						// SubscribeFileChangeEvents watches whatever GetFilename returns.
						UnsubscribeFileChangeEvents();
						m_filename = newTheFile;
						SubscribeFileChangeEvents();

						if (configurationInfo != null)
						{
							SetConfigurationRefreshNeeded(true);
						}

						OnDataChanged(EventArgs.Empty);

					}

				}
			}
		}

		/// <summary>
		/// Gets the default setting for the <see cref="EquipmentConfigurationFile"/>
		/// property.
		/// </summary>
		protected virtual string DefaultFile
		{
			get
			{
				return Path.Combine(@"{TmDeveloperData}\EquipmentConfiguration", m_DefaultFilename);
			}
		}

		/// <summary>
		/// Releases the resources associated with this adapter. Subclasses
		/// must override this class to release any unmanaged resources.
		/// </summary>
		/// <param name="disposing">Whether this object is being called from the Disposed method.</param>
		protected override void Dispose(bool disposing)
		{
			lock (this)
			{
				if (disposing)
				{
					UnsubscribeFileChangeEvents();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Subscribes to file change events for files of interest.
		/// </summary>
		protected void SubscribeFileChangeEvents()
		{
			// An armed watcher is kept as is. m_IsSubscribing stops a nested call from building a
			// second watcher.
			if (m_IsFileSystemNotificationArmed || m_IsSubscribing)
			{
				return;
			}

			m_IsSubscribing = true;

			// A watcher left unarmed by an earlier failure is disposed before a new one is made.
			if (m_FileWatcher != null)
			{
				UnsubscribeFileChangeEvents();
			}


			m_FileWatcher = new FileSystemWatcher();

			string filename = GetFilename();
			string directory = GetDirectory();

			//Verify that the directory path for the FileSystemWatcher ends with a slash.
			if (!(directory[directory.Length - 1].Equals(Path.DirectorySeparatorChar)))   //this method is not implemented on NETCF
			{
				directory = directory + Path.DirectorySeparatorChar;
			}

			try
			{
				// We need to create the directory _before_ creating the FileSystemWatcher in
				// order to support the watcher, since it monitors the directory rather than the
				// file.

				CreateDirectory(directory);

				m_FileWatcher.Path = directory;
				m_FileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

				// Only the one file name is matched, so other files in the directory raise no
				// events.
				m_FileWatcher.Filter = Path.GetFileName(filename);

				m_FileWatcher.Changed += new FileSystemEventHandler(HandleFileChanged);
				m_FileWatcher.Created += new FileSystemEventHandler(HandleFileChanged);
				m_FileWatcher.Deleted += new FileSystemEventHandler(HandleFileChanged);
				m_FileWatcher.Renamed += new RenamedEventHandler(HandleFileRenamed);

				m_FileWatcher.EnableRaisingEvents = true;
				m_IsFileSystemNotificationArmed = true;
			}
			catch (Exception)
			{
				// Left unarmed so the next call retries. The failed watcher stays in m_FileWatcher
				// until then.
				m_IsFileSystemNotificationArmed = false;
				throw;
			}
			finally
			{
				m_IsSubscribing = false;
			}
		}

		/// <summary>
		/// Unsubscribes to file change events for files of interest.
		/// </summary>
		protected void UnsubscribeFileChangeEvents()
		{
			if (m_FileWatcher == null)
			{
				return;
			}

			m_FileWatcher.Changed -= new FileSystemEventHandler(HandleFileChanged);
			m_FileWatcher.Created -= new FileSystemEventHandler(HandleFileChanged);
			m_FileWatcher.Deleted -= new FileSystemEventHandler(HandleFileChanged);
			m_FileWatcher.Renamed -= new RenamedEventHandler(HandleFileRenamed);

			//NOTE: You need to look for the Changed, Created Deleted and Renamed Events to cover all the changes to a file.
			// When changing to a xml format the file is changed to a backup when it is written to disk. The new file is 
			// is renamed to that name when it is complete. When changing to a binary format, it seems that you only 
			// get a "Changed" event for a single operation.  
			m_FileWatcher.Dispose();
			m_FileWatcher = null;
			m_IsFileSystemNotificationArmed = false;

			if (m_IsHandlingFileChanged)
			{
				// This runs only when called from HandleFileChanged. The sleep is 2000 ms, which
				// is 20,000,000 ticks, taken while the lock is held, before the new watcher
				// exists. Changes made during that window raise no event.
				int waitTime = 2000;
				TimeSpan ts = new TimeSpan(waitTime * TimeSpan.TicksPerMillisecond);
				Thread.Sleep(ts);
			}
		}

		/// <summary>
		/// Creates the specified directory.
		/// </summary>
		/// <param name="path">Name of the directory to create.</param>
		protected void CreateDirectory(string path)
		{
			// The argument is treated as a file path, and only its parent directory is created.
			// Any failure is rethrown as DataComponentSerializationException naming that
			// directory.
			string directory = string.Empty;

			try
			{
				directory = Path.GetDirectoryName(path);

				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			catch (Exception e)
			{
				Exception e2 = new DataComponentSerializationException(
					String.Format(Resources.Culture, Resources.CreateDirectoryFailed, directory),
					e);
				throw e2;
			}
		}

		/// <summary>
		/// Gets the filename of the file backing this adapter.
		/// </summary>
		protected virtual string GetFilename()
		{
			// The stored name may hold a placeholder such as {TmDeveloperData}, which is decoded
			// on every call.
			return CommonDirectories.DecodeDirectoryName(m_filename);
		}

		/// <summary>
		/// Gets the file extensions supported for this data source.
		/// </summary>
		protected virtual string GetFileExtension()
		{
			return string.Empty;
		}

		private void Initialize()
		{
			// This runs inside the base constructor, so overrides of DefaultFile and GetFilename
			// execute before a subclass constructor body and must not rely on its fields.
			m_filename = DefaultFile;
			SubscribeFileChangeEvents();
		}

		private void HandleFileRenamed(object source, RenamedEventArgs e)
		{
			// Only renames that produce the watched file count, matched case-insensitively.
			if (e.FullPath.ToLower().Equals(GetFilename().ToLower()))
			{
				HandleFileChanged(source,
					new FileSystemEventArgs(e.ChangeType, Path.GetDirectoryName(e.OldFullPath), e.OldName));
			}
		}

		private void HandleFileChanged(object source, FileSystemEventArgs e)
		{
			lock (this)
			{
				// Mono raises each event of one change on its own thread: the first replaces the watcher, the rest are stale.
				if (source != m_FileWatcher)
				{
					return;
				}

				// The flag makes UnsubscribeFileChangeEvents wait before the watcher is rebuilt.
				m_IsHandlingFileChanged = true;

				UnsubscribeFileChangeEvents();

				m_IsHandlingFileChanged = false;

				SubscribeFileChangeEvents();
			}

			// Raised outside the lock, so listeners that reload the file do not hold it.
			OnDataChanged(EventArgs.Empty);
		}

		private string GetDirectory()
		{
			string path = GetFilename();
			string directory = Path.GetDirectoryName(path);
			return directory;
		}

		private bool m_IsFileSystemNotificationArmed;
		private bool m_IsHandlingFileChanged;
		private bool m_IsSubscribing;

		private string m_filename;
		private FileSystemWatcher m_FileWatcher;

	}
}
