using System;

namespace Agilent.TMFramework.ComponentModel.Services.Station
{
	/// <summary>
	/// A service that gives the asset descriptors of the station equipment: components that describe an asset to
	/// the components that use it.
	/// </summary>
	public interface IAssetDescriptorService
	{
		/// <summary>
		/// Gets the asset descriptor of an equipment asset; throws if it cannot be had (unless the service is set not to).
		/// </summary>
		/// <param name="requestor">The object requesting the descriptor, or null.</param>
		/// <param name="nameKey">The name of the asset.</param>
		/// <param name="expectedType">The type of asset descriptor expected.</param>
		/// <returns>The asset descriptor.</returns>
		object GetAssetDescriptor(object requestor, string nameKey, Type expectedType);

		/// <summary>
		/// Gets the asset descriptor of an equipment asset.
		/// </summary>
		/// <param name="requestor">The object requesting the descriptor, or null.</param>
		/// <param name="nameKey">The name of the asset.</param>
		/// <param name="expectedType">The type of asset descriptor expected.</param>
		/// <param name="throwException">Whether to throw when the descriptor cannot be had, rather than return null.</param>
		/// <returns>The asset descriptor, or null.</returns>
		object GetAssetDescriptor(object requestor, string nameKey, Type expectedType, bool throwException);
	}
}
