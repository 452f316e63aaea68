using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;


namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Provides notification that a merge has been accepted or declined.
    /// </summary>
    public enum MergeAcceptAction
    {
        /// <summary>
        /// Indicates accept and relink, rather than simply accept.
        /// </summary>
        Accept = 0,

        /// <summary>
        /// Indicates that the merge has been denied.
        /// </summary>
        Merge = 1,
    }
}
