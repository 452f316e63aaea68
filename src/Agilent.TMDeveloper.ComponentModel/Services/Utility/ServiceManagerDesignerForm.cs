using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// The dialog that the "Configure Services" verb of the <see cref="BaseServiceManagerDesigner"/> opens: the services
	/// of a service manager, their adapter collections and a property grid, in a <see cref="ServiceEditorControl"/>.
	/// OK accepts the changes (the designer then saves them); Cancel closes.
	/// </summary>
	public class ServiceManagerDesignerForm : Form
	{
		private ServiceEditorControl serviceEditorControl;
		private Panel buttonPanel;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Creates the dialog for the given service manager; every core service of the manager is activated
		/// so that the dialog shows them all.
		/// </summary>
		/// <param name="mgr">The service manager to configure.</param>
		public ServiceManagerDesignerForm(BaseServiceManager mgr)
		{
			InitializeComponent();

			mgr.ActivateServices();
			serviceEditorControl.ServiceManager = mgr;
			serviceEditorControl.SetView();
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			serviceEditorControl = new ServiceEditorControl();
			buttonPanel = new Panel();
			okButton = new Button();
			cancelButton = new Button();
			buttonPanel.SuspendLayout();
			SuspendLayout();

			// 
			// serviceEditorControl
			// 
			serviceEditorControl.Dock = DockStyle.Fill;
			serviceEditorControl.Location = new Point(0, 0);
			serviceEditorControl.Name = "serviceEditorControl";
			serviceEditorControl.Size = new Size(528, 328);
			serviceEditorControl.TabIndex = 0;
			// 
			// buttonPanel
			// 
			buttonPanel.Controls.Add(okButton);
			buttonPanel.Controls.Add(cancelButton);
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Location = new Point(0, 328);
			buttonPanel.Name = "buttonPanel";
			buttonPanel.Size = new Size(528, 40);
			buttonPanel.TabIndex = 1;
			// 
			// okButton
			// 
			okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(360, 8);
			okButton.Name = "okButton";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 0;
			okButton.Text = "OK";
			// 
			// cancelButton
			// 
			cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(445, 8);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 1;
			cancelButton.Text = "Cancel";
			// 
			// ServiceManagerDesignerForm
			// 
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(528, 368);
			Controls.Add(serviceEditorControl);
			Controls.Add(buttonPanel);
			MinimizeBox = false;
			Name = "ServiceManagerDesignerForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Configure Services";
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
