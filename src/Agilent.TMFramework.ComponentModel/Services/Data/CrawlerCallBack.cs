using System.IO;

namespace Agilent.TMFramework.ComponentModel.Services.Data
{
	/// <summary>
	/// Represents the method a <see cref="FileSystemCrawler"/> calls for each file it finds.
	/// </summary>
	/// <param name="file">The file found.</param>
	/// <returns>True to go on crawling, false to stop.</returns>
	public delegate bool CrawlerCallBack(FileInfo file);
}
