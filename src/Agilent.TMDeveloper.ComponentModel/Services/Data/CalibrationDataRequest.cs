using System;
using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Describes the calibration data a component asks the calibration data service for.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The data asked for are those of the subject of calibration, under the label, of the type
    /// (or derived from it), that were valid at the time stamp: the most recent data stored at
    /// or before it. <see cref="DateTime.MinValue"/> as time stamp asks for the most recent data.
    /// A duration other than <see cref="TimeSpan.Zero"/> limits the age of the data: they must
    /// have been stored no longer than the duration before the time stamp (before now when no
    /// time stamp is given).
    /// </para>
    /// </remarks>
    public class CalibrationDataRequest
    {
        private readonly object m_subjectOfCalibration;
        private readonly string m_label;
        private readonly Type m_type;
        private readonly DateTime m_timeStamp;
        private readonly TimeSpan m_duration;

        /// <summary>
        /// Creates a request.
        /// </summary>
        /// <param name="subjectOfCalibration">
        ///     The subject of calibration: its identifier, or an object the service makes one from.
        /// </param>
        /// <param name="label">The label the data are kept under.</param>
        /// <param name="type">The type the data must be (or derive from).</param>
        /// <param name="timeStamp">The time at which the data must have been valid.</param>
        /// <param name="duration">The greatest age of the data at that time.</param>
        public CalibrationDataRequest(object subjectOfCalibration, string label, Type type,
            DateTime timeStamp, TimeSpan duration)
        {
            m_subjectOfCalibration = subjectOfCalibration;
            m_label = label;
            m_type = type;
            m_timeStamp = timeStamp;
            m_duration = duration;
        }

        /// <summary>
        /// Gets the subject of calibration.
        /// </summary>
        public object SubjectOfCalibration
        {
            get { return m_subjectOfCalibration; }
        }

        /// <summary>
        /// Gets the label the data are kept under.
        /// </summary>
        public string Label
        {
            get { return m_label; }
        }

        /// <summary>
        /// Gets the type the data must be (or derive from).
        /// </summary>
        public Type Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Gets the time at which the data must have been valid.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        /// <summary>
        /// Gets the greatest age of the data at the time stamp.
        /// </summary>
        public TimeSpan Duration
        {
            get { return m_duration; }
        }

        /// <summary>
        /// Returns a description of the request for traces and messages.
        /// </summary>
        /// <returns>The subject, label, type, time stamp and duration of the request.</returns>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture,
                "subject '{0}', label '{1}', type '{2}', time stamp {3:o}, duration {4}",
                m_subjectOfCalibration, m_label, m_type, m_timeStamp, m_duration);
        }
    }
}
