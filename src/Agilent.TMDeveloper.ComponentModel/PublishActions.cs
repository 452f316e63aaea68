namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// What the results manager does with a results field besides recording it. A field without an
	/// action (none recorded) is removed once published, unless an adapter stores it.
	/// </summary>
	public enum PublishActions
	{
		/// <summary>Kept in the results once published.</summary>
		Results = 1,
		/// <summary>Kept when its parent is cleared: it describes the start of the run.</summary>
		Start = 2,
		/// <summary>Published as soon as it is recorded, and kept.</summary>
		Status = 4,
		/// <summary>For the user interface only: not recorded from a component's properties.</summary>
		UI = 8
	}
}
