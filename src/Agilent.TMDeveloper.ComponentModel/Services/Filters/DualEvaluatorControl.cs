using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{

	/// <summary>
	/// Description for DualEvaluatorControl.
	/// </summary>
	class DualEvaluatorControl : UserControl
	{
		#region Windows Form Designer generated code

		private readonly Container components = null;
        private System.Windows.Forms.PropertyGrid propertyGrid;

		/// <summary>
		/// Constructor for class.
		/// </summary>
		public DualEvaluatorControl()
		{
			// Must run first: the DualEvaluator setter uses propertyGrid.
			InitializeComponent();
            DualEvaluator = new DualEvaluator();
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				// Detaching here stops the evaluator's StateChanged event from keeping a reference
				// to this control.
				if(m_dualEvaluator != null)
					m_dualEvaluator.StateChanged -= new EventHandler(m_dualEvaluator_StateChanged);
			}
			base.Dispose( disposing );
		}

		#endregion

        private DualEvaluator m_dualEvaluator;

        /// <summary>
        /// Sets the large line size.  The default value is 15.  This
        /// size determines the size of the control on the form.
        /// </summary>
        [System.ComponentModel.DefaultValue(15)]
        public int LargeLines{set{m_largeLines = value;}get{return m_largeLines;}}
        private int m_largeLines = 15;

        /// <summary>
        /// Sets the small line size.  The default value is 2.  This
        /// size determines the size of the control on the form.
        /// </summary>
        [System.ComponentModel.DefaultValue(2)]
        public int SmallLines{set{m_smallLines = value;}get{return m_smallLines;}}
        private int m_smallLines = 2; 

        /// <summary>
        /// Get or set the DualEvaluator to be manipulated.  Can be used
        /// to display the evaluators properties and allow the user to alter the
        /// properties.
        /// </summary>
        [Browsable(false)]
        public DualEvaluator DualEvaluator
        {
            get{return m_dualEvaluator;}
            set
            {
                // Unhooks the previous evaluator so its state changes no longer refresh this grid.
                if(m_dualEvaluator != null)
                    m_dualEvaluator.StateChanged -= new EventHandler(m_dualEvaluator_StateChanged);

                m_dualEvaluator = value;
                propertyGrid.SelectedObject = value;

                SetSelectedObject();

                if(value != null)
                    m_dualEvaluator.StateChanged += new EventHandler(m_dualEvaluator_StateChanged);
            }   
        }


        private int m_largeHeight;  //holds the height of the control with "ShowDetail" set to true.
        private int m_smallHeight;  //holds the height of the control with "ShowDetail" set to false.
        private bool m_showDetail = false;
        
        /// <summary>
        /// Set this property to true to view the "advanced" view of the DualEvaluator.  Setting
        /// false corresponds to a quiet view, where only the quick filter type parameters are
        /// shown.
        /// </summary>
        [Browsable(false)]
        public bool ShowDetail
        {
            get{return m_showDetail;}
            set
            {
                m_showDetail = value;
                SetSelectedObject();
            }
        }

        /// <summary>
        /// Performs approriate changes to propertyGrid depending upon the
        /// value of "ShowDetail"
        /// </summary>
        private void SetSelectedObject()
        {
            // Cleared first so the grid rebuilds its rows after the sort order and quick filter
            // mode change, when the evaluator is reassigned at the end.
            propertyGrid.SelectedObject = null;

            if(m_showDetail)
            {
                propertyGrid.PropertySort = PropertySort.CategorizedAlphabetical;
                propertyGrid.HelpVisible = true;

                if(m_dualEvaluator != null)
                    m_dualEvaluator.SetQuickFilterMode(false);

                // Heights come from OnLoad and OnResize; setting Height raises OnResize, which
                // stores it back under the mode just chosen.
                Height = m_largeHeight;
            }
            else
            {
                propertyGrid.PropertySort = PropertySort.Alphabetical;
                propertyGrid.HelpVisible = false;

                if(m_dualEvaluator != null)
                    m_dualEvaluator.SetQuickFilterMode(true);

                Height = m_smallHeight;
            }

            propertyGrid.SelectedObject = m_dualEvaluator;
        }

        /// <summary>
        /// Event raised by the propertyGrid.  Simply ensures that this events
        /// are passed through the control for inspection by any controlling object.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            OnParametersChanged(e.OldValue,e.ChangedItem.PropertyDescriptor);
        }

        private void OnParametersChanged(object oldValue, MemberDescriptor memberDescriptor)
        {
            // The evaluator updates before subscribers are told, so they see the new parameters.
            m_dualEvaluator.UpdatePrimaryParameters();

            if(ParametersChanged != null)
                ParametersChanged(this,new ParameterChangedEventArgs(oldValue,memberDescriptor));
        }

        public event ParameterChangedEventHandler ParametersChanged;

        public class ParameterChangedEventArgs:EventArgs
        {
            public ParameterChangedEventArgs(){}
            public ParameterChangedEventArgs(object oldValue, MemberDescriptor memberDescriptor)
            {
                m_oldValue = oldValue;
                m_memberDescriptor = memberDescriptor;
            }

            public object OldValue{get{return m_oldValue;}}
            private readonly object m_oldValue;

            public MemberDescriptor MemberDescriptor{get{return m_memberDescriptor;}}
            private readonly MemberDescriptor m_memberDescriptor;
        }

        public delegate void ParameterChangedEventHandler(object sender, ParameterChangedEventArgs e);

        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);
 
            // Keeps a user resize for the current mode, so switching ShowDetail back restores it.
            if(m_showDetail)
                m_largeHeight = Height;
            else
                m_smallHeight = Height;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            int height = propertyGrid.Font.Height;

            // Each line takes the font height plus 3 pixels, plus 3 more. With font height 13, 2
            // lines give (13+3)*2+3 = 35 and 15 lines give 16*15+3 = 243. Only the small height is
            // applied here.
            m_smallHeight = (height+3) * m_smallLines + 3;
            Height = m_smallHeight;

            m_largeHeight = (height+3) * m_largeLines + 3;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged (e);

            // Reassigns the evaluator each time the control is shown, so the grid rebuilds its
            // rows.
            if(Visible)
                propertyGrid.SelectedObject = m_dualEvaluator;
        }

        private void m_dualEvaluator_StateChanged(object sender, EventArgs e)
        {
            // The evaluator changed state outside the grid; Refresh redraws the shown values.
            propertyGrid.Refresh();   
        }

        private void InitializeComponent()
        {
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();

            //
            //propertyGrid
            //
            propertyGrid.CommandsVisibleIfAvailable = true;
            propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            propertyGrid.HelpVisible = false;
            propertyGrid.LargeButtons = false;
            propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            propertyGrid.Location = new System.Drawing.Point(0, 0);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            propertyGrid.Size = new System.Drawing.Size(232, 35);
            propertyGrid.TabIndex = 0;
            propertyGrid.Text = "propertyGrid";
            propertyGrid.ToolbarVisible = false;
            propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            propertyGrid.PropertyValueChanged+=new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
            
            Controls.Add(propertyGrid);
            //
            // DualEvaluatorControl
            //
            Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            Name = "DualEvaluatorControl";
            Size = new System.Drawing.Size(232, 35);
            this.ResumeLayout(false);

        }
    }
}
