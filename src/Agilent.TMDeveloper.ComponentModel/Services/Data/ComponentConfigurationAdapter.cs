/*
 * Declares an abstract service adapter whose subclasses must implement ConfigureObject and
 * ReconfigureObject; each receives a requestor, a locator string and the object to act on.
 */
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    [DesignerCategory("Code")]
    public abstract class ComponentConfigurationAdapter : ServiceAdapter
    {
        protected internal abstract void ConfigureObject(object requestor, string locator, object createdObject);
        protected internal abstract void ReconfigureObject(object requestor, string locator, object createdObject);
    }
}
