namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    #region Using Directives
    using System;
    using System.Collections;
    #endregion

    /// <summary>
    /// An explicitly defined collection of ConfigurationInfo objects used to track the configurations in a solution.
    /// </summary>
    /// <seealso cref="ConfigurationInfo"/>
    public class ConfigurationInfoCollection : CollectionBase, IList
    {
        #region "Private Member Variables"
        // reference to a parent dom containing this collection
        readonly private StnDom m_Dom;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Only allow ControlManager to instantiate this class.
        /// </summary>
        /// <param name="dom"></param>
        internal ConfigurationInfoCollection(StnDom dom)
        {
            m_Dom = dom;
        }

        #endregion

        #region "Public Properties"
        /// <summary>
        /// Allows client to get a ConfigurationInfo for a particular ConfigurationInfo instance.
        /// </summary>
        /// <returns>The ConfigurationInfo instance from the collection.</returns>
        public ConfigurationInfo this[ConfigurationInfo config]
        {
            get
            {
                // A null argument is rejected with ArgumentException, and an absent one also
                // throws; this indexer never returns null.
                if (config == null)
                    throw new ArgumentException("ConfigurationInfo argument, config, cannot be null.");

                foreach (ConfigurationInfo a in InnerList)
                    if (a == config)
                        return a;

                throw new ArgumentException("ConfigurationInfo object not found in collection.");
            }
        }
        /// <summary>
        /// Allows client to get a ConfigurationInfo for a particular configuration name.
        /// </summary>
        /// <param name="name">Configuration name</param>
        /// <returns>The ConfigurationInfo instance from the collection matching the name.</returns>
        public ConfigurationInfo this[string name]
        {
            get
            {
                // Exact, case-sensitive match; the first configuration with that name wins, and
                // null comes back when none matches. Add does not check names, so two
                // configurations may share one.
                foreach (ConfigurationInfo a in InnerList)
                    if (a.Name.Equals(name))
                        return a;
                return null;
            }
        }
        /// <summary>
        /// Allows the client to get a ConfigurationInfo for a particular index.
        /// </summary>
        /// <param name="index">The index of the ConfigurationInfo to retrieve.</param>
        /// <returns></returns>
        public ConfigurationInfo this[int index]
        {
            get { return (ConfigurationInfo)InnerList[index]; }
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Re-declaring IList on this class maps IList.Add here, so adds made through the interface
        /// go through the typed Add and its Dom notifications.
        /// </summary>
        int IList.Add(object item)
        {
            if (!(item is ConfigurationInfo))
                throw new ArgumentException("Can't add type, " + item.GetType().Name + ", to ConfigurationInfoCollection.");
            return Add(item as ConfigurationInfo);
        }

        /// <summary>
        /// Determines the index into the collection of the specifiec item.
        /// </summary>
        /// <param name="configurationInfo">The ConfigurationInfo to locate.</param>
        /// <returns>The index into the collection or -1 if the item wasn't located.</returns>
        public int IndexOf(ConfigurationInfo configurationInfo)
        {
            // InnerList items are typed object, so == here compares references.
            for (int i = 0; i < InnerList.Count; i++)
                if (InnerList[i] == configurationInfo)
                    return i;
            return -1;
        }
        /// <summary>
        /// Adds a ConfigurationInfo item of at least one AssetInfo object to the collection.
        /// </summary>
        /// <param name="configurationInfo">ConfigurationInfo to add to collection.</param>
        public int Add(ConfigurationInfo configurationInfo)
        {
            if (configurationInfo == null)
                throw new ArgumentNullException();

            // Only an equal object counts as a duplicate, since ArrayList.Contains uses Equals;
            // names are not compared.
            if (InnerList.Contains(configurationInfo))
                throw new ArgumentException("Duplicate ConfigurationInfo object found in collection.");

            int n = InnerList.Add(configurationInfo);

            // The item is already in the list when the Dom is notified, so handlers can find it.
            m_Dom.ConfigurationAdded(configurationInfo);
            m_Dom.DomChanged();
            return n;
        }

        /// <summary>
        /// Removes a ConfigurationInfo item from the collection.
        /// </summary>
        /// <param name="configurationInfo">ConfigurationInfo to remove from collection.</param>
        public void Remove(ConfigurationInfo configurationInfo)
        {
            // ArrayList.Remove does nothing for an item that is absent, yet the Dom is still
            // notified.
            InnerList.Remove(configurationInfo);
            m_Dom.ConfigurationRemoved(configurationInfo);
            m_Dom.DomChanged();
        }
        /// <summary>
        /// Determines whether a configuration already exists in the collection.
        /// </summary>
        /// <param name="name">The name of the configuration.</param>
        /// <returns>True if the configuration already exists in the collection.</returns>
        public bool Contains(string name)
        {
            foreach (ConfigurationInfo a in InnerList)
                if (a.Name.Equals(name))
                    return true;
            return false;
        }
        #endregion

        #region "Protected Methods - overrides from base class"
        /// <summary>
        /// The Dom should be marked dirty whenever any configurations are removed.
        /// </summary>
        protected override void OnClearComplete()
        {
            // Clear raises no ConfigurationRemoved for each item; instead the equipment manager's
            // adapter list is emptied as a whole.
            base.OnClearComplete();
            m_Dom.EquipmentManager.EquipmentConfigurationAdapters.Clear();
            m_Dom.DomChanged();
        }
        #endregion
    }
}
