namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// What a pause on fail does when no dialog is shown (the PauseOnFail.DefaultAction policy).
	/// </summary>
	public enum PauseOnFailActions
	{
		/// <summary>Abort the run.</summary>
		Abort,
		/// <summary>Retry the failed step.</summary>
		Retry,
		/// <summary>Continue with the next step.</summary>
		Continue
	}
}
