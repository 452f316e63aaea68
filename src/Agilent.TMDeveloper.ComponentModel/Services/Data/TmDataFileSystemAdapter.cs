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

        private readonly TmDataFolder m_folder;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an adapter that keeps its data in the default driving data folder.
        /// </summary>
        public TmDataFileSystemAdapter()
        {
            m_folder = new TmDataFolder(this, CommonDirectories.DefaultDrivingDataDirectory, "data instance", AddToCatalog);
        }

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
            get { return m_folder.DirectoryName; }
            set { m_folder.DirectoryName = value; }
        }

        /// <summary>
        /// Gets whether the catalog has to be built: it is built on the first refresh and kept up
        /// to date by this adapter's changes afterwards.
        /// </summary>
        [Browsable(false)]
        public override bool NeedsRefresh
        {
            get { return m_folder.NeedsRefresh; }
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
            while (File.Exists(m_folder.GetFile(type.Name + number)))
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

            string file = m_folder.GetFile(key);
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
            return m_folder.GetData(adapterDataKey, type);
        }

        /// <summary>
        /// Stores an instance in the file of an existing key, keeping its identifier, description
        /// and resource kind.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="data">The instance, a <see cref="TmDataComponent"/>.</param>
        public override void SetDataByKey(string adapterDataKey, object data)
        {
            string file = m_folder.GetExistingFile(adapterDataKey);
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
            string file = m_folder.GetExistingFile(adapterDataKey);
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException("Unable to delete the data file '" + file + "'.", ex);
            }

            m_folder.RemoveFromCatalog(adapterDataKey);
            OnCatalogChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the catalog from the files of the data folder. Files that cannot be read are left out.
        /// </summary>
        public override void Refresh()
        {
            m_folder.Refresh(TmDataManager.CreateFormattedDataSet(), "Data file {0} left out of the catalog.");
        }

        /// <summary>
        /// Returns a copy of the catalog.
        /// </summary>
        /// <returns>The catalog, or null if it has not been built.</returns>
        public override DataSet GetCatalog()
        {
            return m_folder.GetCatalog();
        }

        #endregion

        #region Private Methods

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
            m_folder.UpdateCatalog(file);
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
