using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for the position of a member. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class PositionAttribute : Attribute
	{
	}
}
