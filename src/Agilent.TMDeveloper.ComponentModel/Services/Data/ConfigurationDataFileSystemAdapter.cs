using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Agilent.TMFramework.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel.Services.Data;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using System.Xml.Schema;
using System.IO;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using System.Reflection;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Defines the ConfigurationDataServiceFSAdapter object for configuration data service 
    /// operating against an XML file repository.
    /// </summary>
    public class ConfigurationDataFileSystemAdapter : ConfigurationDataAdapter
    {
        #region Fields

        /// <summary>
        /// The same constant is the designer default of Filename.
        /// </summary>
        private const string c_DefaultFilename = @"{TmDeveloperData}\Configuration\ConfigurationData.xml";
        // Schema
        const string m_schema = "Agilent.TMDeveloper.ComponentModel.Services.DataServices.ConfigurationDataService.ConfigurationDataServiceFSAdapter.xsd";
        const string m_schemaUrn = "urn:TMDeveloperConfigurationDataServiceSchema";

        // State variables
        private bool m_isDirty;
        private string m_fileName = c_DefaultFilename;

        // Memory image of the data.
        private XmlDocument m_xmlDocument;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets or sets a value indicating whether the source (an XML file, for example) is Read-Only.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                // Always writable; SetData, RemoveData and Flush apply no read-only check.
                return false;
            }
        }


        /// <summary>
        /// Retrieves a named value (property).
        /// </summary>
        /// <param name="key">The hierarychal name of the property to retrieve.</param>
        /// <param name="type">The type of the property to retrieve.</param>
        /// <returns>The value associated with the name.</returns>
        public override object GetData(string key, Type type)
        {
            CheckXmlFile();

            // Checked after loading, so a load failure is reported before a bad key.
            if (key == null || key == string.Empty)
                throw new ConfigurationDataException("The Argument Key cannot be null");

            Stack nodeStack = new Stack();
            string[] res = new string[2];
            // For "A/B/C", the segments are pushed C, B, A, so Peek returns "A", the outermost
            // name, first.
            string[] nodesInKey = key.Split('/');

            // Reverse the array.
            Array.Reverse(nodesInKey);

            foreach (string node in nodesInKey)
            {
                // Pushing in reverse to facilitate 'Pop'.
                nodeStack.Push(node);
            }

            // Select the TMDeveloperConfigurationDataService node
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);
            nsmgr.AddNamespace("TMDeveloper", m_schemaUrn);
            // The '//' path finds the service element anywhere, including when it is the document
            // element itself, as in a newly created document. The 'TMDeveloper' prefix is bound
            // only in this manager, so the file may use any prefix for the same namespace.
            XmlNode service = m_xmlDocument.DocumentElement.SelectSingleNode("//TMDeveloper:TMDeveloperConfigurationDataService", nsmgr);

            // Get In TMDeveloperConfigurationDataService node
            if (service == null)
                throw new ConfigurationDataException(Resources.ConfigurationDataSchemaError);

            // An empty service element gives a null first child, and the walk then reports the key
            // as missing.
            XmlNode node1 = service.FirstChild;

            res = RecurseGetKey(nodeStack, node1);

            if (res != null)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "The key " + key + " of type " + type.Name + " was found."));

                // Bind, based on the type of the value stored, 
                // to an object of specified type.
                string valueText = res[1].Trim();


                // The stored type attribute is not used here; the trimmed text is converted to the
                // caller's type.
                return ResultsManager.ToValue(valueText, type);
            }
            else
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "The key " + key + " was not found."));

                return null;
            }
        }

        /// <summary>
        /// Retrieves an Enum that contains the property names and values in the
        /// requested section. Property names are hierarychal names with NodeDelimiter
        /// as the delimiter.
        /// </summary>
        /// <param name="sectionName">Name of the section to read.</param>
        /// <returns>An enum containing a list of name-value pairs.</returns>
        public override object ListData(string sectionName)
        {
            // Create a new hashtable to hold the parsed data when an error
            // occurs.
            Hashtable dataList = new Hashtable();

            // Only a failure to load the file yields an empty table. A loaded file without the
            // service element still throws below.
            try
            {
                // Check the XML document; if it can't be loaded, an exception is thrown.
                CheckXmlFile();
            }
            catch (Exception ex)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Error,
                        ex,
                        "Caught and ignored an exception. Returned an empty collection."));

                return dataList;
            }

            Stack nodeStack = new Stack();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);
            nsmgr.AddNamespace("TMDeveloper", m_schemaUrn);
            XmlNode thisNode = m_xmlDocument.DocumentElement.SelectSingleNode("//TMDeveloper:TMDeveloperConfigurationDataService", nsmgr);
            if (thisNode == null)
                throw new ConfigurationDataAccessException(Resources.ConfigurationDataSchemaError);

            // The table's values are the raw inner text, neither trimmed nor converted as GetData
            // does.
            RecurseListData(nodeStack, thisNode.FirstChild, dataList);

            // The keys are copied first because a Hashtable cannot be changed while its keys are
            // enumerated. A null or empty section keeps every entry. Otherwise the "/" suffix
            // keeps "Net/Port" for section "Net" but drops "Network/Port" and a value named "Net"
            // itself.
            foreach (string key in new ArrayList(dataList.Keys))
                if (!String.IsNullOrEmpty(sectionName) && !key.StartsWith(sectionName + "/"))
                    dataList.Remove(key);

            return dataList;
        }

        /// <summary>
        /// Sets a named value (property).
        /// </summary>
        /// <param name="key">The name of the property to set.</param>
        /// <param name="valueOfKey">The value of the named property to set.</param>
        public override void SetData(string key, object valueOfKey)
        {
            // Check the XML document; if it can't be loaded, an exception is thrown.
            CheckXmlFile();

            Stack nodeStack = new Stack();

            // Save the key into another stack for recursion use.
            Stack keyStack = new Stack();

            #region node Stack

            // Parse the key
            string[] nodesInKey = key.Split('/');

            // Reverse the array.
            Array.Reverse(nodesInKey);

            foreach (string node in nodesInKey)
            {
                // Pushing in reverse to facilitate 'Pop'.
                nodeStack.Push(node);

                // Save the key to another stack for recursion use.
                keyStack.Push(node);
            }
            #endregion

            #region Recurse

            // Check if the key exists: if yes- modify the value; if no- create 
            // a new key.
            bool isKeyFound;

            // Select the TMDeveloperConfigurationDataService node
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);
            nsmgr.AddNamespace("TMDeveloper", m_schemaUrn);
            XmlNode thisNode = m_xmlDocument.DocumentElement.SelectSingleNode("//TMDeveloper:TMDeveloperConfigurationDataService", nsmgr).FirstChild;

            // The service element has no children yet, as in a document just created for a missing
            // file, so the whole key is built under it. "A/B/C" gives section A holding section B
            // holding value C.
            if (thisNode == null)
            {
                RecurseCreateNewNodeFromKey
                    (nodeStack,
                    m_xmlDocument.DocumentElement.SelectSingleNode("//TMDeveloper:TMDeveloperConfigurationDataService", nsmgr),
                    ref key,
                    ref valueOfKey);

                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Created a new node from key " + key + " to save value."));
            }
            else
            {
                // The modify walk pops matched segments from nodeStack, so nodeStack is not reused
                // after this call.
                isKeyFound = RecurseModifyKey(nodeStack, thisNode, ref valueOfKey);

                // The key is not found.
                if (!isKeyFound)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Creating a new key " + key + " to save value."));

                    // keyStack still holds every segment, since the modify walk popped only from
                    // nodeStack. The creating walk matches the existing sections again from the
                    // top and adds only the missing tail. For "A/B/C" with section A present but
                    // no B, it adds section B inside A and value C inside B.
                    RecurseCreateNewKey(keyStack, thisNode, ref key, ref valueOfKey);
                }
                else
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Modified the key " + key + " to save new value."));
                }
            }
            #endregion
        }

        /// <summary>
        /// This method removes the very last key.
        /// </summary>
        /// <param name="key">Key whose last element to be deleted.</param>
        /// <returns>True if deleted sucessfully, false otherwise.</returns>
        public override bool RemoveData(string key)
        {
            // Check the XML document; if it can't be loaded, an exception is thrown.
            CheckXmlFile();

            if (key == null || key == string.Empty)
                throw new ConfigurationDataException("The Argument Key cannot be null");

            Stack nodeStack = new Stack();
            bool keyExist = false;

            string[] nodesInKey = key.Split('/');

            // Reverse the array.
            Array.Reverse(nodesInKey);

            foreach (string node in nodesInKey)
            {
                // Pushing in reverse to facilitate 'Pop'.
                nodeStack.Push(node);
            }

            // Select the TMDeveloperConfigurationDataService node
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);
            nsmgr.AddNamespace("TMDeveloper", m_schemaUrn);
            XmlNode service = m_xmlDocument.DocumentElement.SelectSingleNode("//TMDeveloper:TMDeveloperConfigurationDataService", nsmgr);

            // Get In TMDeveloperConfigurationDataService node
            if (service == null)
                throw new ConfigurationDataException(Resources.ConfigurationDataSchemaError);

            XmlNode node1 = service.FirstChild;
            // Only the first matching value node in document order is removed.
            keyExist = RecurseDeleteKey(nodeStack, node1);

            if (!keyExist)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Did not Delete: The key " + key + " was not found."));

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Flushes the cached data to the source.
        /// </summary>
        public override void Flush()
        {
            // Nothing is written when no document is loaded or nothing has changed since the last
            // load or save. Changes dropped by Refresh or by a new Filename are never written.
            if (m_xmlDocument != null && m_isDirty)
            {
                string path = GetPath();

                string fileDirectory = Path.GetDirectoryName(path);
                if (!Directory.Exists(fileDirectory))
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The directory " + fileDirectory + " did not exist. Creating that directory now."));

                    // CreateDirectory creates every missing directory along the path.
                    Directory.CreateDirectory(fileDirectory);
                }

                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Saving the in-memory configuration data to the configuration data file in the directory " + fileDirectory + "."));

                m_xmlDocument.Save(GetPath());
                // The flag is cleared only after Save returns, so a failed save leaves the changes
                // pending.
                m_isDirty = false;
            }
        }

        /// <summary>
        /// Clears the cache and reloads the content if applicable.
        /// </summary>
        public override void Refresh()
        {
            // Unsaved changes are discarded. The next access reloads the file, or starts a new
            // empty service element if the file is gone.
            m_xmlDocument = null;
            m_isDirty = false;
        }

        #region Attributes
        [Description(@"The name of the file containing configuration data; must be a valid file name.")]
        [DefaultValue(c_DefaultFilename)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverterAttribute(typeof(ConfigurationAdapterDirectoryNameConverter))]
        public string Filename
        {
            get
            {
                return m_fileName;
            }
            set
            {
                // Check the fileName - if it is null or empty no exception is thrown - just return DefaultFilename is file name.
                string newFileName = CommonDirectories.CheckPath(value, false);

                // An unchanged name keeps the loaded document. A new name drops it without saving,
                // and it is loaded from the new path on the next access.
                if (m_fileName != newFileName)
                {
                    m_fileName = newFileName;
                    m_xmlDocument = null;
                }
            }
        }
        #endregion // Atrributes     
        #endregion // End Public Region

        #region Private Members

        private class ConfigurationAdapterDirectoryNameConverter :
        AdapterDirectoryNameConverter
        {
            protected override string GetSuffix()
            {
                // Path.Combine gives the same tail as the default file name,
                // "Configuration\ConfigurationData.xml".
                return Path.Combine(@"Configuration", @"ConfigurationData.xml");
            }
        }

        private bool RecurseDeleteKey(Stack nodeStack, XmlNode startNode)
        {
            // Handle exit condition. The key did not exist, so
            // no further processing is needed.
            if (nodeStack.Count == 0 || startNode == null)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Attempting to recursively get key, but the node stack is empty or does not exist."));

                return false;
            }

            XmlAttributeCollection clsList = startNode.Attributes;
            XmlAttribute attrName = clsList["name"];

            // As in the read walk, only a 'value' element can bring the count to zero, so a
            // section is never removed here.
            if (attrName.Value == (String)nodeStack.Peek())
            {
                // The desired key was found. 
                // Remove it from the stack and go to the 
                // next child node below this one.

                if (!(nodeStack.Count == 1 && startNode.Name != "value"))
                {
                    // When the last key element matches a node that is not a value node,
                    // it stays on the key stack so that only a value node can complete the key.
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The value of the name attribute of startNode parameter matches the top of stack, popping it from the stack."));

                    nodeStack.Pop();
                }
                // If nodeStack.count == 0 this means that this is the last node for delete
                // operation, delete it.
                if (nodeStack.Count == 0)
                {
                    string[] res = new string[2];
                    res[0] = clsList["type"].Value.Trim();
                    res[1] = startNode.InnerText.Trim();
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Key Found. Deleting the Key, type = " + res[0] + " and value = " + res[1]));

                    // Only the value element goes. The sections above it stay, even when left
                    // empty.
                    startNode.ParentNode.RemoveChild(startNode);
                    m_isDirty = true;
                    return true;
                }
                // Key isn't found yet, process child nodes.
                else if (startNode.HasChildNodes)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Key is not yet found, child nodes still exist, continuing to look in child nodes"));

                    return RecurseDeleteKey(nodeStack, startNode.FirstChild);
                }
            }
            else if (startNode.NextSibling != null)
            {
                // The node name being searched is not found. Proceed to the 
                // next sibling node.

                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                         TmTraceSwitch.DataSwitch,
                         TmTraceLevel.Info3,
                         "Key is not yet found, sibling nodes still exist, continuing to look in sibling nodes"));

                return RecurseDeleteKey(nodeStack, startNode.NextSibling);
            }

            if (TmTraceSwitch.DataSwitch.TraceInfo3)
                Trace.Write(
                    new TmTraceEntry
                    (this,
                     TmTraceSwitch.DataSwitch,
                     TmTraceLevel.Info3,
                     "The Key cannot be found, end of the XML has been reached."));

            return false;
        }

        /// <summary>
        /// This method recursively does a depth-first search across both the
        /// node level key and the XML document hierarchy. At each node level,
        /// the method checks if the name on top of the stack matches the name
        /// attribute of the current node. If it does, the name is popped off the
        /// stack and the search continues in the child nodes. When no more name is
        /// left on the stack, the type and the content of the matching 'value' node
        /// are returned.
        /// </summary>
        /// <param name="nodeStack">Stack of structs that will contain the node name to be matched against the node name attribut.</param>
        /// <param name="startNode">The XML node from which the recursion should begin the search.</param>
        /// <returns>Property bag corresponding to the Value tag.</returns>
        private string[] RecurseGetKey(Stack nodeStack, XmlNode startNode)
        {
            // Handle exit condition. The key did not exist, so
            // no further processing is needed.
            if (nodeStack.Count == 0 || startNode == null)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Attempting to recursively get key, but the node stack is empty or does not exist."));

                return null;
            }

            // Every node the walk reaches must be an element carrying a name attribute, which is
            // why comments are stripped when the file is loaded.
            XmlAttributeCollection clsList = startNode.Attributes;
            XmlAttribute attrName = clsList["name"];

            // Only the segment on top of the stack is compared. The count reaches zero only by
            // popping the last segment at a 'value' element, so only value nodes are ever
            // returned. Once a node matches, the search stays below it and never tries that node's
            // later siblings. For "Dev/Timeout", a section named Timeout inside Dev is entered,
            // and a value Timeout that follows it is not reached.
            if (attrName.Value == (String)nodeStack.Peek())
            {
                // The desired key was found. 
                // Remove it from the stack and go to the 
                // next child node below this one.

                if (!(nodeStack.Count == 1 && startNode.Name != "value"))
                {
                    // When the last key element matches a node that is not a value node,
                    // it stays on the key stack so that only a value node can complete the key.
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The value of the name attribute of startNode parameter matches the top of stack, popping it from the stack."));

                    nodeStack.Pop();
                }
                // The last node value for the key is Found.
                if (nodeStack.Count == 0)
                {
                    string[] res = new string[2];
                    res[0] = clsList["type"].Value.Trim();
                    res[1] = startNode.InnerText.Trim();

                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The Key is found, type = " + res[0] + " and value = " + res[1]));

                    return res;
                }
                // Key isn't found yet, process child nodes.
                else if (startNode.HasChildNodes)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Key is not yet found, child nodes still exist, continuing to look in child nodes"));

                    return RecurseGetKey(nodeStack, startNode.FirstChild);
                }
            }
            else if (startNode.NextSibling != null)
            {
                // The node name being searched is not found. Proceed to the 
                // next sibling node.

                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                         TmTraceSwitch.DataSwitch,
                         TmTraceLevel.Info3,
                         "Key is not yet found, sibling nodes still exist, continuing to look in sibling nodes"));

                return RecurseGetKey(nodeStack, startNode.NextSibling);
            }

            if (TmTraceSwitch.DataSwitch.TraceInfo3)
                Trace.Write(
                    new TmTraceEntry
                    (this,
                     TmTraceSwitch.DataSwitch,
                     TmTraceLevel.Info3,
                     "The Key cannot be found, end of the XML has been reached."));

            return null;
        }

        /// <summary>
        /// This function is called to recursively move down a non-existing path of a non-existing key. The
        /// function walks down the non-existing part of the path of the new Value to be created, and when
        /// it reaches the end of the existing node (i.e reaches a node upon which the rest of the keys down
        /// the path do not exist), then from that point it keeps on adding the keys, the goal being completing
        /// adding the Value to the end of the path specified in the Key.
        /// </summary>
        /// <param name="nodeStack">A stack containing the keys of the nodes of the keys.</param>
        /// <param name="startNode">From where to begin the recursion.</param>
        /// <param name="key">The entire path of the new Value to be created.</param>
        /// <param name="value">The new value to be entered at the end of the path.</param>
        private void RecurseCreateNewKey(Stack nodeStack, XmlNode startNode, ref string key, ref object value)
        {
            // Exit when the stack gets empty.
            if (nodeStack.Count == 0)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Attemptnig to recurse and create a new Key, " + key + ", but the node stack count equals zero."));

                return;
            }

            // nodeStack contains the string with the node key.
            if (startNode.Attributes["name"].Value == (string)nodeStack.Peek())
            {
                if (!(nodeStack.Count == 1 && startNode.Name != "value"))
                {
                    // When the last key element matches a node that is not a value node,
                    // it stays on the key stack so that only a value node can complete the key.
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The value of the name attribute of startNode parameter matches the top of stack, popping it from the stack."));

                    nodeStack.Pop();
                }

                // Process child nodes.
                if (startNode.HasChildNodes)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Looking in child nodes for new key to create."));

                    // After the child walk returns, the sibling step below still runs with
                    // whatever segments remain. Once they are all used, it adds nothing.
                    RecurseCreateNewKey(nodeStack, startNode.FirstChild, ref key, ref value);
                }
                else
                {
                    // The matched node has no children, so the remaining segments are built inside
                    // it.
                    RecurseCreateNewNodeFromKey(nodeStack, startNode, ref key, ref value);
                    return;
                }
            }

            // Process the sibling nodes.
            if (startNode.NextSibling == null)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "No more sibling nodes were found, create new key, " + key + "."));

                // No node at this level matched, so the remaining segments are built under the
                // parent. For "A/X/C" with section A holding only other entries, section X is
                // added inside A with value C in it.
                RecurseCreateNewNodeFromKey(nodeStack, startNode.ParentNode, ref key, ref value);
            }
            else
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Looking in sibling nodes for new key to create."));

                RecurseCreateNewKey(nodeStack, startNode.NextSibling, ref key, ref value);
            }
        }

        /// <summary>
        /// This function is called by RecurseCreateNewKey when the program needs to create new nodes.This function
        /// is a recursive function, hence we need a nodeStack to make sure that no node is missed.
        /// </summary>
        /// <param name="nodeStack">A stack of node which will be created if not created before.</param>
        /// <param name="startNode">The startNode - from where the recursion should begin.</param>
        /// <param name="value">The new value to be created.</param>
        /// <returns>An XmlNode corresponding to the end of the key.</returns>
        private XmlNode RecurseCreateNewNodeFromKey(Stack nodeStack, XmlNode startNode, ref string key, ref object value)
        {
            // Conditional check before the recursion function ends
            // If no new nodes are there then return back
            if (nodeStack.Count == 0)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "New key, " + key + ", cannot be created as the stack is empty."));

                return null;
            }

            // This is the case where when the end of the node stack is reached (last key element) and a new
            // node to be created
            if (nodeStack.Count == 1)
            {
                // The node is of type: <value name="HDD Capacity" type="System.Single">20200.23<value>
                XmlElement valueNode = m_xmlDocument.CreateElement("value", m_schemaUrn);

                // Create new attributes for the node
                XmlAttribute attribute = valueNode.SetAttributeNode("name", string.Empty);
                // Popping the last segment leaves the stack empty, which ends the creation.
                attribute.Value = (string)nodeStack.Pop(); // Set the name attribute of value node.

                attribute = valueNode.SetAttributeNode("type", string.Empty);
                // Type.ToString gives the full type name, such as "System.Single" for a float.
                attribute.Value = value.GetType().ToString(); // Set the type attribute of value node.


                string valueString = ResultsManager.ToXmlString(value); // Get the string representation of the Value.
                valueNode.InnerText = valueString; // Set the Value in the node.

                m_isDirty = true;

                // Append the value node as the last child of the start node.
                startNode.AppendChild(valueNode);

                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Finished forming the node corresponding to keys in stack.\n" +
                        "Create the last node:\n   <value name=" +
                        "\"...\" " +
                        "type=\"..CLR type of name\">" +
                        "..value of key....</value>\n \n" +
                        "   <value name=\"" + key + "\" type=\"" +
                        value.GetType() +
                        "\">" + value +
                        "</value>\n" +
                        "Append the entire node (including its parent if it has parent) to the existing XML document."
                       ));

                // Returns the node the value was appended to, not the value node itself. SetData
                // and RecurseCreateNewKey ignore the result.
                return startNode;
            }

            if (TmTraceSwitch.DataSwitch.TraceInfo3)
                Trace.Write(
                    new TmTraceEntry
                    (this,
                    TmTraceSwitch.DataSwitch,
                    TmTraceLevel.Info3,
                    "The method has not finished forming the key. Continue to recursively create the nodes."));

            // Else continue the recursion
            // in the case where the recursion has nodes not matching the level key node, 
            // add the node and attributes on the way down the recursion.
            XmlElement node = m_xmlDocument.CreateElement("section", m_schemaUrn);
            // New sections are put in front of the existing children, while value nodes are
            // appended at the end. A created section therefore precedes any values already at that
            // level.
            XmlAttribute attr = node.SetAttributeNode("name", string.Empty);
            attr.Value = (string)nodeStack.Pop();

            m_isDirty = true;

            startNode.PrependChild(node);

            return RecurseCreateNewNodeFromKey(nodeStack, node, ref key, ref value);
        }

        /// <summary>
        /// Recursively walks the section and value nodes and adds every value found,
        /// keyed by its hierarchical name, to the data list.
        /// </summary>
        /// <param name="nodeStack">The stack of names of the sections above the current node.</param>
        /// <param name="startNode">The XML node from which the recursion should begin.</param>
        /// <param name="dataList">The table receiving the name-value pairs.</param>
        private void RecurseListData(Stack nodeStack, XmlNode startNode, Hashtable dataList)
        {
            // Only unprefixed 'section' and 'value' elements are walked, since Name includes any
            // prefix. Any other node returns before the sibling step at the end, so it ends the
            // listing of the rest of its level.
            if (startNode == null || (startNode.Name != "section" && startNode.Name != "value"))
                return;

            XmlAttributeCollection clsList = startNode.Attributes;
            XmlAttribute attrName = clsList["name"];

            // The stack holds the names from the top section down to this node. This node's name
            // is popped again once the node is handled.
            if (attrName != null)
                nodeStack.Push(attrName.Value);

            if (startNode.Name != "value")
                RecurseListData(nodeStack, startNode.FirstChild, dataList);
            else
                AddKey(nodeStack, startNode.InnerText, dataList);

            if (nodeStack.Count != 0)
                nodeStack.Pop();

            if (startNode.NextSibling != null)
                RecurseListData(nodeStack, startNode.NextSibling, dataList);
        }

        /// <summary>
        /// Builds the hierarchical name from the node stack and adds it with its value
        /// to the data list, unless it is empty or already present.
        /// </summary>
        /// <param name="nodeStack">The stack of names leading to the value.</param>
        /// <param name="value">The value to add.</param>
        /// <param name="dataList">The table receiving the name-value pair.</param>
        private void AddKey(Stack nodeStack, string value, Hashtable dataList)
        {
            // Copying the stack reverses it, so the outermost name is popped first.
            Stack keyStack = new Stack(nodeStack);
            string key = string.Empty;

            // For a stack pushed "A", "B", "C", the copy pops "A" first and builds "A/B/C".
            if (keyStack.Count > 0)
                key = (string)keyStack.Pop();

            while (keyStack.Count > 0)
                key = key + '/' + (string)keyStack.Pop();

            // When two values share a hierarchical name, the first in document order is kept. An
            // empty name is skipped.
            if (!dataList.ContainsKey(key) && key != string.Empty)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Adding the key " + key + " to the datalist."));

                dataList.Add(key, value);
            }
        }

        /// <summary>
        /// This method recursively moves through a part of the XmlDocument who nodes
        /// match the node stack, the goal here is to modify the value of the key, in this
        /// case it moves recursively throught the hierarchy (depth first search) of the XML
        /// to find a match of the input string to be set on the key.
        /// returns True or False based on whether a matching attribute was found.
        /// </summary>
        /// <param name="nodeStack">The stack of nodes representing the path to the node to be modified.</param>
        /// <param name="startNode">The XML node from which the recursion should begin its search.</param>
        /// <param name="value">The string to replace the existing value in the node with.</param>
        private bool RecurseModifyKey(Stack nodeStack, XmlNode startNode, ref object value)
        {
            // Handle exit condition. The key did not exist, so
            // no further processing is needed.
            if (nodeStack.Count == 0 || startNode == null)
            {
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                        TmTraceSwitch.DataSwitch,
                        TmTraceLevel.Info3,
                        "Attempting to modify the value of an existing key, but the node stack is empty or does not exist."));

                return false;
            }

            XmlAttributeCollection clsList = startNode.Attributes;
            XmlAttribute attrName = clsList["name"];

            // Same matching rule as the read walk: only a 'value' element completes the key, so a
            // section's content is never overwritten.
            if (attrName.Value == (String)nodeStack.Peek())
            {
                // The desired key was found. 
                // Remove it from the stack and go to the 
                // next child node below this one.

                if (!(nodeStack.Count == 1 && startNode.Name != "value"))
                {
                    // When the last key element matches a node that is not a value node,
                    // it stays on the key stack so that only a value node can complete the key.
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The value of the name attribute of startNode parameter matches the top of stack, popping it from the stack."));

                    nodeStack.Pop();
                }
                // The last node value for the key is Found.
                if (nodeStack.Count == 0)
                {
                    // Modify the value of the node
                    string valueString = ResultsManager.ToXmlString(value);
                    // Only the text is replaced. The type attribute keeps the type written at
                    // creation, even if the new value has another type.
                    startNode.InnerText = valueString;

                    m_isDirty = true;
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "The key has been found and modified."));

                    return true;
                }
                // Key isn't found yet, process child nodes.
                else if (startNode.HasChildNodes)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Key is not yet found, child nodes still exist, continuing to look in child nodes"));

                    RecurseModifyKey(nodeStack, startNode.FirstChild, ref value);
                }
            }
            else if (startNode.NextSibling != null)
            {
                // The node name being searched is not found. Proceed to the 
                // next sibling node.
                if (TmTraceSwitch.DataSwitch.TraceInfo3)
                    Trace.Write(
                        new TmTraceEntry
                        (this,
                         TmTraceSwitch.DataSwitch,
                         TmTraceLevel.Info3,
                         "Key is not yet found, sibling nodes still exist, continuing to look in sibling nodes"));

                RecurseModifyKey(nodeStack, startNode.NextSibling, ref value);
            }

            if (TmTraceSwitch.DataSwitch.TraceInfo3)
                Trace.Write(
                    new TmTraceEntry
                    (this,
                     TmTraceSwitch.DataSwitch,
                     TmTraceLevel.Info3,
                     "Unable to find and modify the key"));

            return false;

        }

        /// <summary>
        /// Used to instantiate the xml document, either loaded from a file through XmlTextReader,
        /// if the file exists, else a new xml file is created.
        /// </summary>
        private void CheckXmlFile()
        {
            // The document is loaded once and reused until Refresh or a new Filename clears it.
            if (m_xmlDocument != null)
                return;

            // String.Compare orders null before every string and treats the empty string as equal
            // to itself. A null or empty path therefore leaves the document unloaded and null.
            if (String.Compare(GetPath(), String.Empty) <= 0)
                return;

            XmlDocument tempDoc = new XmlDocument();
            // With no resolver, loading the document resolves no external DTDs or entities.
            tempDoc.XmlResolver = null;

            lock (this) // Using "this" is considered bad because callers can too.  (FxCop warning)
            {
                XmlTextReader schema = null;

                if (File.Exists(GetPath()))
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Attempting to load the the XML document from the file specified by Path, " + GetPath() + "."));

                    try
                    {
                        // The schema is an embedded resource of this assembly named by m_schema.
                        // If it cannot be opened, the failure is only traced and schema stays
                        // null.
                        schema = new XmlTextReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(m_schema));
                    }
                    catch (Exception ex)
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo)
                            Trace.Write(
                                new TmTraceEntry
                                (this,
                                TmTraceSwitch.DataSwitch,
                                TmTraceLevel.Error,
                                ex,
                                "The schema is missing. Ignored the exception. There will be no validation for the XML file."));
                    }

                    XmlValidatingReader vr = null;
                    try
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo3)
                            Trace.Write(
                                new TmTraceEntry
                                (this,
                                TmTraceSwitch.DataSwitch,
                                TmTraceLevel.Info3,
                                "Validating against the schema."));

                        vr = new XmlValidatingReader(new XmlTextReader(File.OpenRead(GetPath())));
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationDataException(
                            string.Format(
                                Resources.Culture,
                                Resources.ConfigurationDataXmlValidatingReader,
                                GetPath()), e);
                    }

                    vr.Schemas.Add(m_schemaUrn, schema);
                    // The handler must be attached before the read loop below. It turns every
                    // validation event, warnings included, into an exception.
                    vr.ValidationEventHandler += new ValidationEventHandler(reader_ValidationEventHandler);
                    vr.ValidationType = ValidationType.Schema;
                    // The validating reader gets a resolver with no DTDs preloaded and no fallback
                    // resolver.
                    vr.XmlResolver = new System.Xml.Resolvers.XmlPreloadedResolver(System.Xml.Resolvers.XmlKnownDtds.None);

                    try
                    {
                        while (vr.Read()) ;
                        // The whole file is first read through the validating reader and only then
                        // loaded a second time into the document, so an invalid file never becomes
                        // the in-memory image.
                        tempDoc.Load(GetPath());
                        // Comment nodes are removed because the walks below step through
                        // FirstChild and NextSibling and read each node's name attribute, and a
                        // comment has no attributes. In the listing walk, a comment would also end
                        // its sibling chain. The matches are copied to a list first so that
                        // removing nodes does not disturb the enumeration. The removal does not
                        // mark the adapter dirty, so the file keeps its comments until a later
                        // change is flushed.
                        foreach (XmlNode comment in tempDoc.SelectNodes("//comment()").Cast<XmlNode>().ToList())
                            comment.ParentNode.RemoveChild(comment);
                    }
                    catch (System.Xml.Schema.XmlSchemaException)
                    {
                        // Validation failures are rethrown as they are, so callers can tell them
                        // apart from read errors, which the next clause wraps with the file path.
                        throw;
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationDataSerializationException(
                            string.Format(
                                Resources.Culture,
                                Resources.ConfigurationDataRead,
                                GetPath()), e);
                    }
                    finally
                    {
                        // Done Validating
                        vr.Close();
                    }

                    // Done loading
                }
                else
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo3)
                        Trace.Write(
                            new TmTraceEntry
                            (this,
                            TmTraceSwitch.DataSwitch,
                            TmTraceLevel.Info3,
                            "Missing the file specified by Path, " + GetPath() + ". Attempting "));
                    try
                    {
                        // Create a new XmlNode, insert into the document, default values
                        XmlNode node = tempDoc.CreateElement("TMDeveloperConfigurationDataService", m_schemaUrn);
                        // The new root is the service element itself, in the schema namespace. It
                        // is not marked dirty, so no file is written until a value is set and
                        // flushed.
                        tempDoc.AppendChild(node);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationDataException(Resources.ConfigurationDataXmlDocument, e);
                    }
                }
                // The document is published only after a complete load. A failed load leaves it
                // null, and the next call tries again.
                m_xmlDocument = tempDoc;
            }
        }

        /// <summary>
        /// Catch the validation message and throw the related exception.
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">ValidationEventArgs property of XmlSchemaValidationException.</param>
        private void reader_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            // Throwing here aborts the read loop in CheckXmlFile. The XmlSchemaException passes
            // through that method's rethrow clause unwrapped.
            throw new XmlSchemaException(e.Message, e.Exception);
        }


        /// <summary>
        /// Mark this adapter dirty when the node of the document is changed.
        /// </summary>
        /// <param name="src">Not used.</param>
        /// <param name="args">Event arguments, that contains action type and node.</param>
        private void MakeDirty(Object src, XmlNodeChangedEventArgs args)
        {
            if (TmTraceSwitch.DataSwitch.TraceInfo)
                Trace.Write(
                    new TmTraceEntry
                    (this,
                    TmTraceSwitch.DataSwitch,
                    TmTraceLevel.Error,
                    src + " :Node " + args.Node.Name  +  "modified."));

            m_isDirty = true;
        }

        /// <summary>
        /// Returns the file path.
        /// </summary>
        /// <returns>
        /// A string containing file path from a directory name (fileName), 
        /// the default path if the file name is invalid, or the empty string if the 
        /// path could not be found or found and returned.
        /// </returns> 
        string GetPath()
        {
            // Decoded on every call, so each use follows the current Filename.
            return CommonDirectories.DecodeDirectoryName(m_fileName);
        }

        /// <summary>
        /// Disposing writes pending changes. A call with disposing false leaves the document alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Flush();
        }
        #endregion // End Private Region
    }
}
