using System;
using System.ComponentModel.Design.Serialization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	/// <summary>
    /// Delegate to handle events related to DataView activities.
	/// </summary>
	public delegate void DataViewChangeEventHandler(object sender, DataViewChangeEventArgs e);
}
