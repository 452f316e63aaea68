/*
 * A dialog for picking a data type and a driving data adapter before a data instance is created.
 * Initialize builds the controls, then either shows a fixed type name in a disabled box or fills
 * the type box from a list of type strings, and loads the adapter infos into the adapter box.
 * Picking an adapter shows it in the property grid. After the dialog goes away, the caller reads
 * Edit and then SelectedType and NewDataInfo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    public class CreatePersistedInstanceForm : Form
    {
        private ComboBox Adapters;
        private Button Cancel;
        private System.ComponentModel.Container components;
        private Label label1;
        private Label label3;
        /// <summary>
        /// Adapter infos passed to Initialize and added as the items of the Adapters box.
        /// </summary>
        private TmDataAdapter.InstanceDataInfo[] m_adapterNewDataInfo;
        /// <summary>
        /// Full type strings in the same order as the type box items, so an item index maps back to
        /// its full string; set only when Initialize gets no fixed type.
        /// </summary>
        private string[] m_availableTypes;
        /// <summary>
        /// Set to true by the Open button and to false by Cancel; it stays false if the form is
        /// closed any other way.
        /// </summary>
        private bool m_edit;
        private Button Open;
        private PropertyGrid propertyGrid;
        private ComboBox TypesComboBox;
        /// <summary>
        /// Returns the full stored string, not the shown text, e.g. "Ns.Foo, Lib" while the box
        /// shows "Ns.Foo".
        /// </summary>
        public string SelectedType
        {
            get { return m_availableTypes[TypesComboBox.SelectedIndex]; }
        }

        public bool Edit
        {
            get { return m_edit; }
        }

        public TmDataAdapter.InstanceDataInfo NewDataInfo
        {
            get { return (TmDataAdapter.InstanceDataInfo)Adapters.SelectedItem; }
        }

        /// <summary>
        /// InitializeComponent runs here, so this must be called once before the form is shown.
        /// </summary>
        public void Initialize(Type type, string[] availableTypes, TmDataAdapter.InstanceDataInfo[] info)
        {
            InitializeComponent();

            if (type != null)
            {
                this.TypesComboBox.Text = type.FullName;
                this.TypesComboBox.Enabled = false;
            }
            else
            {
                m_availableTypes = availableTypes;
                this.TypesComboBox.BeginUpdate();
                foreach (string t in m_availableTypes)
                {
                    // Only the part before the first comma is shown, e.g. "Ns.Foo, Lib" appears as
                    // "Ns.Foo".
                    string name = t.Split(',')[0];
                    this.TypesComboBox.Items.Add(name);
                }
                this.TypesComboBox.EndUpdate();
                if (this.TypesComboBox.Items.Count > 0)
                {
                    this.TypesComboBox.SelectedIndex = 0;
                }
                this.TypesComboBox.Enabled = true;                
            }

            m_adapterNewDataInfo = info;
            // The selection handler is already wired by InitializeComponent, so selecting index 0
            // below also loads the first adapter into the property grid.
            Adapters.Items.AddRange(m_adapterNewDataInfo);
            if (Adapters.Items.Count > 0)
            {
                Adapters.SelectedIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Open_Click(object sender, EventArgs e)
        {
            m_edit = true;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            m_edit = false;
            Hide();
        }

        private void Adapters_SelectedIndexChanged(object sender, EventArgs e)
        {
            propertyGrid.SelectedObject = Adapters.SelectedItem;
        }

        private void InitializeComponent()
        {
            Adapters = new ComboBox();
            label1 = new Label();
            propertyGrid = new PropertyGrid();
            Cancel = new Button();
            Open = new Button();
            TypesComboBox = new ComboBox();
            label3 = new Label();
            SuspendLayout();

            Adapters.Location = new Point(16, 112);
            Adapters.Name = "Adapters";
            Adapters.Size = new Size(496, 21);
            Adapters.TabIndex = 0;
            Adapters.SelectedIndexChanged += Adapters_SelectedIndexChanged;

            label1.Location = new Point(120, 88);
            label1.Name = "label1";
            label1.Size = new Size(264, 24);
            label1.TabIndex = 1;
            label1.Text = "Driving Data Adapters";
            label1.TextAlign = ContentAlignment.MiddleCenter;

            propertyGrid.CommandsVisibleIfAvailable = true;
            propertyGrid.Cursor = Cursors.HSplit;
            propertyGrid.LargeButtons = false;
            propertyGrid.LineColor = SystemColors.ScrollBar;
            propertyGrid.Location = new Point(16, 144);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new Size(496, 272);
            propertyGrid.TabIndex = 2;
            propertyGrid.Text = "propertyGrid1";
            propertyGrid.ViewBackColor = SystemColors.Window;
            propertyGrid.ViewForeColor = SystemColors.WindowText;

            Cancel.Location = new Point(344, 432);
            Cancel.Name = "Cancel";
            Cancel.Size = new Size(112, 40);
            Cancel.TabIndex = 4;
            Cancel.Text = "Cancel";
            Cancel.Click += Cancel_Click;

            Open.Location = new Point(64, 432);
            Open.Name = "Open";
            Open.Size = new Size(112, 40);
            Open.TabIndex = 7;
            Open.Text = "Create Data Instance";
            Open.Click += Open_Click;


            TypesComboBox.Location = new Point(16, 48);
            TypesComboBox.Name = "TypesComboBox";
            TypesComboBox.Size = new Size(496, 21);
            TypesComboBox.TabIndex = 8;

            label3.Location = new Point(200, 24);
            label3.Name = "label3";
            label3.TabIndex = 9;
            label3.Text = "Types";
            label3.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(528, 493);
            Controls.Add(label3);
            Controls.Add(TypesComboBox);
            Controls.Add(Open);
            Controls.Add(Cancel);
            Controls.Add(propertyGrid);
            Controls.Add(label1);
            Controls.Add(Adapters);
            Name = "CreatePersistedInstanceForm";
            Text = "Create Driving Data Instance";
            ResumeLayout(false);
        }
    }
}
