using System;
using System.Data;
using System.Drawing.Design;

using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Defines a base implementation for "adapters" that read and write DataSet definitions.
    /// </summary>
    /// 
    /// <remarks>
	/// <para>
	/// All adapters should subclass this base class.
	/// </para>
	/// </remarks>
	public abstract class ResourceNameAdapter : ServiceAdapter
    {
        // events/delegates
		#region Events
		/// <summary>
        /// Occurs when data inside a data set changes.
		/// </summary>
        public event EventHandler DataChanging;

        /// <summary>
        /// Occurs when data inside a data set has changed.
        /// </summary>
        public event EventHandler DataChanged;
		#endregion Events



        #region abstract methods
        /// <summary>
        /// When implemented in a derived class, this method returns the resource name redirection data
        /// from a device or data store of some kind.
        /// </summary>
        /// <returns>A <see cref="DataSet"/> holding the resource name redirection data.</returns>
        protected internal abstract DataSet Refresh();

        #endregion abstract methods



        #region event handlers and event simulators


        /// <summary>
        /// Raises the <see cref="ResourceNameAdapter.DataChanging"/> event.
        /// Use this method to raise data change events caused by user input.
        /// </summary>
        /// 
        /// <param name="e">Data to include with this event.</param>
        /// 
        /// <remarks>
        /// <para>
        /// Guidelines regarding distinction between "...ing" and "...ed" events:
        /// Raise the "...ing" versions when the call is NOT made within the context of a transaction.
        /// Raise the "...ed" versions when the call IS mage within the context of a transaction.
        /// Always raise all events, regardless of the context of a transaction. The point is, make
        /// sure the ing/ed versions aren't both raised for the same piece of data.
        /// </para>
        /// </remarks>
        protected virtual void OnDataChanging(EventArgs e)
        {
            // The event field is null while no handler is subscribed, and invoking it then would
            // throw a NullReferenceException, so raising is skipped when nobody listens.
            if (DataChanging != null)
            {
                // Handlers run synchronously in subscription order on the caller's thread; an
                // exception from one handler propagates to the caller and the later handlers are
                // not called.
                DataChanging(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ResourceNameAdapter.DataChanged"/> event.
        /// </summary>
        /// 
        /// <param name="e">Data to include with this event.</param>
        /// 
        /// <remarks>
        /// <para>
        /// Guidelines regarding distinction between "...ing" and "...ed" events:
        /// Raise the "...ing" versions when the call is NOT made within the context of a transaction.
        /// Raise the "...ed" versions when the call IS mage within the context of a transaction.
        /// Always raise all events, regardless of the context of a transaction. The point is, make
        /// sure the ing/ed versions aren't both raised for the same piece of data.
        /// </para>
        /// </remarks>
        protected virtual void OnDataChanged(EventArgs e)
        {
            // Same null guard as OnDataChanging: with no subscribers the event field is null and
            // calling it would throw.
            if (DataChanged != null)
            {
                // Overrides should call this base method, or subscribers to DataChanged receive
                // nothing; a throwing handler stops the remaining handlers and surfaces to the
                // caller.
                DataChanged(this, e);
            }
        }

        #endregion event handlers and event simulators
    }
}
