using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// What a TM component keeps at run time: the data components it has been given, and its run-time properties.
	/// </summary>
	public interface ITmRuntime
	{
		/// <summary>
		/// Gets the data components (e.g. calibration data) the component has acquired.
		/// </summary>
		IList<IComponent> DataComponents { get; }

		/// <summary>
		/// Gets the properties of the component that are found with the binding flags and have the given attributes.
		/// </summary>
		/// <param name="bindingFlags">How the properties are searched for; Default means the public instance properties.</param>
		/// <param name="attributes">The attributes the properties must have, or null.</param>
		/// <returns>The property descriptors.</returns>
		PropertyDescriptorCollection GetProperties(BindingFlags bindingFlags, Attribute[] attributes);
	}
}
