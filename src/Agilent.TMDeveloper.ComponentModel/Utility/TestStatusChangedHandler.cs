namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Handles a change of a test status.
	/// </summary>
	/// <param name="sender">The owner of the status store.</param>
	/// <param name="testStatusKey">The key of the status that changed.</param>
	/// <param name="status">The new status; <see cref="Outcome.NotRun"/> once cleared.</param>
	public delegate void TestStatusChangedHandler(object sender, string testStatusKey, Outcome status);
}
