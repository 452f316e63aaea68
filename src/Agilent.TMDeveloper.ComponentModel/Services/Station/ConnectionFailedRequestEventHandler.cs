using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Delegate to handle ConnectionFailedRequest event.
    /// </summary>
    public delegate void ConnectionFailedRequestEventHandler(object sender, ConnectionFailedRequestEventArgs e);
}
