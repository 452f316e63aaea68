namespace Agilent.TMDeveloper.ComponentModel.Limits
{
	/// <summary>
	/// How a two-sided limit compares a result with its lower and upper limits.
	/// </summary>
	public enum TwoSidedComparisonType
	{
		/// <summary>Passes when lower &lt;= result &lt;= upper.</summary>
		GreaterThanOrEqualLessThanOrEqual,
		/// <summary>Passes when lower &lt; result &lt; upper.</summary>
		GreaterThanLessThan,
		/// <summary>Passes when lower &lt;= result &lt; upper.</summary>
		GreaterThanOrEqualLessThan,
		/// <summary>Passes when lower &lt; result &lt;= upper.</summary>
		GreaterThanLessThanOrEqual
	}
}
