namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Interface to access the TM designer's Explorers.
	/// </summary>
	public interface ITmExplorer
	{
		/// <summary>
		/// Shows the explorer window.
		/// </summary>
		void ShowExplorer();
	}
}
