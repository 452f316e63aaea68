using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Component attribute for the equipment a component works with. The results manager recognises it and leaves it out of the
	/// attributes it records.
	/// </summary>
	public sealed class CompatibleEquipmentAttribute : Attribute
	{
	}
}
