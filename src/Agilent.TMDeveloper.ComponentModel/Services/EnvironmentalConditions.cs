namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The environmental conditions to which equipment or a test is subjected. The station holds one for each piece
	/// of equipment and the test environment one for the ambient conditions; no caller reads a condition from it, so
	/// it holds none.
	/// </summary>
	public class EnvironmentalConditions
	{
	}
}
