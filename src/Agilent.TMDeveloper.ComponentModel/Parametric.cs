namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Whether a results field is a parameter that varies over the points of a collection.
	/// </summary>
	public enum Parametric
	{
		/// <summary>Not a parameter.</summary>
		Not,
		/// <summary>A parameter of every point.</summary>
		Parametric,
		/// <summary>A parameter of the collection only.</summary>
		CollectionOnly
	}
}
