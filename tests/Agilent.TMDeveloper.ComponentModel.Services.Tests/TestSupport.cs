using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

// The services keep process-wide state (the default service provider, trace listeners, trace switch levels):
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// A folder of its own under the temporary folder, deleted with its content on Dispose.
	/// </summary>
	public sealed class TempFolder : IDisposable
	{
		public TempFolder()
		{
			// The "N" format gives 32 hex digits with no hyphens, so each instance has its own
			// folder.
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tmservices-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
		}

		public string Path { get; private set; }

		/// <summary>The full path of a file or folder in this folder.</summary>
		public string this[string name]
		{
			get { return System.IO.Path.Combine(Path, name); }
		}

		public void Dispose()
		{
			// A failed delete is ignored so that a file still in use does not fail the test.
			try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}

	/// <summary>
	/// Calls a non-public method of the first commit's code, as its own event handlers and explorers do.
	/// </summary>
	internal static class NonPublic
	{
		/// <summary>Calls the method of the name whose parameters take the arguments; its exception is thrown as it is.</summary>
		public static object Call(object target, string method, params object[] args)
		{
			foreach (MethodInfo info in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] parameters = info.GetParameters();
				if (info.Name != method || parameters.Length != args.Length)
				{
					continue;
				}
				bool takesThem = true;
				for (int i = 0; i < args.Length; i++)
				{
					// A null argument matches any parameter. The first overload that takes all
					// arguments is called.
					takesThem &= args[i] == null || parameters[i].ParameterType.IsInstanceOfType(args[i]);
				}
				if (takesThem)
				{
					try
					{
						return info.Invoke(target, args);
					}
					catch (TargetInvocationException e)
					{
						// Rethrows the method's own exception with its original stack trace
						// instead of the reflection wrapper.
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
			}
			// Reached when no method of this name and argument count takes the arguments.
			throw new MissingMethodException(target.GetType().Name, method);
		}
	}
}
