using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Information used to track a piece of equipment within the test environment where it is used.
	/// </summary>
	public class EquipmentTrackingInformation
	{
		private string m_TrackingIdentity = string.Empty;

		/// <summary>
		/// Gets or sets the identity under which the equipment is tracked, such as an asset tag number.
		/// </summary>
		[Description("The identity under which the equipment is tracked, such as an asset tag number.")]
		public string TrackingIdentity
		{
			get { return m_TrackingIdentity; }
			set { m_TrackingIdentity = value; }
		}
	}
}
