using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for a member that must be set. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class RequiredAttribute : Attribute
	{
	}
}
