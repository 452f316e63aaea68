// Stands in for DataDynamics.SharpUI.Panels.UiGroup of DataDynamics SharpUI, a third-party WinForms panel
// library that no package registry serves: a titled group that hosts one control.
using System.Windows.Forms;

namespace DataDynamics.SharpUI.Panels
{
	/// <summary>
	/// A titled group that hosts one control.
	/// </summary>
	public class UiGroup
	{
		#region Fields
		private string m_text = string.Empty;
		private Control m_hostedControl;
		private bool m_visible = true;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the title of the group.
		/// </summary>
		public string Text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets or sets the control that the group shows.
		/// </summary>
		public Control HostedControl
		{
			get { return m_hostedControl; }
			set
			{
				m_hostedControl = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the group is shown.
		/// </summary>
		public bool Visible
		{
			get { return m_visible; }
			set
			{
				m_visible = value;
				OnChanged();
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Called when the title, the hosted control or the visibility of the group changes.
		/// </summary>
		protected virtual void OnChanged()
		{
		}
		#endregion
	}
}
