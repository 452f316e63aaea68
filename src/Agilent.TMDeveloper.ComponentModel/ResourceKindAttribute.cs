using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for the kind of resource a member names. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class ResourceKindAttribute : Attribute
	{
	}
}
