using System;
using System.ComponentModel;
using System.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Base of the adapters through which the TM data manager creates, stores, edits and removes
    /// data component instances, and builds its catalog.
    /// </summary>
    [DesignerCategory("Code")]
    public abstract class TmDataAdapter : DataAdapter
    {
        #region Nested Classes

        /// <summary>
        /// What an adapter needs to create a new data instance: the user fills it in before the
        /// instance is created.
        /// </summary>
        public class InstanceDataInfo
        {
            private readonly TmDataAdapter m_adapter;
            private string m_identifier;
            private string m_description = String.Empty;

            /// <summary>
            /// Creates the information for a new instance in an adapter.
            /// </summary>
            /// <param name="adapter">The adapter that will create the instance.</param>
            /// <param name="identifier">The proposed name of the instance.</param>
            public InstanceDataInfo(TmDataAdapter adapter, string identifier)
            {
                m_adapter = adapter;
                m_identifier = identifier;
            }

            /// <summary>
            /// Gets the adapter that will create the instance.
            /// </summary>
            [Browsable(false)]
            public TmDataAdapter Adapter
            {
                get { return m_adapter; }
            }

            /// <summary>
            /// Gets or sets the name of the new instance, by which components ask for it.
            /// </summary>
            [Description("The name of the new data instance.")]
            public string Identifier
            {
                get { return m_identifier; }
                set { m_identifier = value; }
            }

            /// <summary>
            /// Gets or sets a description of the new instance.
            /// </summary>
            [Description("A description of the new data instance.")]
            public string Description
            {
                get { return m_description; }
                set { m_description = value; }
            }

            /// <summary>
            /// Returns the name of the adapter, under which the information is offered.
            /// </summary>
            /// <returns>The adapter's name.</returns>
            public override string ToString()
            {
                return m_adapter.AdapterName;
            }
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Returns the information needed to create an instance of a type in this adapter.
        /// </summary>
        /// <param name="type">The type of the instance.</param>
        /// <returns>The information, or null if the adapter cannot store instances of the type.</returns>
        public abstract InstanceDataInfo CreateInstanceDataInfo(Type type);

        /// <summary>
        /// Creates and stores a new instance of a type.
        /// </summary>
        /// <param name="requestor">The component asking for the instance.</param>
        /// <param name="type">The type of the instance.</param>
        /// <param name="info">The information made by <see cref="CreateInstanceDataInfo"/> and filled in.</param>
        /// <returns>The key of the new instance in this adapter.</returns>
        public abstract string CreateData(object requestor, Type type, InstanceDataInfo info);

        /// <summary>
        /// Returns the names of the editors with which an instance can be edited; "Internal" names
        /// the table editor of the data explorer.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <returns>The editor names.</returns>
        public abstract string[] GetEditorsSupported(string adapterDataKey);

        /// <summary>
        /// Lets the user edit an instance with an editor and stores the result.
        /// </summary>
        /// <param name="requestor">The component asking for the edit.</param>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="editor">One of the names returned by <see cref="GetEditorsSupported"/>.</param>
        public abstract void EditData(object requestor, string adapterDataKey, string editor);

        /// <summary>
        /// Loads the instance stored under a key.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="type">The type the instance must be (or derive from).</param>
        /// <returns>The instance.</returns>
        public abstract object GetDataByKey(string adapterDataKey, Type type);

        /// <summary>
        /// Stores an instance under an existing key.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        /// <param name="data">The instance.</param>
        public abstract void SetDataByKey(string adapterDataKey, object data);

        /// <summary>
        /// Removes the instance stored under a key.
        /// </summary>
        /// <param name="adapterDataKey">The key of the instance.</param>
        public abstract void RemoveDataByKey(string adapterDataKey);

        /// <summary>
        /// Rebuilds the adapter's catalog from its store.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Returns the adapter's catalog, in the form made by <see cref="TmDataManager.CreateFormattedDataSet"/>.
        /// </summary>
        /// <returns>The catalog, or null if the adapter has none yet.</returns>
        public abstract DataSet GetCatalog();

        #endregion
    }
}
