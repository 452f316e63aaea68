using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// A message box that closes itself after a timeout, taking its default button.
	/// </summary>
	public static class MessageBoxEx
	{
		#region Nested Types

		/// <summary>
		/// The message box: an icon, the text, and the buttons; a timer clicks the default button.
		/// </summary>
		private class TimedMessageBox : Form
		{
			private const int Spacing = 12;
			private const int MaximumTextWidth = 400;

			private readonly Timer m_timer = new Timer();
			private readonly Button m_defaultButton;

			public TimedMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
				MessageBoxDefaultButton defaultButton, MessageBoxOptions options, uint timeout)
			{
				Text = caption;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MinimizeBox = false;
				MaximizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				if ((options & MessageBoxOptions.RtlReading) != 0)
				{
					RightToLeft = RightToLeft.Yes;
				}

				int left = Spacing;
				Icon iconImage = GetIcon(icon);
				if (iconImage != null)
				{
					PictureBox picture = new PictureBox();
					picture.Image = iconImage.ToBitmap();
					picture.SetBounds(Spacing, Spacing, 32, 32);
					Controls.Add(picture);
					left += 32 + Spacing;
				}

				Label label = new Label();
				Size textSize = TextRenderer.MeasureText(text, Font, new Size(MaximumTextWidth, 0), TextFormatFlags.WordBreak);
				label.Text = text;
				label.SetBounds(left, Spacing, textSize.Width + 4, textSize.Height + 4);
				if ((options & MessageBoxOptions.RightAlign) != 0)
				{
					label.TextAlign = ContentAlignment.TopRight;
				}
				Controls.Add(label);

				DialogResult[] results = GetResults(buttons);
				int buttonTop = Spacing + Math.Max(label.Height, iconImage != null ? 32 : 0) + Spacing;
				int width = Math.Max(left + label.Width + Spacing, results.Length * (75 + 6) - 6 + 2 * Spacing);
				int buttonLeft = width - Spacing - (results.Length * (75 + 6) - 6);
				Button[] buttonControls = new Button[results.Length];
				for (int i = 0; i < results.Length; i++)
				{
					Button button = new Button();
					button.Text = results[i].ToString();
					button.DialogResult = results[i];
					button.SetBounds(buttonLeft + i * (75 + 6), buttonTop, 75, 23);
					Controls.Add(button);
					buttonControls[i] = button;
					if (results[i] == DialogResult.Cancel || results.Length == 1)
					{
						CancelButton = button;
					}
				}
				ControlBox = CancelButton != null;
				ClientSize = new Size(width, buttonTop + 23 + Spacing);

				int defaultIndex = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
				m_defaultButton = buttonControls[Math.Min(defaultIndex, buttonControls.Length - 1)];
				AcceptButton = m_defaultButton;
				ActiveControl = m_defaultButton;

				m_timer.Interval = (int)Math.Max(timeout, 1);
				m_timer.Tick += Timer_Tick;
			}

			protected override void OnShown(EventArgs e)
			{
				base.OnShown(e);
				m_timer.Start();
			}

			protected override void OnFormClosed(FormClosedEventArgs e)
			{
				m_timer.Stop();
				base.OnFormClosed(e);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					m_timer.Dispose();
				}
				base.Dispose(disposing);
			}

			private void Timer_Tick(object sender, EventArgs e)
			{
				m_timer.Stop();
				m_defaultButton.PerformClick();
			}

			private static Icon GetIcon(MessageBoxIcon icon)
			{
				switch (icon)
				{
					case MessageBoxIcon.Hand:
						return SystemIcons.Hand;
					case MessageBoxIcon.Question:
						return SystemIcons.Question;
					case MessageBoxIcon.Exclamation:
						return SystemIcons.Exclamation;
					case MessageBoxIcon.Asterisk:
						return SystemIcons.Asterisk;
					default:
						return null;
				}
			}

			private static DialogResult[] GetResults(MessageBoxButtons buttons)
			{
				switch (buttons)
				{
					case MessageBoxButtons.OKCancel:
						return new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
					case MessageBoxButtons.AbortRetryIgnore:
						return new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
					case MessageBoxButtons.YesNoCancel:
						return new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
					case MessageBoxButtons.YesNo:
						return new DialogResult[] { DialogResult.Yes, DialogResult.No };
					case MessageBoxButtons.RetryCancel:
						return new DialogResult[] { DialogResult.Retry, DialogResult.Cancel };
					default:
						return new DialogResult[] { DialogResult.OK };
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Shows a message box that closes itself after a timeout with the result of its default button.
		/// </summary>
		/// <param name="owner">The window that owns the message box, or null.</param>
		/// <param name="text">The text.</param>
		/// <param name="caption">The caption.</param>
		/// <param name="buttons">The buttons.</param>
		/// <param name="icon">The icon.</param>
		/// <param name="defaultButton">The default button, the one taken at the timeout.</param>
		/// <param name="options">RightAlign and RtlReading are honoured.</param>
		/// <param name="timeout">The timeout in milliseconds.</param>
		/// <returns>The result of the button clicked, or of the default button at the timeout.</returns>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, uint timeout)
		{
			using (TimedMessageBox messageBox = new TimedMessageBox(text, caption, buttons, icon, defaultButton, options, timeout))
			{
				return messageBox.ShowDialog(owner);
			}
		}

		#endregion
	}
}
