/*
 * Tests that, after a first Refresh, the catalog follows assembly files as they are copied into
 * and deleted from the watched folder. Copy compiles the assemblies in a staging folder, copies
 * them in and waits on DataViewChanged until there are six rows for each copy.
 * KeepingTraceListeners restores the global Trace state after each test.
 */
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
		public void Assemblies_copied_into_the_watched_folder_appear_and_leave_when_deleted()
		{
			KeepingTraceListeners(delegate
			{
				using (TempFolder folder = new TempFolder())
				using (BaseServiceManager services = new BaseServiceManager())
				{
					string components = Directory.CreateDirectory(folder["components"]).FullName;
					ComponentManager manager = ComponentAssembly.Catalog(services, components);
					// The folder is still empty here, so every row after this refresh comes from
					// watching the folder.
					manager.Refresh();

					string[] copied = Copy(manager, folder, components, 2);

					// The handler is subscribed before the delete so that the event cannot be
					// missed.
					AutoResetEvent changed = Changed(manager);
					File.Delete(copied[0]);
					Assert.True(changed.WaitOne(Generous));
					// Two copies gave 12 rows; after one is deleted, the 6 rows of the other
					// remain.
					Assert.Equal(6, ComponentParts.Rows(manager, null).Count);
				}
			});
		}

		[Fact]
		public void A_relative_folder_is_watched_where_it_is_scanned()
		{
			// CommonDirectories.CurrentDirectory is static and shared by all tests, so it is put
			// back in the finally block.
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
						// The relative name resolves against the current directory set above. Copy
						// then uses the absolute path, so it succeeds only if the watcher watches
						// the same folder that was scanned.
						ComponentManager manager = ComponentAssembly.Catalog(services, "components");
						manager.Refresh();

						Copy(manager, folder, folder["components"], 1);
					}
				});
			}
			finally
			{
				CommonDirectories.CurrentDirectory = currentDirectory;
			}
		}

		/// <summary>
		/// Compiles copies of the parts beside the folder and copies them in, as a user or an installer does; returns
		/// once the catalog lists them all.
		/// </summary>
		static string[] Copy(ComponentManager manager, TempFolder folder, string components, int count)
		{
			// Compiling outside the watched folder keeps partly written files from raising events.
			string staging = Directory.CreateDirectory(folder["staging"]).FullName;
			string[] compiled = Enumerable.Range(0, count).Select(i => ComponentParts.Compile(staging)).ToArray();
			AutoResetEvent changed = Changed(manager);
			string[] copied = compiled.Select(file => Path.Combine(components, Path.GetFileName(file))).ToArray();
			for (int i = 0; i < count; i++)
				File.Copy(compiled[i], copied[i]);
			// Several change events can arrive per file, so the loop waits until the count is
			// reached; e.g. count 2 needs 12 rows.
			while (ComponentParts.Rows(manager, null).Count < 6 * count)
				Assert.True(changed.WaitOne(Generous), "Timed out waiting for the copied assemblies");
			// The exact check after the loop also fails if the catalog lists more rows than
			// expected.
			Assert.Equal(6 * count, ComponentParts.Rows(manager, null).Count);
			return copied;
		}

		/// <summary>
		/// The handler is never removed; it stays attached for the life of the manager.
		/// </summary>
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
