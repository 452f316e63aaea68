using System;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using System.ComponentModel.Design;
using System.ComponentModel;


namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// The RunInfoManager component implements the IRunInfoService interface which defines a
    /// component that allows tracking and management of test run information.
    /// </summary>
    [DesignerCategory("Code")]
    public class RunInfoManager :
        TmServiceComponent, IRunInfoService
    {
        #region Private Members.....

        /// <summary>
        /// Member containing the run information provider
        /// </summary>
        private RunInfoProvider m_runInformatioProvider;
        #endregion

        #region CreateInstance methods....

        /// <summary>
        /// Constructor.
        /// </summary>
        public RunInfoManager()
            :
            base()
        {
            // create an instance of the data manager
            this.m_runInformatioProvider = new RunInfoProvider(this);
            // Matches the DefaultValue on RootFieldPath, so the designer treats a new instance as
            // unchanged and does not write the property out.
            this.m_runInformatioProvider.RootFieldPath = LocatorManipulator.LocatorRoot;

            // add ourselves as a service
            if (this.ServiceContainer != null)
            {
                // The provider is configured before registration, so a consumer that resolves the
                // service right away gets a ready provider. Nothing is registered when the base
                // class leaves ServiceContainer null.
                this.ServiceContainer.AddService(typeof(IRunInfoService), this);
                // Registered under both the interface and the concrete type, so a lookup by either
                // key returns this same instance.
                this.ServiceContainer.AddService(typeof(RunInfoManager), this);
            }
        }

        /// <summary>
        /// Constructor that allows the caller to specify a service container
        /// other than the one automatically created by the base class.
        /// </summary>
        public RunInfoManager(IServiceContainer serviceContainer)
            :
            base(serviceContainer)
        {
            // create an instance of the data manager
            this.m_runInformatioProvider = new RunInfoProvider(this);
            // Same setup as the parameterless constructor; keep the two in step when changing
            // either.
            this.m_runInformatioProvider.RootFieldPath = LocatorManipulator.LocatorRoot;

            // add ourselves as a service
            if (this.ServiceContainer != null)
            {
                // Registration depends on ServiceContainer after base construction; if it is null,
                // callers need a direct reference.
                this.ServiceContainer.AddService(typeof(IRunInfoService), this);
                this.ServiceContainer.AddService(typeof(RunInfoManager), this);
            }
        }

        #endregion

        #region Dispose methods.....

        /// <summary>
        /// Dispose method for cleaning up when process is complete
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The provider is released only on an explicit dispose, not on the finalizer path.
            if (disposing)
            {
                // dispose of the run information provider
                this.m_runInformatioProvider.Dispose();
                // After this, every member below that forwards to the provider throws
                // NullReferenceException, so the manager must not be used once disposed.
                this.m_runInformatioProvider = null;
            }

            // Runs on both paths so the base component always gets to release its own resources.
            base.Dispose(disposing);
        }

        #endregion

        #region IRunInfo Implementation....

        /// <summary>
        /// Provides control over the root field path for notation purposes.
        /// </summary>
        [DefaultValue(LocatorManipulator.LocatorRoot)]
        public string RootFieldPath
        {
            get { return this.m_runInformatioProvider.RootFieldPath; }
            set { this.m_runInformatioProvider.RootFieldPath = value; }
        }

        /// <summary>
        /// The unique identifier that is associated with a test run.
        /// </summary>
        [Browsable(false)]
        public Guid RunId
        {
            get
            {
                return this.m_runInformatioProvider.RunId;
            }
        }

        /// <summary>
        /// Provides the value of the current field path. This can
        /// also be specified initially to force writes to be relative
        /// to a locator other than the default general results.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(LocatorManipulator.LocatorRoot)]
        public string CurrentFieldPath
        {
            // Hidden from designer serialization, so a value set here exists only at run time and
            // never reaches designer-generated code.
            get { return this.m_runInformatioProvider.CurrentFieldPath; }
            set { this.m_runInformatioProvider.CurrentFieldPath = value; }
        }

        /// <summary>
        /// Tracks connection off requestor for locator.
        /// </summary>
        public void TrackConnection(Object requestor, Object connection)
        {
            // The tracking calls only forward to the provider; this class adds no argument checks,
            // so null requestors or items are handled by the provider.
            this.m_runInformatioProvider.TrackConnection(requestor, connection);
        }

        /// <summary>
        /// Tracks equipment off requestor for locator.
        /// </summary>
        public void TrackEquipment(Object requestor, Object equipment)
        {
            this.m_runInformatioProvider.TrackEquipment(requestor, equipment);
        }

        /// <summary>
        /// Tracks component off requestor for locator.
        /// </summary>
        public void TrackComponent(Object requestor, Object component)
        {
            this.m_runInformatioProvider.TrackComponent(requestor, component);
        }

        /// <summary>
        /// Tracks data off requestor for locator.
        /// </summary>
        public void TrackData(Object requestor, Object data)
        {
            this.m_runInformatioProvider.TrackData(requestor, data);
        }

        /// <summary>
        /// Start the timer
        /// </summary>
        public void StartTiming(String timingKind)
        {
            this.m_runInformatioProvider.StartTiming(timingKind);
        }

        /// <summary>
        /// End the timer
        /// </summary>
        /// <param name="timingKind"></param>
        public void EndTiming(String timingKind)
        {
            this.m_runInformatioProvider.EndTiming(timingKind);
        }

        /// <summary>
        /// Accumulate time in the timer
        /// </summary>
        /// <param name="timingKind"></param>
        /// <param name="timeSpan"></param>
        public void AccumulateTiming(String timingKind, TimeSpan timeSpan)
        {
            this.m_runInformatioProvider.AccumulateTiming(timingKind, timeSpan);
        }

        /// <summary>
        /// Publishes tracked fields for data, component, equipment, connection, and calibration
        /// </summary>
        public void PublishTracking()
        {
            this.m_runInformatioProvider.PublishTracking();
        }

        /// <summary>
        /// Pops off a value from container name
        /// </summary>
        /// <returns></returns>
        public String Pop()
        {
            // Returns whatever string the provider returns. No stack balance is checked here, so
            // an unmatched Pop is the provider's concern.
            return this.m_runInformatioProvider.Pop();
        }

        /// <summary>
        /// Pushes value onto container name
        /// </summary>
        /// <returns></returns>
        public String Push(String value)
        {
            return this.m_runInformatioProvider.Push(value);
        }

        /// <summary>
        /// Pushes value onto list/row name
        /// </summary>
        /// <returns></returns>
        public String Push(String value, Boolean isRow)
        {
            // isRow selects the list/row form of the push instead of the plain container form.
            return this.m_runInformatioProvider.Push(value, isRow);
        }

        /// <summary>
        /// Provide a way to update the application progress bar
        /// </summary>
        public Agilent.TMDeveloper.ComponentModel.IProgressBarInfo ProgressBarInfo
        {
            get
            {
                return this.m_runInformatioProvider.ProgressBarInfo;
            }
        }

        #endregion
    }
}
