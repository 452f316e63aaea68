using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// The calibration status of a piece of equipment: when it was last calibrated and when its calibration is due.
	/// </summary>
	public class CalibrationStatus
	{
		private DateTime m_LastCalibrationDate;
		private DateTime m_CalibrationDueDate;

		/// <summary>
		/// Gets or sets the date of the last calibration.
		/// </summary>
		[Description("The date of the last calibration.")]
		public DateTime LastCalibrationDate
		{
			get { return m_LastCalibrationDate; }
			set { m_LastCalibrationDate = value; }
		}

		/// <summary>
		/// Gets or sets the date by which the equipment is to be calibrated again.
		/// </summary>
		[Description("The date by which the equipment is to be calibrated again.")]
		public DateTime CalibrationDueDate
		{
			get { return m_CalibrationDueDate; }
			set { m_CalibrationDueDate = value; }
		}
	}
}
