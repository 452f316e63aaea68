/*
 * Runs FileSystemCrawler.Crawl over temporary folders and checks which files reach the callback.
 * Extensions match with or without a dot and in any case, and subfolders are walked. Folder codes
 * are decoded, missing folders and unknown codes are skipped, and the walk ends once the callback
 * returns false. The Crawl helper collects full names and sorts them, so results compare whatever
 * the walk order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

using Agilent.TMFramework.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// The folder walk under the component scan.
	/// </summary>
	public class FileSystemCrawlerTests
	{
		[Theory]
		[InlineData("dll")]
		[InlineData(".dll")]
		[InlineData("DLL")]
		public void Files_with_the_extension_are_found_in_the_folder_and_its_subfolders(string extension)
		{
			using (TempFolder folder = new TempFolder())
			{
				Directory.CreateDirectory(folder["sub"]);
				// "adll" has the letters but no dot before them, and "b.txt" has another
				// extension, so only a.dll and sub/c.dll should match.
				foreach (string name in new string[] { "a.dll", "b.txt", "adll", Path.Combine("sub", "c.dll") })
					File.WriteAllText(folder[name], string.Empty);

				Assert.Equal(new string[] { folder["a.dll"], folder[Path.Combine("sub", "c.dll")] }, Crawl(new string[] { folder.Path }, extension, -1));
			}
		}

		[Fact]
		public void Folder_codes_are_decoded_and_missing_or_invalid_folders_skipped()
		{
			using (TempFolder folder = new TempFolder())
			{
				// An unknown code and a missing folder come first, so the application base is
				// reached only if those entries are skipped rather than ending the crawl.
				List<string> found = Crawl(new string[] { "{NoSuchFolderCode}", folder["missing"], "{ApplicationBase}" }, "dll", -1);

				Assert.Contains(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agilent.TMDeveloper.ComponentModel.Services.dll"), found);
			}
		}

		[Fact]
		public void The_walk_stops_when_the_callback_says_so()
		{
			using (TempFolder first = new TempFolder())
			using (TempFolder second = new TempFolder())
			{
				foreach (string file in new string[] { first["a.dll"], first["b.dll"], second["c.dll"] })
					File.WriteAllText(file, string.Empty);

				// With stopAfter 1 the callback returns false on its first file, so one file is
				// reported although three exist across both folders.
				Assert.Single(Crawl(new string[] { first.Path, second.Path }, "dll", 1));
			}
		}

		/// <summary>
		/// The files found, sorted; the callback asks to stop after <paramref name="stopAfter"/> files (never if negative).
		/// </summary>
		static List<string> Crawl(string[] directories, string extension, int stopAfter)
		{
			List<string> found = new List<string>();
			new FileSystemCrawler().Crawl(directories, new string[] { extension }, delegate (FileInfo file)
			{
				found.Add(file.FullName);
				// True asks the walk to go on; with a negative stopAfter the count never equals
				// it, so every file is visited.
				return found.Count != stopAfter;
			});
			found.Sort(StringComparer.Ordinal);
			return found;
		}
	}
}
