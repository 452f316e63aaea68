using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for an interpolated member. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class InterpolationAttribute : Attribute
	{
	}
}
