using System;
using System.Collections;
using System.Linq;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// Manages responding to PauseOnFail checks, and keeps track of Test Status values.
	/// </summary>
	public class TestStatusManager : Agilent.TMFramework.ComponentModel.Services.Utility.TmServiceComponent, ITestStatusService
	{
		#region Public Properties

		/// <summary>
		/// Defines what conditions the Pause On Fail dialog should be activated.
		/// <para>
		/// None</para>
		/// <para>
		/// Allows no "action" regardless of any policy settings.</para>
		/// <para>
		/// OnError</para>
		/// <para>
		/// Only allows the "action" specified due to an error occuring.</para>
		/// <para>
		/// OnFail</para>
		/// <para>
		/// Only allows the "action" due to a component requesting pause on fail.</para>
		/// <para>
		/// All</para> 
		/// <para>
		/// Allows any other settings to determine when and what "action" will be taken.</para>
		/// </summary>
		[Description("Defines what conditions the Pause On Fail dialog should be activated")]
		[DefaultValue(PauseOnFailActivation.All)]
		public PauseOnFailActivation PauseOnFailActivation
		{
			get { return m_Activation; }
			set { m_Activation = value; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the call to <see cref="Agilent.TMDeveloper.ComponentModel.ITestStatusService.CheckOnFail(object, object, bool)">CheckOnFail()</see> returns a value indicating that a test should be repeated.
		/// If <see cref="PauseOnFailActivation"/> is not set to <see cref="Agilent.TMDeveloper.ComponentModel.Services.Runtime.PauseOnFailActivation.None"/> then the dialog box is automatically activated and prompts the user.
		/// If it is set to <see cref="Agilent.TMDeveloper.ComponentModel.Services.Runtime.PauseOnFailActivation.None"/>, the value of this property is returned by 
		/// <see cref="Agilent.TMDeveloper.ComponentModel.ITestStatusService.CheckOnFail(object, object, bool)">CheckOnFail()</see> without activating a dialog box.
		/// </summary>
		[Description("The default value for retry if the Pause On Fail dialog is suppressed")]
		[DefaultValue(false)]
		public bool RetryOnFailure
		{
			get { return m_RetryOnFailure; }
			set { m_RetryOnFailure = value; }
		}

		/// <summary>
		/// Gets and sets an timeout for the PauseOnFail Dialog.
		/// </summary>
		[Description("Gets and sets an timeout for the PauseOnFail Dialog."), DefaultValue(-1)]
		public int PauseOnFailTimeout
		{
			get { return m_pauseOnfailTimeout; }
			set { m_pauseOnfailTimeout = value; }
		}


		/// <summary>
		/// Gets and sets the layout of the PauseOnFail Dialog.
		/// </summary>
		[Description("The Layout of the Dialog that should be provided to the PauseOnFail Dialog"), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object PauseOnFailDialogLayout
		{
			get { return m_initialLayout; }
			// The `as` cast stores null for any value that is not a DialogInitialLayout, and it
			// does so without throwing.
			set { m_initialLayout = value as DialogInitialLayout; }
		}

		public bool WordWrap
		{
			get;
			set;
		}


		/// <summary>
		/// Gets or Sets the Checkbox "Don't show dialog again" from the PauseOnFail
		/// dialog be visible and to the user.
		/// </summary>
		/// <value><c>true</c> if the check box should be shown.</value>
		[DefaultValue(true)]
		public bool ShowCheckBox
		{
			get { return m_visible; }
			set { m_visible = value; }
		}

		/// <summary>
		/// Gets or Sets the "Ok" button only option from the PauseOnFail
		/// dialog.
		/// </summary>
		/// <value><c>true</c> if only the okay button should be shown.</value>
		[DefaultValue(false)]
		public bool ShowOnlyOk
		{
			get;
			set;
		}
        #endregion

		/// <summary>
		/// Clears all Ingore responses due to the user setting the check box on the 
		/// Pause On Fail dialog.
		/// </summary>
		public void ClearAllIgnoreResponses()
		{
            m_pauseOnFailIgnore.Clear();
		}

		#region private members

		private bool m_visible = true;

        /// <summary>
        /// Maps a request key to the dialog's "don't show again" flag. It is filled only by
        /// CheckOnFailInternal and emptied only by ClearAllIgnoreResponses.
        /// </summary>
        private readonly Hashtable m_pauseOnFailIgnore =new Hashtable();

		private PauseOnFailActivation m_Activation;
		private int m_pauseOnfailTimeout = -1;
		private object m_initialLayout;
		private bool m_RetryOnFailure;


		private IPauseOnFailDialog m_pauseOnFailDialog;
		private ResultsAdapter m_pauseOnFailResultsAdapter;
		
		#endregion


		
		/// <summary>
		/// Returns an <see cref="IPauseOnFailDialog"/> as defined by the DialogType policy for the instance.
		/// </summary>
		/// <returns>An <see cref="IPauseOnFailDialog"/> object.</returns>
		private IPauseOnFailDialog GetPauseOnFailDialog()
		{
			// The dialog is created lazily and cached until CheckOnFailInternal clears it, so
			// every failure gets a freshly built dialog.
			if(m_pauseOnFailDialog == null)
			{
				string strDialogType = (string)GetPolicy(null, "PauseOnFail.DialogType", typeof(PauseOnFailDialog).AssemblyQualifiedName);
				
				// Type.GetType needs an assembly-qualified name for types outside the calling
				// assembly and mscorlib. An unresolved name yields null, and the built-in dialog
				// is used below.
				Type t = Type.GetType(strDialogType);

				////if it exists
				IUIService uiService = (IUIService)GetService(typeof(IUIService));
				if(t != null && t.GetInterfaces().Contains(typeof(IPauseOnFailDialog)) && uiService != null)
				{
					// Is it a form?
					if(typeof(Form).IsAssignableFrom(t))
					{
						m_pauseOnFailDialog = uiService.CreateDialog(null, t) as IPauseOnFailDialog;
					}
					//No it's not a form.
					else
					{
						// We most likely have a dialog attached to a visual studio user control,
						// so we need to create the object on the UI thread so that it will be
						// Thread safe and we can actually create and show the form.
						((IWindowUIService)uiService).SendOnUIThread(this, () => 
						{ 
							// A non-Form dialog type must have a constructor that takes the
							// IUIService. It is built on the UI thread.
							m_pauseOnFailDialog = Activator.CreateInstance(t, uiService) as IPauseOnFailDialog;
						});
					}
				}

				if(m_pauseOnFailDialog == null)
				{
					m_pauseOnFailDialog = uiService.CreateDialog(null, typeof(PauseOnFailDialog)) as IPauseOnFailDialog;
				}

				var propDesc = TypeDescriptor.GetProperties(m_pauseOnFailDialog);
				// The timeout is set through TypeDescriptor, so any dialog type that exposes a
				// Timeout property receives it. Types without one are skipped silently.
				if (propDesc["Timeout"] != null)
				{
					propDesc["Timeout"].SetValue(m_pauseOnFailDialog, this.PauseOnFailTimeout);
				}

				m_pauseOnFailDialog.InitialLayout = m_initialLayout;
			}

            // These assignments run on every call, not only on creation. The display options are
            // applied only to the built-in PauseOnFailDialog.
            m_pauseOnFailDialog.PauseOnFailResultsAdapter = GetPauseOnFailResultsAdapter();
            if (m_pauseOnFailDialog is PauseOnFailDialog)
            {
                (m_pauseOnFailDialog as PauseOnFailDialog).WordWrap = WordWrap;
                (m_pauseOnFailDialog as PauseOnFailDialog).ShowCheckBox = ShowCheckBox;
                (m_pauseOnFailDialog as PauseOnFailDialog).ShowOnlyOk = ShowOnlyOk;
            }
			return m_pauseOnFailDialog; 
		}

		private ResultsAdapter GetPauseOnFailResultsAdapter()
		{
			if(m_pauseOnFailResultsAdapter == null)
			{
				string strResultsAdapterType = (string)GetPolicy(null, "PauseOnFail.ResultsAdapter", typeof(PauseOnFailResultsAdapter).AssemblyQualifiedName);

				Type t = Type.GetType(strResultsAdapterType);

				//if it exists
				if(t != null && t.IsSubclassOf(typeof(ResultsAdapter)))
				{
					m_pauseOnFailResultsAdapter =Activator.CreateInstance(t) as ResultsAdapter;
				}
				
				if(m_pauseOnFailResultsAdapter == null)
				{
					m_pauseOnFailResultsAdapter = new PauseOnFailResultsAdapter();
				}
			}
			return m_pauseOnFailResultsAdapter;			
		}

		#region ITestStatusService Members

		bool ITestStatusService.CheckOnFail(object requestor)
		{
			//If no action, just return the policy value 
			if(PauseOnFailActivation != PauseOnFailActivation.All)
			{
				return m_RetryOnFailure;
			}
			
			return CheckOnFailInternal(requestor, requestor, true);
		}

		bool ITestStatusService.CheckOnError(object requestor, Exception exception, bool retry)
		{
			//If no action, just return the policy value 
			if(PauseOnFailActivation == PauseOnFailActivation.None)
			{
				return m_RetryOnFailure;
			}

			return CheckOnErrorInternal(requestor, exception, retry);
		}

		bool ITestStatusService.CheckOnFail(object requestor, object description, bool retry)
		{
			//If no action, just return the policy value 
			if(PauseOnFailActivation != PauseOnFailActivation.All)
			{
				return m_RetryOnFailure;
			}

			// An empty string description falls back to the requestor as the description. Null and
			// non-string descriptions are passed through unchanged.
			if(description is string && (string)description == string.Empty)
			{
				return CheckOnFailInternal(requestor, requestor, retry);
			}
			return CheckOnFailInternal(requestor, description, retry);
		}

		private bool CheckOnErrorInternal(object requestor, Exception exception, bool retry)
		{
			// When this policy is false, errors always continue (return false). DefaultAction is
			// not consulted here.
			bool bln_action = (bool)GetPolicy(requestor, "PauseOnFail.Action", true);
			if(bln_action)
			{
				IUIService uiService = (IUIService)GetService(typeof(IUIService));
				DialogResult dlg = uiService.ShowError(requestor, exception);
				// Any result other than Abort, Retry or Ignore falls through and continues.
				switch(dlg)
				{
					case DialogResult.Abort :
						throw new AbortedException("Aborted from the Pause on Fail dialog");
					case DialogResult.Retry:
						return true;
					case DialogResult.Ignore:
						return false;
				}
			}
			return false;
		}

		private bool CheckOnFailInternal(object requestor, object description, bool retry) 
		{
			bool bln_Ignore = false;

			// Ignore state is keyed by Locator for components and by ToString otherwise.
			// Requestors whose strings match share one ignore entry.
			string requestKey = requestor.ToString();			
			if(requestor is ITmComponent)
			{
				requestKey = (requestor as ITmComponent).Locator;
			}
			
			if(m_pauseOnFailIgnore.Contains(requestKey))
			{
				bln_Ignore = (bool)m_pauseOnFailIgnore[requestKey];
			}

			// Once the user has ticked "don't show again", this requestor gets RetryOnFailure with
			// no dialog until ClearAllIgnoreResponses is called.
			if(bln_Ignore)
			{
				return m_RetryOnFailure;
			}

			bool bln_action = (bool)GetPolicy(requestor, "PauseOnFail.Action", true);
			if(bln_action)
			{
				IUIService uiService = (IUIService)GetService(typeof(IUIService));
				
				//This puts the description and other data not bound to a layout into the object.
				GetPauseOnFailDialog().SetDialogData(requestor, description, retry, uiService.Styles);
				// The extra title is used only when a WPF UserControl is hosted.
				string additionalTitle = string.Empty;
				if (requestor is TmComponent)
					additionalTitle = (requestor as TmComponent).ReportingName;

				GetPauseOnFailDialog().InitialLayout = m_initialLayout;
				
				object dlg = this.GetPauseOnFailDialog();
				DialogResult dR = DialogResult.None;
				
				// A Form is shown through the UI service, and a WPF UserControl is hosted modally
				// on the UI thread. Any other dialog type leaves dR as None, which continues.
				if(dlg is Form)
				{
					dR = uiService.ShowDialog(requestor, dlg as Form);
				}
				else if(dlg is System.Windows.Controls.UserControl)
				{
					// So its not a form, so we need to use a different dialog hosting option.
					((IWindowUIService)uiService).SendOnUIThread(this, ()=>
						{
							(dlg as PauseOnFailUserControl).Timeout = this.PauseOnFailTimeout;
							((IWindowUIService)uiService).HostInModalDialog(requestor, dlg as System.Windows.Controls.UserControl, additionalTitle, false);
							// The result is copied out of the control inside the UI-thread
							// callback.
							dR = (dlg as PauseOnFailUserControl).Result;
						});
				}

				// Hashtable.Add throws on a duplicate key, so an existing entry is removed first.
				if(m_pauseOnFailIgnore.Contains(requestKey))
				{
					m_pauseOnFailIgnore.Remove(requestKey);
				}

				m_pauseOnFailIgnore.Add(requestKey, GetPauseOnFailDialog().NotShowAgain);
				// Layout changes made by the user carry over to the next dialog.
				m_initialLayout = GetPauseOnFailDialog().InitialLayout;

                // Dropping the cache makes the next failure rebuild the dialog, rereading the
                // DialogType policy and the current timeout.
                m_pauseOnFailDialog = null;
				
				// Only Abort throws AbortedException. Retry repeats the test, and OK and every
				// other result continue.
				switch(dR)
				{
					case DialogResult.Abort :
						throw new AbortedException("Aborted from the Pause on Fail dialog");
					case DialogResult.Retry:
						return true;
					case DialogResult.OK:
						return false;
					default:
						return false;
				}
			}

			// With the dialog disabled by policy, DefaultAction decides without any UI. It
			// defaults to Continue.
			PauseOnFailActions pauseOnFailAction = (PauseOnFailActions)GetPolicy(requestor, "PauseOnFail.DefaultAction", PauseOnFailActions.Continue);
			switch(pauseOnFailAction)
			{
				case PauseOnFailActions.Abort:
					throw new AbortedException("Aborted from the Pause on Fail dialog");
				case PauseOnFailActions.Retry:
					return true;
				case PauseOnFailActions.Continue:
					return false;
			}
			return false;
		}

		#endregion

		#region ITestStatusProvider Members

		/// <summary>
		/// All status members delegate to the provider created in Initialize.
		/// </summary>
		[Browsable(false)]
		public ICollection<string> StatusKeys
		{
			get
			{
				return m_TestStatusProvider.StatusKeys;
			}
		}

		[Browsable(false)]
		public System.Collections.Generic.Dictionary<string, TestStatusProvider.Status> Statuses
		{
			get
			{
				return m_TestStatusProvider.Statuses;
			}
		}

		public Outcome GetStatus(object caller, string testStatusKey)
		{
			return m_TestStatusProvider.GetStatus(caller, testStatusKey);
		}

		public void SetStatus(object caller, string testStatusKey, Outcome status)
		{
			m_TestStatusProvider.SetStatus(caller, testStatusKey, status);
		}

		public void ClearStatus(object caller, string testStatusKey, bool clearSubstatuses)
		{
			m_TestStatusProvider.ClearStatus(caller, testStatusKey, clearSubstatuses);
		}

		public bool IsStatusDefined(object caller, string testStatusKey)
		{
			return m_TestStatusProvider.IsStatusDefined(caller, testStatusKey);
		}

	
		/// <summary>
		/// Handlers are stored on the provider, so the provider is what keeps subscribers alive.
		/// </summary>
		public event TestStatusChangedHandler TestStatusChanged
		{
			add
			{
				m_TestStatusProvider.TestStatusChanged += value;
			}
			remove
			{
				m_TestStatusProvider.TestStatusChanged -= value;
			}
		} 

		#endregion

		private TestStatusProvider m_TestStatusProvider;

		/// <summary>
		/// Obsolete.
		/// </summary>
		/// <remarks>Please contact T&amp;M Developer support if you are usign this class.</remarks>
		[Obsolete("Please contact T&amp;M Developer support if you are usign this class.", false)]
		public class PolicyData : Agilent.TMDeveloper.ComponentModel.Utility.PolicyData
		{
	
			public PolicyData(object owner) : base(owner)
			{ }

			[PolicyKey("PauseOnFail.DialogType")]
			/// <summary>
			/// The dialog type to show the PauseOnFail messages.
			/// </summary>
			[Description("The dialog type to show the PauseOnFail messages."), DefaultValue("Agilent.TMDeveloper.ComponentModel.Services.Utility.PauseOnFailDialog")]
			public string DialogType
			{
				get
				{
					return (string)GetPolicy("DialogType");
				}
			}

			[PolicyKey("PauseOnFail.ResultsAdapter")]
			[DefaultValue("Agilent.TMDeveloper.ComponentModel.Services.Utility.PauseOnFailResultsAdapter")]
			/// <summary>
			/// The ResultsAdapter type to get the PauseOnFail description.
			/// </summary>
			[Description("The ResultsAdapter type to get the PauseOnFail description.")]
			public string ResultsAdapter
			{
				get
				{
					return (string)GetPolicy("ResultsAdapter");

				}
			}

			[PolicyKey("PauseOnFail.Action")]
			/// <summary>
			/// Whether an action should be performed for PauseOnFail.
			/// </summary>
			[Description("Whether an action should be performed for PauseOnFail."), DefaultValue(true)]
			public bool Action
			{
				get
				{
					return (bool)GetPolicy("Action");
				}
			}

			[PolicyKey("PauseOnFail.LocalAction")]
			/// <summary>
			/// Whether a Local action should be performed instead of action specified in
			/// PauseOnFail Dialog.
			/// </summary>
			[Description("Whether a Local action should be performed instead of action specified in PauseOnFail Dialog."), DefaultValue(false)]
			public bool LocalAction
			{
				get
				{
					return (bool)GetPolicy("LocalAction");
				}
			}
			
			[PolicyKey("PauseOnFail.DefaultAction")]
			/// <summary>
			/// What action should be performed for PauseOnFail.
			/// </summary>
			[Description("What action should be performed for PauseOnFail."), DefaultValue(PauseOnFailActions.Continue)]
			public PauseOnFailActions DefaultAction
			{
				get
				{
					return (PauseOnFailActions)GetPolicy("DefaultAction");
				}
			}

		
		}

		protected PolicyData Policies
		{
			get
			{
				// Policies are created lazily through the virtual CreatePolicies. An override
				// returning another PolicyData type makes this property return null.
				if(m_Policies == null)
					m_Policies = CreatePolicies();

				return m_Policies as PolicyData;
			}
		}

		protected virtual Agilent.TMDeveloper.ComponentModel.Utility.PolicyData CreatePolicies()
		{
			return new PolicyData(this);
		}

		///<summary>
		///Gets all the properties available in this class.
		///</summary>
		///
		///<returns>
		///Returns <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing all the properties included.
		///</returns>
		///
		///<param name="sp">An <see cref="T:System.IServiceProvider"/> to provide services to identify the individual policies.</param>
		public static PropertyDescriptorCollection GetAllPolicies(IServiceProvider sp)
		{
			// A temporary PolicyData owned by the service provider is used only to enumerate
			// policy properties.
			return PolicyData.GetAllPolicies(new PolicyData(sp));
		}

		private Agilent.TMDeveloper.ComponentModel.Utility.PolicyData m_Policies;
				


		public TestStatusManager()
		{
			Initialize();
		}

		public TestStatusManager(IServiceContainer serviceContainer) : base(serviceContainer)
		{
			Initialize();
		}

        private void Initialize()
		{
			m_TestStatusProvider = new TestStatusProvider(this);

			if (ServiceContainer != null)
			{
				// No reason for user to override this service.
				// Any user override of this service will be ignored by the system at large.
				ServiceContainer.AddService(typeof(TestStatusManager), this);
				ServiceContainer.AddService(typeof(ITestStatusService), this);
			}



            ResultsManager resultsManager = ServiceContainer.GetService(typeof(ResultsManager)) as ResultsManager;
            if (resultsManager != null)
            {
                // Registering the adapter here creates the cached instance early. The
                // ResultsManager and the dialog therefore share the same adapter object.
                resultsManager.Adapters.Add(GetPauseOnFailResultsAdapter(), "PauseOnFailResultsAdapter");
            }
            
		}

	}
}
