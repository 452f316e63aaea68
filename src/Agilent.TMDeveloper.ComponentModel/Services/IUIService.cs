using System;
using System.Collections;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that shows the framework's messages, errors and dialogs to the user, on behalf of a requestor.
	/// </summary>
	public interface IUIService
	{
		/// <summary>
		/// Shows a message box.
		/// </summary>
		/// <param name="requestor">The object showing the message, or null.</param>
		/// <param name="message">The message.</param>
		/// <param name="caption">The caption of the message box.</param>
		/// <param name="buttons">The buttons of the message box.</param>
		/// <returns>The button the user chose.</returns>
		DialogResult ShowMessage(object requestor, string message, string caption, MessageBoxButtons buttons);

		/// <summary>
		/// Shows an error message.
		/// </summary>
		/// <param name="requestor">The object showing the error, or null.</param>
		/// <param name="message">The message.</param>
		/// <returns>The user's choice: Abort, Retry or Ignore.</returns>
		DialogResult ShowError(object requestor, string message);

		/// <summary>
		/// Shows an exception.
		/// </summary>
		/// <param name="requestor">The object showing the error, or null.</param>
		/// <param name="ex">The exception.</param>
		/// <returns>The user's choice: Abort, Retry or Ignore.</returns>
		DialogResult ShowError(object requestor, Exception ex);

		/// <summary>
		/// Shows an exception with a message.
		/// </summary>
		/// <param name="requestor">The object showing the error, or null.</param>
		/// <param name="ex">The exception.</param>
		/// <param name="message">The message.</param>
		/// <returns>The user's choice: Abort, Retry or Ignore.</returns>
		DialogResult ShowError(object requestor, Exception ex, string message);

		/// <summary>
		/// Shows a form as a modal dialog.
		/// </summary>
		/// <param name="requestor">The object showing the dialog, or null.</param>
		/// <param name="form">The form.</param>
		/// <returns>The result of the dialog.</returns>
		DialogResult ShowDialog(object requestor, Form form);

		/// <summary>
		/// Creates a dialog of the given type on the user interface thread.
		/// </summary>
		/// <param name="requestor">The object creating the dialog, or null.</param>
		/// <param name="dialogType">The type of the dialog.</param>
		/// <returns>The dialog.</returns>
		object CreateDialog(object requestor, Type dialogType);

		/// <summary>
		/// Gets the styles (fonts, colors...) the dialogs are shown with, by name.
		/// </summary>
		IDictionary Styles { get; }
	}
}
