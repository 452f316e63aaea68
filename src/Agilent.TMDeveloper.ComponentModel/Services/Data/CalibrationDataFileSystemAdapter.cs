using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;

using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A calibration data adapter that keeps each piece of calibration data in an XML file of a
    /// folder, and moves invalidated data to another folder.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Each file holds the data table with its schema; the data set around it records the data's
    /// type, time stamp and unique identifier. The file is named by the unique identifier, which
    /// is the data's key in this adapter.
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class CalibrationDataFileSystemAdapter : CalibrationDataAdapter
    {
        #region Nested Classes

        private class CalibrationDataDirectoryNameConverter : AdapterDirectoryNameConverter
        {
            protected override string GetSuffix()
            {
                return CommonDirectories.SuffixCalibrationData;
            }
        }

        private class InvalidatedDataDirectoryNameConverter : AdapterDirectoryNameConverter
        {
            protected override string GetSuffix()
            {
                return Path.Combine(CommonDirectories.SuffixCalibrationData, CommonDirectories.SuffixInvalidatedCalibrationData);
            }
        }

        #endregion

        #region Fields

        private const string c_DataSetName = "CalibrationData";
        private const string c_TypeName = "TypeName";
        private const string c_AssemblyName = "AssemblyName";
        private const string c_CodeBase = "CodeBase";
        private const string c_TimeStamp = "TimeStamp";
        private const string c_UniqueIdentifier = "UniqueIdentifier";

        private readonly TmDataFolder m_folder;
        private string m_invalidatedDirectory = CommonDirectories.DefaultInvalidatedCalibrationDataDirectory;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an adapter that keeps calibration data in the default calibration data folder.
        /// </summary>
        public CalibrationDataFileSystemAdapter()
        {
            m_folder = new TmDataFolder(this, CommonDirectories.DefaultCalibrationDataDirectory, "calibration data", AddToCatalog);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the folder holding the calibration data files.
        /// </summary>
        [Description("The folder holding the calibration data files; must be a valid folder name.")]
        [DefaultValue(CommonDirectories.DefaultCalibrationDataDirectory)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(CalibrationDataDirectoryNameConverter))]
        public string CalibrationDataDirectory
        {
            get { return m_folder.DirectoryName; }
            set { m_folder.DirectoryName = value; }
        }

        /// <summary>
        /// Gets or sets the folder to which invalidated calibration data files are moved.
        /// </summary>
        [Description("The folder to which invalidated calibration data files are moved; must be a valid folder name.")]
        [DefaultValue(CommonDirectories.DefaultInvalidatedCalibrationDataDirectory)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(InvalidatedDataDirectoryNameConverter))]
        public string InvalidatedCalibrationDataDirectory
        {
            get { return m_invalidatedDirectory; }
            set { m_invalidatedDirectory = CommonDirectories.CheckPath(value, false); }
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

        #region CalibrationDataAdapter Members

        /// <summary>
        /// Returns the most recent stored calibration data that answer a request.
        /// </summary>
        /// <param name="requestor">The component asking for the data.</param>
        /// <param name="request">The request, whose subject of calibration is an identifier.</param>
        /// <returns>The calibration data.</returns>
        public override object GetData(object requestor, CalibrationDataRequest request)
        {
            DataRow latest = null;
            foreach (DataRow row in FindRows(request))
            {
                if (latest == null || (DateTime)row[c_TimeStamp] > (DateTime)latest[c_TimeStamp])
                {
                    latest = row;
                }
            }

            if (latest == null)
            {
                throw new DataComponentNotFoundException(
                    "Adapter " + AdapterName + " holds no calibration data for " + request + ".", request);
            }

            return GetDataByKey((string)latest[CalibrationDataManager.ColumnNames.AdapterKey], request.Type);
        }

        /// <summary>
        /// Stores calibration data in a new file of the calibration data folder. The data get a
        /// new unique identifier and the current time as time stamp.
        /// </summary>
        /// <param name="requestor">The component storing the data.</param>
        /// <param name="calibrationData">The calibration data.</param>
        /// <param name="flags">How to store the data.</param>
        /// <returns>True if the data were stored, false if they are not <see cref="CalibrationData"/>.</returns>
        public override bool SetData(object requestor, object calibrationData, StorageFlags flags)
        {
            CalibrationData calData = calibrationData as CalibrationData;
            if (calData == null)
            {
                return false;
            }

            Guid uniqueIdentifier = Guid.NewGuid();
            string key = uniqueIdentifier.ToString();
            calData.ExtendedProperties[c_UniqueIdentifier] = key;

            Type type = calData.GetType();
            Hashtable information = new Hashtable();
            information[c_TypeName] = type.FullName;
            information[c_AssemblyName] = type.Assembly.FullName;
            information[c_CodeBase] = type.Assembly.CodeBase;
            information[c_TimeStamp] = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind);
            information[c_UniqueIdentifier] = key;

            string file = m_folder.GetFile(key);
            TmDataFile.Write(file, c_DataSetName, calData, information);

            Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceInfo2,
                new TmTraceEntry(requestor, TmTraceSwitch.DataSwitch, TmTraceLevel.Info2,
                    "Calibration data stored in {0}.", file));

            m_folder.UpdateCatalog(file);
            OnCatalogChanged(EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Moves the files of the stored data that answer a request to the invalidated data folder.
        /// </summary>
        /// <param name="requestor">The component invalidating the data.</param>
        /// <param name="request">The request.</param>
        /// <param name="flags">The storage flags the invalidation is made for.</param>
        public override void InvalidateData(object requestor, CalibrationDataRequest request, StorageFlags flags)
        {
            ArrayList keys = new ArrayList();
            foreach (DataRow row in FindRows(request))
            {
                keys.Add(row[CalibrationDataManager.ColumnNames.AdapterKey]);
            }

            if (keys.Count == 0)
            {
                throw new DataComponentNotFoundException(
                    "Adapter " + AdapterName + " holds no calibration data for " + request + ".", request);
            }

            foreach (string key in keys)
            {
                Invalidate(key);
            }
            OnCatalogChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Moves the file of calibration data stored or obtained through this adapter to the
        /// invalidated data folder.
        /// </summary>
        /// <param name="requestor">The component invalidating the data.</param>
        /// <param name="calibrationData">The calibration data.</param>
        public override void InvalidateData(object requestor, object calibrationData)
        {
            CalibrationData calData = calibrationData as CalibrationData;
            string key = (calData == null) ? null : calData.ExtendedProperties[c_UniqueIdentifier] as string;
            if (key == null || !File.Exists(m_folder.GetFile(key)))
            {
                throw new DataComponentNotFoundException(
                    "Adapter " + AdapterName + " does not hold the calibration data " + calibrationData + ".", calibrationData);
            }

            InvalidateDataByKey(key);
        }

        /// <summary>
        /// Loads the calibration data stored under a key, as their stored type.
        /// </summary>
        /// <param name="adapterDataKey">The key: the unique identifier of the data.</param>
        /// <param name="calDataType">The type the data must be (or derive from).</param>
        /// <returns>The calibration data.</returns>
        public override object GetDataByKey(string adapterDataKey, Type calDataType)
        {
            return m_folder.GetData(adapterDataKey, calDataType);
        }

        /// <summary>
        /// Moves the file of the calibration data stored under a key to the invalidated data folder.
        /// </summary>
        /// <param name="adapterDataKey">The key: the unique identifier of the data.</param>
        public override void InvalidateDataByKey(string adapterDataKey)
        {
            m_folder.GetExistingFile(adapterDataKey);
            Invalidate(adapterDataKey);
            OnCatalogChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the catalog from the files of the calibration data folder. Files that cannot
        /// be read are left out.
        /// </summary>
        public override void Refresh()
        {
            m_folder.Refresh(CalibrationDataManager.CreateFormattedDataSet(), "Calibration data file {0} left out of the catalog.");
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

        private void AddToCatalog(DataTable catalog, string file, DataSet stored)
        {
            DataRow row = catalog.NewRow();
            DataTable data = stored.Tables[0];
            row[CalibrationDataManager.ColumnNames.SubjectOfCalibration] = data.ExtendedProperties["SubjectOfCalibration"];
            row["Label"] = data.ExtendedProperties["Label"];
            row[c_TimeStamp] = XmlConvert.ToDateTime((string)stored.ExtendedProperties[c_TimeStamp], XmlDateTimeSerializationMode.RoundtripKind);
            row[CalibrationDataManager.ColumnNames.UniqueIdColumn] = new Guid((string)stored.ExtendedProperties[c_UniqueIdentifier]);
            row[CalibrationDataManager.ColumnNames.TypeNameColumn] = stored.ExtendedProperties[c_TypeName];
            row[CalibrationDataManager.ColumnNames.AssemblyNameColumn] = stored.ExtendedProperties[c_AssemblyName];
            row[c_CodeBase] = stored.ExtendedProperties[c_CodeBase];
            row[CalibrationDataManager.ColumnNames.Adapter] = AdapterName;
            row[CalibrationDataManager.ColumnNames.AdapterKey] = Path.GetFileNameWithoutExtension(file);
            row[CalibrationDataManager.ColumnNames.ResourceKindColumn] = ResourceKind.CalibrationData.ToString();
            catalog.Rows.Add(row);
        }

        /// <summary>
        /// Finds the catalog rows of the data that answer a request (see <see cref="CalibrationDataRequest"/>),
        /// building the catalog first if needed.
        /// </summary>
        private ArrayList FindRows(CalibrationDataRequest request)
        {
            if (NeedsRefresh)
            {
                Refresh();
            }

            string subjectOfCalibration = request.SubjectOfCalibration as string;
            DateTime reference = (request.TimeStamp == DateTime.MinValue) ? DateTime.Now : request.TimeStamp;

            return m_folder.FindRows(delegate(DataRow row)
            {
                if ((row[CalibrationDataManager.ColumnNames.SubjectOfCalibration] as string) != subjectOfCalibration ||
                    (row["Label"] as string) != request.Label)
                {
                    return false;
                }

                DateTime timeStamp = (DateTime)row[c_TimeStamp];
                if ((request.TimeStamp != DateTime.MinValue && timeStamp > request.TimeStamp) ||
                    (request.Duration != TimeSpan.Zero && timeStamp < reference - request.Duration))
                {
                    return false;
                }

                if (request.Type != null)
                {
                    Type type = TmDataFile.ResolveType(
                        row[CalibrationDataManager.ColumnNames.TypeNameColumn] as string,
                        row[CalibrationDataManager.ColumnNames.AssemblyNameColumn] as string);
                    if (type == null || !request.Type.IsAssignableFrom(type))
                    {
                        return false;
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Moves the file stored under a key to the invalidated data folder and drops it from the catalog.
        /// </summary>
        private void Invalidate(string key)
        {
            string file = m_folder.GetFile(key);
            string invalidatedDirectory = CommonDirectories.DecodeDirectoryName(m_invalidatedDirectory);
            try
            {
                if (!Directory.Exists(invalidatedDirectory))
                {
                    Directory.CreateDirectory(invalidatedDirectory);
                }
                File.Move(file, Path.Combine(invalidatedDirectory, Path.GetFileName(file)));
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException(
                    "Unable to move the calibration data file '" + file + "' to '" + invalidatedDirectory + "'.", ex);
            }

            m_folder.RemoveFromCatalog(key);
        }

        #endregion
    }
}
