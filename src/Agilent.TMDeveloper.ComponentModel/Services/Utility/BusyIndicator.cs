using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Base of the indicators that a <see cref="BusyManagerMonitor"/> animates while a manager is busy. The
	/// monitor's timer runs on a worker thread: the indicator changes its control on the thread of
	/// <see cref="ParentControl"/>.
	/// </summary>
	public abstract class BusyIndicator
	{
		#region Fields
		private Control m_parentControl;
		private bool m_showUpdates = true;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the control on whose thread the indicator is changed.
		/// </summary>
		public Control ParentControl
		{
			get { return m_parentControl; }
			set { m_parentControl = value; }
		}

		/// <summary>
		/// Gets or sets whether the steps of a busy cycle are shown.
		/// </summary>
		public bool ShowUpdates
		{
			get { return m_showUpdates; }
			set { m_showUpdates = value; }
		}
		#endregion

		#region Internal methods
		internal void Begin()
		{
			Invoke(new MethodInvoker(OnBegin));
		}

		internal void Update()
		{
			if (m_showUpdates)
			{
				Invoke(new MethodInvoker(OnUpdate));
			}
		}

		internal void End()
		{
			Invoke(new MethodInvoker(OnEnd));
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Notes the state of the indicator's control as a busy cycle begins.
		/// </summary>
		protected abstract void OnBegin();

		/// <summary>
		/// Shows the next step of the busy cycle.
		/// </summary>
		protected abstract void OnUpdate();

		/// <summary>
		/// Restores the indicator's control as the busy cycle ends.
		/// </summary>
		protected abstract void OnEnd();
		#endregion

		#region Private methods
		private void Invoke(MethodInvoker method)
		{
			Control parent = m_parentControl;
			if (parent != null && parent.InvokeRequired)
			{
				parent.BeginInvoke(method);
			}
			else
			{
				method();
			}
		}
		#endregion
	}
}
