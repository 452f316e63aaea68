namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that keeps the information of a test run: the results field path the running item writes to, and
	/// the components, data, equipment and connections the run uses.
	/// </summary>
	public interface IRunInfoService
	{
		/// <summary>
		/// Gets the results field path the running item writes to.
		/// </summary>
		string CurrentFieldPath { get; }

		/// <summary>
		/// Enters a field, or a row, of the current field path.
		/// </summary>
		/// <param name="value">The name of the field or row.</param>
		/// <param name="isRow">True if the name is a row of the current field.</param>
		/// <returns>The new current field path.</returns>
		string Push(string value, bool isRow);

		/// <summary>
		/// Leaves the field last entered.
		/// </summary>
		/// <returns>The new current field path.</returns>
		string Pop();

		/// <summary>
		/// Tracks a connection a requestor uses.
		/// </summary>
		/// <param name="requestor">The object using the connection.</param>
		/// <param name="connection">The connection.</param>
		void TrackConnection(object requestor, object connection);

		/// <summary>
		/// Tracks equipment a requestor uses.
		/// </summary>
		/// <param name="requestor">The object using the equipment.</param>
		/// <param name="equipment">The equipment (a driver or asset descriptor).</param>
		void TrackEquipment(object requestor, object equipment);

		/// <summary>
		/// Tracks a component a requestor uses.
		/// </summary>
		/// <param name="requestor">The object using the component.</param>
		/// <param name="component">The component.</param>
		void TrackComponent(object requestor, object component);

		/// <summary>
		/// Tracks data a requestor uses.
		/// </summary>
		/// <param name="requestor">The object using the data.</param>
		/// <param name="data">The data.</param>
		void TrackData(object requestor, object data);
	}
}
