namespace Agilent.TMDeveloper.ComponentModel.Limits
{
	/// <summary>
	/// How an equality limit compares a result with its compare value.
	/// </summary>
	public enum EqualityComparisonType
	{
		/// <summary>Passes when the result equals the compare value.</summary>
		Equal,
		/// <summary>Passes when the result differs from the compare value.</summary>
		NotEqual
	}
}
