/*
 * Tracks which adapters of the collection are busy, so that two pieces of work on the same adapter
 * do not overlap. SetBusy claims an adapter by storing an unsignalled ManualResetEvent in a table
 * keyed by the adapter. A later caller gets false and can block on that event until ClearBusy
 * removes the entry and signals it. Every access to the table locks the table itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.ComponentModel.Design;

using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using System.Threading;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    public class DataAdapterCollection<T> : AdapterCollection<T>
        where T : DataAdapter
    {
        /// <summary>
        /// Maps each busy adapter to the event that ClearBusy signals; an adapter with no entry is
        /// idle.
        /// </summary>
        private Hashtable m_activity;

        public DataAdapterCollection(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        private Hashtable Activity
        {
            get
            {
                if (m_activity == null)
                {
                    m_activity = new Hashtable();
                }
                return m_activity;
            }
        }
        #region Busy-Idle
        //fine grain the adapters to avoid collisions.
        internal bool SetBusy(T adapter, bool waitInstead)
        {
            // Returns true only to the caller that made the entry. The wait happens outside the
            // lock so that ClearBusy can take the lock. A caller that waited still gets false and
            // must call again to claim the adapter.
            ManualResetEvent evt;
            lock (this.Activity)
            {
                evt = this.Activity[adapter] as ManualResetEvent;
                if (evt == null)
                {
                    this.Activity[adapter] = new ManualResetEvent(false);
                    return true;
                }
            }
            if (waitInstead == true)
            {
                evt.WaitOne();
            }
            return false;
        }

        internal void ClearBusy(T adapter)
        {
            lock (this.Activity)
            {
                ManualResetEvent evt = this.Activity[adapter] as ManualResetEvent;
                // Clearing an adapter that is not busy does nothing.
                if (evt == null)
                {
                    return;

                }
                this.Activity.Remove(adapter);

                //allow any thread blocking on this event handle to proceed.                
                evt.Set();
            }
        }

        public bool IsBusy()
        {
            // True if any adapter in the collection has an entry; an empty collection gives false.
            foreach (T adapter in this)
            {
                if (this.IsBusy(adapter) == true)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsBusy(T adapter)
        {
            bool active = false;
            lock (this.Activity)
            {
                active = this.Activity.Contains(adapter);
            }

            return active;
        }
        #endregion
    }
}
