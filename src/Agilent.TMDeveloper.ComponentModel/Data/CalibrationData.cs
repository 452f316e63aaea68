using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Base of the calibration data components: a table of correction values obtained by
    /// calibrating a subject (a piece of equipment, a connection path, ...), kept under a label.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The subject of calibration and the label are kept in the table's extended properties,
    /// so that they are stored with the table's schema.
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class CalibrationData : TmDataComponent
    {
        private const string c_SubjectOfCalibration = "SubjectOfCalibration";
        private const string c_Label = "Label";

        /// <summary>
        /// Gets or sets the identifier of the subject the data were obtained for, as made by
        /// the calibration data service's GenerateSubjectOfCalibrationId.
        /// </summary>
        public string SubjectOfCalibration
        {
            get { return ExtendedProperties[c_SubjectOfCalibration] as string; }
            set { ExtendedProperties[c_SubjectOfCalibration] = value; }
        }

        /// <summary>
        /// Gets or sets the label that tells apart the different calibrations of one subject.
        /// </summary>
        public string Label
        {
            get { return ExtendedProperties[c_Label] as string; }
            set { ExtendedProperties[c_Label] = value; }
        }
    }
}
