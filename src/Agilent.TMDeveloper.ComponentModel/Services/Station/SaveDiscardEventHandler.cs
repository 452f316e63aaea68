using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// The decision concerning whether to save or discard the in-process application settings.
    /// </summary>
    public enum SaveDiscardDecision
    {
        /// <summary>
        /// Discard the application settings.
        /// </summary>
        Discard = 0,

        /// <summary>
        /// Save the application settings.
        /// </summary>
        Save = 1,
    }

    /// <summary>
    /// Delegate for SaveDiscardEvent event.
    /// </summary>
    public delegate void SaveDiscardEventHandler(object sender, SaveDiscardEventArgs e);
}
