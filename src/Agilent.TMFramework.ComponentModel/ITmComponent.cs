namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A TM component: a component with a locator, the path that places it among the components of a run.
	/// </summary>
	public interface ITmComponent
	{
		/// <summary>
		/// Gets or sets the locator of the component.
		/// </summary>
		string Locator { get; set; }

		/// <summary>
		/// Gets the name under which the component appears in results and logs.
		/// </summary>
		string ReportingName { get; }
	}
}
