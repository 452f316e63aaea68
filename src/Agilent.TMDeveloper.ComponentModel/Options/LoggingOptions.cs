using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Options
{
	/// <summary>
	/// The options of the T&amp;M log: the level of trace output of every trace switch.
	/// </summary>
	public class LoggingOptions : Form
	{
		#region Fields
		private readonly ComboBox m_levelComboBox = new ComboBox();
		#endregion

		/// <summary>
		/// Creates the dialog, offering the level of the system switch. The log control hands in the designer
		/// support service (or null); the options need nothing from it.
		/// </summary>
		public LoggingOptions(TmDesignerSupportService designerService)
		{
			Label levelLabel = new Label();
			levelLabel.Text = "Trace level of all switches:";
			levelLabel.AutoSize = true;
			levelLabel.Location = new Point(12, 15);

			m_levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			m_levelComboBox.Items.AddRange(Enum.GetNames(typeof(TmTraceLevel)));
			m_levelComboBox.Location = new Point(170, 12);
			m_levelComboBox.Width = 120;
			m_levelComboBox.SelectedItem = TmTraceSwitch.SystemSwitch.Level.ToString();

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(134, 52);
			okButton.Click += new EventHandler(OkButton_Click);

			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(215, 52);

			Controls.Add(levelLabel);
			Controls.Add(m_levelComboBox);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Text = "T&M Logging Options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(304, 88);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			TmTraceLevel level = (TmTraceLevel)Enum.Parse(typeof(TmTraceLevel), (string)m_levelComboBox.SelectedItem);
			TmTraceSwitch.SetLevelForAllSwitches(level);
		}
	}
}
