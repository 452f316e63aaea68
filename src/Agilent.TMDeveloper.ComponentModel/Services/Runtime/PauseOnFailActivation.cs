using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Forms;
using MessageBoxButtons=System.Windows.MessageBoxButton;
using DialogResult=System.Windows.MessageBoxResult;
using MessageBoxIcon=System.Windows.MessageBoxImage;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// The recommended activation for the pause-on-fail operation.
    /// </summary>
    public enum PauseOnFailActivation
    {
        /// <summary>
        /// Activate the dialog on any pause-on-fail event.
        /// </summary>
        All = 0,

        /// <summary>
        /// Do not activate the dialog on any pause-on-fail event.
        /// </summary>
        None = 1,

        /// <summary>
        /// Activate the dialog only if there are errors in the recorded results and record errors is set to true.
        /// </summary>
        ErrorsOnly = 2,
    }
}
