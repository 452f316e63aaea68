using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// The detailed error dialog of the UI service: the message of an error and the details of its exception, with
	/// the choices Abort, Retry and Ignore (the result when the dialog is closed otherwise, as by a timeout).
	/// </summary>
	public class ExceptionDialog : Form
	{
		#region Private Members

		private Label messageLabel;
		private TextBox detailsTextBox;
		private Button abortButton;
		private Button retryButton;
		private Button ignoreButton;
		private Panel buttonPanel;

		private IDictionary m_styles;
		private DialogInitialLayout m_initialLayout;

		#endregion

		#region Constructors

		/// <summary>
		/// A dialog showing a message.
		/// </summary>
		public ExceptionDialog(string message) : this(null, message)
		{
		}

		/// <summary>
		/// A dialog showing an exception: its message and its details.
		/// </summary>
		public ExceptionDialog(Exception exception) : this(exception, string.Empty)
		{
		}

		/// <summary>
		/// A dialog showing a message (the exception's message when empty) and the details of an exception.
		/// </summary>
		public ExceptionDialog(Exception exception, string message)
		{
			InitializeComponent();
			messageLabel.Text = string.IsNullOrEmpty(message) && exception != null ? exception.Message : message;
			detailsTextBox.Text = exception == null ? string.Empty : exception.ToString();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the size and location of the dialog (a <see cref="DialogInitialLayout"/>): set before it is
		/// shown to restore them, read after it is closed to keep them.
		/// </summary>
		[Browsable(false)]
		public object InitialLayout
		{
			get { return m_initialLayout; }
			set { m_initialLayout = value as DialogInitialLayout; }
		}

		/// <summary>
		/// Gets or sets the styles of the dialog: values of its properties by property name, applied when it loads.
		/// </summary>
		[Browsable(false)]
		public IDictionary Styles
		{
			get { return m_styles; }
			set { m_styles = value; }
		}

		/// <summary>
		/// Gets or sets whether the details wrap at the width of the dialog.
		/// </summary>
		[DefaultValue(false)]
		public bool WordWrap
		{
			get { return detailsTextBox.WordWrap; }
			set { detailsTextBox.WordWrap = value; }
		}

		#endregion

		#region Event Handlers

		private void ExceptionDialog_Load(object sender, EventArgs e)
		{
			if (m_styles != null)
			{
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
				foreach (DictionaryEntry style in m_styles)
				{
					PropertyDescriptor property = properties[style.Key as string];
					if (property != null)
					{
						property.SetValue(this, style.Value);
					}
				}
			}
			if (m_initialLayout != null)
			{
				StartPosition = FormStartPosition.Manual;
				Location = m_initialLayout.InitialLocation;
				Size = m_initialLayout.InitialSize;
			}
		}

		private void ExceptionDialog_Closed(object sender, EventArgs e)
		{
			m_initialLayout = new DialogInitialLayout();
			m_initialLayout.InitialLocation = Location;
			m_initialLayout.InitialSize = Size;
			m_initialLayout.AutoScaleBaseSize = GetAutoScaleSize(Font);

			if (DialogResult != DialogResult.Abort && DialogResult != DialogResult.Retry)
			{
				DialogResult = DialogResult.Ignore;
			}
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.detailsTextBox = new System.Windows.Forms.TextBox();
			this.abortButton = new System.Windows.Forms.Button();
			this.retryButton = new System.Windows.Forms.Button();
			this.ignoreButton = new System.Windows.Forms.Button();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();

			// messageLabel
			this.messageLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
			this.messageLabel.Size = new System.Drawing.Size(472, 60);
			this.messageLabel.TabIndex = 0;

			// detailsTextBox
			this.detailsTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.detailsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.detailsTextBox.Multiline = true;
			this.detailsTextBox.Name = "detailsTextBox";
			this.detailsTextBox.ReadOnly = true;
			this.detailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.detailsTextBox.TabIndex = 1;
			this.detailsTextBox.WordWrap = false;

			// abortButton
			this.abortButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.abortButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.abortButton.Location = new System.Drawing.Point(73, 10);
			this.abortButton.Name = "abortButton";
			this.abortButton.Size = new System.Drawing.Size(93, 25);
			this.abortButton.TabIndex = 2;
			this.abortButton.Text = "&Abort";

			// retryButton
			this.retryButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.retryButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.retryButton.Location = new System.Drawing.Point(190, 10);
			this.retryButton.Name = "retryButton";
			this.retryButton.Size = new System.Drawing.Size(93, 25);
			this.retryButton.TabIndex = 3;
			this.retryButton.Text = "&Retry";

			// ignoreButton
			this.ignoreButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.ignoreButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.ignoreButton.Location = new System.Drawing.Point(306, 10);
			this.ignoreButton.Name = "ignoreButton";
			this.ignoreButton.Size = new System.Drawing.Size(93, 25);
			this.ignoreButton.TabIndex = 4;
			this.ignoreButton.Text = "&Ignore";

			// buttonPanel
			this.buttonPanel.Controls.Add(this.abortButton);
			this.buttonPanel.Controls.Add(this.retryButton);
			this.buttonPanel.Controls.Add(this.ignoreButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(472, 45);
			this.buttonPanel.TabIndex = 5;

			// ExceptionDialog
			this.AcceptButton = this.ignoreButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 316);
			this.ControlBox = false;
			this.Controls.Add(this.detailsTextBox);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.buttonPanel);
			this.MinimumSize = new System.Drawing.Size(360, 185);
			this.Name = "ExceptionDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exception Message";
			this.Closed += new System.EventHandler(this.ExceptionDialog_Closed);
			this.Load += new System.EventHandler(this.ExceptionDialog_Load);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
