using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Base of the specification data components: the specified values a test judges its
    /// measurements against.
    /// </summary>
    [DesignerCategory("Code")]
    public class SpecificationData : TmDataComponent
    {
    }
}
