/*
 * Holds the state of the test environment: station, unit under test, conditions, ambient
 * environmental conditions, policies and test mode. It also publishes itself as a service. Each
 * constructor calls Initialize, which registers the instance in the service container under both
 * its own type and ITestEnvironmentService. The public properties let the owner set most values,
 * while the explicit ITestEnvironmentService members return the same fields through get-only
 * accessors. The nested collection types expose their base collections' inner dictionaries, and
 * the policy collection adds a setter that raises a change notification.
 */
using System;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using System.ComponentModel.Design;
using System.ComponentModel;


namespace Agilent.TMDeveloper.ComponentModel.Services
{
    [DesignerCategory("Code")]
    public class TestEnvironmentManager : 
        TmServiceComponent, ITestEnvironmentService
    {
        #region Nested Types....

        /// <summary>
        /// Extends the base policy collection so that the manager can read and write its entries.
        /// SetPolicy is the only member here that calls OnPolicyChanged.
        /// </summary>
        public class PolicyCollection : Agilent.TMDeveloper.ComponentModel.PolicyCollection
        {
            #region Read-Only Properties...

            /// <summary>
            /// Read-Only.
            /// </summary>
            public IDictionary PolicyData
            {
                // Returns the base collection's InnerData. Entries written through this dictionary
                // do not go through SetPolicy, so this class makes no OnPolicyChanged call for
                // them.
                get { return this.InnerData; }
            }

            #endregion

            #region Public Memebers...

            public void SetPolicy(String policyName, Object value)
            {
                // The indexer assignment adds the entry or replaces an existing one. Setting the
                // same policy name twice keeps only the last value.
                this.InnerData[policyName] = value;
                // The notification comes after the store, so handlers that read the policy see the
                // new value.
                this.OnPolicyChanged(policyName);
            }

            #endregion
        }

        public class ConditionCollection : Agilent.TMDeveloper.ComponentModel.ConditionCollection
        {
            #region Read-Only Properties...

            /// <summary>
            /// Read-Only.
            /// </summary>
            public IDictionary ConditionData
            {
                get { return this.InnerData; }
            }

            #endregion
        }

        #endregion

        #region Private Members....

        private Object m_Station;
        private Object m_Uut;
        /// <summary>
        /// Readonly and created here, so Conditions has no setter. The designer's Content
        /// serialization fills this instance rather than replacing it.
        /// </summary>
        private readonly ConditionCollection m_Conditions = new ConditionCollection();
        private EnvironmentalConditions m_AmbientEnvironment = new EnvironmentalConditions();
        private PolicyCollection m_Policies = new PolicyCollection();
        /// <summary>
        /// Starts as "Official", the same string as the DefaultValue on TestMode. If only one of
        /// them changes, designers treat the initial value as non-default.
        /// </summary>
        private String m_TestMode = "Official";

        #endregion

        #region Constructors..............

        public TestEnvironmentManager()
        {
            // Initialize runs after the base constructor, so it sees whatever ServiceContainer the
            // base set up. If that container is null, nothing is registered.
            this.Initialize();
        }

        public TestEnvironmentManager(IServiceContainer serviceContainer) : base(serviceContainer)
        {
            // The container passed in goes to the base constructor before Initialize reads
            // ServiceContainer.
            this.Initialize();
        }

        #endregion

        #region Public Properties....

        /// <summary>
        /// Collection of condition states
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [Browsable(false)]
        public ConditionCollection Conditions
        {
            get { return this.m_Conditions; }
        }

        /// <summary>
        /// Current station hardware configuration
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object Station
        {
            get { return this.m_Station; }
            set { this.m_Station = value; }
        }

        /// <summary>
        /// Provides the unit under test object
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object UnitUnderTest
        {
            get { return this.m_Uut; }
            set { this.m_Uut = value; }
        }

        /// <summary>
        /// Test mode
        /// </summary>
        [DefaultValue("Official")]
        public string TestMode
        {
            get { return this.m_TestMode; }
            set { this.m_TestMode = value; }
        }

        /// <summary>
        /// Access to ambient environment conditions
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public EnvironmentalConditions AmbientEnvironment
        {
            get { return this.m_AmbientEnvironment; }
            set { this.m_AmbientEnvironment = value; }
        }

        #endregion

        #region ITestEnvironmentService Members...........

        /// <summary>
        /// Current station hardware configuration
        /// </summary>
        object ITestEnvironmentService.Station
        {
            // The interface view has no setter. Callers that hold only ITestEnvironmentService can
            // read Station but must resolve TestEnvironmentManager to change it.
            get { return this.m_Station; }
        }

        /// <summary>
        /// Provides the unit under test object
        /// </summary>
        object ITestEnvironmentService.UnitUnderTest
        {
            get { return this.m_Uut; }
        }

        /// <summary>
        /// Collection of condition states
        /// </summary>
        Agilent.TMDeveloper.ComponentModel.ConditionCollection ITestEnvironmentService.Conditions
        {
            get { return this.m_Conditions; }
        }

        /// <summary>
        /// Test mode
        /// </summary>
        string ITestEnvironmentService.TestMode
        {
            get { return this.m_TestMode; }
        }

        #endregion

        #region Utility Routines....

        /// <summary>
        /// performs initialization tasks for object
        /// </summary>
        private void Initialize()
        {
            // add ourselves as a service
            if (this.ServiceContainer != null)
            {
                // Registering under the concrete type gives callers the settable properties and
                // nested collections, while the interface key gives the read-only view. Both keys
                // map to this same instance.
                this.ServiceContainer.AddService(typeof(TestEnvironmentManager), this);
                this.ServiceContainer.AddService(typeof(ITestEnvironmentService), this);
            }
        }

        #endregion
    }
}
