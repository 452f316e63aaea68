using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rules of policies and service lookup: a policy property reads its key from the configuration data its owner
	/// sees, else its default; a service asks its requestor's own services first; the first host is the default
	/// service provider until it is disposed.
	/// </summary>
	public class PolicyAndServiceLookup
	{
		/// <summary>The host's configuration data manager, its file adapter in the folder, with one value set.</summary>
		private static void SetConfiguration(BaseServiceManager host, string file, string key, object value)
		{
			// Pointing the Default file adapter into the test folder makes SetData write there and
			// nowhere shared.
			ConfigurationDataManager data = (ConfigurationDataManager)host.GetService(typeof(ConfigurationDataManager));
			((ConfigurationDataFileSystemAdapter)data.Adapters["Default"]).Filename = file;
			data.SetData(null, key, value);
		}

		/// <summary>
		/// Policies made for a host (as GetAllPolicies makes them for a policy editor) read its configuration data;
		/// a service's own policies are the station's job (Station.StationPoliciesTests).
		/// </summary>
		[Fact]
		public void APolicyOfAHostIsReadFromItsConfigurationElseItIsItsDefault()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				SetConfiguration(host, folder["ConfigurationData.xml"], "Station.Entity", "ACME Test Lab");

				EquipmentManager.PolicyData policies = new EquipmentManager.PolicyData(host);

				Assert.Equal("ACME Test Lab", policies.Entity);
				// A key with no configured value gives the policy's default.
				Assert.Equal("", policies.ProcessCenter);
			}
		}

		[Fact]
		public void ARequestorSitedInAnotherHostGetsThatHostsPolicy()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			using (BaseServiceManager other = new BaseServiceManager())
			using (TmContainer otherContainer = new TmContainer(other))
			{
				SetConfiguration(host, folder["host.xml"], "Station.Entity", "North");
				SetConfiguration(other, folder["other.xml"], "Station.Entity", "South");
				Component sited = new Component();
				// Sited in the other host's container, the component's site leads to that host.
				otherContainer.Add(sited);
				TmServiceComponent service = (TmServiceComponent)host.GetService(typeof(PauseManager));

				// The requestor's own host is asked first: the sited component and the other host
				// give "South". An unsited component or null falls back to the service's host, and
				// a missing key gives the default argument.
				Assert.Equal("South", service.GetPolicy(sited, "Station.Entity", ""));
				Assert.Equal("South", service.GetPolicy(other, "Station.Entity", ""));
				Assert.Equal("North", service.GetPolicy(new Component(), "Station.Entity", ""));
				Assert.Equal("North", service.GetPolicy(null, "Station.Entity", ""));
				Assert.Equal("none", service.GetPolicy(null, "Station.Missing", "none"));
			}
		}

		[Fact]
		public void TheFirstHostIsTheDefaultProviderAndARequestorUsesItsOwnHost()
		{
			// The static default provider is cleared so the first host made here becomes it, and
			// restored in finally so other tests are unaffected.
			IServiceProvider previous = TmDefaultServiceProvider.DefaultServiceProvider;
			TmDefaultServiceProvider.DefaultServiceProvider = null;
			try
			{
				// Not in a using block, because the host is disposed partway through to show the
				// default being dropped.
				BaseServiceManager first = new BaseServiceManager();
				using (BaseServiceManager second = new BaseServiceManager())
				{
					Assert.Same(first, TmDefaultServiceProvider.DefaultServiceProvider);

					// RunInfoProvider asks so for the results service of its owner, a service of its host.
					object owner = second.GetService(typeof(RunInfoManager));
					Assert.Same(second.GetService(typeof(IResultsService)), TmDefaultServiceProvider.GetService<IResultsService>(owner));
					Assert.Same(first.GetService(typeof(IResultsService)), TmDefaultServiceProvider.GetService<IResultsService>(null));

					first.Dispose();
					Assert.False(TmDefaultServiceProvider.HasDefaultServiceProvider);
					// Once the default host is disposed, an unsited requestor gets no service at
					// all.
					Assert.Null(TmDefaultServiceProvider.GetService<IResultsService>(new Component()));
				}
			}
			finally
			{
				TmDefaultServiceProvider.DefaultServiceProvider = previous;
			}
		}
	}
}
