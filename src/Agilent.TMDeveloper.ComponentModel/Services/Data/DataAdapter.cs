using System;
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
		/// Occurs when the adapter's catalog has changed, other than by a refresh the manager asked for.
		/// </summary>
		public event EventHandler CatalogChanged;

		/// <summary>
		/// Gets whether the source has changed since the adapter last refreshed; a fast refresh only refreshes
		/// the adapters that need it. An adapter that cannot tell always needs refreshing.
		/// </summary>
		public virtual bool NeedsRefresh
		{
			get { return true; }
		}

		/// <summary>
		/// Raises the <see cref="CatalogChanged"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnCatalogChanged(EventArgs e)
		{
			if (CatalogChanged != null)
			{
				CatalogChanged(this, e);
			}
		}
	}
}
