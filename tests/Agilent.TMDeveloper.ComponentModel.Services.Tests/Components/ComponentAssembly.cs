using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Xunit;

using Agilent.TMDeveloper.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// Component assemblies made at test time: C# sources compiled against the built library, and the component
	/// manager of a service manager pointed at a folder of them.
	/// </summary>
	static class ComponentAssembly
	{
		/// <summary>
		/// Categories, interfaces, an executable test and drivers of two technologies; Helper has no category.
		/// </summary>
		public const string Parts = @"
using System.ComponentModel;
using System.Threading;
using Agilent.TMFramework.ComponentModel;
namespace Acme
{
	[TmComponentCategory(""ConnectionInterface"")] public interface IPowerPath { }
	[TmComponentCategory(""ConnectionModule"")] public class PowerModule : Component, IPowerPath { }
	[TmComponentCategory(""Limit"")] public class PowerLimit : Component { }
	[TmComponentCategory(""Test"")] public class PowerTest : TmComponent, ITmExecutable
	{
		public static readonly ManualResetEvent Ran = new ManualResetEvent(false);
		public void Run() { Ran.Set(); }
	}
	public class Scope1234 : Agilent.TMDeveloper.ComponentModel.JediDriver { }
	public class Dmm34401 : Ivi.Driver.Interop.IIviDriver
	{
		public void Initialize(string resourceName, bool idQuery, bool reset, string optionString) { }
		public void Close() { }
		public bool Initialized { get { return false; } }
	}
	public class Helper { }
}";

		/// <summary>
		/// Compiles a source into an assembly named after the file, referencing the library and the IVI interop.
		/// </summary>
		public static string Compile(string path, string source, params string[] references)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll",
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
		/// A uniquely named copy of <see cref="Parts"/> in the folder, so that each test loads its own types.
		/// </summary>
		public static string CompileParts(string folder)
		{
			return Compile(Path.Combine(folder, "Acme" + Guid.NewGuid().ToString("N") + ".dll"), Parts);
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

		/// <summary>
		/// The rows the "Default" adapter gave, with an optional further filter.
		/// </summary>
		public static System.Data.DataView Rows(ComponentManager manager, string filter)
		{
			System.Data.DataView view = manager.CreateView();
			view.RowFilter = "Adapter = 'Default'" + (filter == null ? string.Empty : " AND " + filter);
			return view;
		}
	}
}
