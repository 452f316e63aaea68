/*
 * Hosts two tabbed evaluator editors, one for driving data and one for calibration data, and
 * re-raises their parameter changes as ParametersChanged. Height follows a two-state detail mode.
 * OnLoad computes a compact and an expanded height from the font and line counts, and the
 * ShowDetail setter switches between them. OnResize records any later resize into the height of
 * the current mode, so each mode keeps its last size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
    internal class DataExplorerFilterControl : UserControl
    {
        private DualEvaluatorControl calibrationDataEvaluatorControl;
        private TabPage              calibrationDataPage;
        private Container            components = null;
        private DualEvaluatorControl drivingDataEvaluatorControl;
        private TabPage              drivingDataPage;
        private int                  m_largeHeight;
        private bool                 m_showDetail;
        private int                  m_smallHeight;
        private TabControl           tabControl;
        private int                  m_largeLines = 15;
        private int                  m_smallLines = 2;

        public event DualEvaluatorControl.ParameterChangedEventHandler ParametersChanged;

        /// <summary>
        /// The line counts and detail flag are copied from the driving-data child once it exists,
        /// so they replace the field initializers.
        /// </summary>
        public DataExplorerFilterControl()
        {
            InitializeComponent();

            m_smallLines = drivingDataEvaluatorControl.SmallLines;
            m_largeLines = drivingDataEvaluatorControl.LargeLines;
            m_showDetail = drivingDataEvaluatorControl.ShowDetail;
        }

        [Browsable(false)]
        public bool ShowDetail
        {
            get
            {
                return m_showDetail;
            }
            set
            {
                // The flag is stored before Height changes because that assignment can raise
                // OnResize, which saves the new height into the field of whichever mode
                // m_showDetail names at that moment.
                m_showDetail = value;
                drivingDataEvaluatorControl.ShowDetail = value;
                calibrationDataEvaluatorControl.ShowDetail = value;

                if (value)
                {
                    Height = m_largeHeight;
                }
                else
                {
                    Height = m_smallHeight;
                }
            }
        }

        [DefaultValue(15)]
        public int LargeLines
        {
            get
            {
                return m_largeLines;
            }
            set
            {
                m_largeLines = value;
            }
        }

        [DefaultValue(2)]
        public int SmallLines
        {
            get
            {
                return m_smallLines;
            }
            set
            {
                m_smallLines = value;
            }
        }

        public void SetEvaluators(DualEvaluator drivingDataEvaluator, DualEvaluator calibrationDataEvaluator)
        {
            drivingDataEvaluatorControl.DualEvaluator = drivingDataEvaluator;
            calibrationDataEvaluatorControl.DualEvaluator = calibrationDataEvaluator;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (m_showDetail)
            {
                m_largeHeight = Height;
            }
            else
            {
                m_smallHeight = Height;
            }
        }

        /// <summary>
        /// Example with a 13-pixel font and line counts 2 and 15: the small height is (13 + 3) * 2
        /// + 21 + 13 = 66 and the large height is 16 * 15 + 21 + 13 = 274. The control always
        /// starts at the small height, whatever ShowDetail is.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            int fontHeight = Font.Height;
            m_smallHeight = (fontHeight + 3) * m_smallLines + 21 + fontHeight;
            Height = m_smallHeight;
            // This is computed after the Height assignment, so a resize raised by that assignment
            // while detail is shown cannot overwrite it.
            m_largeHeight = (fontHeight + 3) * m_largeLines + 21 + fontHeight;
        }

        private void EvaluatorControl_ParametersChanged(object sender, DualEvaluatorControl.ParameterChangedEventArgs e)
        {
            OnParametersChanged(e);
        }

        private void OnParametersChanged(DualEvaluatorControl.ParameterChangedEventArgs e)
        {
            // Both child controls feed this method. The delegate is read once so the null check
            // and the call use the same handlers, and this control becomes the sender.
            var handler = ParametersChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.drivingDataPage = new TabPage();
            this.drivingDataEvaluatorControl = new DualEvaluatorControl();
            this.calibrationDataPage = new TabPage();
            this.calibrationDataEvaluatorControl = new DualEvaluatorControl();
            this.tabControl.SuspendLayout();
            this.drivingDataPage.SuspendLayout();
            this.calibrationDataPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Appearance = TabAppearance.FlatButtons;
            this.tabControl.Controls.Add(this.drivingDataPage);
            this.tabControl.Controls.Add(this.calibrationDataPage);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(192, 72);
            this.tabControl.TabIndex = 0;
            // 
            // drivingDataPage
            // 
            this.drivingDataPage.Controls.Add(this.drivingDataEvaluatorControl);
            this.drivingDataPage.Location = new Point(4, 25);
            this.drivingDataPage.Name = "drivingDataPage";
            this.drivingDataPage.Size = new Size(184, 43);
            this.drivingDataPage.TabIndex = 0;
            this.drivingDataPage.Text = "DrivingData";
            // 
            // drivingDataEvaluatorControl
            // 
            this.drivingDataEvaluatorControl.Dock = DockStyle.Fill;
            this.drivingDataEvaluatorControl.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.drivingDataEvaluatorControl.Location = new Point(0, 0);
            this.drivingDataEvaluatorControl.Name = "drivingDataEvaluatorControl";
            this.drivingDataEvaluatorControl.ShowDetail = false;
            this.drivingDataEvaluatorControl.Size = new Size(184, 43);
            this.drivingDataEvaluatorControl.TabIndex = 0;
            this.drivingDataEvaluatorControl.ParametersChanged += new DualEvaluatorControl.ParameterChangedEventHandler(this.EvaluatorControl_ParametersChanged);
            // 
            // calibrationDataPage
            // 
            this.calibrationDataPage.Controls.Add(this.calibrationDataEvaluatorControl);
            this.calibrationDataPage.Location = new Point(4, 25);
            this.calibrationDataPage.Name = "calibrationDataPage";
            this.calibrationDataPage.Size = new Size(184, 43);
            this.calibrationDataPage.TabIndex = 1;
            this.calibrationDataPage.Text = "CalibrationData";
            // 
            // calibrationDataEvaluatorControl
            // 
            this.calibrationDataEvaluatorControl.Dock = DockStyle.Fill;
            this.calibrationDataEvaluatorControl.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.calibrationDataEvaluatorControl.Location = new Point(0, 0);
            this.calibrationDataEvaluatorControl.Name = "calibrationDataEvaluatorControl";
            this.calibrationDataEvaluatorControl.ShowDetail = false;
            this.calibrationDataEvaluatorControl.Size = new Size(184, 43);
            this.calibrationDataEvaluatorControl.TabIndex = 0;
            this.calibrationDataEvaluatorControl.ParametersChanged += new DualEvaluatorControl.ParameterChangedEventHandler(this.EvaluatorControl_ParametersChanged);
            // 
            // DataExplorerFilterControl
            // 
            this.Controls.Add(this.tabControl);
            this.Name = "DataExplorerFilterControl";
            this.Size = new Size(192, 72);
            this.tabControl.ResumeLayout(false);
            this.drivingDataPage.ResumeLayout(false);
            this.calibrationDataPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
