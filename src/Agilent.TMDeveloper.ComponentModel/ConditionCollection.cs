using System.Collections;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The condition states of a test environment, by name.
	/// </summary>
	public class ConditionCollection
	{
		#region Fields

		private readonly Hashtable m_InnerData = new Hashtable();

		#endregion

		#region Properties

		/// <summary>
		/// Gets the conditions: condition name to state.
		/// </summary>
		protected IDictionary InnerData
		{
			get { return m_InnerData; }
		}

		#endregion
	}
}
