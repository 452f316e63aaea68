using System;
using System.Windows.Forms;

namespace TmServicesHost
{
	/// <summary>
	/// Starts the host: TmServicesHost.exe [system configuration file [user configuration file]].
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new HostWindow(args.Length > 0 ? args[0] : null, args.Length > 1 ? args[1] : null));
		}
	}
}
