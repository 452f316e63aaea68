/*
 * Shows message boxes, modal forms and error dialogs for callers on any thread, and forwards WPF
 * dispatching and hosting calls to an external IWindowUIService or to the parent WPF window's
 * dispatcher. Every ShowMessage and ShowDialog overload ends in one of two core methods. Each core
 * method raises a shared active-dialog counter, raises DialogActivating, arms a one-shot timer
 * that can close the form, and shows the dialog. It then lowers the counter and raises
 * DialogDeactivating in a finally block. When ShowDialogsOnMainThread is set and a Form owner is
 * known, the dialog work is marshaled onto that form's thread with Control.Invoke; otherwise it
 * runs on the caller's thread.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using Agilent.TMFramework.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;

using System.Runtime.InteropServices;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    [DesignerCategory("Code")]
    public class UIManager : TmServiceComponent, IUIService, IWindowUIService
	{
        #region External Implementation for WPF Windows

        /// <summary>
        /// When set, every WPF-related member below delegates to it and ignores ParentWpfWindow
        /// entirely.
        /// </summary>
        public IWindowUIService ExternalUIServiceImplementation { get; set; }

        /// <summary>
        /// Fallback for the WPF members: its Dispatcher is used when no external implementation is
        /// set, and if both are null each WPF member throws.
        /// </summary>
        public System.Windows.Window ParentWpfWindow { get; set; }

        #endregion

        #region Constructors

        public UIManager()
        {
            Initialize();
        }

        public UIManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            Initialize();
        }

        #endregion Constructors

        #region Implementation of WPF Window handling

        public System.Threading.SynchronizationContext UISynchronizationContext { get; set; }

        /// <summary>
        /// Blocks the calling thread until the action has run on the window's dispatcher thread at
        /// Normal priority; exceptions thrown by the action come back to the caller through
        /// Dispatcher.Invoke.
        /// </summary>
        public void SendOnUIThread(object requestor, Action action)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.SendOnUIThread(requestor, action);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");

            ParentWpfWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action);
            
        }
        public T SendOnUIThread<T>(object requestor, Func<T> function)
        {
            if (ExternalUIServiceImplementation != null)
            {
                return ExternalUIServiceImplementation.SendOnUIThread(requestor, function);                
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");

            // Dispatcher.Invoke(priority, Delegate) returns object, so the function's result is
            // cast or unboxed back to T here.
            return (T)ParentWpfWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, function);

        }
        /// <summary>
        /// Unlike SendOnUIThread, BeginInvoke only queues the action and returns at once, so the
        /// caller cannot observe when it finishes or what it throws.
        /// </summary>
        public void PostOnUIThread(object requestor, Action action)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.PostOnUIThread(requestor, action);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");

            ParentWpfWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }
        public bool HostInModalDialog(object requestor, System.Windows.FrameworkElement uiElement, string title, bool resizeable)
        {
            if (ExternalUIServiceImplementation != null)
            {
                return ExternalUIServiceImplementation.HostInModalDialog(requestor, uiElement, title, resizeable);
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");

            return false;
        }
        public void CloseModelDialog(object requestor, System.Windows.FrameworkElement uiElement)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.CloseModelDialog(requestor, uiElement);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");
        }
        public void HostHtmlInModelDialog(object requestor, System.Windows.FrameworkElement element, Uri uri, string title, bool resizeable)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.HostHtmlInModelDialog(requestor, element, uri, title, resizeable);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");
        }
        public void PrintHtmlContentInDialog(object requestor, System.Windows.FrameworkElement element)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.PrintHtmlContentInDialog(requestor, element);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");
        }
        public void UpdateHtmlContentInDialog(object requestor, Uri newUri, System.Windows.FrameworkElement element)
        {
            if (ExternalUIServiceImplementation != null)
            {
                ExternalUIServiceImplementation.UpdateHtmlContentInDialog(requestor, newUri, element);
                return;
            }
            if (ParentWpfWindow == null)
                throw new Exception("External Implementation of the Parent Window should be set");
        }
        #endregion Implementation of WPF Window handling

        #region Constants
        /// <summary>
        /// Win32 PlaySound flags: return immediately while the sound plays, and treat the pointer
        /// as a WAV image in memory; combined they give 5.
        /// </summary>
        private const UInt32 SND_ASYNC = 1;
        private const UInt32 SND_MEMORY = 4;
        private static readonly object s_soundLock = new object();
        /// <summary>
        /// Keeps the buffer of the latest asynchronous sound pinned after PlayWavResource returns,
        /// because PlaySound keeps reading that memory while it plays; static, so all instances
        /// share it.
        /// </summary>
        private static GCHandle s_soundHandle;
        #endregion

        #region Instance Variables

        /// <summary>
        /// Number of ShowMessage/ShowDialog calls currently between their increment and decrement;
        /// read by Active and passed into both dialog events.
        /// </summary>
        private int m_activeDialogCount;

        /// <summary>
        /// At most one of these two is non-null, because the ParentWindow and ParentWindowHandle
        /// setters each clear the other; only m_owner allows marshaling through Invoke.
        /// </summary>
        private Form m_owner;
        private IWin32Window m_ownerHandle;
	  
		private Hashtable m_StandardValues;
		private Hashtable m_Styles;

		#endregion Instance Variables

		#region Events

        public event DialogActionEventHandler DialogActivating;
        public event DialogDeactivatingEventHandler DialogDeactivating;

        #endregion Events

        #region Event handlers

        /// <summary>
        /// Runs on the calling thread before the dialog appears: it plays the chord sound, lets
        /// subscribers see the event, and then arms a TimedDialog for the form.
        /// </summary>
        private void OnDialogActivating(DialogActionEventArgs e)
        {
            if (Audible)
            {
                PlayWavResource("chord.wav");
            }

            if (DialogActivating != null)
                DialogActivating(this, e);

            // Read after subscribers ran. A Timeout property found on the dialog through
            // TypeDescriptor replaces it: a form exposing Timeout = 3000 is closed after 3 s even
            // when the service timeout is -1.
            int timeout = e.Timeout;

            // set the timoue to the dialog if it exists
            if ((e.Dialog != null) &&
                (TypeDescriptor.GetProperties(e.Dialog)["Timeout"] != null))
            {
                timeout = (int)TypeDescriptor.GetProperties(e.Dialog)["Timeout"].GetValue(e.Dialog);
            }

            // start the timed dialog so it will auto closeing
            new TimedDialog(e.Dialog, timeout);
        }

        private void OnDialogDeactivating(DialogDeactivatingEventArgs e)
        {
            if (DialogDeactivating != null)
                DialogDeactivating(this, e);
        }

        #endregion Event handlers

        #region Class implementation

        /// <summary>
        /// One-shot auto-close helper. With dueTime -1 (Timeout.Infinite) the timer never fires and
        /// the form stays open until someone closes it; with 5000 the callback runs on a
        /// thread-pool thread after 5 s.
        /// </summary>
        private class TimedDialog
        {
            private readonly object m_dialog;

            /// <summary>
            /// Set from FormClosed so that the callback does not try to close a form that has
            /// already been closed.
            /// </summary>
            public bool DialogDeactivated;

            System.Threading.Timer timer1;


            public TimedDialog(object dialog, int dueTime)
            {
                m_dialog = dialog;
                if (dialog is Form) (dialog as Form).FormClosed += delegate { DialogDeactivated = true; };

                StartTimer(dueTime);
            }

            private void StartTimer(int dueTime)
            {
                int initalCount = 0;
                // A period of Infinite makes the timer fire at most once.
                timer1 = new System.Threading.Timer(TimerElapsed, initalCount, dueTime, System.Threading.Timeout.Infinite);

            }

            private delegate void SimpleMethod();

            /// <summary>
            /// For message boxes the dialog is null, so firing only disposes the timer. For forms
            /// it polls every 10 ms until the form is visible or closed, because the timer can fire
            /// before ShowDialog has shown it. It then calls Close on the form's own thread through
            /// Control.Invoke, which blocks this pool thread until Close returns.
            /// </summary>
            private void TimerElapsed(object count)
            {
                // do a best effort to close the dialog.
                if ((m_dialog != null) && (m_dialog is Form))
                {

                    while ((m_dialog as Form).Visible == false && DialogDeactivated == false)
                    {  // wait until the dialog is visible or it gets deactivated
                        Thread.Sleep(10);
                    }
                    
                    if (DialogDeactivated == false)
                    {
                       (m_dialog as Form).Invoke(new SimpleMethod((m_dialog as Form).Close));
                    }

                }
                
                timer1.Dispose();
                timer1 = null;
            }
        }


        /// <summary>
        /// Sets the defaults that both constructors share; DetailedErrorDialog and
        /// ExceptionDialogWordWrap are not set here, so they start as false.
        /// </summary>
        private void Initialize()
        {
            m_Styles = new Hashtable();

            ShowDialogsOnMainThread = true;
            Audible = true;

            // Registers under both the concrete type and IUIService, so a lookup for either
            // returns this instance; skipped when the instance has no container.
            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(UIManager), this);
                ServiceContainer.AddService(typeof(IUIService), this);
            }
        }

        /// <summary>
        /// Lazy creation; the null check turns repeated calls into no-ops.
        /// </summary>
        private void InitializeStandardValues()
        {
            if (m_StandardValues != null)
                return;

            m_StandardValues = new Hashtable();

            m_StandardValues.Add("Units", new string[] { "Hz", "W", "dB", "dBm", "s", "V", "A", "Ohm" });
        }

        private void IncrementDialogCount()
        {
            // lock(this) serializes the counter updates made by dialogs shown from different
            // threads.
            lock (this)
            {
                m_activeDialogCount++;
            }
        }

        private void DecrementDialogCount()
        {
            lock (this)
            {
                m_activeDialogCount--;
            }
        }

        #endregion Class implementation

        #region Properties

        public bool ExceptionDialogWordWrap { get; set; }

        #endregion Properties

        #region IUIService Members

        private delegate DialogResult ShowDialogHandler(Form form);
        /// <summary>
        /// Delegate types that wrap the helper methods, because Control.Invoke needs a Delegate
        /// instance.
        /// </summary>
        private delegate DialogResult ShowMessageHandler(
					  string message,
					  string caption,
					  MessageBoxButtons buttons,
					  MessageBoxIcon icon,
					  MessageBoxDefaultButton defaultButton,
					  MessageBoxOptions options,
                      int timeout);
        private delegate object CreateDialogHandler(Type type);
        /// <summary>
        /// Win32 PlaySound from winmm, called here with a pointer to a WAV image in memory instead
        /// of a file name.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "PlaySound")]
        static extern bool PlaySound(IntPtr data, IntPtr hMod, uint dwFlags);

        public DialogResult ShowMessage(object requestor,
           string message,
           string caption,
           MessageBoxButtons buttons,
           MessageBoxIcon icon,
           MessageBoxDefaultButton defaultButton,
           MessageBoxOptions options)
        {
            // Uses the current TimeOut value, which is -1 by default and means the box is never
            // closed automatically.
            return ShowMessage(requestor, message, caption, buttons, icon, defaultButton, options, m_timeout);
        }

        public DialogResult ShowMessage(object requestor,
           string message,
           string caption,
           MessageBoxButtons buttons,
           MessageBoxIcon icon,
           MessageBoxDefaultButton defaultButton,
           MessageBoxOptions options,
           int timeout)
        {
            DialogResult result = DialogResult.None;

            try
            {
                // Incremented before the event so subscribers see a count that includes this
                // dialog: the first open dialog reports 1, and its deactivation reports 0.
                IncrementDialogCount();
                OnDialogActivating(new DialogActionEventArgs(requestor, m_activeDialogCount, null, timeout));

                // Marshaling needs a Form owner. A bare IWin32Window set through
                // ParentWindowHandle cannot Invoke, so in that case the box is shown on the
                // caller's thread.
                if (ShowDialogsOnMainThread && m_owner != null)
                {
                    result = (DialogResult)m_owner.Invoke(new ShowMessageHandler(ShowMessageHelper),
                                                          message,
                                                          caption,
                                                          buttons,
                                                          icon,
                                                          defaultButton,
                                                          options,
                                                          timeout);
                }
                else
                {
                    // -1 selects the standard MessageBox. Any other value goes to MessageBoxEx as
                    // an unsigned count, and Convert.ToUInt32 throws OverflowException for other
                    // negative values such as -2.
                    if (timeout == -1)
                        result = MessageBox.Show(
                                            GetDialogOwnerWindow(),
                                            message,
                                            caption,
                                            buttons,
                                            icon,
                                            defaultButton,
                                            options);
                    else
                    {
                        result = MessageBoxEx.Show(
                                GetDialogOwnerWindow(),
                                message,
                                caption,
                                buttons,
                                icon,
                                defaultButton,
                                options,
                                Convert.ToUInt32(timeout));

                    }
                }
                return result;
            }
            finally
            {
                // In finally so the counter and DialogDeactivating stay matched with the
                // activation even when showing throws; in that case the event reports
                // DialogResult.None.
                DecrementDialogCount();
                OnDialogDeactivating(new DialogDeactivatingEventArgs(requestor, result, m_activeDialogCount, null));
            }
        }

        public DialogResult ShowMessage( object requestor,
											string message, 
											string caption, 
											MessageBoxButtons buttons)
		{
			return ShowMessage(requestor, 
								message, caption, buttons, 
								MessageBoxIcon.None, 
								MessageBoxDefaultButton.Button1, 
								(MessageBoxOptions)0);
		}
	 
		public void ShowMessage( object requestor,
											string message, 
											string caption)
		{
			ShowMessage(requestor, 
						message, caption, 
						MessageBoxButtons.OK, 
						MessageBoxIcon.None, 
						MessageBoxDefaultButton.Button1,
						(MessageBoxOptions)0);
		}

        public void ShowMessage(object requestor, 
                                            string message, 
                                            string caption, 
                                            int timeout)
        {
            ShowMessage(requestor, 
                        message, 
                        caption, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.None, 
                        MessageBoxDefaultButton.Button1,
                        (MessageBoxOptions)0, 
                        timeout);
        }

        public void ShowMessage(object requestor, string message)
		{
			ShowMessage(requestor,
						message, 
						String.Empty, 
						MessageBoxButtons.OK, 
						MessageBoxIcon.None, 
						MessageBoxDefaultButton.Button1,
						(MessageBoxOptions)0);

		}

        public DialogResult ShowDialog(object requestor,
            System.Windows.Forms.Form form, 
            int timeout)
        {
            // Checked before the counter and the events change, so a null form leaves no unmatched
            // activation behind.
            if (form == null)
                throw new ArgumentNullException("form");

            DialogResult result = DialogResult.None;
            try
            {

                IncrementDialogCount();
                OnDialogActivating(new DialogActionEventArgs(requestor, m_activeDialogCount, form, timeout));

                if (ShowDialogsOnMainThread && m_owner != null)
                {
                    // ShowDialogHelper runs on the owner's thread and shows the form modally over
                    // GetDialogOwnerWindow.
                    result = (DialogResult)m_owner.Invoke(new ShowDialogHandler(ShowDialogHelper), form);
                }
                else
                {
                    result = form.ShowDialog(GetDialogOwnerWindow());
                }
                return result;
            }
            finally
            {

                DecrementDialogCount();
                OnDialogDeactivating(new DialogDeactivatingEventArgs(requestor, result, m_activeDialogCount, form));
            }
        }

        public DialogResult ShowDialog(object requestor,
            Form form)
        {
            return ShowDialog(requestor, form, m_timeout);
        }

        public object CreateDialog(object requestor, Type dialogType)
        {
            if (dialogType == null)
                throw new ArgumentNullException("dialogType");

            // Goes through Invoke so the dialog is constructed on the owner's thread when
            // marshaling applies; Activator.CreateInstance needs a public parameterless
            // constructor.
            return Invoke(new CreateDialogHandler(CreateDialogHelper), new object[] { dialogType });
        }

        public object Invoke(Delegate method, object[] args)
        {
            if (ShowDialogsOnMainThread && m_owner != null)
            {
                return m_owner.Invoke(method, args);
            }
            // Without marshaling, the delegate runs synchronously on the caller's thread through
            // reflection, so its exceptions arrive wrapped in TargetInvocationException.
            return method.Method.Invoke(method.Target, args);
        }

        public IWin32Window GetDialogOwnerWindow()
        {
            return ParentWindowHandle;
        }


		#endregion // End IUIService Members

	
        #region IWindowUIService Members
	 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [Browsable(false)]
	    public IWin32Window ParentWindowHandle
	    {
		    // Prefers the Form owner and falls back to the raw handle. If the handle is also null,
		    // dialogs are shown without an explicit owner.
		    get 
            {
                if (m_owner != null)
                    return m_owner;

                return m_ownerHandle;

            }
		    set 
		    { 
			    // Clearing the Form turns off the marshaled path in ShowMessage, ShowDialog and
			    // Invoke.
			    m_owner = null;
			    m_ownerHandle = value;

		    }
	
	    }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [Browsable(false)]
	    public Form ParentWindow
	    {
		      get { return m_owner; }
		      set 
		      { 
			      m_owner = value;
			      m_ownerHandle = null;
			
		      }
	    }

		
		[DefaultValue(true)]
		public bool ShowDialogsOnMainThread { get; set; }

		[DefaultValue(true)]
		[Description("Turns ON/OFF the sound when a dialog is shown")]
		public bool Audible { get; set; }


        /// <summary>
        /// -1 means wait without limit; the overloads that take no timeout use this value.
        /// </summary>
        private int m_timeout = -1;

        [Description("Gets or sets the timeout (ms) for dialogs and message boxes after which the default action is taken. A value of -1 indicates an infinite waiting period, which results in the dialog remaining open until the user explicitly closes it.")]
        [DefaultValue(-1)]
		public int TimeOut
		{
			get { return m_timeout; }
			set { m_timeout = value; }
		}



        [DefaultValue(true)]
        [Description("Gets or Sets whether the Error dialog should display detail information or just the message")]
        public bool DetailedErrorDialog { get; set; }

		public bool Active
		{
			// True while any ShowMessage or ShowDialog call is in progress on any thread.
			get { return (m_activeDialogCount > 0); }
		}


		public DialogResult ShowError(object requestor, string message)
		{
			return ShowExceptionDialog(requestor, message, null, this.TimeOut);
		}

		public DialogResult ShowError(object requestor, Exception ex, string message)
		{
            return ShowExceptionDialog(requestor, message, ex, this.TimeOut);
		}

		public DialogResult ShowError(object requestor, Exception ex)
		{
			return ShowExceptionDialog(requestor,String.Empty, ex, this.TimeOut);
		}
        public DialogResult ShowError(object requestor, Exception ex, string message, int timeout)
        {
            return ShowExceptionDialog(requestor, message, ex, timeout);
        }
        [Browsable(false)]
        public IDictionary Styles
        {
            get { return m_Styles; }
        }

		
		[Browsable(false)]
		public IDictionary StandardValues
		{
			// Built on first read, so the Units entry is present before any caller sees the
			// dictionary.
			get 
			{ 
				if (m_StandardValues == null)
					InitializeStandardValues();
				
				return m_StandardValues; 
			}
		}

		#endregion IWindowUIService Members

		#region Support Methods


		/// <summary>
		/// Makes the same choice on -1 as ShowMessage, repeated here because this body runs on the
		/// owner's thread after Control.Invoke.
		/// </summary>
		private DialogResult ShowMessageHelper(string message,
			string caption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon,
			MessageBoxDefaultButton defaultButton,
			MessageBoxOptions options,
            int timeout)
		{
            if (timeout == -1)
                return MessageBox.Show(GetDialogOwnerWindow(), message, caption, buttons, icon, defaultButton, options);
            else
                return MessageBoxEx.Show(GetDialogOwnerWindow(), message, caption, buttons, icon, defaultButton, options, Convert.ToUInt32(timeout));
		}

		private DialogResult ShowDialogHelper(Form form)
		{
			return form.ShowDialog(GetDialogOwnerWindow());
		}

		private object CreateDialogHelper(Type type)
		{
			return Activator.CreateInstance(type);
		}

		private DialogResult ShowExceptionDialog(object requestor, string message, Exception ex, int timeout)
		{

		    // The detailed path picks the ExceptionDialog constructor from the inputs present:
		    // message only, exception only, or both.
		    if (this.DetailedErrorDialog)
		    {
		        ExceptionDialog dialog = null;
		        if (ex == null && message != String.Empty)
		        {
		            dialog = new ExceptionDialog(message);
		        }
		        else if (message == String.Empty && ex != null)
		        {
		            dialog = new ExceptionDialog(ex);
		        }
		        else
		        {
		            dialog = new ExceptionDialog(ex, message);
		        }

                // Carries the InitialLayout of one error dialog into the next. It is stored back
                // after the modal call returns, and the shared Styles dictionary and word-wrap
                // setting are passed in.
                dialog.InitialLayout = m_errorDialogInitialLayout;
                dialog.Styles = this.Styles;
                dialog.WordWrap = ExceptionDialogWordWrap;
                ShowDialog(requestor, dialog, timeout);
                
                m_errorDialogInitialLayout = dialog.InitialLayout;

                // Returns the form's own DialogResult property, not the value returned by
                // ShowDialog.
                return dialog.DialogResult;
            }
		    // Plain path: an Abort/Retry/Ignore box with a Hand icon and Ignore (Button3) as the
		    // default button. When both inputs are given, the texts are joined directly, so "Port
		    // busy" and "retrying" give "Port busyretrying".
		    if (ex == null && message != String.Empty)
                return ShowMessage(requestor, message, "Exception Message", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button3, (MessageBoxOptions)0);
		    if (message == String.Empty && ex != null)
                return ShowMessage(requestor, ex.Message, "Exception Message", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button3, (MessageBoxOptions)0);
            else
                return ShowMessage(requestor, ex.Message + message, "Exception Message", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button3, (MessageBoxOptions)0);
			
		
		}
		#endregion Support Methods


        #region Private
		private object m_errorDialogInitialLayout;
		#endregion Private

		#region Sounds

		/// <summary>
		/// Plays the internal wav with 
		/// the given resource file name from
		/// this this assembly.
		/// </summary>
        /// <param name="wavResourceFile">the name ot the wave file to play</param>
		public static void PlayWavResource(string wavResourceFile)
		{
			// The resource name is the assembly name plus a fixed namespace and the file name, so
			// assembly Asm and chord.wav give Asm.RuntimeServices.UIService.chord.wav; a missing
			// resource returns silently.
			string ResourceName = Assembly.GetExecutingAssembly().GetName().Name;
			ResourceName += ".RuntimeServices.UIService";
			Stream s = Assembly.GetExecutingAssembly().
				GetManifestResourceStream(ResourceName + "." + wavResourceFile);
			
			if (s == null) return;
			byte[] byData = new byte[s.Length]; 
			s.Read(byData, 0, (int)s.Length);
			// Pins the new buffer, starts playback from it, and only then frees the previous
			// handle and keeps the new one, so only the latest sound's buffer stays pinned. The
			// lock stops two threads from freeing or overwriting the same static handle.
			lock (s_soundLock)
			{
				GCHandle handle = GCHandle.Alloc(byData, GCHandleType.Pinned);
				PlaySound(handle.AddrOfPinnedObject(), System.IntPtr.Zero , SND_ASYNC | SND_MEMORY);
				if (s_soundHandle.IsAllocated) s_soundHandle.Free();
				s_soundHandle = handle;
			}
		}

		#endregion Sounds
	}

    // ONLY contains the ExceptionDialog Values.
    [Serializable]
    public class DialogInitialLayout
    {
        /// <summary>
        /// Only settable values, and [Serializable] lets the whole layout be stored and restored as
        /// one object.
        /// </summary>
        public Size InitialSize { get; set; }
        public Point InitialLocation { get; set; }
        public SizeF AutoScaleBaseSize { get; set; }

    }
}
