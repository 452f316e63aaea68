using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    /// Delegate for TestSetDesignerSupportService events.
    /// </summary>
    public delegate void TmDesignerSupportServiceEventHandler(object sender, TmDesignerSupportServiceEventArgs e);
}
