using System;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Runtime
{
	/// <summary>
	/// Rule: a host gets each run-time service by its interface or its class, and both give the same instance.
	/// </summary>
	public class ServiceRegistration
	{
		[Theory]
		[InlineData(typeof(IResultsService), typeof(ResultsManager))]
		[InlineData(typeof(IRunInfoService), typeof(RunInfoManager))]
		[InlineData(typeof(ITestEnvironmentService), typeof(TestEnvironmentManager))]
		[InlineData(typeof(ITestStatusService), typeof(TestStatusManager))]
		[InlineData(typeof(IUIService), typeof(UIManager))]
		[InlineData(typeof(IJudgmentService), typeof(JudgmentManager))]
		public void TheInterfaceAndTheClassGiveTheSameService(Type serviceInterface, Type serviceClass)
		{
			using (BaseServiceManager services = new BaseServiceManager())
			{
				object service = services.GetService(serviceInterface);

				Assert.IsType(serviceClass, service);
				Assert.Same(service, services.GetService(serviceClass));
			}
		}
	}
}
