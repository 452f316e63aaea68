namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A component that can be run, e.g. a test.
	/// </summary>
	public interface ITmExecutable
	{
		/// <summary>
		/// Runs the component.
		/// </summary>
		void Run();
	}
}
