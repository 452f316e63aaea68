using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The environmental conditions to which equipment or a test is subjected, as they are recorded (e.g. "23 degC").
	/// </summary>
	public class EnvironmentalConditions
	{
		private string m_Temperature = string.Empty;
		private string m_Humidity = string.Empty;

		/// <summary>
		/// Gets or sets the ambient temperature.
		/// </summary>
		[Description("The ambient temperature.")]
		public string Temperature
		{
			get { return m_Temperature; }
			set { m_Temperature = value; }
		}

		/// <summary>
		/// Gets or sets the relative humidity.
		/// </summary>
		[Description("The relative humidity.")]
		public string Humidity
		{
			get { return m_Humidity; }
			set { m_Humidity = value; }
		}
	}
}
