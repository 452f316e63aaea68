using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for a member shown at run time. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class RuntimeBrowsableAttribute : Attribute
	{
	}
}
