using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// The resource name manager: redirects the names by which components ask for resources
    /// (equipment, driver sessions, calibration subjects, ...) to other names, as its adapters'
    /// redirection data say.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The manager starts with a <see cref="ResourceNameXmlFileAdapter"/> named "Default". It
    /// keeps each adapter's data until the adapter reports that they changed.
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class ResourceNameManager : TmServiceComponent, IResourceNameService
    {
        #region Fields

        private const string c_TableName = "NameRedirection";
        private const string c_ResourceKindColumn = "ResourceKind";
        private const string c_NameColumn = "Name";
        private const string c_RedirectedNameColumn = "RedirectedName";

        private AdapterCollection<ResourceNameAdapter> m_adapters;
        private readonly Hashtable m_data = new Hashtable();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public ResourceNameManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            m_adapters = new AdapterCollection<ResourceNameAdapter>(ServiceContainer);
            m_adapters.AdapterAdded += AdapterAdded;
            m_adapters.AdapterRemoved += AdapterRemoved;
            m_adapters.Add(new ResourceNameXmlFileAdapter(), "Default");

            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(IResourceNameService), this);
                ServiceContainer.AddService(typeof(ResourceNameManager), this);
            }
        }

        #endregion

        #region Finalization

        /// <summary>
        /// Releases unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing">Whether or not unmanged resources should be disposed of as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_adapters != null))
            {
                m_adapters.AdapterAdded -= AdapterAdded;
                m_adapters.AdapterRemoved -= AdapterRemoved;
                m_adapters.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the adapters, in the order in which redirections are looked for.
        /// </summary>
        public AdapterCollection<ResourceNameAdapter> Adapters
        {
            get { return m_adapters; }
        }

        #endregion

        #region IResourceNameService Members

        /// <summary>
        /// Returns the name a resource name is redirected to: the first redirection of the name,
        /// in adapter order, made for the kind of resource or for any kind.
        /// </summary>
        /// <param name="kind">The kind of the resource; <see cref="ResourceKind.Any"/> matches every redirection.</param>
        /// <param name="requestor">The component asking for the resource.</param>
        /// <param name="name">The name the resource is asked for by.</param>
        /// <returns>The redirected name, or the name itself if it is not redirected.</returns>
        public string Resolve(ResourceKind kind, object requestor, string name)
        {
            foreach (ResourceNameAdapter adapter in m_adapters)
            {
                foreach (DataRow row in GetData(adapter).Tables[c_TableName].Rows)
                {
                    if ((row[c_NameColumn] as string) != name)
                    {
                        continue;
                    }

                    string rowKind = row[c_ResourceKindColumn] as string;
                    string redirectedName = row[c_RedirectedNameColumn] as string;
                    if (!String.IsNullOrEmpty(redirectedName) &&
                        (kind == ResourceKind.Any || String.IsNullOrEmpty(rowKind) ||
                         String.Equals(rowKind, kind.ToString(), StringComparison.OrdinalIgnoreCase) ||
                         String.Equals(rowKind, ResourceKind.Any.ToString(), StringComparison.OrdinalIgnoreCase)))
                    {
                        return redirectedName;
                    }
                }
            }
            return name;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Create a formatted Dataset for the resource name redirection data: table
        /// "NameRedirection" with the columns ResourceKind (a <see cref="ResourceKind"/> name;
        /// empty or "Any" for every kind), Name and RedirectedName.
        /// </summary>
        /// <returns>The formatted data set.</returns>
        public static DataSet CreateFormattedDataSet()
        {
            DataSet ds = new DataSet("ResourceNameRedirection");
            DataTable table = new DataTable(c_TableName);
            ds.Tables.Add(table);

            table.Columns.Add(c_ResourceKindColumn, typeof(string));
            table.Columns.Add(c_NameColumn, typeof(string));
            table.Columns.Add(c_RedirectedNameColumn, typeof(string));

            return ds;
        }

        #endregion

        #region Private Methods

        private DataSet GetData(ResourceNameAdapter adapter)
        {
            lock (m_data.SyncRoot)
            {
                DataSet data = m_data[adapter] as DataSet;
                if (data == null)
                {
                    data = adapter.Refresh();
                    m_data[adapter] = data;
                }
                return data;
            }
        }

        private void AdapterAdded(object sender, AdapterCollection<ResourceNameAdapter>.AdapterCollectionChangedEventArgs<ResourceNameAdapter> e)
        {
            e.Adapter.DataChanged += AdapterDataChanged;
        }

        private void AdapterRemoved(object sender, AdapterCollection<ResourceNameAdapter>.AdapterCollectionChangedEventArgs<ResourceNameAdapter> e)
        {
            e.Adapter.DataChanged -= AdapterDataChanged;
            AdapterDataChanged(e.Adapter, EventArgs.Empty);
        }

        private void AdapterDataChanged(object sender, EventArgs e)
        {
            lock (m_data.SyncRoot)
            {
                m_data.Remove(sender);
            }
        }

        #endregion
    }
}
