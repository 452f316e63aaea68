/*
 * Carries the details of a data adapter change: the kind of change, the DataSet involved and the
 * row filter text, all fixed at construction and exposed read-only. An empty EventArgs subclass
 * for data view changes sits alongside it.
 */
using System;
using System.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    public class DataViewChangeEventArgs : EventArgs
    {

    }

    public class DataAdapterChangedEventArgs
    {
        private readonly DataAdapterChangeType m_change;
        private readonly DataSet m_data;
        private readonly string m_filter;

        public DataAdapterChangedEventArgs(DataAdapterChangeType change, DataSet data, string rowFilter)
        {
            m_change = change;
            m_data = data;
            m_filter = rowFilter;
        }

        public DataAdapterChangeType Change
        {
            get { return m_change; }
        }

        public DataSet Data
        {
            get { return m_data; }
        }

        public string RowFilter
        {
            get { return m_filter; }
        }
    }
}
