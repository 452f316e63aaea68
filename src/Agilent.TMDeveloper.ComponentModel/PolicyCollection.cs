using System.Collections;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The policies of a test environment, by name; tells when a policy changes.
	/// </summary>
	public class PolicyCollection
	{
		#region Fields

		private readonly Hashtable m_InnerData = new Hashtable();

		#endregion

		#region Events

		/// <summary>
		/// Raised when a policy changes; the event data names the policy.
		/// </summary>
		public event PropertyChangedEventHandler PolicyChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the policies: policy name to value.
		/// </summary>
		protected IDictionary InnerData
		{
			get { return m_InnerData; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Raises the <see cref="PolicyChanged"/> event.
		/// </summary>
		/// <param name="policyName">The name of the policy that changed.</param>
		protected virtual void OnPolicyChanged(string policyName)
		{
			if (PolicyChanged != null)
			{
				PolicyChanged(this, new PropertyChangedEventArgs(policyName));
			}
		}

		#endregion
	}
}
