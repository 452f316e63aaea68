using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// Component assemblies made at test time: C# sources compiled against the built library, and the component
	/// manager of a service manager pointed at a folder of them.
	/// </summary>
	internal static class ComponentAssembly
	{
		/// <summary>
		/// Compiles a source into the assembly file given, referencing the library and the IVI interop.
		/// </summary>
		public static string Compile(string path, string source, params string[] references)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", "System.Data.dll", "System.Xml.dll",
				Path.Combine(bin, "Agilent.TMDeveloper.ComponentModel.Services.dll"), Path.Combine(bin, "Ivi.Driver.Interop.dll") }, path);
			parameters.ReferencedAssemblies.AddRange(references);
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
				foreach (CompilerError error in results.Errors)
					Assert.True(error.IsWarning, error.ToString());
			}
			return path;
		}

		/// <summary>
		/// The component manager of the service manager, as a host gets it, with the "Default" file system adapter
		/// pointed at the folder.
		/// </summary>
		public static ComponentManager Catalog(BaseServiceManager services, string folder)
		{
			ComponentManager manager = (ComponentManager)services.GetService(typeof(ComponentManager));
			((ComponentFileSystemAdapter)manager.Adapters["Default"]).Directories = new string[] { folder };
			return manager;
		}
	}
}
