/*
 * A user control that stacks a flat toolbar, a three-pixel splitter and a property grid docked to
 * the bottom inside one anchored panel. The panel grows with the control. The fields are protected
 * so that derived controls can fill the toolbar and set the grid's selected object.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Summary description for TMExplorerControl.
	/// </summary>
	internal class TmExplorerControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.PropertyGrid propertyGrid1;
        protected System.Windows.Forms.Splitter splitter1;
        protected System.Windows.Forms.ToolBar toolBar1;

		public TmExplorerControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Managed children are released only on an explicit dispose; on the finalizer path
            // only the base class cleans up.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
			// The base call runs last and disposes the child controls, including the panel and its
			// contents.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            splitter1 = new System.Windows.Forms.Splitter();
            toolBar1 = new System.Windows.Forms.ToolBar();
            panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // propertyGrid1
            // 
            propertyGrid1.BackColor = System.Drawing.Color.FromArgb(106, 131, 219);
            propertyGrid1.CommandsBackColor = System.Drawing.Color.FromArgb(106, 131, 219);
            propertyGrid1.CommandsVisibleIfAvailable = true;
            propertyGrid1.Dock = System.Windows.Forms.DockStyle.Bottom;
            propertyGrid1.HelpBackColor = System.Drawing.Color.FromArgb(214, 223, 247);
            propertyGrid1.HelpVisible = false;
            propertyGrid1.LargeButtons = false;
            propertyGrid1.LineColor = System.Drawing.Color.FromArgb(214, 223, 247);
            propertyGrid1.Location = new System.Drawing.Point(0, 360);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new System.Drawing.Size(178, 140);
            propertyGrid1.TabIndex = 0;
            propertyGrid1.Text = "propertyGrid1";
            propertyGrid1.ToolbarVisible = false;
            propertyGrid1.ViewBackColor = System.Drawing.Color.FromArgb(214, 223, 247);
            propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // splitter1
            // 
            splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            splitter1.Location = new System.Drawing.Point(0, 357);
            splitter1.Name = "splitter1";
            splitter1.Size = new System.Drawing.Size(178, 3);
            splitter1.TabIndex = 1;
            splitter1.TabStop = false;
            // 
            // toolBar1
            // 
            toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            toolBar1.Divider = false;
            toolBar1.DropDownArrows = true;
            toolBar1.Location = new System.Drawing.Point(0, 0);
            toolBar1.Name = "toolBar1";
            toolBar1.ShowToolTips = true;
            toolBar1.Size = new System.Drawing.Size(178, 40);
            toolBar1.TabIndex = 3;
            // 
            // panel1
            // 
            panel1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            panel1.Controls.Add(toolBar1);
            panel1.Controls.Add(splitter1);
            panel1.Controls.Add(propertyGrid1);
            panel1.Location = new System.Drawing.Point(2, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(178, 500);
            panel1.TabIndex = 4;
            // 
            // TmExplorerControl
            // 
            Controls.Add(panel1);
            Name = "TmExplorerControl";
            Size = new System.Drawing.Size(180, 500);
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }
		#endregion

	}
}
