using System.Collections;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Interface for selecting one or more controls from within a document
    /// </summary>
    public interface ITmSelectionService
    {
        /// <summary>
        /// Method called when it is desired to set selection from a parent
        /// container.
        /// </summary>
        /// <param name="selectableObjects">Collection of objects that
        /// can be selected from within the document.</param>
        /// <param name="selectedObject">Collection of objects that
        /// are currently selected <em>from within the</em> <c>ISelectionService</c>.
        /// The objects belong to the parent environment, but this collection is used
        /// by the <see cref="ITmSelectionServiceUser"/> to determine what to select.</param>
        void SetSelection(ICollection selectableObjects, ICollection selectedObject);

        /// <summary>
        /// Method called when it is desired to have a single object selected.
        /// </summary>
        /// <param name="selectedObject">The object to select.</param>
        void SetSelection(object selectedObject);
    }
}
