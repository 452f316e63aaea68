// Stands in for DataDynamics.SharpUI.Panels.UiListBarGroup of DataDynamics SharpUI, a third-party WinForms panel
// library that no package registry serves: a group of a UiListBar, shown as a header button.
using System.Windows.Forms;

namespace DataDynamics.SharpUI.Panels
{
	/// <summary>
	/// A group of a <see cref="UiListBar"/>: a header button and, while the group is selected, its hosted control.
	/// </summary>
	public class UiListBarGroup : UiGroup
	{
		#region Fields
		private UiListBar m_owner;
		private Button m_header;
		#endregion

		#region Internal members
		/// <summary>
		/// Gets the header button of the group.
		/// </summary>
		internal Button Header
		{
			get { return m_header; }
		}

		/// <summary>
		/// Joins the group to a list bar, with the header button that selects it there.
		/// </summary>
		internal void Attach(UiListBar owner, Button header)
		{
			m_owner = owner;
			m_header = header;
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Tells the list bar that shows the group to bring its header and layout up to date.
		/// </summary>
		protected override void OnChanged()
		{
			if (m_owner != null)
			{
				m_owner.UpdateGroup(this);
			}
		}
		#endregion
	}
}
