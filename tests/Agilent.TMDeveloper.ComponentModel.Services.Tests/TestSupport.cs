using System;
using System.IO;
using Xunit;

// The services keep process-wide state (the default service provider, trace listeners, trace switch levels):
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// A folder of its own under the temporary folder, deleted with its content on Dispose.
	/// </summary>
	public sealed class TempFolder : IDisposable
	{
		public TempFolder()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tmservices-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
		}

		public string Path { get; private set; }

		/// <summary>The full path of a file or folder in this folder.</summary>
		public string this[string name]
		{
			get { return System.IO.Path.Combine(Path, name); }
		}

		public void Dispose()
		{
			try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
