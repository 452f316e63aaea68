/*
 * Supplies the AnalyzerWorker that Loader.SetAnalyzers creates for each analyzer on every scan.
 */
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	public abstract class ComponentAnalyzer : ServiceAdapter
	{
        public abstract AnalyzerWorker CreateWorker();
	}
}
