using System.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// The base of the judgment service (<see cref="IJudgmentService"/>): a service component that registers
	/// itself in its container when it is created; a derived manager adds its own registrations in
	/// <see cref="Initialize"/>.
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
		/// Registers the provider in its service container.
		/// </summary>
		protected virtual void Initialize()
		{
			if (ServiceContainer != null)
			{
				ServiceContainer.AddService(typeof(JudgmentProvider), this);
			}
		}

		#endregion
	}
}
