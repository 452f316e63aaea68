using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// Job 2: the catalog follows the assemblies added to and removed from the watched folders.
	/// </summary>
	public class CatalogWatcherTests
	{
		static readonly TimeSpan Generous = TimeSpan.FromSeconds(60);

		[Fact]
		public void An_assembly_dropped_into_the_watched_folder_appears_and_leaves_when_deleted()
		{
			KeepingTraceListeners(delegate
			{
				using (TempFolder folder = new TempFolder())
				using (BaseServiceManager services = new BaseServiceManager())
				{
					string components = Directory.CreateDirectory(folder["components"]).FullName;
					ComponentManager manager = ComponentAssembly.Catalog(services, components);
					manager.Refresh();

					string dropped = Drop(manager, folder, components);
					Assert.Equal(6, ComponentParts.Rows(manager, null).Count);

					AutoResetEvent changed = Changed(manager);
					File.Delete(dropped);
					Assert.True(changed.WaitOne(Generous));
					Assert.Empty(ComponentParts.Rows(manager, null));
				}
			});
		}

		[Fact]
		public void A_relative_folder_is_watched_where_it_is_scanned()
		{
			string currentDirectory = CommonDirectories.CurrentDirectory;
			try
			{
				KeepingTraceListeners(delegate
				{
					using (TempFolder folder = new TempFolder())
					using (BaseServiceManager services = new BaseServiceManager())
					{
						CommonDirectories.CurrentDirectory = folder.Path;
						Directory.CreateDirectory(folder["components"]);
						ComponentManager manager = ComponentAssembly.Catalog(services, "components");
						manager.Refresh();

						Drop(manager, folder, folder["components"]);

						Assert.Equal(6, ComponentParts.Rows(manager, null).Count);
					}
				});
			}
			finally
			{
				CommonDirectories.CurrentDirectory = currentDirectory;
			}
		}

		/// <summary>
		/// Compiles the parts beside the folder and moves them in whole; returns once the catalog has changed.
		/// </summary>
		static string Drop(ComponentManager manager, TempFolder folder, string components)
		{
			string compiled = ComponentParts.Compile(Directory.CreateDirectory(folder["staging"]).FullName);
			string dropped = Path.Combine(components, Path.GetFileName(compiled));
			AutoResetEvent changed = Changed(manager);
			File.Move(compiled, dropped);
			Assert.True(changed.WaitOne(Generous));
			return dropped;
		}

		static AutoResetEvent Changed(ComponentManager manager)
		{
			AutoResetEvent changed = new AutoResetEvent(false);
			manager.DataViewChanged += delegate { changed.Set(); };
			return changed;
		}

		/// <summary>
		/// The file system adapter adds a console trace listener on each file event: the test puts them back.
		/// </summary>
		static void KeepingTraceListeners(Action test)
		{
			TraceListener[] listeners = Trace.Listeners.Cast<TraceListener>().ToArray();
			bool autoFlush = Trace.AutoFlush;
			try
			{
				test();
			}
			finally
			{
				Trace.Listeners.Clear();
				Trace.Listeners.AddRange(listeners);
				Trace.AutoFlush = autoFlush;
			}
		}
	}
}
