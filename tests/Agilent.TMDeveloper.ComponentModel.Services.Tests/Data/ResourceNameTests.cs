/*
 * Tests the resource name service. A redirection XML file is written into a temporary folder, the
 * host's default ResourceNameXmlFileAdapter is pointed at it, and IResourceNameService.Resolve
 * results are checked. RedirectionFile builds the XML, and DefaultAdapter fetches the adapter from
 * the ResourceNameManager. The cases cover a redirected name and an unknown one, matching by
 * resource kind, a missing file, and re-reading after the file or its name changes.
 */
using System;
using System.IO;
using System.Threading;

using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Data
{
	/// <summary>
	/// Job: a redirection file maps one resource name to another and leaves an unknown name as it was.
	/// </summary>
	public class ResourceNameRedirection
	{
		/// <summary>
		/// Arguments are taken in groups of three: kind, name, redirected name. For example,
		/// ("Any", "Dmm", "Dmm34401") gives one NameRedirection element, and no arguments give an
		/// empty root element.
		/// </summary>
		internal static string RedirectionFile(params string[] kindNameRedirected)
		{
			string rows = "";
			for (int i = 0; i < kindNameRedirected.Length; i += 3)
			{
				rows += "<NameRedirection><ResourceKind>" + kindNameRedirected[i] + "</ResourceKind><Name>" +
					kindNameRedirected[i + 1] + "</Name><RedirectedName>" + kindNameRedirected[i + 2] +
					"</RedirectedName></NameRedirection>";
			}
			return "<ResourceNameRedirection>" + rows + "</ResourceNameRedirection>";
		}

		/// <summary>
		/// The manager keeps its adapters by name; the tests always use the one named "Default".
		/// </summary>
		internal static ResourceNameXmlFileAdapter DefaultAdapter(BaseServiceManager host)
		{
			ResourceNameManager manager = (ResourceNameManager)host.GetService(typeof(ResourceNameManager));
			return (ResourceNameXmlFileAdapter)manager.Adapters["Default"];
		}

		[Fact]
		public void ARedirectedNameIsResolvedAndAnUnknownNameComesBackAsItWas()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				// The file is written before the adapter is pointed at it, so the first read finds
				// the redirection.
				File.WriteAllText(folder["names.xml"], RedirectionFile("Any", "Dmm", "Dmm34401"));
				DefaultAdapter(host).NameRedirectionFile = folder["names.xml"];
				IResourceNameService names = (IResourceNameService)host.GetService(typeof(IResourceNameService));

				// A Driver lookup matches the "Any" row, so Dmm becomes Dmm34401. Scope has no row
				// and comes back unchanged.
				Assert.Equal("Dmm34401", names.Resolve(ResourceKind.Driver, null, "Dmm"));
				Assert.Equal("Scope", names.Resolve(ResourceKind.Driver, null, "Scope"));
			}
		}

		/// <summary>
		/// A redirection made for a kind of resource applies to that kind only; one made for no kind or for
		/// "Any" applies to all; asking for any kind finds every redirection.
		/// </summary>
		[Theory]
		[InlineData("Driver", ResourceKind.Driver, "Dmm34401")]
		[InlineData("driver", ResourceKind.Driver, "Dmm34401")]
		[InlineData("Driver", ResourceKind.AssetDescriptor, "Dmm")]
		[InlineData("Driver", ResourceKind.Any, "Dmm34401")]
		[InlineData("", ResourceKind.CalibrationData, "Dmm34401")]
		[InlineData("Any", ResourceKind.DriverSession, "Dmm34401")]
		public void ARedirectionAppliesToItsKindOfResource(string rowKind, ResourceKind asked, string expected)
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				File.WriteAllText(folder["names.xml"], RedirectionFile(rowKind, "Dmm", "Dmm34401"));
				DefaultAdapter(host).NameRedirectionFile = folder["names.xml"];
				IResourceNameService names = (IResourceNameService)host.GetService(typeof(IResourceNameService));

				// Kind names match without regard to case, so "driver" applies to Driver. A
				// "Driver" row asked for as AssetDescriptor does not apply, and Dmm comes back as
				// it was.
				Assert.Equal(expected, names.Resolve(asked, null, "Dmm"));
			}
		}

		[Fact]
		public void NoRedirectionFileMeansNoRedirection()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				// The file is never written; a missing file gives no redirections instead of an
				// error.
				DefaultAdapter(host).NameRedirectionFile = folder["missing.xml"];
				IResourceNameService names = (IResourceNameService)host.GetService(typeof(IResourceNameService));

				Assert.Equal("Dmm", names.Resolve(ResourceKind.Any, null, "Dmm"));
			}
		}

		/// <summary>
		/// The manager keeps the redirections it has read until the adapter reports a change: of its file name,
		/// or of the file on disk.
		/// </summary>
		[Fact]
		public void TheRedirectionsAreReadAgainWhenTheFileOrItsNameChanges()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager host = new BaseServiceManager())
			{
				File.WriteAllText(folder["first.xml"], RedirectionFile("Any", "Dmm", "First"));
				File.WriteAllText(folder["second.xml"], RedirectionFile("Any", "Dmm", "Second"));
				ResourceNameXmlFileAdapter adapter = DefaultAdapter(host);
				IResourceNameService names = (IResourceNameService)host.GetService(typeof(IResourceNameService));

				// Changing the file name alone is enough for the next Resolve to read the new
				// file.
				adapter.NameRedirectionFile = folder["first.xml"];
				Assert.Equal("First", names.Resolve(ResourceKind.Any, null, "Dmm"));
				adapter.NameRedirectionFile = folder["second.xml"];
				Assert.Equal("Second", names.Resolve(ResourceKind.Any, null, "Dmm"));

				using (ManualResetEvent changed = new ManualResetEvent(false))
				{
					// Subscribed before the file is rewritten. The change comes from a file
					// watcher, so the test waits up to 30 seconds for it before resolving again.
					adapter.DataChanged += delegate { changed.Set(); };
					File.WriteAllText(folder["second.xml"], RedirectionFile("Any", "Dmm", "Third"));
					Assert.True(changed.WaitOne(TimeSpan.FromSeconds(30)), "The file watcher reported no change.");
				}
				Assert.Equal("Third", names.Resolve(ResourceKind.Any, null, "Dmm"));
			}
		}
	}
}
