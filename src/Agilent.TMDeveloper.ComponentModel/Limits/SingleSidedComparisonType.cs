namespace Agilent.TMDeveloper.ComponentModel.Limits
{
	/// <summary>
	/// How a single-sided limit compares a result with its limit.
	/// </summary>
	public enum SingleSidedComparisonType
	{
		/// <summary>Passes when the result is less than the limit.</summary>
		LessThan,
		/// <summary>Passes when the result is less than or equal to the limit.</summary>
		LessThanOrEqual,
		/// <summary>Passes when the result is greater than the limit.</summary>
		GreaterThan,
		/// <summary>Passes when the result is greater than or equal to the limit.</summary>
		GreaterThanOrEqual
	}
}
