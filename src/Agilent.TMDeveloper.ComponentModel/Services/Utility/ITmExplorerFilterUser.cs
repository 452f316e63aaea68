using System;
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Interface for interacting with <see cref="TmDesignerSupportService"/> for filtering data within the
    /// Explorer.
    /// </summary>
    /// <seealso cref="TmDesignerSupportService"/>
    [Obsolete("The TmDesignerSupportService no longer calls methods on this interface. To filter the explorers, use the SetFilter method on TmDesignerSupportService.", false)]
	public interface ITmExplorerFilterUser
	{
		/// <summary>
		/// Method called when it is desired to filter the data within a control implementing
		/// this interface.
		/// </summary>
		/// <returns>true if call was successful, false otherwise.</returns>
		bool ApplyFilter();
	}
}
