namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that describes the environment tests run in: the station, the unit under test, the conditions and
	/// the test mode.
	/// </summary>
	public interface ITestEnvironmentService
	{
		/// <summary>
		/// Gets the current station hardware configuration.
		/// </summary>
		object Station { get; }

		/// <summary>
		/// Gets the unit under test.
		/// </summary>
		object UnitUnderTest { get; }

		/// <summary>
		/// Gets the condition states.
		/// </summary>
		ConditionCollection Conditions { get; }

		/// <summary>
		/// Gets the test mode, e.g. "Official".
		/// </summary>
		string TestMode { get; }
	}
}
