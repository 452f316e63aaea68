using System.Globalization;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Settings of the platform that do not depend on the user.
	/// </summary>
	public static class Platform
	{
		/// <summary>
		/// Gets the culture for formatting text that the platform reads back (names of resources and files), not the user.
		/// </summary>
		public static CultureInfo Culture
		{
			get { return CultureInfo.InvariantCulture; }
		}
	}
}
