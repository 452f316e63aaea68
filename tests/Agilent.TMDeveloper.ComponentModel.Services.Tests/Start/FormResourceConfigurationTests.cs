using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// A host form whose resources (HostForm.resx) name the configuration of its field "serviceManager": the system
	/// configuration as a file, the user configuration as the embedded resource res://ServiceConfig.xml.
	/// </summary>
	public class HostForm : Form
	{
	}

	/// <summary>
	/// GetSystemServiceConfiguration / GetUserServiceConfiguration find a form's configuration in its resources.
	/// </summary>
	public class FormResourceConfigurationTests
	{
		[Fact]
		public void FormResourcesGiveTheSystemFileAndTheEmbeddedUserConfiguration()
		{
			// The working folder is process-wide, so it is restored in finally even when an
			// assertion fails.
			string currentDirectory = Environment.CurrentDirectory;
			using (TempFolder folder = new TempFolder())
			{
				File.WriteAllText(folder["SystemConfiguration.xml"],
					"<ServiceSystem><TestEnvironmentManager><TestMode>Engineering</TestMode></TestEnvironmentManager>" +
					"<RunInfoManager><RootFieldPath>/bench</RootFieldPath></RunInfoManager></ServiceSystem>");
				try
				{
					// The file the resources name is relative to the working folder.
					Environment.CurrentDirectory = folder.Path;
					using (BaseServiceManager mgr = new BaseServiceManager())
					{
						using (Stream system = BaseServiceManager.GetSystemServiceConfiguration(typeof(HostForm), "serviceManager"))
						using (Stream user = BaseServiceManager.GetUserServiceConfiguration(typeof(HostForm), "serviceManager"))
						{
							mgr.LoadSystemConfiguration(system);
							// The embedded user configuration is loaded after the system file and
							// sets TestMode to Debug over Engineering. RootFieldPath still comes
							// from the file.
							mgr.LoadUserConfiguration(user);
						}

						Assert.Equal("/bench", mgr.RunInfoManager.RootFieldPath);
						Assert.Equal("Debug", mgr.TestEnvironmentManager.TestMode);
					}
				}
				finally
				{
					Environment.CurrentDirectory = currentDirectory;
				}
			}
		}

		[Fact]
		public void FieldWithoutConfigurationInTheResourcesGivesNone()
		{
			// A field the resources do not name gives null rather than throwing.
			Assert.Null(BaseServiceManager.GetSystemServiceConfiguration(typeof(HostForm), "otherManager"));
		}
	}
}
