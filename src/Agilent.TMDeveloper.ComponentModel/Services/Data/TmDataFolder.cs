using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// The folder in which a file adapter keeps its data files (see <see cref="TmDataFile"/>), one a key, and the
    /// catalog the adapter builds from them: built on the first refresh and kept up to date by the adapter's
    /// changes afterwards.
    /// </summary>
    internal class TmDataFolder
    {
        #region Delegates

        /// <summary>
        /// Adds the catalog row of a data file.
        /// </summary>
        /// <param name="catalog">The catalog table.</param>
        /// <param name="file">The full name of the file; its name without extension is the data's key.</param>
        /// <param name="stored">The data set read from the file.</param>
        internal delegate void AddToCatalogHandler(DataTable catalog, string file, DataSet stored);

        #endregion

        #region Fields

        private const string c_FileExtension = ".xml";

        private readonly object m_syncRoot = new object();
        private readonly DataAdapter m_adapter;
        private readonly string m_dataName;
        private readonly AddToCatalogHandler m_addToCatalog;
        private string m_directory;
        private DataSet m_catalog;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the folder of an adapter.
        /// </summary>
        /// <param name="adapter">The adapter keeping its data in the folder; its name fills the catalog's key.</param>
        /// <param name="directory">The folder's name, which may start with a folder code.</param>
        /// <param name="dataName">What the data are called in messages, e.g. "calibration data".</param>
        /// <param name="addToCatalog">Adds the catalog row of a data file.</param>
        internal TmDataFolder(DataAdapter adapter, string directory, string dataName, AddToCatalogHandler addToCatalog)
        {
            m_adapter = adapter;
            m_directory = directory;
            m_dataName = dataName;
            m_addToCatalog = addToCatalog;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the folder's name, which may start with a folder code; a new name drops the catalog.
        /// </summary>
        internal string DirectoryName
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
        /// Gets whether the catalog has to be built.
        /// </summary>
        internal bool NeedsRefresh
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

        #region Methods

        /// <summary>
        /// Returns the full name of the file of a key.
        /// </summary>
        internal string GetFile(string key)
        {
            return Path.Combine(CommonDirectories.DecodeDirectoryName(m_directory), key + c_FileExtension);
        }

        /// <summary>
        /// Returns the full name of the file of a key, which must exist.
        /// </summary>
        internal string GetExistingFile(string key)
        {
            string file = GetFile(key);
            if (!File.Exists(file))
            {
                throw new DataComponentNotFoundException(
                    "Adapter " + m_adapter.AdapterName + " holds no " + m_dataName + " with the key " + key + ".", key);
            }
            return file;
        }

        /// <summary>
        /// Loads the data stored under a key, as their stored type.
        /// </summary>
        /// <param name="key">The key of the data.</param>
        /// <param name="type">The type the data must be (or derive from).</param>
        /// <returns>The data.</returns>
        internal DataTable GetData(string key, Type type)
        {
            DataSet stored = TmDataFile.Read(GetExistingFile(key));
            Type storedType = TmDataFile.ResolveType(
                stored.ExtendedProperties["TypeName"] as string, stored.ExtendedProperties["AssemblyName"] as string);
            if (storedType == null)
            {
                storedType = type;
            }
            if (storedType == null || (type != null && !type.IsAssignableFrom(storedType)))
            {
                throw new DataComponentSerializationException(
                    "The " + m_dataName + " " + key + " of type " + stored.ExtendedProperties["TypeName"] +
                    " cannot be loaded as " + type + ".");
            }

            return TmDataFile.Load(stored, storedType);
        }

        /// <summary>
        /// Rebuilds the catalog from the files of the folder. Files that cannot be read are left out.
        /// </summary>
        /// <param name="catalog">The empty catalog, as the adapter's manager formats it.</param>
        /// <param name="leftOut">The warning traced for a file left out; {0} is the file.</param>
        internal void Refresh(DataSet catalog, string leftOut)
        {
            string directory = CommonDirectories.DecodeDirectoryName(m_directory);

            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, "*" + c_FileExtension))
                {
                    try
                    {
                        m_addToCatalog(catalog.Tables[0], file, TmDataFile.Read(file));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(TmTraceSwitch.DataSwitch.TraceWarning,
                            new TmTraceEntry(m_adapter, TmTraceSwitch.DataSwitch, TmTraceLevel.Warning, ex, leftOut, file));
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
        internal DataSet GetCatalog()
        {
            lock (m_syncRoot)
            {
                return (m_catalog == null) ? null : m_catalog.Copy();
            }
        }

        /// <summary>
        /// Returns the catalog rows a filter accepts; the catalog must have been built.
        /// </summary>
        internal ArrayList FindRows(Predicate<DataRow> match)
        {
            ArrayList rows = new ArrayList();
            lock (m_syncRoot)
            {
                foreach (DataRow row in m_catalog.Tables[0].Rows)
                {
                    if (match(row))
                    {
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Puts a file just written in the catalog, in place of the row of its key, if the catalog has been built.
        /// </summary>
        internal void UpdateCatalog(string file)
        {
            lock (m_syncRoot)
            {
                if (m_catalog != null)
                {
                    RemoveRow(Path.GetFileNameWithoutExtension(file));
                    m_addToCatalog(m_catalog.Tables[0], file, TmDataFile.Read(file));
                }
            }
        }

        /// <summary>
        /// Drops the row of a key from the catalog, if the catalog has been built.
        /// </summary>
        internal void RemoveFromCatalog(string key)
        {
            lock (m_syncRoot)
            {
                if (m_catalog != null)
                {
                    RemoveRow(key);
                }
            }
        }

        private void RemoveRow(string key)
        {
            DataRow row = m_catalog.Tables[0].Rows.Find(new object[] { m_adapter.AdapterName, key });
            if (row != null)
            {
                m_catalog.Tables[0].Rows.Remove(row);
            }
        }

        #endregion
    }
}
