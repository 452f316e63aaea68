namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// What a progress clear undoes.
	/// </summary>
	public enum ProgressClear
	{
		/// <summary>The progress of every category.</summary>
		All,
		/// <summary>The progress of one category.</summary>
		Single,
		/// <summary>The last step of one sub-category.</summary>
		Last
	}
}
