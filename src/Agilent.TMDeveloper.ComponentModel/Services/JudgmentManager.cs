/*
 * Extends JudgmentProvider so that, after base initialization has run, the instance registers
 * itself in the service container under both JudgmentManager and IJudgmentService, making it
 * reachable by either key.
 */
using System.ComponentModel.Design;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	public class JudgmentManager : JudgmentProvider
	{
		public JudgmentManager()
		{
		}

		public JudgmentManager(IServiceContainer container) : base(container)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			if (base.ServiceContainer != null)
			{
				base.ServiceContainer.AddService(typeof(JudgmentManager), this);
				base.ServiceContainer.AddService(typeof(IJudgmentService), this);
			}
		}
	}
}
