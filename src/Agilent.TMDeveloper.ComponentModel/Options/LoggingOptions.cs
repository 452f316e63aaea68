using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Options
{
	/// <summary>
	/// The options of the T&amp;M log: the level of trace output of every trace switch. With a designer support
	/// service, the level chosen is kept in its settings and offered the next time.
	/// </summary>
	public class LoggingOptions : Form
	{
		#region Fields
		private const string m_traceLevelSetting = "LoggingOptions.TraceLevel";
		private readonly TmDesignerSupportService m_designerService;
		private readonly ComboBox m_levelComboBox = new ComboBox();
		#endregion

		/// <summary>
		/// Creates the dialog; the designer support service may be null.
		/// </summary>
		public LoggingOptions(TmDesignerSupportService designerService)
		{
			m_designerService = designerService;

			Label levelLabel = new Label();
			levelLabel.Text = "Trace level of all switches:";
			levelLabel.AutoSize = true;
			levelLabel.Location = new Point(12, 15);

			m_levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			m_levelComboBox.Items.AddRange(Enum.GetNames(typeof(TmTraceLevel)));
			m_levelComboBox.Location = new Point(170, 12);
			m_levelComboBox.Width = 120;
			object setting = m_designerService == null ? null : m_designerService.Settings[m_traceLevelSetting];
			m_levelComboBox.SelectedItem = setting != null ? (string)setting : TmTraceSwitch.SystemSwitch.Level.ToString();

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
			if (m_designerService != null)
			{
				m_designerService.Settings[m_traceLevelSetting] = level.ToString();
			}
		}
	}
}
