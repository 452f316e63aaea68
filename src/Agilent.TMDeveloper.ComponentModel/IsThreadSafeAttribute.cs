using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for a member safe to use from several threads. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class IsThreadSafeAttribute : Attribute
	{
	}
}
