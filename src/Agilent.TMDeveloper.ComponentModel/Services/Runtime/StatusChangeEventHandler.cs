using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Delegate to handle a TestSetRuntimeService.StatusChange event.
    /// </summary>
    public delegate void StatusChangeEventHandler(object sender, StatusChangeEventArgs e);
}
