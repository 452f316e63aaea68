using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// The pause manager: pauses and resumes an active test run. The run calls
    /// <see cref="WaitWhilePaused"/> where it may stop; while the manager is paused, that call
    /// blocks until <see cref="Resume"/> is called.
    /// </summary>
    [DesignerCategory("Code")]
    public class PauseManager : TmServiceComponent, IPauseService
    {
        #region Fields

        private readonly ManualResetEvent m_running = new ManualResetEvent(true);
        private bool m_isPaused;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer">The service container to pass to parent class constructor.</param>
        public PauseManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(IPauseService), this);
                ServiceContainer.AddService(typeof(PauseManager), this);
            }
        }

        #endregion

        #region Finalization

        /// <summary>
        /// Resumes a paused run and releases the wait handle.
        /// </summary>
        /// <param name="disposing">Whether or not unmanged resources should be disposed of as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Resume();
                m_running.Close();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Gets whether the test run is paused.
        /// </summary>
        [Browsable(false)]
        public bool IsPaused
        {
            get { return m_isPaused; }
        }

        /// <summary>
        /// Pauses the test run: it stops at its next call to <see cref="WaitWhilePaused"/>.
        /// </summary>
        public void Pause()
        {
            lock (m_running)
            {
                m_isPaused = true;
                m_running.Reset();
            }
        }

        /// <summary>
        /// Resumes the test run: the calls to <see cref="WaitWhilePaused"/> return.
        /// </summary>
        public void Resume()
        {
            lock (m_running)
            {
                m_isPaused = false;
                m_running.Set();
            }
        }

        /// <summary>
        /// Called by the test run where it may stop: returns at once unless the run is paused,
        /// in which case it returns when the run is resumed.
        /// </summary>
        public void WaitWhilePaused()
        {
            m_running.WaitOne();
        }

        #endregion
    }
}
