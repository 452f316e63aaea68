using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Delegate for a OperationStarted event.
    /// </summary>
    public delegate void OperationStartedHandler(object sender, OperationEventArgs e);
}
