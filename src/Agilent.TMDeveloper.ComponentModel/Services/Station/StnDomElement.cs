using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Base for station model objects. Change notification reaches the DOM only after connection.
    /// </summary>
    public class StnDomElement
    {
        private StnDom m_Dom;

        /// <summary>
        /// Refers to the DOM to which this document object model element is connected.
        /// </summary>
        [Browsable(false)]
        public StnDom Dom
        {
            get { return m_Dom; }
        }

        /// <summary>
        /// Connects this object to a document object model.
        /// </summary>
        internal void ConnectToDom(StnDom dom)
        {
            // An element may be connected to one DOM only, and only once.
            if (m_Dom != null)
            {
                throw new Exception("Object already connected to DOM.");
            }
            m_Dom = dom;
        }

        /// <summary>
        /// @Exclude
        /// </summary>
        protected internal virtual void Changed()
        {
            if (m_Dom != null)
            {
                m_Dom.DomChanged();
            }
        }
    }
}
