/*
 * Exercises ComponentManager end to end. A type found by scanning a compiled assembly is created
 * under a parent's locator and, because it is executable, run. Components are cached by locator,
 * and creating one again or clearing it disposes that component and the components created under
 * it. A component created in the manager's separate application domain is a remoting proxy that
 * stops working once ResetAppDomain replaces that domain. The Disposal helper turns a component's
 * Disposed event into a flag the assertions can read later.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Remoting;
using System.Threading;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// Jobs 3 and 4: components created, found and cleared by locator, and executable ones run.
	/// </summary>
	public class ComponentFactoryTests
	{
		[Fact]
		public void A_catalogued_test_is_created_with_its_locator_and_run()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager services = new BaseServiceManager())
			{
				// The assembly is compiled into the temporary folder before cataloguing so that
				// the scan finds it; each compile gets a unique file name, so types from another
				// test's copy do not collide.
				ComponentParts.Compile(folder.Path);
				ComponentManager manager = ComponentAssembly.Catalog(services, folder.Path);
				manager.Refresh();
				// The catalog row supplies the type name, assembly name and code base, from which
				// TypeInformation resolves the Type loaded from the temporary file.
				DataRowView row = ComponentParts.Rows(manager, "TypeName = 'Acme.PowerTest'")[0];
				Type type = new TypeInformation((string)row["TypeName"], (string)row["AssemblyName"], (string)row["CodeBase"]).ResolveToType(true, true);
				TmComponent sequence = new TmComponent();
				sequence.Locator = "/Sequence";

				// The new locator is the parent's locator plus the given name, "/Sequence" +
				// "/Power". When run, the test type sets its static Ran event, and the wait below
				// observes it with a 60-second limit.
				object test = manager.RunComponent(sequence, type, false, "Power");

				Assert.Equal("/Sequence/Power", ((ITmComponent)test).Locator);
				Assert.Same(test, manager.GetComponent("/Sequence/Power"));
				Assert.True(((ManualResetEvent)type.GetField("Ran").GetValue(null)).WaitOne(TimeSpan.FromSeconds(60)));
				// A plain TmComponent is not executable, and RunComponent is expected to return
				// null for it.
				Assert.Null(manager.RunComponent(sequence, typeof(TmComponent)));
			}
		}

		[Fact]
		public void Components_are_kept_by_locator_until_replaced_or_cleared_with_their_children()
		{
			using (BaseServiceManager services = new BaseServiceManager())
			using (Container container = new Container())
			{
				ComponentManager manager = (ComponentManager)services.GetService(typeof(ComponentManager));
				TmComponent sequence = new TmComponent();
				sequence.Locator = "/Sequence";

				TmComponent first = (TmComponent)manager.GetComponent(sequence, typeof(TmComponent), null, "Step", false);
				// GetComponent with the same parent, type and name must return the cached
				// instance, not a new one.
				Assert.Same(first, manager.GetComponent(sequence, typeof(TmComponent), null, "Step", false));
				TmComponent child = (TmComponent)manager.CreateComponent(first, typeof(TmComponent), "Child");
				Assert.Equal("/Sequence/Step/Child", child.Locator);
				// The flag is taken before the step is created again, so the child's disposal can
				// still be checked after the first step is gone.
				Func<bool> childDisposed = Disposal(child);

				// made again, the step replaces the first and its children are gone
				TmComponent second = (TmComponent)manager.CreateComponent(sequence, typeof(TmComponent), container, "Step");
				Assert.NotSame(first, second);
				Assert.True(childDisposed());
				Assert.Null(manager.GetComponent("/Sequence/Step/Child"));
				Assert.Equal("Step", second.Site.Name);
				Func<bool> secondDisposed = Disposal(second);
				Func<bool> grandChildDisposed = Disposal((TmComponent)manager.CreateComponent(second, typeof(TmComponent), "Child"));

				// Clearing by parent, type and name is expected to drop the step and its child
				// from the locator lookup, take the step out of the container it was sited in, and
				// dispose both.
				manager.ClearComponent(sequence, typeof(TmComponent), container, "Step");

				Assert.Null(manager.GetComponent("/Sequence/Step"));
				Assert.Null(manager.GetComponent("/Sequence/Step/Child"));
				Assert.Empty(container.Components);
				Assert.True(secondDisposed() && grandChildDisposed());
			}
		}

		[Fact]
		public void A_component_made_in_the_separate_domain_is_a_proxy_until_the_domain_is_reset()
		{
			string currentDirectory = Environment.CurrentDirectory;
			try
			{
				// the component domain loads the library from the current folder
				Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
				using (TempFolder folder = new TempFolder())
				{
					// The service manager is not in a using block, because its disposal is itself
					// checked after the domain reset.
					BaseServiceManager services = new BaseServiceManager();
					ComponentManager manager = ComponentAssembly.Catalog(services, folder.Path);
					Func<bool> managerDisposed = Disposal(manager);
					manager.Refresh();
					TmComponent sequence = new TmComponent();
					sequence.Locator = "/Sequence";

					// Passing true creates the component in the manager's component domain; with
					// no name given, the locator ends in the type name.
					ITmComponent component = (ITmComponent)manager.CreateComponent(sequence, typeof(TmComponent), true);

					Assert.True(RemotingServices.IsTransparentProxy(component));
					Assert.Equal("/Sequence/TmComponent", component.Locator);
					AppDomain domain = manager.ComponentApplicationDomain;
					manager.ResetAppDomain();
					Assert.NotSame(domain, manager.ComponentApplicationDomain);
					// the old domain is gone (.NET says AppDomainUnloadedException, Mono RemotingException)
					Assert.ThrowsAny<SystemException>(() => component.Locator);

					// the results manager passes over the log registrar of the catalog's unloaded loader domain
					services.Dispose();
					Assert.True(managerDisposed());
				}
			}
			finally
			{
				// The current directory is process-wide, so it is restored even when an assertion
				// fails.
				Environment.CurrentDirectory = currentDirectory;
			}
		}

		/// <summary>
		/// Subscribes before the component can be disposed and returns a closure over a local flag,
		/// so the caller can later ask whether Disposed has fired.
		/// </summary>
		static Func<bool> Disposal(IComponent component)
		{
			bool disposed = false;
			component.Disposed += delegate { disposed = true; };
			return () => disposed;
		}
	}
}
