using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The calibration status of a piece of equipment: when its calibration expires and the identity under which the
	/// calibration is traced. Equipment tracking reads these properties by the names of its result fields.
	/// </summary>
	public class CalibrationStatus
	{
		private DateTime m_ExpirationDate;
		private string m_CalibrationTraceIdentitify = string.Empty;

		/// <summary>
		/// Gets or sets the date when the calibration of the equipment expires.
		/// </summary>
		[Description("The date when the calibration of the equipment expires.")]
		public DateTime ExpirationDate
		{
			get { return m_ExpirationDate; }
			set { m_ExpirationDate = value; }
		}

		/// <summary>
		/// Gets or sets the identity under which the calibration of the equipment is traced, such as a certificate number.
		/// </summary>
		[Description("The identity under which the calibration of the equipment is traced, such as a certificate number.")]
		public string CalibrationTraceIdentitify
		{
			get { return m_CalibrationTraceIdentitify; }
			set { m_CalibrationTraceIdentitify = value; }
		}
	}
}
