namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that redirects resource names: the name a component asks for is resolved to the name of the
	/// resource to use.
	/// </summary>
	public interface IResourceNameService
	{
		/// <summary>
		/// Resolves a resource name.
		/// </summary>
		/// <param name="kind">The kind of resource.</param>
		/// <param name="requestor">The object asking for the resource, or null.</param>
		/// <param name="name">The name asked for.</param>
		/// <returns>The redirected name (possibly a comma-separated list), or the same name when it is not redirected.</returns>
		string Resolve(ResourceKind kind, object requestor, string name);
	}
}
