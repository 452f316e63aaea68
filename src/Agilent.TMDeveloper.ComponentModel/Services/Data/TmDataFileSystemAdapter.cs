using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A TM data adapter that keeps each data component instance in an XML file of a folder,
    /// named by the instance's identifier.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Each file holds the data table with its schema; the data set around it records the
    /// instance's identifier, description, resource kind and type. The file name without its
    /// extension is the instance's key in this adapter.
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class TmDataFileSystemAdapter : TmDataAdapter
    {
        #region Nested Classes

        private class DrivingDataDirectoryNameConverter : AdapterDirectoryNameConverter
        {
            protected override string GetSuffix()
            {
                return CommonDirectories.SuffixDrivingData;
            }
        }

        #endregion

        #region Fields

        private const string c_InternalEditor = "Internal";
        private const string c_DataSetName = "TmData";
        private const string c_FileExtension = ".xml";

        private readonly object m_syncRoot = new object();
        private string m_directory = CommonDirectories.DefaultDrivingDataDirectory;
        private DataSet m_catalog;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the folder holding the data files.
        /// </summary>
        [Description("The folder holding the data files; must be a valid folder name.")]
        [DefaultValue(CommonDirectories.DefaultDrivingDataDirectory)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DrivingDataDirectoryNameConverter))]
        public string DrivingDataDirectory
        {
            get { return m_directory; }
            set
            {
                string directory = CommonDirectories.CheckPath(value, false);
                lock (m_syncRoot)
                {
                    if (m_directory != directory)
                    {
                        m_directory = directory;
                        m_catalog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the catalog has to be built: it is built on the first refresh and kept up
        /// to date by this adapter's changes afterwards.
        /// </summary>
        [Browsable(false)]
        public override bool NeedsRefresh
        {
            get
            {
                lock (m_syncRoot)
                {
                    return m_catalog == null;
                }
            }
        }

        #endregion

        #region TmDataAdapter Members

        /// <summary>
        /// Returns the information to create an instance of a data component type, proposing as
        /// identifier the type's name followed by the first number not yet taken.
        /// </summary>
        /// <param name="type">The type of the instance.</param>
        /// <returns>The information, or null if the type is not a <see cref="TmDataComponent"/>.</returns>
        public override InstanceDataInfo CreateInstanceDataInfo(Type type)
        {
            if (type == null || !typeof(TmDataComponent).IsAssignableFrom(type))
            {
                return null;
            }

            int number = 1;
            while (File.Exists(GetFile(type.Name + number)))
            {
                number++;
            }
            return new InstanceDataInfo(this, type.Name + number);
        }

        /// <summary>
        /// Creates a new, empty instance of a type and stores it in a new file.
        /// </summary>
        /// <param name="requestor">The component asking for the instance.</param>
        /// <param name="type">The type of the instance, a <see cref="TmDataComponent"/>.</param>
        /// <param name="info">The information made by <see cref="CreateInstanceDataInfo"/> and filled in.</param>
        /// <returns>The key of the new instance: its identifier.</returns>
        public override string CreateData(object requestor, Type type, InstanceDataInfo info)
        {
            string key = info.Identifier;
            if (String.IsNullOrEmpty(key) || key.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("'" + key + "' cannot name a data instance: it must be a valid file name.");
            }

            string file = GetFile(key);
            if (File.Exists(file))
            {
                throw new DuplicateException("A data instance named '" + key + "' already exists in " + file + ".");
            }

            TmDataComponent data = (TmDataComponent)Activator.CreateInstance(type);

            Hashtable information = new Hashtable();
            information["Identifier"] = key;
            information["Description"] = info.Description;
            information["ResourceKind"] = ResourceKind.DrivingData.ToString();
            Write(file, data, information);

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2,
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info2,
                    "Data instance {0} of type {1} created in {2}.", key, type.FullName, file));
            return key;
        }

        /// <summary>
        /// Returns the editors of this adapter: the table editor.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <returns>The name of the table editor, "Internal".</returns>
        public override string[] GetEditorsSupported(string adapterDataKey)
        {
            return new string[] { c_InternalEditor };
        }

        /// <summary>
        /// Shows an instance in the table editor and stores it if the user accepts the changes.
        /// </summary>
        /// <param name="requestor">The component asking for the edit.</param>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="editor">The editor: "Internal".</param>
        public override void EditData(object requestor, string adapterDataKey, string editor)
        {
            if (editor != c_InternalEditor)
            {
                throw new ArgumentException("Adapter " + AdapterName + " has no editor named '" + editor + "'.", "editor");
            }

            TmDataComponentEditor form = new TmDataComponentEditor();
            form.DataTable = (TmDataComponent)GetDataByKey(adapterDataKey, typeof(TmDataComponent));

            IUIService uis = GetService(typeof(IUIService)) as IUIService;
            DialogResult result = (uis != null) ? uis.ShowDialog(requestor, form) : form.ShowDialog();
            if (result == DialogResult.OK)
            {
                SetDataByKey(adapterDataKey, form.DataTable);
            }
        }

        /// <summary>
        /// Loads the instance stored under a key, as its stored type.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="type">The type the instance must be (or derive from).</param>
        /// <returns>The instance.</returns>
        public override object GetDataByKey(string adapterDataKey, Type type)
        {
            DataSet stored = TmDataFile.Read(GetExistingFile(adapterDataKey));
            Type storedType = TmDataFile.ResolveType(
                stored.ExtendedProperties["TypeName"] as string, stored.ExtendedProperties["AssemblyName"] as string);
            if (storedType == null)
            {
                storedType = type;
            }
            if (storedType == null || (type != null && !type.IsAssignableFrom(storedType)))
            {
                throw new DataComponentSerializationException(
                    "The data instance " + adapterDataKey + " of type " + stored.ExtendedProperties["TypeName"] +
                    " cannot be loaded as " + type + ".");
            }

            return TmDataFile.Load(stored, storedType);
        }

        /// <summary>
        /// Stores an instance in the file of an existing key, keeping its identifier, description
        /// and resource kind.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="data">The instance, a <see cref="TmDataComponent"/>.</param>
        public override void SetDataByKey(string adapterDataKey, object data)
        {
            string file = GetExistingFile(adapterDataKey);
            DataSet stored = TmDataFile.Read(file);

            Hashtable information = new Hashtable();
            foreach (string name in new string[] { "Identifier", "Description", "ResourceKind" })
            {
                information[name] = stored.ExtendedProperties[name];
            }
            Write(file, (DataTable)data, information);
        }

        /// <summary>
        /// Deletes the file of the instance stored under a key.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        public override void RemoveDataByKey(string adapterDataKey)
        {
            string file = GetExistingFile(adapterDataKey);
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException("Unable to delete the data file '" + file + "'.", ex);
            }

            lock (m_syncRoot)
            {
                if (m_catalog != null)
                {
                    DataRow row = m_catalog.Tables[0].Rows.Find(new object[] { AdapterName, adapterDataKey });
                    if (row != null)
                    {
                        m_catalog.Tables[0].Rows.Remove(row);
                    }
                }
            }
            OnCatalogChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the catalog from the files of the data folder. Files that cannot be read are left out.
        /// </summary>
        public override void Refresh()
        {
            DataSet catalog = TmDataManager.CreateFormattedDataSet();
            string directory = CommonDirectories.DecodeDirectoryName(m_directory);

            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, "*" + c_FileExtension))
                {
                    try
                    {
                        AddToCatalog(catalog.Tables[0], file, TmDataFile.Read(file));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceWarning,
                            new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Warning, ex,
                                "Data file {0} left out of the catalog.", file));
                    }
                }
            }

            lock (m_syncRoot)
            {
                m_catalog = catalog;
            }
        }

        /// <summary>
        /// Returns a copy of the catalog.
        /// </summary>
        /// <returns>The catalog, or null if it has not been built.</returns>
        public override DataSet GetCatalog()
        {
            lock (m_syncRoot)
            {
                return (m_catalog == null) ? null : m_catalog.Copy();
            }
        }

        #endregion

        #region Private Methods

        private string GetFile(string key)
        {
            return Path.Combine(CommonDirectories.DecodeDirectoryName(m_directory), key + c_FileExtension);
        }

        private string GetExistingFile(string key)
        {
            string file = GetFile(key);
            if (!File.Exists(file))
            {
                throw new DataComponentNotFoundException(
                    "Adapter " + AdapterName + " holds no data instance with the key " + key + ".", key);
            }
            return file;
        }

        /// <summary>
        /// Writes an instance with the information about its type, and puts it in the catalog.
        /// </summary>
        private void Write(string file, DataTable data, Hashtable information)
        {
            Type type = data.GetType();
            information["TypeName"] = type.FullName;
            information["AssemblyName"] = type.Assembly.FullName;
            information["CodeBase"] = type.Assembly.CodeBase;
            information["Version"] = type.Assembly.GetName().Version.ToString();
            TmDataFile.Write(file, c_DataSetName, data, information);

            lock (m_syncRoot)
            {
                if (m_catalog != null)
                {
                    DataRow row = m_catalog.Tables[0].Rows.Find(
                        new object[] { AdapterName, Path.GetFileNameWithoutExtension(file) });
                    if (row != null)
                    {
                        m_catalog.Tables[0].Rows.Remove(row);
                    }
                    AddToCatalog(m_catalog.Tables[0], file, TmDataFile.Read(file));
                }
            }
            OnCatalogChanged(EventArgs.Empty);
        }

        private void AddToCatalog(DataTable catalog, string file, DataSet stored)
        {
            string key = Path.GetFileNameWithoutExtension(file);
            string identifier = stored.ExtendedProperties["Identifier"] as string;

            DataRow row = catalog.NewRow();
            row["TypeName"] = stored.ExtendedProperties["TypeName"];
            row["AssemblyName"] = stored.ExtendedProperties["AssemblyName"];
            row["ResourceKind"] = stored.ExtendedProperties["ResourceKind"];
            row["Identifier"] = String.IsNullOrEmpty(identifier) ? key : identifier;
            row["Adapter"] = AdapterName;
            row["AdapterKey"] = key;
            row["CodeBase"] = stored.ExtendedProperties["CodeBase"];
            row["Description"] = stored.ExtendedProperties["Description"];
            row["Version"] = stored.ExtendedProperties["Version"];
            row["DataSource"] = file;
            catalog.Rows.Add(row);
        }

        #endregion
    }
}
