/*
 * Checks that CommonDirectories.DecodeDirectoryName turns a leading folder code in braces into its
 * special folder and roots a plain relative name in CommonDirectories.CurrentDirectory. It passes
 * a resource name and an empty string through unchanged, and throws IOException for a code it does
 * not know.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// The folder codes that the adapters' folder names may hold.
	/// </summary>
	public class CommonDirectoriesTests
	{
		public static IEnumerable<object[]> Names()
		{
			// Every case adds the same separator-led suffix, so only the decoding of the prefix is
			// compared; for example "{ApplicationData}" + "\Sub" must become the application-data
			// path followed by "\Sub".
			string sub = Path.DirectorySeparatorChar + "Sub";
			yield return new object[] { "{ApplicationData}" + sub, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + sub };
			yield return new object[] { "{LocalApplicationData}" + sub, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + sub };
			yield return new object[] { "{CommonApplicationData}" + sub, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + sub };
			yield return new object[] { "{TmDeveloperData}" + sub,
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Agilent", "TM Developer v2010") + sub };
			// The base directory may end in a separator, so it is trimmed before the suffix is
			// added; without the trim the expected value would hold a doubled separator.
			yield return new object[] { "{ApplicationBase}" + sub, AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + sub };
			yield return new object[] { "Sub", Path.Combine(CommonDirectories.CurrentDirectory, "Sub") };
			// A name with a scheme prefix is expected back as it is, not rooted in the current
			// folder.
			yield return new object[] { "res://Configuration.xml", "res://Configuration.xml" };
			yield return new object[] { string.Empty, string.Empty };
		}

		[Theory]
		[MemberData(nameof(Names))]
		public void DecodeDirectoryName_replaces_the_codes_and_roots_relative_names_in_the_current_directory(string name, string decoded)
		{
			Assert.Equal(decoded, CommonDirectories.DecodeDirectoryName(name));
		}

		[Fact]
		public void DecodeDirectoryName_refuses_an_unknown_code()
		{
			// "{Components}" has the brace form of a code but is not among the codes decoded
			// above, so the call is expected to fail rather than keep the text.
			Assert.Throws<IOException>(() => CommonDirectories.DecodeDirectoryName("{Components}" + Path.DirectorySeparatorChar + "Sub"));
		}
	}
}
