using System.ComponentModel.Design;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>Event handler for resource request events</summary>
    public delegate void ResourceRequestEventHandler(object sender, ResourceRequestEventArgs e);
}
