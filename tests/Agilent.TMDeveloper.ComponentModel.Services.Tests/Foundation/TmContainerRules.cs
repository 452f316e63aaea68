using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rule: a name is given once in a container (names compare without case); adding the same component again is
	/// no error. The host keeps its services in one, named by their type.
	/// </summary>
	public class TmContainerDuplicateNames
	{
		[Theory]
		[InlineData("Agilent.Services.Manager")]
		[InlineData("AGILENT.SERVICES.MANAGER")]
		public void ASecondComponentUnderATakenNameIsRefused(string name)
		{
			using (TmContainer container = new TmContainer())
			{
				Component first = new Component();
				container.Add(first, "Agilent.Services.Manager");
				// Adding the same component under its own name again is no error, and the count
				// stays 1.
				container.Add(first, "Agilent.Services.Manager");

				// The upper-case name counts as taken too.
				Assert.Throws<ArgumentException>(() => container.Add(new Component(), name));
				Assert.Equal(1, container.Components.Count);
			}
		}

		/// <summary>
		/// Each row is a manager and the interfaces it is also found by.
		/// </summary>
		public static TheoryData<Type[]> ServiceNames()
		{
			return new TheoryData<Type[]>
			{
				new[] { typeof(ComponentManager), typeof(IComponentService) },
				new[] { typeof(EquipmentManager), typeof(IAssetDescriptorService), typeof(IAssetInformationService),
					typeof(IEquipmentService), typeof(IDriverSessionService), typeof(IDriverAnalysisService), typeof(IConnectionService) },
				new[] { typeof(IOManager), typeof(IIOService) },
				new[] { typeof(VirtualizingManager), typeof(IJediRecorder) },
				new[] { typeof(CalibrationDataManager), typeof(ICalibrationDataService) },
				new[] { typeof(TmDataManager), typeof(ITmDataService), typeof(IDrivingDataService) },
				new[] { typeof(ConfigurationDataManager), typeof(IConfigurationDataService) },
				new[] { typeof(ResourceNameManager), typeof(IResourceNameService) },
				new[] { typeof(ResultsManager), typeof(IResultsService) },
				new[] { typeof(RunInfoManager), typeof(IRunInfoService) },
				new[] { typeof(TestStatusManager), typeof(ITestStatusService) },
				new[] { typeof(TestEnvironmentManager), typeof(ITestEnvironmentService) },
				new[] { typeof(PauseManager), typeof(IPauseService) },
				new[] { typeof(UIManager), typeof(IUIService) },
				new[] { typeof(ExpressionManager), typeof(IExpressionService) },
				new[] { typeof(JudgmentManager), typeof(IJudgmentService) },
			};
		}

		/// <summary>
		/// Whichever of its names a service is first asked by, every other name gives the same instance: a second
		/// one would be refused by the host's container.
		/// </summary>
		[Theory]
		[MemberData(nameof(ServiceNames))]
		public void EveryNameOfAServiceGivesTheOneInstance(Type[] names)
		{
			// A new host for each first-asked name tries every asking order from scratch.
			foreach (Type firstAsked in names)
			{
				using (BaseServiceManager host = new BaseServiceManager())
				{
					object service = host.GetService(firstAsked);

					Assert.NotNull(service);
					foreach (Type name in names)
					{
						// Same, not Equal: a second instance would be refused by the host's
						// container.
						Assert.Same(service, host.GetService(name));
					}
				}
			}
		}
	}
}
