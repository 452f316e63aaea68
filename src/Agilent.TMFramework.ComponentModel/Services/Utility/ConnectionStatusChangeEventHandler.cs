using System;

namespace Agilent.TMFramework.ComponentModel.Services.Utility
{
	/// <summary>
	/// Represents the method that handles a change of the status of a connection.
	/// </summary>
	public delegate void ConnectionStatusChangeEventHandler(object sender, EventArgs e);
}
