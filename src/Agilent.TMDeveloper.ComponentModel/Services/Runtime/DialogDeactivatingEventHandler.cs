using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Delegate to handle DialogDeactivating event.
    /// </summary>
    public delegate void DialogDeactivatingEventHandler(object sender, DialogDeactivatingEventArgs e);
}
