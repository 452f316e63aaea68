using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using MessageBoxButtons=System.Windows.MessageBoxButton;
using DialogResult=System.Windows.MessageBoxResult;
using MessageBoxIcon=System.Windows.MessageBoxImage;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Interface for the dialog to display upon pausing on a test fail.  This usually
    /// presents at least an Abort button and a Continue button.  Sometimes it presents
    /// a Retry button, especially when a diagnostic has failed.
    /// </summary>
    /// <remarks>
    /// All pause-on-fail dialogs set on the <see cref="TestSetRuntimeService"/>
    /// must implement this interface.  
    /// </remarks>
    public interface IPauseOnFailDialog
    {
        /// <summary>
        /// Gets a value indicating whether this Dialog should show-again.
        /// </summary>
        /// <value>True if not show again; otherwise, false.</value>
        bool NotShowAgain { get; }

        /// <summary>
        /// Gets or sets the initial dialog layout.  The origin for 
        /// this point correpsonds to the test set's current sequence, pausepoint, or instrument
        /// sub-categorization, dependent upon which has been selected.
        /// </summary>
        /// <value>A serialized <see cref="PauseResultsState"/> object containing layout information for
        /// the pause-on-fail interface.</value>
        object InitialLayout { get; set; }

        /// <summary>
        /// Gets or sets the runtime results adapter for the pause-on-fail operation.
        /// </summary>
        /// <value>The pause on fail results adapter.</value>
        ResultsAdapter PauseOnFailResultsAdapter { get; set; }

        /// <summary>
        /// Provides the managing object with runtime data to be set within the pause-on-fail dialog.  Implementors
        /// of this interface are used by the <see cref="TestSetRuntimeService"/>
        /// which serves as the source of this information.
        /// </summary>
        /// <param name="requestor">The requestor object as an ICRF object (if possible).</param>
        /// <param name="description">The string description of the requestor object.</param>
        /// <param name="retry">Whether a retry is possible or not.</param>
        /// <param name="styles">Result styles.</param>
        void SetDialogData(object requestor, object description, bool retry, IDictionary styles);
    }
}
