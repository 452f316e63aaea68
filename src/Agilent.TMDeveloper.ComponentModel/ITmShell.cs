using System;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Provides access to the TMDE designer shell.
	/// </summary>
	public interface ITmShell
	{
		/// <summary>
		/// Shows the tool window identified by the GUID, hosting the given Windows Forms control
		/// inside it.
		/// </summary>
		void ShowToolWindow(Guid toolWindowGuid, Control hostedControl);
        /// <summary>
        /// Provides access to an assembly type object
        /// </summary>
        /// <param name="typeName">Absolute path to type.  If type is located by reference to an external assembly, then the path should include the path to the assembly joined by single comma.</param>
        /// <returns>Type object.</returns>
        System.Type GetType(string typeName);
	}
}
