using System.ComponentModel;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	/// <summary>
	/// An adapter that feeds a library manager's catalog from a source of data.
	/// </summary>
	[DesignerCategory("Code")]
	public abstract class DataAdapter : ServiceAdapter
	{
		/// <summary>
		/// Gets whether the source has changed since the adapter last refreshed; a fast refresh only refreshes
		/// the adapters that need it. An adapter that cannot tell always needs refreshing.
		/// </summary>
		public virtual bool NeedsRefresh
		{
			get { return true; }
		}
	}
}
