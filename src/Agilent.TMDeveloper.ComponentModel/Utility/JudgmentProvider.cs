using System.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// The base of the judgment service (<see cref="IJudgmentService"/>): a service component that calls
	/// <see cref="Initialize"/> when it is created, where a derived manager registers itself in its container.
	/// </summary>
	public class JudgmentProvider : TmServiceComponent, IJudgmentService
	{
		#region Constructors

		/// <summary>
		/// Creates the provider with the service container of the base class.
		/// </summary>
		public JudgmentProvider()
		{
			Initialize();
		}

		/// <summary>
		/// Creates the provider in the given service container.
		/// </summary>
		public JudgmentProvider(IServiceContainer serviceContainer) : base(serviceContainer)
		{
			Initialize();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Completes the creation of the provider; the provider itself needs nothing more.
		/// </summary>
		protected virtual void Initialize()
		{
		}

		#endregion
	}
}
