using System;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A service that creates the components of the component catalog.
	/// </summary>
	public interface IComponentService
	{
		/// <summary>
		/// Creates a component of the given type, adds it to the container and names it.
		/// </summary>
		/// <param name="requestor">The component requesting the new component, or null; its locator prefixes the new locator.</param>
		/// <param name="type">The type of the component.</param>
		/// <param name="container">The container the component is added to, or null.</param>
		/// <param name="name">The name of the component.</param>
		/// <returns>The new component.</returns>
		object CreateComponent(object requestor, Type type, IContainer container, string name);
	}
}
