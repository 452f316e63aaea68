/*
 * Read-only event data about a dialog action: the sender, how many dialogs are active, the dialog
 * object and a timeout, all fixed at construction. The deactivating subclass also carries the
 * DialogResult the dialog closed with, and always passes -1 as the timeout.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    public class DialogActionEventArgs : EventArgs
    {
        /// <summary>
        /// Values are stored as given, with no null or range checks.
        /// </summary>
        public DialogActionEventArgs(object dialogSender, int activeDialogCount, object dialog, int timeout)
        {
            m_dialogSender = dialogSender;
            m_dialogCount = activeDialogCount;
            m_dialog = dialog;
            m_timeout = timeout;
        }

        private readonly object m_dialogSender;
        public object DialogSender
        {
            get { return m_dialogSender; }
        }

        private readonly int m_dialogCount;
        public int ActiveDialogCount
        {
            get { return m_dialogCount; }
        }

        readonly private object m_dialog;
        public object Dialog
        {
            get { return m_dialog; }
        }

        private readonly int m_timeout;
        public int Timeout
        {
            get { return m_timeout; }
        }
    }

    public class DialogDeactivatingEventArgs : DialogActionEventArgs
    {
        public DialogDeactivatingEventArgs(object dialogSender, System.Windows.Forms.DialogResult result, int activeDialogCount, object dialog)
            : base(dialogSender, activeDialogCount, dialog, -1)
        {
            m_result = result;
            m_dialog = dialog;
        }

        /// <summary>
        /// This private field is separate from the base class's m_dialog; the inherited Dialog
        /// property reads the base copy, which holds the same object.
        /// </summary>
        private object m_dialog;

        private readonly System.Windows.Forms.DialogResult m_result;
        public System.Windows.Forms.DialogResult DialogResult
        {
            get { return m_result; }
        }
    }
}
