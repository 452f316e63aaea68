using System;
using System.IO;

using Agilent.TMDeveloper.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Components
{
	/// <summary>
	/// The component assembly the catalog tests scan, and the rows the catalog gives of it.
	/// </summary>
	static class ComponentParts
	{
		/// <summary>
		/// Categories, interfaces, an executable test and drivers of two technologies; Helper has no category.
		/// </summary>
		public const string Source = @"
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
		/// A uniquely named copy of <see cref="Source"/> in the folder, so that each test loads its own types.
		/// </summary>
		public static string Compile(string folder)
		{
			// The "N" format gives 32 hex digits without dashes, so each call makes a new file and
			// assembly name: "Acme" followed by the digits.
			return ComponentAssembly.Compile(Path.Combine(folder, "Acme" + Guid.NewGuid().ToString("N") + ".dll"), Source);
		}

		/// <summary>
		/// The rows the "Default" adapter gave, with an optional further filter.
		/// </summary>
		public static System.Data.DataView Rows(ComponentManager manager, string filter)
		{
			System.Data.DataView view = manager.CreateView();
			// Limited to the Default adapter's rows, since other adapters may add rows of their
			// own.
			view.RowFilter = "Adapter = 'Default'" + (filter == null ? string.Empty : " AND " + filter);
			return view;
		}
	}
}
