using System;
using System.IO;

using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMFramework.ComponentModel.Services.Data
{
	/// <summary>
	/// Walks folders and their subfolders and hands each file with a wanted extension to a callback.
	/// </summary>
	public class FileSystemCrawler
	{
		/// <summary>
		/// Walks the folders and their subfolders, calling the callback for each file with one of the extensions,
		/// until the callback returns false. Folder names may hold folder codes such as {TmDeveloperData};
		/// folders that are invalid or missing are skipped.
		/// </summary>
		/// <param name="directories">The folders to walk.</param>
		/// <param name="extensions">The wanted extensions, with or without the leading dot, e.g. "dll" or ".dll".</param>
		/// <param name="callBack">The method called for each file found.</param>
		public void Crawl(string[] directories, string[] extensions, CrawlerCallBack callBack)
		{
			string[] suffixes = new string[extensions.Length];
			for (int i = 0; i < extensions.Length; i++)
				suffixes[i] = extensions[i].StartsWith(".") ? extensions[i] : "." + extensions[i];

			foreach (string directory in directories)
			{
				string path;
				try
				{
					path = CommonDirectories.DecodeDirectoryName(directory);
				}
				catch (IOException)
				{
					continue;
				}

				if (Directory.Exists(path) && !CrawlDirectory(new DirectoryInfo(path), suffixes, callBack))
					return;
			}
		}

		private bool CrawlDirectory(DirectoryInfo directory, string[] suffixes, CrawlerCallBack callBack)
		{
			foreach (FileInfo file in directory.GetFiles())
			{
				foreach (string suffix in suffixes)
				{
					if (string.Compare(file.Extension, suffix, StringComparison.OrdinalIgnoreCase) == 0)
					{
						if (!callBack(file))
							return false;
						break;
					}
				}
			}

			foreach (DirectoryInfo subDirectory in directory.GetDirectories())
			{
				if (!CrawlDirectory(subDirectory, suffixes, callBack))
					return false;
			}
			return true;
		}
	}
}
