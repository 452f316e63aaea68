// Stands in for the group collection of DataDynamics.SharpUI.Panels.UiListBar (DataDynamics SharpUI, a third-party
// WinForms panel library that no package registry serves): the ordered groups of a list bar.
using System.Collections;
using System.Collections.Generic;

namespace DataDynamics.SharpUI.Panels
{
	/// <summary>
	/// The ordered groups of a <see cref="UiListBar"/>.
	/// </summary>
	public class UiListBarGroupCollection : IEnumerable
	{
		#region Fields
		private readonly List<UiListBarGroup> m_groups = new List<UiListBarGroup>();
		private readonly UiListBar m_owner;
		#endregion

		internal UiListBarGroupCollection(UiListBar owner)
		{
			m_owner = owner;
		}

		/// <summary>
		/// Gets the number of groups.
		/// </summary>
		public int Count
		{
			get { return m_groups.Count; }
		}

		/// <summary>
		/// Gets the group at the given position.
		/// </summary>
		public UiListBarGroup this[int index]
		{
			get { return m_groups[index]; }
		}

		/// <summary>
		/// Inserts a group at the given position and shows it in the list bar.
		/// </summary>
		public void Insert(int index, UiListBarGroup group)
		{
			m_groups.Insert(index, group);
			m_owner.OnGroupInserted(index, group);
		}

		/// <summary>
		/// Returns an enumerator over the groups, in order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_groups.GetEnumerator();
		}
	}
}
