using System.ComponentModel;
using System.ComponentModel.Design;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// The pause manager: the <see cref="IPauseService"/> of a service manager, through which an
    /// active test run is paused and resumed. It registers itself in its service container.
    /// </summary>
    [DesignerCategory("Code")]
    public class PauseManager : TmServiceComponent, IPauseService
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public PauseManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(IPauseService), this);
                ServiceContainer.AddService(typeof(PauseManager), this);
            }
        }

        #endregion
    }
}
