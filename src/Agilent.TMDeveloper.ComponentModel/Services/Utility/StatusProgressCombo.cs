/*
 * Shows a status text and a progress bar side by side in one strip. A StatusBar with a text panel
 * and a spring-sized panel fills a docked Panel. The ProgressBar is a separate child of that
 * Panel, placed over the second status panel's area. Setting StatusText re-aligns the bar with the
 * current panel widths, and the numeric members forward straight to the ProgressBar.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility {
    using System.Drawing;
    using System.Windows.Forms;
    
    using System.ComponentModel;

    public class StatusProgressCombo: System.Windows.Forms.UserControl {

        private readonly string m_DefaultStatusText = "Ready";
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.StatusBarPanel progressPanel;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel textPanel;

        public StatusProgressCombo() {

            m_DefaultStatusText = "Ready";
            InitializeComponent ();
            // Setting the text here also runs the layout code in the setter, giving the bar its
            // first position after InitializeComponent.
            StatusText = m_DefaultStatusText;
        }
        public string StatusText {
            get {
                return textPanel.Text;
            }
            set {
                textPanel.Text = value;

			    // textPanel auto-sizes to its contents and progressPanel springs to fill the rest.
			    // The bar is moved to start where the text ends and takes the progress panel's
			    // width. With the designer values, a 64-wide text panel puts the bar at x 64, 216
			    // wide, in the 280-wide control.
			    int textWidth = textPanel.Width;
                
				int progressWidth = progressPanel.Width;
                
				progressBar1.Width = progressWidth;
				progressBar1.Location = new Point(textWidth,progressBar1.Location.Y);

                // Forces the status bar to repaint at once so the new text shows during
                // long-running work.
                statusBar.Update();
            }

        }

        public int Value {

            get {
                return this.progressBar1.Value;
            }
            set {
                // ProgressBar rejects values outside Minimum..Maximum with an
                // ArgumentOutOfRangeException.
                this.progressBar1.Value = value;
            }
        }

        public int Min {
            get {
                return this.progressBar1.Minimum;
            }
            set {
                this.progressBar1.Minimum = value;
            }
        }

        public int Max {
            get {
                return this.progressBar1.Maximum;
            }
            set {
                this.progressBar1.Maximum = value;
            }
        }

        public int Step {

            get {
                return this.progressBar1.Step;
            }
            set {
                this.progressBar1.Step = value;
            }
        }

        public void Increment(int i) {
            this.progressBar1.Increment(i);
        }

        public void PerformStep() {
            this.progressBar1.PerformStep();
        }

        #region Component Designer generated code
        protected override void Dispose( bool disposing ) {
            if ( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.textPanel = new System.Windows.Forms.StatusBarPanel();
            this.progressPanel = new System.Windows.Forms.StatusBarPanel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.statusBar);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 22);
            this.panel1.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(64, 2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(216, 20);
            this.progressBar1.TabIndex = 1;

            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 0);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.textPanel,
            this.progressPanel});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(280, 22);
            this.statusBar.SizingGrip = false;
            this.statusBar.TabIndex = 0;
            // 
            // textPanel
            // 
            this.textPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.textPanel.Text = "Ready";
            this.textPanel.Width = 64;
            // 
            // progressPanel
            // 
            this.progressPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.progressPanel.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.progressPanel.Width = 216;
            // 
            // StatusProgressCombo
            // 
            this.Controls.Add(this.panel1);
            this.Name = "StatusProgressCombo";
            this.Size = new System.Drawing.Size(280, 22);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressPanel)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
