using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for the types a member accepts. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class SupportedTypesAttribute : Attribute
	{
	}
}
