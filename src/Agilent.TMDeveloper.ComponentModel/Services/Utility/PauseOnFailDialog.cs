/*
 * Shows a failure description and lets the user ignore the failure, retry it or abort. The caller
 * first calls SetDialogData and sets the results adapter, and can also pass a saved InitialLayout.
 * Load then works out the description text and the checkbox caption, applies the style entries to
 * public properties by reflection, and rescales the form to the saved layout and the current font.
 * Each button records a DialogResult, puts back the designer title and closes. Closed saves
 * location, size and font scale into a new layout that the caller can read back, and treats a
 * close without a button as OK.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Agilent.TMFramework.ComponentModel;
    using Agilent.TMFramework.ComponentModel.Utility;
    using Agilent.TMDeveloper.ComponentModel.Services.Properties;

    using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

    /// <summary>
    /// Summary description for PauseOnFail.
    /// </summary>
    public class PauseOnFailDialog : Form, IPauseOnFailDialog
    {
        private Button continueButton;
        private Button retryButton;
        private Button abortButton;
        private Container components;
        private Panel panel1;
        private TextBox failLabel;
        private CheckBox checkBox1;
        private Panel panel2;

        /// <summary>
        /// Can be a component, a locator string, any other object or null, and Load picks how to
        /// build the text by checking which of these it is.
        /// </summary>
        private object m_description;
        /// <summary>
        /// Load copies this into retryButton.Enabled, so false leaves the retry button visible but
        /// disabled.
        /// </summary>
        private bool m_retry;
        private object m_requestor;
        /// <summary>
        /// Each string key is treated as the name of a public property to set on Load. Load
        /// enumerates it without a null check, so it must be set before the form loads.
        /// </summary>
        private IDictionary m_styles;
        /// <summary>
        /// Shown as the window title while the dialog is open. It is only assigned when the
        /// requestor is a TmComponent.
        /// </summary>
        private string m_additionalTitle;
        /// <summary>
        /// Holds the designer title while m_additionalTitle is displayed, so the button handlers
        /// and Closed can put it back before closing.
        /// </summary>
        private string m_realText = string.Empty;
        /// <summary>
        /// Set once a button has chosen the result. Closed reads it to tell a button press from any
        /// other way of closing.
        /// </summary>
        private bool m_valueSet = false;
        /// <summary>
        /// Starts at -1, and the code here only stores and returns it.
        /// </summary>
        private int m_timeout = -1;
        /// <summary>
        /// The layout Load restores. Closed replaces it with the form's final placement.
        /// </summary>
        private DialogInitialLayout m_initialLayout;
        /// <summary>
        /// Load casts this to IPauseOnFailResultsAdapter to build descriptions, so it must be set
        /// before the form loads whenever the adapter path is taken.
        /// </summary>
        private ResultsAdapter m_pauseOnFailResultsAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="PauseOnFailDialog"/> class.
        /// </summary>
        public PauseOnFailDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Gets or sets a value indicating whether [word wrap].
        /// </summary>
        /// <value><c>true</c> if [word wrap]; otherwise, <c>false</c>.</value>
        public bool WordWrap
        {
            get
            {
                return failLabel.WordWrap;
            }

            set
            {
                failLabel.WordWrap = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show check box].
        /// </summary>
        /// <value><c>true</c> if [show check box]; otherwise, <c>false</c>.</value>
        [DefaultValue(true)]
        public bool ShowCheckBox
        {
            get
            {
                return checkBox1.Visible;
            }

            set
            {
                checkBox1.Visible = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [only continue].
        /// </summary>
        /// <value><c>true</c> if [only continue]; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool ShowOnlyOk
        {
            get
            {
                // The state is read back from the button caption, so this returns true only after
                // the setter has put "OK" there.
                if (continueButton.Text == "OK")
                {
                    return true;
                }

                return false;
            }

            set
            {
                // True leaves a single OK button. False restores the designer captions and shows
                // abort and retry again, while Load still decides whether retry is enabled.
                if (value == true)
                {
                    continueButton.Text = "OK";
                    abortButton.Visible = false;
                    retryButton.Visible = false;
                }
                else
                {
                    continueButton.Text = "&Ignore Failure";
                    abortButton.Visible = true;
                    retryButton.Visible = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets the timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [Description("Gets and sets an timeout for the PauseOnFail Dialog.")]
        [System.ComponentModel.DefaultValue(-1)]
        public int Timeout
        {
            get
            {
                return m_timeout;
            }

            set
            {
                m_timeout = value;
            }
        }

        /// <summary>
        /// Sets the dialog data.
        /// </summary>
        /// <param name="requestor">The requestor.</param>
        /// <param name="description">The description.</param>
        /// <param name="retry">if set to <c>true</c> [retry].</param>
        /// <param name="styles">The styles.</param>
        void IPauseOnFailDialog.SetDialogData(object requestor, object description, bool retry, IDictionary styles)
        {
            // These values are only read in Load, so this must run before the form is shown.
            m_requestor = requestor;
            m_description = description;
            m_retry = retry;
            m_styles = styles;

            // For other requestors m_additionalTitle keeps its earlier value, which starts as
            // null, and Load still assigns it to the title.
            if (requestor is TmComponent)
            {
                this.m_additionalTitle = ((TmComponent)requestor).ReportingName;
            }
        }

        /// <summary>
        /// Gets or sets the pause on fail results adapter.
        /// </summary>
        /// <value>The pause on fail results adapter.</value>
        ResultsAdapter IPauseOnFailDialog.PauseOnFailResultsAdapter
        {
            get
            {
                return this.m_pauseOnFailResultsAdapter;
            }

            set
            {
                this.m_pauseOnFailResultsAdapter = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial layout.
        /// </summary>
        /// <value>The initial layout.</value>
        public object InitialLayout
        {
            get
            {
                return this.m_initialLayout;
            }

            set
            {
                // The "as" cast turns any object that is not a DialogInitialLayout into null, and
                // Load then skips restoring a layout. The getter returns whatever Closed captured
                // last.
                this.m_initialLayout = value as DialogInitialLayout;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [not show again].
        /// </summary>
        /// <value><c>true</c> if [not show again]; otherwise, <c>false</c>.</value>
        bool IPauseOnFailDialog.NotShowAgain
        {
            get
            {
                // Reads the checkbox state, which is meaningful once the user has closed the
                // dialog.
                return this.checkBox1.Checked;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Event handlers
        /// <summary>
        /// Handles the Click event of the abortButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void abortButton_Click(object sender, System.EventArgs e)
        {
            // The title goes back first so Text reads the designer title after close, and
            // m_valueSet stops Closed from overriding the Abort result.
            this.Text = m_realText;
            m_valueSet = true;
            this.DialogResult = DialogResult.Abort;

            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the retryButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void retryButton_Click(object sender, System.EventArgs e)
        {
            // Same order as abort: restore the title, mark the result as chosen, then close with
            // Retry.
            this.Text = m_realText;
            m_valueSet = true;
            this.DialogResult = DialogResult.Retry;

            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the continueButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void continueButton_Click(object sender, System.EventArgs e)
        {
            // Same order as abort, with OK as the result.
            this.Text = m_realText;
            m_valueSet = true;
            this.DialogResult = DialogResult.OK;

            this.Close();
        }
        /// <summary>
        /// Handles the Load event of the PauseOnFailDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PauseOnFailDialog_Load(object sender, System.EventArgs e)
        {
            // Rebuilt on every load from the data stored by SetDialogData.
            this.retryButton.Enabled = m_retry;
            string description = string.Empty;
            // Components and non-relative locator strings go through the adapter, which reads the
            // results tree. A relative locator string or any other object is shown through
            // ToString, and a null description gives a generic message that names the requestor.
            if (this.m_description is ITmComponent)
            {
                description = (this.m_pauseOnFailResultsAdapter as IPauseOnFailResultsAdapter).GetDescription(this.m_requestor, this.m_description);
            }
            else if (this.m_description is string && !Agilent.TMDeveloper.ComponentModel.Utility.LocatorManipulator.IsRelativeLocator((string)this.m_description))
            {
                description = (this.m_pauseOnFailResultsAdapter as IPauseOnFailResultsAdapter).GetDescription(this.m_requestor, this.m_description);
            }
            else if (this.m_description != null)
            {
                description = this.m_description.ToString();
            }
            else
            {
                description = "Failure in the current run of " + this.m_requestor;
            }

            this.failLabel.Text = description;

            // "Item" is the fallback, replaced by the "PauseOnFailDialog.ComponentName"
            // configuration value taken from the requestor itself or from its site.
            string name = "Item";
            if (this.m_requestor is IServiceProvider)
            {
                name = (string)(((this.m_requestor as IServiceProvider).GetService(typeof(IConfigurationDataService)) as IConfigurationDataService)
                   .GetData(null, "PauseOnFailDialog.ComponentName", "Item"));
            }
            else if (this.m_requestor is IComponent && ((IComponent)this.m_requestor).Site != null)
            {
                name = (string)((((IComponent)this.m_requestor).Site.GetService(typeof(IConfigurationDataService)) as IConfigurationDataService)
                  .GetData(null, "PauseOnFailDialog.ComponentName", "Item"));
            }

            // The category attribute is only consulted when the name is still "Item". For example,
            // with no configured value an ITmComponent whose TmComponentCategoryAttribute says
            // "Test" produces a caption containing "Test".
            if (this.m_requestor is ITmComponent && name == "Item")
            {
                AttributeCollection attribs = TypeDescriptor.GetAttributes(this.m_requestor);
                if (attribs != null)
                {
                    TmComponentCategoryAttribute tcca = attribs[typeof(TmComponentCategoryAttribute)] as TmComponentCategoryAttribute;
                    name = tcca != null ? tcca.Category : name;
                }
            }

            checkBox1.Text = string.Format(
                 Resources.Culture,
                 Resources.PauseOnFailDialogIgnoreText,
                 name);

            // Saves the designer title before showing the requestor's name, so the close paths can
            // restore it.
            this.m_realText = this.Text;
            this.Text = m_additionalTitle;

            // Reset on each load so that a result from an earlier showing does not carry over.
            this.m_valueSet = false;

            // Measured before the styles are applied, because a style such as Font changes the
            // scale base.
            SizeF fBase = GetAutoScaleSize(this.Font);
            // Each entry is applied as a public instance property setter named by its key.
            // Non-string keys are skipped, and unknown names or bad values are silently ignored.
            foreach (DictionaryEntry de in this.m_styles)
            {
                string key = de.Key as string;
                if (key != null)
                {
                    try
                    {
                        this.GetType().InvokeMember(key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty, null, this, new object[] { de.Value });
                    }
                    catch
                    {
                    }
                }
            }

            SizeF bBase;

            // The first scale maps the controls from the current base to the base the saved layout
            // was measured in, and then the saved location and size are applied. For example, with
            // a saved base of 6x13 and a current base of 5x13, controls are scaled by 1.2 before
            // the saved size is set.
            if (this.m_initialLayout != null)
            {
                bBase = this.m_initialLayout.AutoScaleBaseSize;
                float dx1 = bBase.Width / fBase.Width;
                float dy1 = bBase.Height / fBase.Height;

                this.Scale(dx1, dy1);
                this.MinimumSize = new SizeF(this.MinimumSize.Width * dx1, this.MinimumSize.Height * dy1).ToSize();
                this.Location = this.m_initialLayout.InitialLocation;
                this.Size = this.m_initialLayout.InitialSize;
            }
            else
            {
                // With no saved layout the first scale is skipped, and the second scale only
                // reflects font changes made by the styles.
                bBase = fBase;
            }

            // Measured again after the styles, so that a changed font is taken into account. In
            // the example above, with no font change the factor is 5/6, which brings the saved
            // size into current units and gives the controls a net scale of 1. A style that raises
            // the base from 5x13 to 6x13 with no saved layout gives a factor of 1.2 wide.
            SizeF fBase2 = GetAutoScaleSize(this.Font);
            float dx2 = fBase2.Width / bBase.Width;
            float dy2 = fBase2.Height / bBase.Height;

            this.Scale(dx2, dy2);
            // MinimumSize is scaled by the same factors so that it stays in step with the
            // controls.
            this.MinimumSize = new SizeF(this.MinimumSize.Width * dx2, this.MinimumSize.Height * dy2).ToSize();
        }

        private IUIService GetUIService(object requestor)
        {
            return TmDefaultServiceProvider.GetService<IUIService>(requestor);
        }

        /// <summary>
        /// Handles the Closed event of the PauseOnFailDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PauseOnFailDialog_Closed(object sender, System.EventArgs e)
        {
            // Records placement in the current font's units, so a later dialog given this layout
            // through InitialLayout can rescale it in Load.
            this.m_initialLayout = new DialogInitialLayout();
            this.m_initialLayout.InitialLocation = this.Location;
            this.m_initialLayout.InitialSize = this.Size;
            this.m_initialLayout.AutoScaleBaseSize = GetAutoScaleSize(this.Font);

            // A close without a button, such as one from code, is turned into OK with the title
            // restored.
            if (this.m_valueSet == false)
            {
                this.Text = m_realText;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.continueButton = new System.Windows.Forms.Button();
            this.retryButton = new System.Windows.Forms.Button();
            this.abortButton = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.failLabel = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            // continueButton
            this.continueButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.continueButton.Location = new System.Drawing.Point(73, 26);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(93, 25);
            this.continueButton.TabIndex = 1;
            this.continueButton.Text = "&Ignore Failure";
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);

            // retryButton
            this.retryButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.retryButton.Location = new System.Drawing.Point(193, 26);
            this.retryButton.Name = "retryButton";
            this.retryButton.Size = new System.Drawing.Size(93, 25);
            this.retryButton.TabIndex = 2;
            this.retryButton.Text = "&Retest Failure";
            this.retryButton.Click += new System.EventHandler(this.retryButton_Click);

            // abortButton
            this.abortButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.abortButton.Location = new System.Drawing.Point(306, 26);
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new System.Drawing.Size(93, 25);
            this.abortButton.TabIndex = 3;
            this.abortButton.Text = "&Abort";
            this.abortButton.Click += new System.EventHandler(this.abortButton_Click);

            // checkBox1
            this.checkBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.checkBox1.Location = new System.Drawing.Point(77, 7);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(318, 20);
            this.checkBox1.TabIndex = 4;
            this.checkBox1.Text = "&Do not prompt for future failures in this Test";

            // panel1
            this.panel1.Controls.Add(this.continueButton);
            this.panel1.Controls.Add(this.retryButton);
            this.panel1.Controls.Add(this.abortButton);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 254);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(472, 62);
            this.panel1.TabIndex = 6;

            // panel2
            this.panel2.Controls.Add(this.failLabel);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
            this.panel2.Size = new System.Drawing.Size(472, 254);
            this.panel2.TabIndex = 7;

            // failLabel
            this.failLabel.BackColor = System.Drawing.SystemColors.Control;
            this.failLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.failLabel.Location = new System.Drawing.Point(10, 10);
            this.failLabel.Multiline = true;
            this.failLabel.Name = "failLabel";
            this.failLabel.ReadOnly = true;
            this.failLabel.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.failLabel.Size = new System.Drawing.Size(452, 234);
            this.failLabel.TabIndex = 5;
            this.failLabel.Text = "Fail information";

            // PauseOnFailDialog
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(472, 316);
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(2, 2);
            this.MinimumSize = new System.Drawing.Size(360, 185);
            this.Name = "PauseOnFailDialog";
            this.Text = "PauseOnFailDialog";
            this.Closed += new System.EventHandler(this.PauseOnFailDialog_Closed);
            this.Load += new System.EventHandler(this.PauseOnFailDialog_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
