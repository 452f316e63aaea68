using System;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// A service that gives access to the connections between the station equipment and the unit under test, and
	/// changes them from state to state.
	/// </summary>
	public interface IConnectionService
	{
		/// <summary>
		/// Gets a connection object by name; throws if it cannot be had.
		/// </summary>
		/// <param name="requestor">The object requesting the connection, or null.</param>
		/// <param name="connectionName">The name of the connection.</param>
		/// <param name="connectionType">The type of the connection object expected.</param>
		/// <returns>The connection object.</returns>
		object GetConnection(object requestor, string connectionName, Type connectionType);

		/// <summary>
		/// Gets a connection object by name.
		/// </summary>
		/// <param name="requestor">The object requesting the connection, or null.</param>
		/// <param name="connectionName">The name of the connection.</param>
		/// <param name="connectionType">The type of the connection object expected.</param>
		/// <param name="throwException">Whether to throw when the connection cannot be had, rather than return null.</param>
		/// <returns>The connection object, or null.</returns>
		object GetConnection(object requestor, string connectionName, Type connectionType, bool throwException);

		/// <summary>
		/// Reports that a connection failed.
		/// </summary>
		/// <param name="requestor">The object whose connection failed.</param>
		void ConnectionFailed(object requestor);

		/// <summary>
		/// Reports that a connection failed, with a message.
		/// </summary>
		/// <param name="requestor">The object whose connection failed.</param>
		/// <param name="failMessage">The description of the failure.</param>
		/// <param name="disableIgnore">Whether the user may not ignore the failure.</param>
		void ConnectionFailed(object requestor, string failMessage, bool disableIgnore);

		/// <summary>
		/// Puts the connections in their initial state.
		/// </summary>
		/// <param name="requestor">The object requesting the change.</param>
		/// <param name="initialStateName">The name of the initial state.</param>
		void Initialize(object requestor, string initialStateName);

		/// <summary>
		/// Changes the connections to the named state.
		/// </summary>
		/// <param name="requestor">The object requesting the change.</param>
		/// <param name="stateName">The name of the state.</param>
		void ChangeToState(object requestor, string stateName);

		/// <summary>
		/// Prompts the operator to make a connection.
		/// </summary>
		/// <param name="requestor">The object requesting the prompt.</param>
		/// <param name="promptName">The name of the prompt.</param>
		void Prompt(object requestor, string promptName);

		/// <summary>
		/// Raised when the status of a connection changes.
		/// </summary>
		event ConnectionStatusChangeEventHandler StatusChanged;
	}
}
