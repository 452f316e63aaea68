namespace Agilent.TMDeveloper.ComponentModel.Connections
{
	/// <summary>
	/// One element of a <see cref="Path"/>: the asset it goes through and whether it is switched in.
	/// </summary>
	public class PathElement
	{
		private readonly object m_asset;
		private readonly bool m_isActive;

		/// <summary>
		/// Creates a path element.
		/// </summary>
		/// <param name="asset">The asset the element goes through.</param>
		/// <param name="isActive">True if the element is currently switched in.</param>
		public PathElement(object asset, bool isActive)
		{
			m_asset = asset;
			m_isActive = isActive;
		}

		/// <summary>
		/// Gets the asset the element goes through.
		/// </summary>
		public object Asset
		{
			get { return m_asset; }
		}

		/// <summary>
		/// Gets whether the element is currently switched in.
		/// </summary>
		public bool IsActive
		{
			get { return m_isActive; }
		}
	}
}
