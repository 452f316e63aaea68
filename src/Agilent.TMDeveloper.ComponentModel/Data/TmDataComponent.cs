using System.ComponentModel;
using System.Data;

namespace Agilent.TMDeveloper.ComponentModel.Data
{
    /// <summary>
    /// Base of the data components: a table of values that a data service stores, finds by name
    /// and lets the user edit as a table.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A derived class defines its columns in its parameterless constructor; the data services
    /// create instances of it through that constructor and load the stored rows into them.
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class TmDataComponent : DataTable
    {
    }
}
