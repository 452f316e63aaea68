using System.Collections.Generic;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Keeps the statuses (outcomes) of a test run by key. Keys are locators: the statuses whose keys continue a
	/// key with a locator separator are its sub-statuses.
	/// </summary>
	public class TestStatusProvider
	{
		#region Nested Types

		/// <summary>
		/// A status.
		/// </summary>
		public class Status
		{
			private readonly Outcome m_outcome;

			/// <summary>
			/// A status of the given outcome.
			/// </summary>
			public Status(Outcome outcome)
			{
				m_outcome = outcome;
			}

			/// <summary>
			/// The status.
			/// </summary>
			public Outcome Outcome
			{
				get { return m_outcome; }
			}
		}

		#endregion

		#region Private Members

		private readonly object m_owner;
		private readonly Dictionary<string, Status> m_statuses = new Dictionary<string, Status>();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty status store.
		/// </summary>
		/// <param name="owner">The owner, the sender of <see cref="TestStatusChanged"/>.</param>
		public TestStatusProvider(object owner)
		{
			m_owner = owner;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the keys of the defined statuses.
		/// </summary>
		public ICollection<string> StatusKeys
		{
			get { return m_statuses.Keys; }
		}

		/// <summary>
		/// Gets the defined statuses by key.
		/// </summary>
		public Dictionary<string, Status> Statuses
		{
			get { return m_statuses; }
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Raised when a status is set or cleared.
		/// </summary>
		public event TestStatusChangedHandler TestStatusChanged;

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the status of a key; <see cref="Outcome.NotRun"/> when it is not defined.
		/// </summary>
		public Outcome GetStatus(object caller, string testStatusKey)
		{
			lock (m_statuses)
			{
				Status status;
				return m_statuses.TryGetValue(testStatusKey, out status) ? status.Outcome : Outcome.NotRun;
			}
		}

		/// <summary>
		/// Sets the status of a key.
		/// </summary>
		public void SetStatus(object caller, string testStatusKey, Outcome status)
		{
			lock (m_statuses)
			{
				m_statuses[testStatusKey] = new Status(status);
			}
			OnTestStatusChanged(testStatusKey, status);
		}

		/// <summary>
		/// Clears the status of a key, and optionally its sub-statuses.
		/// </summary>
		public void ClearStatus(object caller, string testStatusKey, bool clearSubstatuses)
		{
			List<string> cleared = new List<string>();
			lock (m_statuses)
			{
				string substatusPrefix = testStatusKey + LocatorManipulator.LocatorSeparator;
				foreach (string key in m_statuses.Keys)
				{
					if (key == testStatusKey || (clearSubstatuses && key.StartsWith(substatusPrefix)))
					{
						cleared.Add(key);
					}
				}
				foreach (string key in cleared)
				{
					m_statuses.Remove(key);
				}
			}
			foreach (string key in cleared)
			{
				OnTestStatusChanged(key, Outcome.NotRun);
			}
		}

		/// <summary>
		/// Returns whether a status is defined for a key.
		/// </summary>
		public bool IsStatusDefined(object caller, string testStatusKey)
		{
			lock (m_statuses)
			{
				return m_statuses.ContainsKey(testStatusKey);
			}
		}

		#endregion

		#region Private Methods

		private void OnTestStatusChanged(string testStatusKey, Outcome status)
		{
			TestStatusChangedHandler handler = TestStatusChanged;
			if (handler != null)
			{
				handler(m_owner, testStatusKey, status);
			}
		}

		#endregion
	}
}
