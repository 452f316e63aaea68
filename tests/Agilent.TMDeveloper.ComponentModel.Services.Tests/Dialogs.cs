using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests
{
	/// <summary>
	/// Answers the modal dialogs a test opens as their user does: a timer of the dialog's message loop finds the open
	/// form and acts on it.
	/// </summary>
	internal static class Dialogs
	{
		/// <summary>
		/// Acts on each visible dialog of the type that matches, once, until the object returned is disposed; the action
		/// must close it. An action that fails closes the dialog, and its exception is thrown at disposal, which also
		/// closes a matching dialog still open, so that no test leaves one open.
		/// </summary>
		public static IDisposable WhenShown<T>(Func<T, bool> isIt, Action<T> act) where T : Form
		{
			return new Answer<T>(isIt, act);
		}

		/// <summary>Acts on the dialog first if asked to, then clicks its button of the text given.</summary>
		public static IDisposable WhenShown<T>(Func<T, bool> isIt, string button, Action<T> before = null) where T : Form
		{
			// A form without that button does not match, so it is neither marked as answered nor
			// clicked; a later tick can still answer it once the button is there.
			return WhenShown<T>(form => isIt(form) && Button(form, button) != null, form =>
			{
				if (before != null)
				{
					before(form);
				}
				Click(form, button);
			});
		}

		/// <summary>Clicks the button of the text given (without its mnemonic '&amp;').</summary>
		public static void Click(Control parent, string button)
		{
			// Throws NullReferenceException when no button has that text.
			Button(parent, button).PerformClick();
		}

		/// <summary>A control of a form by name.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			// First throws InvalidOperationException when no control of the type has that name.
			return Controls<T>(parent).First(control => control.Name == name);
		}

		/// <summary>
		/// Depth first, each control before its children. The tree is walked lazily, as the result
		/// is enumerated.
		/// </summary>
		public static IEnumerable<T> Controls<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
				{
					yield return (T)child;
				}
				foreach (T grandChild in Controls<T>(child))
				{
					yield return grandChild;
				}
			}
		}

		private static Button Button(Control parent, string text)
		{
			return Controls<Button>(parent).FirstOrDefault(button => button.Text.Replace("&", "") == text);
		}

		private sealed class Answer<T> : IDisposable where T : Form
		{
			/// <summary>
			/// A Windows Forms timer ticks on the message loop of the thread that runs it, which a
			/// modal dialog keeps pumping.
			/// </summary>
			private readonly Timer m_Timer = new Timer();
			private readonly Func<T, bool> m_IsIt;
			private readonly HashSet<T> m_Answered = new HashSet<T>();
			private Exception m_Failure;

			public Answer(Func<T, bool> isIt, Action<T> act)
			{
				m_IsIt = isIt;
				m_Timer.Interval = 50;
				m_Timer.Tick += delegate
				{
					// m_Answered.Add is true only for a dialog not seen before, so each is acted
					// on once. ToArray takes a copy first, because closing a dialog changes
					// Application.OpenForms.
					foreach (T dialog in Shown().Where(m_Answered.Add).ToArray())
					{
						try
						{
							act(dialog);
						}
						catch (Exception e)
						{
							// Only the first failure is kept; later ones are dropped.
							m_Failure = m_Failure ?? e;
							dialog.Close();
						}
					}
				};
				m_Timer.Start();
			}

			private IEnumerable<T> Shown()
			{
				return Application.OpenForms.OfType<T>().Where(form => form.Visible && m_IsIt(form));
			}

			public void Dispose()
			{
				// The timer goes first, so no tick acts on the dialogs closed here.
				m_Timer.Dispose();
				foreach (T dialog in Shown().ToArray())
				{
					dialog.Close();
				}
				if (m_Failure != null)
				{
					// Rethrows with the exception's original stack trace.
					ExceptionDispatchInfo.Capture(m_Failure).Throw();
				}
			}
		}
	}
}
