namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The outcome of an executed test, test point or limit; the results store it as its name ("Pass", ...).
	/// </summary>
	public enum Outcome
	{
		/// <summary>Not run (yet): no outcome was recorded.</summary>
		NotRun,
		/// <summary>Passed.</summary>
		Pass,
		/// <summary>Failed.</summary>
		Fail
	}
}
