using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Delegate for ProgressBarChange event.
    /// </summary>
    public delegate void ProgressBarChangeEventHandler (object sender, ProgressBarChangeEventArgs e);
}
