/*
 * A modal dialog that edits a data component in a grid. Setting DataTable binds the component to
 * the grid and puts its name in the title. OK and Cancel close the dialog through their
 * DialogResult, and their click handlers first commit or undo the pending edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Agilent.TMDeveloper.ComponentModel.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A dialog in which the user edits a data component as a table: OK keeps the changes,
    /// Cancel undoes them.
    /// </summary>
    public class TmDataComponentEditor : Form
    {
        private DataGridView dataGridView;
        private Panel buttonPanel;
        private Button OK;
        private Button Cancel;
        private TmDataComponent m_data;

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        public TmDataComponentEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the data component edited in the dialog.
        /// </summary>
        public TmDataComponent DataTable
        {
            get { return m_data; }
            set
            {
                m_data = value;
                dataGridView.DataSource = value;
                Text = (value == null) ? "Edit Data" : "Edit Data - " + value.TableName;
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            dataGridView.EndEdit();
            if (m_data != null)
            {
                // Ends the binding's current row edit so the row still being typed reaches the
                // table before the caller stores it.
                BindingContext[m_data].EndCurrentEdit();
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            dataGridView.CancelEdit();
            if (m_data != null)
            {
                BindingContext[m_data].CancelCurrentEdit();
                // Undoes every change since the component's last AcceptChanges, not only the
                // current row.
                m_data.RejectChanges();
            }
        }

        private void InitializeComponent()
        {
            dataGridView = new DataGridView();
            buttonPanel = new Panel();
            OK = new Button();
            Cancel = new Button();
            buttonPanel.SuspendLayout();
            SuspendLayout();

            dataGridView.Dock = DockStyle.Fill;
            dataGridView.Name = "dataGridView";
            dataGridView.TabIndex = 0;

            buttonPanel.Controls.Add(OK);
            buttonPanel.Controls.Add(Cancel);
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(528, 48);
            buttonPanel.TabIndex = 1;

            OK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            OK.DialogResult = DialogResult.OK;
            OK.Location = new Point(328, 12);
            OK.Name = "OK";
            OK.Size = new Size(88, 24);
            OK.TabIndex = 0;
            OK.Text = "OK";
            OK.Click += OK_Click;

            Cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Cancel.DialogResult = DialogResult.Cancel;
            Cancel.Location = new Point(428, 12);
            Cancel.Name = "Cancel";
            Cancel.Size = new Size(88, 24);
            Cancel.TabIndex = 1;
            Cancel.Text = "Cancel";
            Cancel.Click += Cancel_Click;

            AcceptButton = OK;
            CancelButton = Cancel;
            ClientSize = new Size(528, 400);
            Controls.Add(dataGridView);
            Controls.Add(buttonPanel);
            Name = "TmDataComponentEditor";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Data";
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
