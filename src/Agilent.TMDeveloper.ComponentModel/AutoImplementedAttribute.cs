using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for a member the framework implements. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class AutoImplementedAttribute : Attribute
	{
	}
}
