using System;
using System.ComponentModel;
using System.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Base of the adapters through which the calibration data manager stores, finds and
    /// invalidates calibration data, and builds its catalog.
    /// </summary>
    [DesignerCategory("Code")]
    public abstract class CalibrationDataAdapter : DataAdapter
    {
        #region Abstract Methods

        /// <summary>
        /// Returns the stored calibration data that answer a request.
        /// </summary>
        /// <param name="requestor">The component asking for the data.</param>
        /// <param name="request">The request, whose subject of calibration is an identifier.</param>
        /// <returns>The calibration data.</returns>
        /// <exception cref="Agilent.TMDeveloper.ComponentModel.Exceptions.DataComponentNotFoundException">
        ///     No stored data answer the request.
        /// </exception>
        public abstract object GetData(object requestor, CalibrationDataRequest request);

        /// <summary>
        /// Stores calibration data.
        /// </summary>
        /// <param name="requestor">The component storing the data.</param>
        /// <param name="calibrationData">The calibration data.</param>
        /// <param name="flags">How to store the data.</param>
        /// <returns>True if the adapter stored the data, false if it cannot store them.</returns>
        public abstract bool SetData(object requestor, object calibrationData, StorageFlags flags);

        /// <summary>
        /// Invalidates the stored calibration data that answer a request, whatever their time
        /// stamp when the request has none.
        /// </summary>
        /// <param name="requestor">The component invalidating the data.</param>
        /// <param name="request">The request.</param>
        /// <param name="flags">The storage flags the invalidation is made for.</param>
        /// <exception cref="Agilent.TMDeveloper.ComponentModel.Exceptions.DataComponentNotFoundException">
        ///     No stored data answer the request.
        /// </exception>
        public abstract void InvalidateData(object requestor, CalibrationDataRequest request, StorageFlags flags);

        /// <summary>
        /// Invalidates stored calibration data.
        /// </summary>
        /// <param name="requestor">The component invalidating the data.</param>
        /// <param name="calibrationData">Calibration data stored or obtained through this adapter.</param>
        /// <exception cref="Agilent.TMDeveloper.ComponentModel.Exceptions.DataComponentNotFoundException">
        ///     The adapter does not hold the data.
        /// </exception>
        public abstract void InvalidateData(object requestor, object calibrationData);

        /// <summary>
        /// Returns the calibration data stored under a key of this adapter.
        /// </summary>
        /// <param name="adapterDataKey">The key, as given in the catalog's AdapterKey column.</param>
        /// <param name="calDataType">The type the data must be (or derive from).</param>
        /// <returns>The calibration data.</returns>
        public abstract object GetDataByKey(string adapterDataKey, Type calDataType);

        /// <summary>
        /// Invalidates the calibration data stored under a key of this adapter.
        /// </summary>
        /// <param name="adapterDataKey">The key, as given in the catalog's AdapterKey column.</param>
        public abstract void InvalidateDataByKey(string adapterDataKey);

        /// <summary>
        /// Rebuilds the adapter's catalog from its store.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Returns the adapter's catalog, in the form made by
        /// <see cref="CalibrationDataManager.CreateFormattedDataSet"/>.
        /// </summary>
        /// <returns>The catalog, or null if the adapter has none yet.</returns>
        public abstract DataSet GetCatalog();

        #endregion
    }
}
