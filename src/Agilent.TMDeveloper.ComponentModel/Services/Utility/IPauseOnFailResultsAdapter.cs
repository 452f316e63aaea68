using System;
using Agilent.TMDeveloper.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Interface for datastore classes.
    /// </summary>
    public interface IPauseOnFailResultsAdapter
    {
        /// <summary>
        /// Returns a description from a locator in the datastore.
        /// </summary>
        /// <param name="requestor">The requestor object.</param>
        /// <param name="locationSpecifier">The locator object.</param> 
        /// <returns>String description.  IMPORTANT: This may never return null.</returns>
        string GetDescription(object requestor, object locationSpecifier);
    }
}
