using System;
using System.Windows;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that hosts WPF content for the framework: it runs code on the user interface thread and shows
	/// elements in modal dialogs.
	/// </summary>
	public interface IWindowUIService
	{
		/// <summary>
		/// Runs an action on the user interface thread and waits for it.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="action">The action.</param>
		void SendOnUIThread(object requestor, Action action);

		/// <summary>
		/// Runs a function on the user interface thread and waits for its result.
		/// </summary>
		/// <typeparam name="T">The type of the result.</typeparam>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="function">The function.</param>
		/// <returns>The result of the function.</returns>
		T SendOnUIThread<T>(object requestor, Func<T> function);

		/// <summary>
		/// Runs an action on the user interface thread without waiting for it.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="action">The action.</param>
		void PostOnUIThread(object requestor, Action action);

		/// <summary>
		/// Shows an element in a modal dialog.
		/// </summary>
		/// <param name="requestor">The object showing the dialog, or null.</param>
		/// <param name="uiElement">The element.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="resizeable">Whether the dialog can be resized.</param>
		/// <returns>The result of the dialog.</returns>
		bool HostInModalDialog(object requestor, FrameworkElement uiElement, string title, bool resizeable);

		/// <summary>
		/// Closes the modal dialog that shows an element.
		/// </summary>
		/// <param name="requestor">The object closing the dialog, or null.</param>
		/// <param name="uiElement">The element shown.</param>
		void CloseModelDialog(object requestor, FrameworkElement uiElement);

		/// <summary>
		/// Shows HTML content, with an element, in a modal dialog.
		/// </summary>
		/// <param name="requestor">The object showing the dialog, or null.</param>
		/// <param name="element">The element.</param>
		/// <param name="uri">The address of the HTML content.</param>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="resizeable">Whether the dialog can be resized.</param>
		void HostHtmlInModelDialog(object requestor, FrameworkElement element, Uri uri, string title, bool resizeable);

		/// <summary>
		/// Prints the HTML content of the dialog that shows an element.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="element">The element shown.</param>
		void PrintHtmlContentInDialog(object requestor, FrameworkElement element);

		/// <summary>
		/// Changes the HTML content of the dialog that shows an element.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="newUri">The address of the new HTML content.</param>
		/// <param name="element">The element shown.</param>
		void UpdateHtmlContentInDialog(object requestor, Uri newUri, FrameworkElement element);
	}
}
