using System;
using System.ComponentModel.Design;
using System.Data;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	/// <summary>
	/// Base of the managers that keep a catalog (a DataSet) of what their adapters find, such as the
	/// component manager and the calibration data manager.
	/// </summary>
	public abstract class LibraryManager : TmServiceComponent
	{
		#region Nested Types

		/// <summary>
		/// The outcome of validating a data item.
		/// </summary>
		public enum ValidationDataStatus
		{
			/// <summary>The item is valid.</summary>
			Valid,
			/// <summary>The item is not valid.</summary>
			Invalid,
			/// <summary>Whether the item is valid could not be decided.</summary>
			Indeterminate
		}

		/// <summary>
		/// The result of validating one data item, named by its adapter and the key within that adapter.
		/// </summary>
		public class ValidationData
		{
			private readonly string m_adapter;
			private readonly string m_adapterSpecificKey;
			private readonly string m_typename;
			private readonly ValidationDataStatus m_status;

			/// <summary>
			/// Creates the result of validating a data item.
			/// </summary>
			/// <param name="adapter">Name of the adapter holding the item.</param>
			/// <param name="adapterSpecificKey">Key of the item within the adapter.</param>
			/// <param name="typename">Name of the item's type.</param>
			/// <param name="status">Outcome of the validation.</param>
			public ValidationData(string adapter, string adapterSpecificKey, string typename, ValidationDataStatus status)
			{
				m_adapter = adapter;
				m_adapterSpecificKey = adapterSpecificKey;
				m_typename = typename;
				m_status = status;
			}

			/// <summary>
			/// Gets the name of the adapter holding the item.
			/// </summary>
			public string Adapter
			{
				get { return m_adapter; }
			}

			/// <summary>
			/// Gets the key of the item within its adapter.
			/// </summary>
			public string AdapterSpecificKey
			{
				get { return m_adapterSpecificKey; }
			}

			/// <summary>
			/// Gets the name of the item's type.
			/// </summary>
			public string Typename
			{
				get { return m_typename; }
			}

			/// <summary>
			/// Gets the outcome of the validation.
			/// </summary>
			public ValidationDataStatus Status
			{
				get { return m_status; }
			}
		}

		/// <summary>
		/// Provides data for the event raised when the validation of a data item completes.
		/// </summary>
		public class ValidationCompleteArgs : EventArgs
		{
			private readonly ValidationData m_validationData;

			/// <summary>
			/// Creates the event data.
			/// </summary>
			/// <param name="validationData">The result of the validation.</param>
			public ValidationCompleteArgs(ValidationData validationData)
			{
				m_validationData = validationData;
			}

			/// <summary>
			/// Gets the result of the validation.
			/// </summary>
			public ValidationData ValidationData
			{
				get { return m_validationData; }
			}
		}

		/// <summary>
		/// Represents the method that handles the completion of a data item's validation.
		/// </summary>
		public delegate void ValidationCompleteHandler(object sender, ValidationCompleteArgs args);

		#endregion

		#region Fields

		/// <summary>
		/// Name of the catalog column in which a caching manager keeps the items it has loaded.
		/// </summary>
		protected static readonly string m_cacheColumnName = "Cache";

		private DataSet m_listDataSet;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a manager using the service container made by the base class.
		/// </summary>
		/// <param name="cacheData">True if the catalog keeps the loaded items in the cache column, which the
		/// manager's formatted DataSet then holds.</param>
		protected LibraryManager(bool cacheData)
		{
		}

		/// <summary>
		/// Creates a manager using the given service container.
		/// </summary>
		/// <param name="cacheData">True if the catalog keeps the loaded items in the cache column, which the
		/// manager's formatted DataSet then holds.</param>
		/// <param name="serviceContainer">The service container the manager registers itself with.</param>
		protected LibraryManager(bool cacheData, IServiceContainer serviceContainer)
			: base(serviceContainer)
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when the manager starts refreshing its catalog, so that clients can stop making requests.
		/// </summary>
		public event EventHandler ManagerRefreshing;

		#endregion

		#region Catalog

		/// <summary>
		/// Gets or sets the DataSet holding the catalog; its first table is the catalog's list.
		/// </summary>
		protected DataSet ListDataSet
		{
			get { return m_listDataSet; }
			set { m_listDataSet = value; }
		}

		/// <summary>
		/// Gets the catalog's list: the first table of <see cref="ListDataSet"/>.
		/// </summary>
		protected DataTable ListDataTable
		{
			get { return m_listDataSet.Tables[0]; }
		}

		/// <summary>
		/// Creates a catalog column.
		/// </summary>
		/// <param name="name">Name of the column.</param>
		/// <param name="type">Type of the column's values.</param>
		/// <returns>The new column.</returns>
		protected static DataColumn CreateColumn(string name, Type type)
		{
			return new DataColumn(name, type);
		}

		/// <summary>
		/// Raises the <see cref="ManagerRefreshing"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnManagerRefreshing(EventArgs e)
		{
			if (ManagerRefreshing != null)
				ManagerRefreshing(this, e);
		}

		#endregion
	}
}
