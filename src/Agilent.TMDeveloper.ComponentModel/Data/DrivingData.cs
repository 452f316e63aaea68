using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Base of the driving data components: the values that drive a test, such as its settings
    /// and stimulus tables.
    /// </summary>
    [DesignerCategory("Code")]
    public class DrivingData : TmDataComponent
    {
    }
}
