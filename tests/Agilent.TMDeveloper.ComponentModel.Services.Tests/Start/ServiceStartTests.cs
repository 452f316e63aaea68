/*
 * Tests how a BaseServiceManager starts. Creating one makes it the default service provider until
 * it is disposed, ActivateServices makes each built-in service, and GetService and GetServices
 * give the same instances. GreetingService, a type named only in the configuration XML, checks
 * that such a service is made on first request and gets both the system value and the user value.
 * The last test checks which requests the manager answers itself and which it passes to the host
 * given to its constructor.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// A service that no table of the manager knows: it is made from the system configuration alone.
	/// </summary>
	public class GreetingService : TmServiceComponent
	{
		/// <summary>
		/// Starts empty, so a fresh service differs from both configured values.
		/// </summary>
		private string m_Greeting = string.Empty;

		/// <summary>How often the greeting was set.</summary>
		public int SetCount;

		public string Greeting
		{
			get { return m_Greeting; }
			// Counts every assignment, so a test can tell how many times the configuration set the
			// property.
			set { m_Greeting = value; SetCount++; }
		}
	}

	/// <summary>
	/// The start: a host creates BaseServiceManager and gets every service through GetService.
	/// </summary>
	public class ServiceStartTests
	{
		[Fact]
		public void ActivateServicesCreatesEveryServiceThroughGetService()
		{
			Type[] types =
			{
				typeof(EquipmentManager), typeof(global::Agilent.TMDeveloper.ComponentModel.Services.Station.IOManager), typeof(VirtualizingManager), typeof(ComponentManager),
				typeof(CalibrationDataManager), typeof(TmDataManager), typeof(ResourceNameManager), typeof(ExpressionManager),
				typeof(ResultsManager), typeof(RunInfoManager), typeof(TestEnvironmentManager), typeof(TestStatusManager),
				typeof(UIManager), typeof(ConfigurationDataManager), typeof(PauseManager), typeof(TmDesignerSupportService),
				typeof(ComponentExplorer), typeof(DataExplorer), typeof(EquipmentExplorer)
			};
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				// Construction alone registers the manager as the default provider; after disposal
				// none is left, which is asserted after the using block.
				Assert.Same(mgr, TmDefaultServiceProvider.DefaultServiceProvider);
				mgr.ActivateServices();

				// Each service got by type below must also be among these services.
				ICollection services = mgr.GetServices(true);
				foreach (Type type in types)
				{
					object service = mgr.GetService(type);
					Assert.IsType(type, service);
					Assert.Contains(service, services.Cast<object>());
				}
			}
			Assert.False(TmDefaultServiceProvider.HasDefaultServiceProvider);
		}

		[Fact]
		public void ServiceNamedOnlyInTheConfigurationIsMadeOnceAndConfiguredOnce()
		{
			XmlDocument system = new XmlDocument();
			system.LoadXml("<ServiceSystem><GreetingService><Greeting>Hello</Greeting></GreetingService></ServiceSystem>");
			XmlDocument user = new XmlDocument();
			user.LoadXml("<ServiceSystem><GreetingService><Greeting>Hi</Greeting></GreetingService></ServiceSystem>");

			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				mgr.LoadSystemConfiguration(system);
				mgr.LoadUserConfiguration(user);

				GreetingService service = (GreetingService)mgr.GetService(typeof(GreetingService));
				Assert.Equal("Hi", service.Greeting);
				// Two assignments: "Hello" from the system document, then "Hi" from the user one,
				// so the user value wins and neither is applied twice.
				Assert.Equal(2, service.SetCount);
				// A second request returns the same instance, not a new one.
				Assert.Same(service, mgr.GetService(typeof(GreetingService)));
				Assert.Contains(service, mgr.GetServices(false).Cast<object>());
				// Save gives back the user document as loaded, not the system value.
				Assert.Equal("<ServiceSystem><GreetingService><Greeting>Hi</Greeting></GreetingService></ServiceSystem>",
					mgr.Save().DocumentElement.OuterXml);
			}
		}

		// The explorers' tests show the host's shell and selection services reaching them.
		[Fact]
		public void ManagerAnswersForItselfAndAsksTheHostForTheRest()
		{
			using (TestShell host = new TestShell())
			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
				Assert.Same(mgr, mgr.GetService(typeof(ITmServiceManager)));
				Assert.Same(mgr, mgr.GetService(typeof(IServiceContainer)));
				Assert.Same(host, mgr.GetService(typeof(ITmShell)));
				// A service that neither the manager nor the host offers comes back as null, not
				// as an exception.
				Assert.Null(mgr.GetService(typeof(IMenuCommandService)));
			}
		}
	}
}
