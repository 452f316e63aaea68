using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Shows a busy cycle on a toolbar button: the button's image runs through <see cref="ImageIndices"/>, and
	/// its own image comes back when the cycle ends.
	/// </summary>
	public class ToolBarButtonBusyIndicator : BusyIndicator
	{
		#region Fields
		private ToolBarButton m_button;
		private int[] m_imageIndices;
		private int m_restoreImageIndex;
		private int m_frame;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the animated button.
		/// </summary>
		public ToolBarButton Button
		{
			get { return m_button; }
			set { m_button = value; }
		}

		/// <summary>
		/// Gets or sets the indices, in the toolbar's image list, of the images shown in turn.
		/// </summary>
		public int[] ImageIndices
		{
			get { return m_imageIndices; }
			set { m_imageIndices = value; }
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Notes the button's image.
		/// </summary>
		protected override void OnBegin()
		{
			m_restoreImageIndex = m_button.ImageIndex;
			m_frame = 0;
		}

		/// <summary>
		/// Shows the next image.
		/// </summary>
		protected override void OnUpdate()
		{
			m_button.ImageIndex = m_imageIndices[m_frame % m_imageIndices.Length];
			m_frame++;
		}

		/// <summary>
		/// Gives the button its image back.
		/// </summary>
		protected override void OnEnd()
		{
			m_button.ImageIndex = m_restoreImageIndex;
		}
		#endregion
	}
}
