using System;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Forms;
using MessageBoxButtons=System.Windows.MessageBoxButton;
using DialogResult=System.Windows.MessageBoxResult;
using MessageBoxIcon=System.Windows.MessageBoxImage;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Delegate to handle DialogAction event.
    /// </summary>
    public delegate void DialogActionEventHandler(object sender, DialogActionEventArgs e);
}
