using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Window = System.Windows.Window;
using DialogResult = System.Windows.Forms.DialogResult;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
/// <summary>
/// Interaction logic for PauseOnFailUserControl.xaml
/// </summary>
public partial class PauseOnFailUserControl : UserControl, IPauseOnFailDialog, INotifyPropertyChanged
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="uiService"></param>
    public PauseOnFailUserControl(IWindowUIService uiService)
    {
        m_uiService = uiService;
        NotShowAgain = false;
        // In milliseconds: 10000 closes the dialog after 10 s, and -1 disables the countdown when
        // the control loads.
        Timeout = 10000;
        InitializeComponent();
    }

    #region IPauseOnFailDialog Members

    /// <summary>
    /// Description on the fail
    /// </summary>
    public string Description { get; private set; }

    /// <summary>
    /// This is a flag set to true when the text in the description dialog is long or has multi-lines
    /// to expand the dialog to fit the description text 
    /// </summary>
    public bool WordWrap { get; set; }

    /// <summary>
    /// Flag to denote whether to show not show again check box or not
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    public bool ShowCheckBox { get; set; }

    /// <summary>
    /// Flag to denote whether to show ignore button in place of ok button
    /// </summary>
    [System.ComponentModel.DefaultValue(false)]
    public bool ShowOnlyOk
    {
        get
        {
            // The getter reads back the button text, so the "OK" literal here and below must stay
            // identical.
            return (string)m_ignoreFailureButton.Content == "OK";
        }
        set
        {
            if (value)
            {
                m_ignoreFailureButton.Content = "OK";
                m_abortButton.Visibility = Visibility.Collapsed;
                m_abortButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_ignoreFailureButton.Content = "_Ignore Failure";
                m_abortButton.Visibility = Visibility.Visible;
                m_abortButton.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// The choice made in the dialog: Ignore, Retry or Abort
    /// </summary>
    public DialogResult Result { get; set; }
    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Implements INotifyPropertyChanged for getting notifications when a event is fired
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region IModalDialog Members

    /// <summary>
    /// Used to send the requestor , description , retry and styles which are displayed in the control
    /// </summary>
    /// <param name="requestor"></param>
    /// <param name="description"></param>
    /// <param name="retry"></param>
    /// <param name="styles"></param>
    public void SetDialogData(object requestor, object description, bool retry, IDictionary styles)
    {
        // Only stored here. UserControl_Loaded turns them into the description and the retry
        // button state, so this must be called before the control loads.
        m_requestor = requestor;
        m_description = description;
        m_retry = retry;
        
    }

    /// <summary>
    /// Gets set from outside about the Not show Again
    /// </summary>
    public bool NotShowAgain { get; set; }

    public object InitialLayout { get; set; }


    public ResultsAdapter PauseOnFailResultsAdapter { get; set; }
    #endregion

    #region Private Members

    private readonly ManualResetEvent m_timerReset = new ManualResetEvent(false);
    private readonly IWindowUIService m_uiService; 
    private Timer m_timer1;
    private int m_count;
    private object m_description;
    private object m_requestor;
    private bool m_retry;
    private DateTime m_startTime;

    #endregion

    #region Event Methods

    /// <summary>
    /// Invoked when Ignore failure button is clicked 
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void OnIgnoreFailureClicked(object sender, RoutedEventArgs e)
    {
        // Collapsing the countdown keeps the timeout close in CheckTimer from overwriting this
        // choice.
        this.Result = DialogResult.Ignore;
        m_timeoutButton.Visibility = Visibility.Collapsed;
        m_uiService.CloseModelDialog(this, this);
    }

    /// <summary>
    /// Used to set the data to be bound to the controls like Requestor , Description , Retry msg , Styles,operatorInput etc.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        m_retestFailureButton.IsEnabled = m_retry;
        Description = string.Empty;
        // Components and non-relative locator strings are described by the results adapter, so
        // PauseOnFailResultsAdapter must be set for them. Other objects use ToString, and null
        // gets a generic text naming the requestor.
        if (m_description is ITmComponent)
        {
            Description = (PauseOnFailResultsAdapter as IPauseOnFailResultsAdapter).GetDescription(m_requestor,
                                                                                                   m_description);
        }
        else if  (m_description is string && 
                           !LocatorManipulator.IsRelativeLocator((string)m_description))
        {
            Description = (PauseOnFailResultsAdapter as IPauseOnFailResultsAdapter).GetDescription(m_requestor, m_description);

        }
        else if (m_description != null)
        {
            Description = m_description.ToString();
        }
        else
        {
            Description = "Failure in the current run of " + m_requestor;
        }

        // "Item" is kept unless configuration key PauseOnFailDialog.ComponentName overrides it. A
        // TM component still on "Item" then takes its category name.
        string serviceName = "Item";
        if(m_requestor is IServiceProvider)
        {
            serviceName =
               (string)((m_requestor as IServiceProvider).GetService(typeof(IConfigurationDataService))as IConfigurationDataService).GetData(null, "PauseOnFailDialog.ComponentName", "Item");
        }
        else if (m_requestor is System.ComponentModel.IComponent && (m_requestor as System.ComponentModel.IComponent).Site != null)
        {
            serviceName =
                    (string)((m_requestor as System.ComponentModel.IComponent).Site.GetService(typeof(IConfigurationDataService)) as IConfigurationDataService).GetData(null, "PauseOnFailDialog.ComponentName", "Item");
        }

        if (m_requestor is ITmComponent && serviceName == "Item")
        {
            var attributes = TypeDescriptor.GetAttributes(m_requestor);
            if (attributes != null)
            {
                var attr = attributes[typeof(TmComponentCategoryAttribute)] as TmComponentCategoryAttribute;
                serviceName = attr.Category; //get names such as Instruments/Tests
            }
        }

        // An empty property name tells bindings that every property changed, so Description, set
        // above, is picked up.
        DataContext = this;
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
        }


        m_doNotPromptCheckBox.Content = string.Format(Properties.Resources.Culture,
                                                      Properties.Resources.PauseOnFailDialogIgnoreText, serviceName);
        
        if(Timeout == -1)
        {
            m_timeoutButton.Visibility = Visibility.Collapsed;
        }
        // Visibility of the countdown button is the countdown's state: collapsing it anywhere
        // stops the automatic close.
        if (m_timeoutButton.Visibility == Visibility.Visible)
        {
            // Integer division: 10000 ms shows "10 sec", and 2500 ms shows "2 sec".
            m_timeoutButton.Content = string.Format("This Dialog will close in {0} sec. Press this button to stop the timer.",
                                                    Timeout / 1000);
           
            // One-shot timer (period -1) fires once after Timeout ms. CheckTimer runs on its own
            // thread so the countdown text updates every second without blocking the UI.
            m_timer1 = new Timer(TimerElapsed, m_count, Timeout, -1);
            m_startTime = DateTime.Now;

            var t = new Thread(CheckTimer);
            t.Start();
        }
    }


    /// <summary>
    /// Invoked when Retest failure button is clicked 
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void OnRetestFailureClicked(object sender, RoutedEventArgs e)
    {
        this.Result = DialogResult.Retry;
        m_timeoutButton.Visibility = Visibility.Collapsed;
        m_uiService.CloseModelDialog(this, this);
    }

    /// <summary>
    /// Invoked when "Abort" button is clicked
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void OnAbortClicked(object sender, RoutedEventArgs e)
    {
        this.Result = DialogResult.Abort;
        m_timeoutButton.Visibility = Visibility.Collapsed;
        m_uiService.CloseModelDialog(this, this);
    }
    /// <summary>
    /// TimeOut
    /// </summary>
    public int Timeout { get; set; }


    private void OnAbortTimerButtonClicked(object sender, RoutedEventArgs e)
    {
        // The timer still fires, but with the button collapsed the dialog is no longer closed on
        // timeout.
        m_timeoutButton.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Timer callback, signals that the timeout has elapsed
    /// </summary>
    /// <param name="count"></param>
    private void TimerElapsed(object count)
    {
        // Releases the CheckTimer loop, which then performs the timeout close.
        m_timerReset.Set();
        m_timer1.Dispose();
        m_timer1 = null;
    }
    /// <summary>
    /// Checks the elapsed time
    /// </summary>
    protected virtual void CheckTimer()
    {
        while (!m_timerReset.WaitOne(1000, false))
        {
            // Seconds is the seconds component, not the total, which differs once Timeout exceeds
            // a minute.
            TimeSpan tS = m_startTime.AddMilliseconds(Timeout) - DateTime.Now;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => m_timeoutButton.Content = string.Format("This Dialog will close in {0} sec. Press this button to stop the timer.",tS.Seconds)));
        }
        Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
        {
            // Closes with Ignore only if no button was clicked and the countdown was not stopped.
            if (m_timeoutButton.Visibility == Visibility.Visible)
            {
                Result = DialogResult.Ignore;
                m_uiService.CloseModelDialog(this, this);
            }
        }));
    }
    #endregion
}
}
