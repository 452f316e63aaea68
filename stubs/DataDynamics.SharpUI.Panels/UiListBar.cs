// Stands in for DataDynamics.SharpUI.Panels.UiListBar of DataDynamics SharpUI, a third-party WinForms panel
// library that no package registry serves: a small working Outlook-style bar. Each visible group shows a header
// button; the headers of the groups up to the selected one stack at the top, the others at the bottom, and the
// selected group's hosted control fills the space between them. Clicking a header selects its group.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataDynamics.SharpUI.Panels
{
	/// <summary>
	/// An Outlook-style bar of groups, one of which is open at a time.
	/// </summary>
	public class UiListBar : Control, ISupportInitialize
	{
		#region Fields
		private readonly UiListBarGroupCollection m_groups;
		private int m_selectedIndex = -1;
		private ImageList m_largeImageList;
		private ImageList m_smallImageList;
		private UiListBarStyle m_styles;
		#endregion

		#region Events
		/// <summary>
		/// Occurs when another group is selected.
		/// </summary>
		public event EventHandler SelectedIndexChanged;
		#endregion

		/// <summary>
		/// Creates an empty list bar.
		/// </summary>
		public UiListBar()
		{
			m_groups = new UiListBarGroupCollection(this);
		}

		#region Properties
		/// <summary>
		/// Gets the groups of the bar, in display order.
		/// </summary>
		public UiListBarGroupCollection Groups
		{
			get { return m_groups; }
		}

		/// <summary>
		/// Gets or sets the position of the open group; -1 while the bar has no group. A position outside the
		/// groups is ignored.
		/// </summary>
		public int SelectedIndex
		{
			get { return m_selectedIndex; }
			set
			{
				if (value < 0 || value >= m_groups.Count || value == m_selectedIndex)
				{
					return;
				}

				m_selectedIndex = value;
				PerformLayout();
				OnSelectedIndexChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the large images of the bar.
		/// </summary>
		public ImageList LargeImageList
		{
			get { return m_largeImageList; }
			set { m_largeImageList = value; }
		}

		/// <summary>
		/// Gets or sets the small images of the bar.
		/// </summary>
		public ImageList SmallImageList
		{
			get { return m_smallImageList; }
			set { m_smallImageList = value; }
		}

		/// <summary>
		/// Gets or sets the visual style of the bar.
		/// </summary>
		public UiListBarStyle Styles
		{
			get { return m_styles; }
			set { m_styles = value; }
		}
		#endregion

		#region ISupportInitialize
		/// <summary>
		/// Holds the layout back while the bar is being initialized.
		/// </summary>
		public void BeginInit()
		{
			SuspendLayout();
		}

		/// <summary>
		/// Lays the bar out once its initialization ends.
		/// </summary>
		public void EndInit()
		{
			ResumeLayout();
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Gives a newly inserted group its header and keeps the open group open; the first group opens.
		/// </summary>
		internal void OnGroupInserted(int index, UiListBarGroup group)
		{
			Button header = new Button();
			header.Click += new EventHandler(Header_Click);
			group.Attach(this, header);
			Controls.Add(header);

			if (m_selectedIndex < 0)
			{
				m_selectedIndex = 0;
			}
			else if (index <= m_selectedIndex)
			{
				m_selectedIndex++;
			}

			UpdateGroup(group);
		}

		/// <summary>
		/// Brings the header and the hosted control of a group up to date and lays the bar out again.
		/// </summary>
		internal void UpdateGroup(UiListBarGroup group)
		{
			group.Header.Text = group.Text;
			if (group.HostedControl != null && group.HostedControl.Parent != this)
			{
				Controls.Add(group.HostedControl);
			}

			PerformLayout();
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Raises the <see cref="SelectedIndexChanged"/> event.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}
		}

		/// <summary>
		/// Stacks the visible headers up to the open group at the top and the rest at the bottom, and fills the
		/// space between them with the open group's hosted control.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			Rectangle area = DisplayRectangle;
			int headerHeight = Font.Height + 10;
			int top = area.Top;
			int bottom = area.Bottom;

			for (int i = 0; i < m_groups.Count; i++)
			{
				UiListBarGroup group = m_groups[i];
				group.Header.Visible = group.Visible;
				if (group.Visible && i <= m_selectedIndex)
				{
					group.Header.SetBounds(area.Left, top, area.Width, headerHeight);
					top += headerHeight;
				}
			}

			for (int i = m_groups.Count - 1; i > m_selectedIndex; i--)
			{
				UiListBarGroup group = m_groups[i];
				if (group.Visible)
				{
					bottom -= headerHeight;
					group.Header.SetBounds(area.Left, bottom, area.Width, headerHeight);
				}
			}

			for (int i = 0; i < m_groups.Count; i++)
			{
				UiListBarGroup group = m_groups[i];
				if (group.HostedControl != null)
				{
					bool open = i == m_selectedIndex && group.Visible;
					if (open)
					{
						group.HostedControl.SetBounds(area.Left, top, area.Width, Math.Max(0, bottom - top));
					}
					group.HostedControl.Visible = open;
				}
			}
		}
		#endregion

		#region Event handlers
		private void Header_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < m_groups.Count; i++)
			{
				if (m_groups[i].Header == sender)
				{
					SelectedIndex = i;
					return;
				}
			}
		}
		#endregion
	}
}
