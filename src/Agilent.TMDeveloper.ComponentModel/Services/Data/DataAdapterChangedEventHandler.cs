using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	/// <summary>
	/// Indicates the type of data set change that occurred.
	/// </summary>
	public enum DataAdapterChangeType
	{
		/// <summary>
		/// A table was created.
		/// </summary>
		Create = 0,

		/// <summary>
		/// A table was deleted.
		/// </summary>
		Delete = 1,

		/// <summary>
		/// The data within a table was modified.
		/// </summary>
		Change = 2,

		/// <summary>
		/// The data within a table was acknowledged as changed.
		/// </summary>
		Refresh = 3,
	}

	/// <summary>
    /// Delegate to handle DataAdapterChanged events.
	/// </summary>
	public delegate void DataAdapterChangedEventHandler(object sender, DataAdapterChangedEventArgs e);

    /// <summary>
    /// Delegate to handle Run-Time Adapter Data Refresh events (internal to designer framework).
    /// </summary>
    internal delegate void DataAdapterRefreshHandler();
}
