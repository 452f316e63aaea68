using System;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Asks whether to take in data changed outside the explorer: Accept (or Merge, as
	/// <see cref="MergeAcceptAction"/> says) returns <see cref="DialogResult.OK"/>, Ignore returns
	/// <see cref="DialogResult.Cancel"/>.
	/// </summary>
	internal class AcceptMergeDialog : Form
	{
		#region Fields
		private readonly Label m_messageLabel = new Label();
		private readonly Button m_acceptButton = new Button();
		private readonly Button m_ignoreButton = new Button();
		private MergeAcceptAction m_mergeAcceptAction;
		private string[] m_lines = new string[0];
		#endregion

		/// <summary>
		/// Creates the dialog, offering Accept.
		/// </summary>
		public AcceptMergeDialog()
		{
			m_messageLabel.Dock = DockStyle.Fill;
			m_messageLabel.Padding = new Padding(8);

			m_acceptButton.DialogResult = DialogResult.OK;
			m_ignoreButton.Text = "&Ignore";
			m_ignoreButton.DialogResult = DialogResult.Cancel;

			FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Height = 36;
			buttonPanel.Controls.Add(m_ignoreButton);
			buttonPanel.Controls.Add(m_acceptButton);

			Controls.Add(m_messageLabel);
			Controls.Add(buttonPanel);
			AcceptButton = m_acceptButton;
			CancelButton = m_ignoreButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			MergeAcceptAction = MergeAcceptAction.Accept;
		}

		#region Properties
		/// <summary>
		/// Gets or sets the title of the dialog.
		/// </summary>
		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>
		/// Gets or sets whether the changed data is merged with the unsaved changes or accepted in their place.
		/// </summary>
		public MergeAcceptAction MergeAcceptAction
		{
			get { return m_mergeAcceptAction; }
			set
			{
				m_mergeAcceptAction = value;
				m_acceptButton.Text = value == MergeAcceptAction.Merge ? "&Merge" : "&Accept";
			}
		}

		/// <summary>
		/// Gets or sets the lines of the message.
		/// </summary>
		public string[] Lines
		{
			get { return m_lines; }
			set
			{
				m_lines = value;
				m_messageLabel.Text = string.Join(Environment.NewLine, value);
			}
		}
		#endregion
	}
}
