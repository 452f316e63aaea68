namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Identifies a resource of the station, such as a driver session, by its acquisition name.
	/// </summary>
	public class ResourceDescriptor
	{
		private readonly string m_AcquisitionName;

		/// <summary>
		/// Initializes a descriptor of the resource with the given acquisition name.
		/// </summary>
		/// <param name="acquisitionName">The name the resource is acquired by.</param>
		public ResourceDescriptor(string acquisitionName)
		{
			m_AcquisitionName = acquisitionName;
		}

		/// <summary>
		/// Gets the name the resource is acquired by.
		/// </summary>
		public string AcquisitionName
		{
			get { return m_AcquisitionName; }
		}
	}
}
