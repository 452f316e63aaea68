using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Agilent.TMDeveloper.ComponentModel.Connections
{
	/// <summary>
	/// An ordered collection of <see cref="PathElement"/> objects.
	/// </summary>
	public class PathElementCollection : Collection<PathElement>
	{
		/// <summary>
		/// Gets the assets the elements go through, each once, in path order.
		/// </summary>
		/// <returns>The assets of the elements.</returns>
		public object[] GetAllAssets()
		{
			List<object> assets = new List<object>();
			foreach (PathElement element in this)
			{
				if (element.Asset != null && !assets.Contains(element.Asset))
					assets.Add(element.Asset);
			}
			return assets.ToArray();
		}
	}
}
