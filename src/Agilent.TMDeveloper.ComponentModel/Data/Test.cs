using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Base of the test data components: the stored instances of a test's values.
    /// </summary>
    [DesignerCategory("Code")]
    public class Test : TmDataComponent
    {
    }
}
