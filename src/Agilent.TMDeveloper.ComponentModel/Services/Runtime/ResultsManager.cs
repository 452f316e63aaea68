/*
 * Keeps test results in two linked stores: an XmlDocument tree rooted at a TM element, and a
 * DataSet whose tables hold indexed rows for XML elements that carry a TableName attribute. The
 * nested FieldPathNavigator is a cursor that walks field paths across both stores, switching
 * between element, table, row, column and nested inner-table positions. Each IResultsService call
 * locks the manager, positions the cursor through CheckSetFieldPath, and writes through AddNode or
 * CreateInnerTable. It then notifies every results adapter, directly or through BeginInvoke when
 * the adapter is asynchronous. Trace messages also fan out to the adapters, and a LogTraceListener
 * is registered at construction and removed on Dispose.
 */
#region Using Directives

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Limits;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMFramework.ComponentModel.Utility;

#endregion Using Directives

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>Provides a container and related logic for test results.</summary>
    public class ResultsManager : TmServiceComponent, IResultsService
    {
        #region nested class(es)

        /// <summary>Notifies an adapter that a results field was published.</summary>
        /// <param name="resultsNode">The published results field.</param>
        private delegate void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsNode);

        /// <summary>Notifies an adapter that a results field was started.</summary>
        /// <param name="resultsFieldPath">Path of the started results field.</param>
        private delegate void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath);

        /// <summary>Writes a trace message to an adapter.</summary>
        private delegate void WriteTraceHandler(DateTime timeStamp, String category, String subcategory, TmTraceLevel level, String message, Exception exception, String callerLocator, StackFrame stackFrame, Boolean newLine);

        /// <summary>
        /// Encapsulates the logic for navigating the RESULTS field xmlDocument and RESULTS field dataSet.
        /// </summary>
        internal class FieldPathNavigator
        {
            #region private members

            /// <summary>
            /// Owner of the cursor. GetFieldPath uses it to resolve an IRunInfoService for
            /// component location specifiers.
            /// </summary>
            private readonly ResultsManager m_resultsManager;
            /// <summary>
            /// The owner's results document, captured once at construction. ResultsManager.Clear
            /// reloads this same instance rather than replacing it, so the reference stays valid
            /// across clears.
            /// </summary>
            private readonly XmlDocument m_xmlDocument;

            /// <summary>
            /// Both constructors overwrite this initial DataSet with the owner's ResultsDataSet.
            /// The navigator and the manager therefore always work on one shared set of tables and
            /// relations.
            /// </summary>
            private readonly DataSet m_dataSet = new DataSet();

            /// <summary>
            /// Column the cursor stands on when the path ends at a cell of a table row. It is empty
            /// while the cursor is on a table, a row or an XML element.
            /// </summary>
            private string m_currentColumnName = string.Empty;
            /// <summary>
            /// Full cursor path without the locator root. It grows segment by segment and can reach
            /// past m_currentNodePath into table rows, columns and inner tables.
            /// </summary>
            private string m_currentFieldPath = string.Empty;
            /// <summary>
            /// Path of m_currentNode. It equals m_currentFieldPath while the cursor is on an XML
            /// element. Navigation methods compare the two to tell "on the table's own element"
            /// apart from "inside the table".
            /// </summary>
            private string m_currentNodePath = string.Empty;

            /// <summary>
            /// Last XML element the cursor reached. In DataSet mode it stays on the element that
            /// owns the outer table.
            /// </summary>
            private System.Xml.XmlNode m_currentNode;

            /// <summary>
            /// Name of the nested DataRelation that links the current inner table to its parent
            /// table. CurrentRelation resolves it.
            /// </summary>
            private string m_currentRelationName = string.Empty;

            /// <summary>
            /// Key of the current row. For an outer table this is the whole primary key. For an
            /// inner table it is only the row's own index, and InnerRowString prefixes it with the
            /// parent row key.
            /// </summary>
            private string m_currentRowString = string.Empty;

            /// <summary>
            /// DataSet table name for the current position. For an outer table this is the owning
            /// element's path. For an inner table, SetToInnerTable sets it to the index-free outer
            /// path plus the column name.
            /// </summary>
            private string m_currentTablePath = string.Empty;

            /// <summary>
            /// Set once the cursor enters an element with a TableName attribute, or a table created
            /// on the fly. Every navigation method then takes its DataSet branch instead of walking
            /// XML siblings.
            /// </summary>
            private Boolean m_inDataSet;

            /// <summary>
            /// True while the current table is an inner table, reached through a relation column of
            /// a row in a parent table.
            /// </summary>
            private Boolean m_inner;
            /// <summary>
            /// Relation id of the current inner table, shaped as parent row key +
            /// RelationRowNameSeparator + column name (for example "r1_::Inner"). The parent row's
            /// relation column holds the same text.
            /// </summary>
            private string m_innerRelationId = string.Empty;

            /// <summary>
            /// XML element found at the target during a create-mode SetFieldPath. AddNode replaces
            /// it instead of appending a duplicate. SetFieldPath clears it at the start of every
            /// call.
            /// </summary>
            private System.Xml.XmlNode m_nodeExists;
            /// <summary>
            /// Cached position of the current row within its table, or within its parent row's
            /// children. Previous and Next recheck it against the current key and rescan the rows
            /// when it no longer matches.
            /// </summary>
            private int m_currentRowNum = 0;

            #endregion private members

            #region constructor(s)

            /// <summary>
            /// Starts the cursor at the document element with every path empty.
            /// </summary>
            internal FieldPathNavigator(ResultsManager resultsManager)
            {
                m_resultsManager = resultsManager;
                m_xmlDocument = resultsManager.ResultsDocument;
                m_dataSet = resultsManager.ResultsDataSet;
                Initialize();
            }

            /// <summary>
            /// Starts at the document element, then walks to the given path in non-create mode; the
            /// success flag is not kept.
            /// </summary>
            internal FieldPathNavigator(ResultsManager resultsManager, string currentFieldPath)
            {
                m_resultsManager = resultsManager;
                m_xmlDocument = resultsManager.ResultsDocument;
                m_dataSet = resultsManager.ResultsDataSet;
                Initialize();
                string name = string.Empty;
                SetFieldPath(currentFieldPath, false, ref name);
            }

            #endregion constructor(s)

            #region internal methods

            /// <summary>
            /// Full reset to the document element with every path, row, column and inner state
            /// empty. ResultsManager.Clear calls it after reloading the document, so m_currentNode
            /// picks up the new root element.
            /// </summary>
            internal void Initialize()
            {
                m_nodeExists = null;
                m_currentNodePath = string.Empty;
                m_currentFieldPath = string.Empty;
                m_currentTablePath = string.Empty;
                m_currentRowString = string.Empty;
                m_currentColumnName = string.Empty;
                m_innerRelationId = string.Empty;
                m_currentRelationName = string.Empty;
                m_inDataSet = false;
                m_inner = false;
                m_currentNode = m_xmlDocument.DocumentElement;
            }

            /// <summary>
            /// Empties the path, row, column and relation strings but keeps m_currentNode,
            /// m_inDataSet and m_inner. Use Initialize when the cursor must return to the root.
            /// </summary>
            internal void Clear()
            {
                m_currentColumnName = string.Empty;
                m_currentNodePath = string.Empty;
                m_currentTablePath = string.Empty;
                m_currentFieldPath = string.Empty;
                m_currentRowString = string.Empty;
                m_innerRelationId = string.Empty;
                m_currentRelationName = string.Empty;
            }

            /// <summary>
            /// Called whenever the cursor lands on a table's own element. It drops row, column and
            /// inner state so that the cursor stands on the table itself, not on a row of the
            /// previous table.
            /// </summary>
            private void InitTable()
            {
                m_currentRowString = string.Empty;
                m_currentColumnName = string.Empty;
                m_inner = false;
                m_innerRelationId = string.Empty;
                m_currentRelationName = string.Empty;
            }

            /// <summary>
            /// Places the cursor on a column of the current row. A relation column holding a
            /// relation id leads into the inner table through SetToInnerTable; any other column is
            /// appended as a path segment. removeLast replaces the last segment for sibling moves,
            /// and resetInner leaves inner-table state.
            /// </summary>
            private void SetColumnName(string name, Boolean removeLast, Boolean resetInner)
            {
                // A relation column still holding DBNull has no inner rows yet, so it is treated
                // as an ordinary column.
                if (IsInnerTable(name) && CurrentRow[name] is string)
                {
                    if (removeLast)
                    {
                        m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                    }
                    // SetToInnerTable appends the column name to the outer path itself, so only
                    // the outer path is passed.
                    SetToInnerTable(m_currentFieldPath, name, (string) CurrentRow[name]);
                    m_currentColumnName = string.Empty;
                }
                else
                {
                    if (removeLast)
                    {
                        m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                    }
                    m_currentFieldPath = LocatorManipulator.CombineLocators(m_currentFieldPath, name);
                    m_currentColumnName = name;
                    if (resetInner)
                    {
                        m_inner = false;
                        m_innerRelationId = string.Empty;
                        m_currentRelationName = string.Empty;
                    }
                }
            }

            /// <summary>
            /// Splits a composite row key on RelationRowNameSeparator. For example, "r1_::r2_::r3"
            /// gives r1, r2, r3, and "r1_::" gives r1 and an empty string. A separator at position
            /// 0 is not split, because the loop needs an index above zero.
            /// </summary>
            private string[] SplitInnerRowStrings(string innerRowString)
            {
                ArrayList rowStrings = new ArrayList();
                string tempInnerRowString = innerRowString;
                while (tempInnerRowString.IndexOf(RelationRowNameSeparator) > 0)
                {
                    int ind = tempInnerRowString.IndexOf(RelationRowNameSeparator);
                    rowStrings.Add(tempInnerRowString.Substring(0, ind));
                    tempInnerRowString = tempInnerRowString.Substring(ind + RelationRowNameSeparator.Length, tempInnerRowString.Length - ind - RelationRowNameSeparator.Length);
                }
                rowStrings.Add(tempInnerRowString);
                return (string[]) rowStrings.ToArray(typeof (string));
            }

            #region Document Navigation Methods

            /// <summary>
            /// Moves to the first child and returns false, leaving the cursor unchanged, when there
            /// is none. An XML element's first child element is used; a table's first row is used;
            /// a row's first column that does not end with ChildColumnAppend is used. An inner
            /// table yields its first row related to the parent row.
            /// </summary>
            public Boolean FirstChild()
            {
                string childFieldName = string.Empty;

                if (m_inDataSet)
                {
                    // The cursor stands on a table itself rather than on one of its rows or
                    // columns.
                    if (IsTable())
                    {
                        if (m_inner)
                        {
                            // An inner table's children are only the rows related to the parent
                            // row named by the relation id, not every row of the inner table.
                            DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                            if (rows.Length == 0)
                            {
                                return false;
                            }
                            childFieldName = rows[0][PrimaryColumn].ToString();
                            // A key of exactly "parent_::" marks the single unindexed inner row,
                            // stored with an empty row string. The cursor then goes straight to a
                            // column instead of to a row index.
                            if (childFieldName != GetParentRowId(m_innerRelationId) + RelationRowNameSeparator)
                            {
                                // The last part of the composite key is the row's own index, and
                                // only that part enters the path.
                                string[] s = SplitInnerRowStrings(childFieldName);
                                m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, s[s.Length - 1]);
                                m_currentRowString = s[s.Length - 1];
                                return true;
                            }
                            m_currentRowString = "";
                            // Starts at column 0 and steps right past hidden child columns, which
                            // only hold relation ids.
                            childFieldName = CurrentTable.Columns[0].ColumnName;
                            int k = 1;
                            while (childFieldName.EndsWith(ChildColumnAppend))
                            {
                                childFieldName = CurrentTable.Columns[k].ColumnName;
                                k++;
                            }
                            SetColumnName(childFieldName, false, false);
                            return true;
                        }
                        // A table with no rows has no first child.
                        if (CurrentTable.Rows.Count == 0)
                        {
                            return false;
                        }
                        // Rows are taken in insertion order, so "first" means the first row added.
                        childFieldName = CurrentTable.Rows[0][PrimaryColumn].ToString();
                        m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, childFieldName);
                        m_currentRowString = childFieldName;
                        return true;
                    }
                    // Below the table level, only a row has children (its columns). A column is a
                    // leaf.
                    string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    if (IsCurrentRow(hierarchies[hierarchies.Length - 1]))
                    {
                        childFieldName = CurrentTable.Columns[0].ColumnName;
                        int i = 1;
                        while (childFieldName.EndsWith(ChildColumnAppend))
                        {
                            childFieldName = CurrentTable.Columns[i].ColumnName;
                            i++;
                        }
                        SetColumnName(childFieldName, false, false);
                        return true;
                    }
                    return false;
                }
                // A value element's first child is its text node, so a leaf value reports no
                // child.
                XmlNode childNode = m_currentNode.FirstChild;
                if (childNode == null || !(childNode is XmlElement))
                {
                    return false;
                }
                childFieldName = childNode.Name;

                // AddNode names most elements after their kind and keeps the field name in the
                // Name attribute. That attribute, when present, is the path segment.
                if (childNode.Attributes != null && childNode.Attributes[ResultsManager.Name] != null)
                {
                    childFieldName = childNode.Attributes[ResultsManager.Name].Value;
                }

                m_currentFieldPath = LocatorManipulator.CombineLocators(m_currentFieldPath, childFieldName);
                m_currentNode = childNode;
                m_currentNodePath = m_currentFieldPath;
                string tableName = string.Empty;
                // Entering an element that owns a table switches the cursor into DataSet mode
                // positioned on that table.
                if (IsTable(childNode, ref tableName))
                {
                    m_inDataSet = true;
                    m_currentTablePath = m_currentFieldPath;
                    InitTable();
                }
                return true;
            }

            /// <summary>
            /// Mirror of FirstChild from the end. It picks the last XML child element, the last row
            /// of a table, the last related row of an inner table, or the last column of a row that
            /// is not a hidden child column.
            /// </summary>
            public Boolean LastChild()
            {
                string lastChildFieldName = string.Empty;

                if (m_inDataSet)
                {
                    if (IsTable())
                    {
                        if (m_inner)
                        {
                            // Rows related to the parent row; the last one gives the index for the
                            // path.
                            DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                            int i = rows.Length - 1;
                            lastChildFieldName = rows[i][PrimaryColumn].ToString();
                            if (rows.Length > 1)
                            {
                                string[] s = SplitInnerRowStrings(lastChildFieldName);
                                m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, s[s.Length - 1]);
                                m_currentRowString = s[s.Length - 1];
                            }
                            else
                            {
                                string[] innerRowStrings = SplitInnerRowStrings(lastChildFieldName);
                                m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, innerRowStrings[innerRowStrings.Length - 1]);
                                m_currentRowString = innerRowStrings[innerRowStrings.Length - 1];
                            }
                        }
                        else
                        {
                            // An empty table gives -1 here and reports no child.
                            int index = CurrentTable.Rows.Count - 1;
                            if (index < 0)
                            {
                                return false;
                            }
                            lastChildFieldName = CurrentTable.Rows[index][PrimaryColumn].ToString();
                            m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, lastChildFieldName);
                            m_currentRowString = lastChildFieldName;
                        }
                        return true;
                    }
                    string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    // On a row, walks left from the last column past hidden child columns that
                    // carry relation ids.
                    if (IsCurrentRow(hierarchies[hierarchies.Length - 1]))
                    {
                        int j = CurrentTable.Columns.Count - 1;
                        lastChildFieldName = CurrentTable.Columns[j].ColumnName;
                        while (lastChildFieldName.EndsWith(ChildColumnAppend))
                        {
                            lastChildFieldName = CurrentTable.Columns[j--].ColumnName;
                        }
                        SetColumnName(lastChildFieldName, false, false);
                        return true;
                    }
                    return false;
                }
                // As in FirstChild, a leaf value element whose last child is text reports no
                // child.
                XmlNode childNode = m_currentNode.LastChild;
                if (childNode == null || !(childNode is XmlElement))
                {
                    return false;
                }
                lastChildFieldName = childNode.Name;
                if (childNode.Attributes != null && childNode.Attributes[ResultsManager.Name] != null)
                {
                    lastChildFieldName = childNode.Attributes[ResultsManager.Name].Value;
                }
                m_currentFieldPath = LocatorManipulator.CombineLocators(m_currentFieldPath, lastChildFieldName);
                m_currentNode = childNode;
                m_currentNodePath = m_currentFieldPath;
                string tableName = string.Empty;
                if (IsTable(childNode, ref tableName))
                {
                    m_inDataSet = true;
                    m_currentTablePath = m_currentFieldPath;
                    InitTable();
                }
                return true;
            }

            /// <summary>
            /// Moves to the named child and returns false when it does not exist. In DataSet mode
            /// the name may carry an index part: any name before it is moved to first, and the
            /// index is then used as a row key. In XML mode, a child whose Name attribute matches
            /// wins over a child whose tag matches.
            /// </summary>
            public bool MoveToChild(string name)
            {
                if (m_inDataSet)
                {
                    string strRow = string.Empty;
                    // Splits a segment with an index into its name and row key. A non-empty name
                    // is resolved first, so the index applies inside that child.
                    if (LocatorManipulator.ContainsIndexString(name, ref strRow))
                    {
                        name = LocatorManipulator.RemoveIndexString(name, ref strRow);
                        if (name != string.Empty)
                        {
                            MoveToChild(name);
                        }
                        name = strRow;
                    }
                    if (IsTable())
                    {
                        if (m_inner)
                        {
                            // Key of the unindexed inner row: parent row key, separator and an
                            // empty row string.
                            string parentId = GetParentRowId(m_innerRelationId) + RelationRowNameSeparator + "";
                            // With an unindexed row present, the name is a column of that single
                            // row and the cursor goes straight to it.
                            if (CurrentTable.Columns.Contains(name) && CurrentTable.Rows.Contains(parentId))
                            {
                                m_currentRowString = "";
                                SetColumnName(name, false, false);
                                return true;
                            }
                            // Indexed inner rows are keyed by parent row key + separator + name.
                            // For example, parent "r1" and name "r2" give "r1_::r2".
                            if (CurrentTable.Rows.Contains(parentId + name))
                            {
                                m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, name);
                                m_currentRowString = name;
                                return true;
                            }
                            return false;
                        }
                        if (CurrentTable.Rows.Contains(name))
                        {
                            m_currentFieldPath = LocatorManipulator.CombineIndex(m_currentFieldPath, name);
                            m_currentRowString = name;
                            return true;
                        }
                        return false;
                    }
                    string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    // On a row, only an existing column is a valid child.
                    if (IsCurrentRow(hierarchies[hierarchies.Length - 1]))
                    {
                        if (CurrentTable.Columns.Contains(name))
                        {
                            SetColumnName(name, false, false);
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                Boolean moveSuccessful = false;
                XmlNode childNode = null;
                // First pass: any child node whose Name attribute equals the requested name.
                foreach (XmlNode node in m_currentNode)
                {
                    if ((node.Attributes != null) && node.Attributes[ResultsManager.Name] != null
                        && node.Attributes[ResultsManager.Name].Value == name)
                    {
                        moveSuccessful = true;
                        childNode = node;
                        break;
                    }
                }
                if (!moveSuccessful)
                {
                    // Fallback: the XmlNode indexer returns the first child element whose tag
                    // equals name.
                    if (m_currentNode[name] != null)
                    {
                        childNode = m_currentNode[name];
                        moveSuccessful = true;
                    }
                }
                if (!moveSuccessful)
                {
                    return false;
                }
                // The requested name becomes the path segment even when the match came from the
                // tag.
                m_currentFieldPath = LocatorManipulator.CombineLocators(m_currentFieldPath, name);
                m_currentNode = childNode;
                m_currentNodePath = m_currentFieldPath;

                string tableName = string.Empty;
                if (IsTable(m_currentNode, ref tableName))
                {
                    m_inDataSet = true;
                    m_currentTablePath = m_currentFieldPath;
                    InitTable();
                }
                return true;
            }

            /// <summary>
            /// Moves to the preceding sibling at the cursor's level and returns false at the first
            /// one. Possible moves are: the previous XML element, the previous row or column of a
            /// table, or, for an inner table, the column before its relation column in the parent
            /// row. Leaving a table's element for a non-table sibling ends DataSet mode.
            /// </summary>
            public Boolean Previous()
            {
                string previousSiblingFieldName;
                if (m_inDataSet)
                {
                    if (IsTable())
                    {
                        // The cursor is on the XML element that owns the table, so its siblings
                        // are XML elements, not rows.
                        if (m_currentNodePath == m_currentFieldPath)
                        {
                            previousSiblingFieldName = string.Empty;
                            XmlNode previousSiblingNode = m_currentNode.PreviousSibling;
                            if (previousSiblingNode == null)
                            {
                                return false;
                            }
                            previousSiblingFieldName = previousSiblingNode.Name;
                            if (previousSiblingNode.Attributes != null
                                && previousSiblingNode.Attributes[ResultsManager.Name] != null)
                            {
                                previousSiblingFieldName = previousSiblingNode.Attributes[ResultsManager.Name].Value;
                            }
                            m_currentFieldPath =
                                LocatorManipulator.CombineLocators(LocatorManipulator.RemoveLast(m_currentFieldPath),
                                                                   previousSiblingFieldName);
                            m_currentNode = previousSiblingNode;
                            m_currentNodePath = m_currentFieldPath;
                            string tableName = string.Empty;
                            if (IsTable(previousSiblingNode, ref tableName))
                            {
                                m_inDataSet = true;
                                m_currentTablePath = m_currentFieldPath;
                                InitTable();
                            }
                            else
                            {
                                m_inDataSet = false;
                                m_currentTablePath = string.Empty;
                                InitTable();
                            }
                            return true;
                        }
                        // An inner table sits in a relation column of its parent row, so its
                        // siblings are that row's other columns.
                        if (m_inner)
                        {
                            // Position of the relation column in the parent table. Zero or a
                            // missing column leaves nothing before it.
                            int i = CurrentRelation.ParentTable.Columns.IndexOf(GetColumnName(m_innerRelationId));
                            if (i <= 0)
                            {
                                return false;
                            }
                            // The parent table becomes current, and the parent row key is taken
                            // from the relation id.
                            m_currentTablePath = CurrentRelation.ParentTable.TableName;
                            m_currentRowString = GetParentRowId(m_innerRelationId);
                            // Rebuilds the field path from the index-free table path by attaching
                            // the row index of each level. The last segment gets the row's own
                            // index; walking up the parent relations attaches the indexes of the
                            // outer rows.
                            string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentTablePath);
                            int count = hierarchies.Length - 1;
                            previousSiblingFieldName = hierarchies[count];
                            string[] innerRowStrings = SplitInnerRowStrings(m_currentRowString);
                            int j = innerRowStrings.Length - 1;
                            m_currentRowString = innerRowStrings[j];
                            if (m_currentRowString != string.Empty)
                            {
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count],
                                                                                     innerRowStrings[j]);
                            }
                            DataRelation relation = CurrentRelation;
                            Boolean keyFound = false;
                            while (relation.ParentTable.ParentRelations.Count > 0)
                            {
                                count--;
                                j--;
                                relation = CurrentRelation.ParentTable.ParentRelations[0];
                                // Only the nearest outer level contributes to the new relation id,
                                // giving "outer index_::table segment".
                                if (!keyFound)
                                {
                                    previousSiblingFieldName = innerRowStrings[j] + RelationRowNameSeparator +
                                                        previousSiblingFieldName;
                                    keyFound = true;
                                }
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count],
                                                                                     innerRowStrings[j]);
                            }
                            string locator = string.Empty;
                            foreach (string hierarchy in hierarchies)
                            {
                                locator = LocatorManipulator.CombineLocators(locator, hierarchy);
                            }
                            m_currentFieldPath = locator;
                            // If the parent table is itself an inner table, the cursor stays in
                            // inner mode under that table's relation; otherwise it is back in a
                            // plain outer table.
                            if (CurrentRelation.ParentTable.ParentRelations.Count > 0)
                            {
                                m_currentRelationName = CurrentRelation.ParentTable.ParentRelations[0].RelationName;
                                m_inner = true;
                                m_innerRelationId = previousSiblingFieldName;
                            }
                            else
                            {
                                m_inner = false;
                                m_innerRelationId = string.Empty;
                                m_currentRelationName = string.Empty;
                                m_currentColumnName = string.Empty;
                            }
                            // The column before the relation column, skipping hidden child
                            // columns. The path already points at the parent row, so no segment is
                            // removed.
                            string previous = CurrentTable.Columns[i - 1].ColumnName;
                            i--;
                            while (previous.EndsWith(ChildColumnAppend))
                            {
                                previous = CurrentTable.Columns[--i].ColumnName;
                            }
                            SetColumnName(previous, false, false);
                            return true;
                        }
                        return false;
                    }
                    string[] hierarchies1 = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    // The cursor is on a row.
                    if (IsCurrentRow(hierarchies1[hierarchies1.Length - 1]))
                    {
                        // A key found directly is an outer-table row.
                        if (CurrentTable.Rows.Contains(m_currentRowString))
                        {
                            // Checks that the cached row position still names the current row; if
                            // not, the row is found again by scanning in table order.
                            if ((string)CurrentTable.Rows[m_currentRowNum][PrimaryColumn] != m_currentRowString)
                            {
                                m_currentRowNum = 0;
                                foreach (System.Data.DataRow row in CurrentTable.Rows)
                                {
                                    if (row == CurrentRow)
                                    {
                                        break;
                                    }
                                    m_currentRowNum = m_currentRowNum + 1;
                                }
                            }

                            // The first row has no previous sibling.
                            if (m_currentRowNum <= 0)
                            {
                                return false;
                            }
                            // The previous row's key replaces the last path segment as its index.
                            previousSiblingFieldName = (string)CurrentTable.Rows[m_currentRowNum - 1][PrimaryColumn];
                            m_currentFieldPath = LocatorManipulator.CombineIndex(LocatorManipulator.RemoveLast(m_currentFieldPath), previousSiblingFieldName);
                            m_currentRowString = previousSiblingFieldName;
                            return true;
                        }
                        // An inner row is searched only among the rows related to the same parent
                        // row, in their order.
                        if (IsInner)
                        {
                            DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                            if ((string)rows[m_currentRowNum][PrimaryColumn] != InnerRowString)
                            {
                                m_currentRowNum = 0;
                                foreach (System.Data.DataRow row in rows)
                                {
                                    if (row == CurrentRow)
                                    {
                                        break;
                                    }
                                    m_currentRowNum = m_currentRowNum + 1;
                                }
                            }

                            if (m_currentRowNum <= 0)
                            {
                                return false;
                            }
                            previousSiblingFieldName = (string)rows[m_currentRowNum - 1][PrimaryColumn];
                            // Only the last part of the previous row's composite key goes into the
                            // path and m_currentRowString.
                            string[] s = SplitInnerRowStrings(previousSiblingFieldName);
                            m_currentFieldPath = LocatorManipulator.CombineIndex(LocatorManipulator.RemoveLast(m_currentFieldPath), s[s.Length - 1]);
                            m_currentRowString = s[s.Length - 1];
                            return true;
                        }
                        return false;
                    }
                    // The cursor is on a column: it moves to the column before it, skipping hidden
                    // child columns.
                    if (hierarchies1[hierarchies1.Length - 1] == m_currentColumnName)
                    {
                        int i = CurrentTable.Columns.IndexOf(m_currentColumnName);
                        if (i <= 0)
                        {
                            return false;
                        }
                        string previous = CurrentTable.Columns[i - 1].ColumnName;
                        i--;
                        while (previous.EndsWith(ChildColumnAppend))
                        {
                            previous = CurrentTable.Columns[--i].ColumnName;
                        }
                        // removeLast is true so that the previous column replaces the current one
                        // in the path.
                        SetColumnName(previous, true, false);
                        return true;
                    }
                    return false;
                }
                // Plain XML mode: the previous sibling node becomes current, named by its Name
                // attribute when it has one.
                previousSiblingFieldName = string.Empty;
                XmlNode previousSiblingNode1 = m_currentNode.PreviousSibling;
                if (previousSiblingNode1 == null)
                {
                    return false;
                }
                previousSiblingFieldName = previousSiblingNode1.Name;

                if (previousSiblingNode1.Attributes != null
                    && previousSiblingNode1.Attributes[ResultsManager.Name] != null)
                {
                    previousSiblingFieldName = previousSiblingNode1.Attributes[ResultsManager.Name].Value;
                }
                m_currentFieldPath =
                    LocatorManipulator.CombineLocators(LocatorManipulator.RemoveLast(m_currentFieldPath),
                                                       previousSiblingFieldName);
                m_currentNode = previousSiblingNode1;
                m_currentNodePath = m_currentFieldPath;
                string tableName1 = string.Empty;
                if (IsTable(previousSiblingNode1, ref tableName1))
                {
                    m_inDataSet = true;
                    m_currentTablePath = m_currentFieldPath;
                    InitTable();
                }
                return true;
            }

            /// <summary>
            /// Mirror of Previous in the forward direction, with the same cases. It returns false
            /// at the last element, row or column, or when the relation column is the parent
            /// table's last column.
            /// </summary>
            public Boolean Next()
            {
                string nextSiblingFieldName;
                if (m_inDataSet)
                {
                    if (IsTable())
                    {
                        // On the table's own element, the next XML sibling is taken. A table
                        // sibling keeps DataSet mode with a new table path.
                        if (m_currentNodePath == m_currentFieldPath)
                        {
                            nextSiblingFieldName = string.Empty;
                            XmlNode nextSiblingNode = m_currentNode.NextSibling;
                            if (nextSiblingNode == null)
                            {
                                return false;
                            }
                            nextSiblingFieldName = nextSiblingNode.Name;
                            if (nextSiblingNode.Attributes != null
                                && nextSiblingNode.Attributes[ResultsManager.Name] != null)
                            {
                                nextSiblingFieldName = nextSiblingNode.Attributes[ResultsManager.Name].Value;
                            }
                            m_currentFieldPath = LocatorManipulator.CombineLocators(LocatorManipulator.RemoveLast(m_currentFieldPath), nextSiblingFieldName);
                            m_currentNode = nextSiblingNode;
                            m_currentNodePath = m_currentFieldPath;
                            string tableName = string.Empty;
                            if (IsTable(nextSiblingNode, ref tableName))
                            {
                                m_currentTablePath = m_currentFieldPath;
                                InitTable();
                            }
                            else
                            {
                                m_inDataSet = false;
                                m_currentTablePath = string.Empty;
                                InitTable();
                            }
                            return true;
                        }
                        if (m_inner)
                        {
                            int i = CurrentRelation.ParentTable.Columns.IndexOf(GetColumnName(m_innerRelationId));
                            // -1 (no such column) or the last column leaves no column after the
                            // relation column.
                            if (i < 0 || i == CurrentRelation.ParentTable.Columns.Count - 1)
                            {
                                return false;
                            }
                            // Same path rebuilding as in Previous: the parent table becomes
                            // current and each level's row index is attached to its segment.
                            m_currentTablePath = CurrentRelation.ParentTable.TableName;
                            m_currentRowString = GetParentRowId(m_innerRelationId);
                            string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentTablePath);
                            int count = hierarchies.Length - 1;
                            nextSiblingFieldName = hierarchies[count];
                            string[] innerRowStrings = SplitInnerRowStrings(m_currentRowString);
                            int j = innerRowStrings.Length - 1;
                            m_currentRowString = innerRowStrings[j];
                            if (m_currentRowString != string.Empty)
                            {
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count], innerRowStrings[j]);
                            }
                            DataRelation relation = CurrentRelation;
                            Boolean keyFound = false;
                            while (relation.ParentTable.ParentRelations.Count > 0)
                            {
                                count--;
                                j--;
                                relation = CurrentRelation.ParentTable.ParentRelations[0];
                                if (!keyFound)
                                {
                                    nextSiblingFieldName = innerRowStrings[j] + RelationRowNameSeparator + nextSiblingFieldName;
                                    keyFound = true;
                                }
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count], innerRowStrings[j]);
                            }
                            string locator = string.Empty;
                            foreach (string hierarchy in hierarchies)
                            {
                                locator = LocatorManipulator.CombineLocators(locator, hierarchy);
                            }
                            m_currentFieldPath = locator;
                            if (CurrentRelation.ParentTable.ParentRelations.Count > 0)
                            {
                                m_currentRelationName = CurrentRelation.ParentTable.ParentRelations[0].RelationName;
                                m_inner = true;
                                m_innerRelationId = nextSiblingFieldName;
                            }
                            else
                            {
                                m_inner = false;
                                m_innerRelationId = string.Empty;
                                m_currentRelationName = string.Empty;
                                m_currentColumnName = string.Empty;
                            }
                            // First column after the relation column that is not a hidden child
                            // column.
                            string next = CurrentTable.Columns[i + 1].ColumnName;
                            i++;
                            while (next.EndsWith(ChildColumnAppend))
                            {
                                next = CurrentTable.Columns[++i].ColumnName;
                            }
                            SetColumnName(next, false, false);
                            return true;
                        }
                        return false;
                    }
                    string[] hierarchies1 = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    if (IsCurrentRow(hierarchies1[hierarchies1.Length - 1]))
                    {
                        // Outer-table row.
                        if (CurrentTable.Rows.Contains(m_currentRowString))
                        {
                            if ((string)CurrentTable.Rows[m_currentRowNum][PrimaryColumn] != m_currentRowString)
                            {
                                m_currentRowNum = 0;
                                foreach (System.Data.DataRow row in CurrentTable.Rows)
                                {
                                    if (row == CurrentRow)
                                    {
                                        break;
                                    }
                                    m_currentRowNum = m_currentRowNum + 1;
                                }
                            }

                            // The last row, or a stale negative position, has no next sibling.
                            if (m_currentRowNum < 0 || m_currentRowNum >= CurrentTable.Rows.Count-1)
                            {
                                return false;
                            }
                            nextSiblingFieldName = (string)CurrentTable.Rows[m_currentRowNum + 1][PrimaryColumn];
                            m_currentFieldPath = LocatorManipulator.CombineIndex(LocatorManipulator.RemoveLast(m_currentFieldPath), nextSiblingFieldName);
                            m_currentRowString = nextSiblingFieldName;
                            return true;
                        }
                        // Inner row: the next row among those related to the same parent row.
                        if (IsInner)
                        {
                            DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                            if ((string)rows[m_currentRowNum][PrimaryColumn] != InnerRowString)
                            {
                                m_currentRowNum = 0;
                                foreach (System.Data.DataRow row in rows)
                                {
                                    if (row == CurrentRow)
                                    {
                                        break;
                                    }
                                    m_currentRowNum = m_currentRowNum + 1;
                                }
                            }

                            // The last related row has no next sibling.
                            if (m_currentRowNum < 0 || m_currentRowNum >= rows.Length - 1)
                            {
                                return false;
                            }
                            nextSiblingFieldName = (string)rows[m_currentRowNum + 1][PrimaryColumn];
                            string[] s = SplitInnerRowStrings(nextSiblingFieldName);
                            m_currentFieldPath = LocatorManipulator.CombineIndex(LocatorManipulator.RemoveLast(m_currentFieldPath), s[s.Length - 1]);
                            m_currentRowString = s[s.Length - 1];
                            return true;
                        }
                        return false;
                    }
                    if (hierarchies1[hierarchies1.Length - 1] == m_currentColumnName)
                    {
                        int i = CurrentTable.Columns.IndexOf(m_currentColumnName);
                        // The last column of the row has no next sibling.
                        if (i < 0 || i == CurrentTable.Columns.Count-1)
                        {
                            return false;
                        }
                        string next = CurrentTable.Columns[i + 1].ColumnName;
                        i++;
                        while (next.EndsWith(ChildColumnAppend))
                        {
                            next = CurrentTable.Columns[++i].ColumnName;
                        }
                        SetColumnName(next, true, false);
                        return true;
                    }
                    return false;
                }
                // Plain XML mode: the next sibling node becomes current, and a table element
                // switches into DataSet mode.
                nextSiblingFieldName = string.Empty;
                XmlNode nextSiblingNode1 = m_currentNode.NextSibling;
                if (nextSiblingNode1 == null)
                {
                    return false;
                }
                nextSiblingFieldName = nextSiblingNode1.Name;

                if (nextSiblingNode1.Attributes != null && nextSiblingNode1.Attributes[ResultsManager.Name] != null)
                {
                    nextSiblingFieldName = nextSiblingNode1.Attributes[ResultsManager.Name].Value;
                }
                m_currentFieldPath = LocatorManipulator.CombineLocators(LocatorManipulator.RemoveLast(m_currentFieldPath), nextSiblingFieldName);
                m_currentNode = nextSiblingNode1;
                m_currentNodePath = m_currentFieldPath;
                string tableName1 = string.Empty;
                if (IsTable(nextSiblingNode1, ref tableName1))
                {
                    m_inDataSet = true;
                    m_currentTablePath = m_currentFieldPath;
                    InitTable();
                }
                return true;
            }

            /// <summary>
            /// Moves one level up and returns true on success. A table's element goes to its parent
            /// element, never to the document element. An inner table goes to its parent row, an
            /// outer row to its table, an inner row to its inner table, and a column to its row.
            /// Plain XML mode moves to the parent node.
            /// </summary>
            public Boolean Parent()
            {
                if (m_inDataSet)
                {
                    if (IsTable())
                    {
                        if (m_currentNodePath == m_currentFieldPath)
                        {
                            XmlNode parentNode = m_currentNode.ParentNode;
                            // From a table element directly under the TM root the move is refused.
                            if (parentNode == null || parentNode == m_xmlDocument.DocumentElement)
                            {
                                return false;
                            }
                            m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                            m_currentNode = parentNode;
                            m_currentNodePath = m_currentFieldPath;
                            string tableName = string.Empty;
                            if (IsTable(parentNode, ref tableName))
                            {
                                m_currentTablePath = m_currentFieldPath;
                                InitTable();
                            }
                            else
                            {
                                m_inDataSet = false;
                                m_currentTablePath = string.Empty;
                                InitTable();
                            }
                            return true;
                        }
                        // Rebuilds the parent row position. For example, take relation id
                        // "r1_::r2_::Col" and parent table path with segments T and Inner. The
                        // path becomes T indexed r1 then Inner indexed r2, the row string becomes
                        // r2, and the new relation id becomes "r1_::Inner" under T's relation.
                        if (m_inner)
                        {
                            m_currentTablePath = CurrentRelation.ParentTable.TableName;
                            m_currentRowString = GetParentRowId(m_innerRelationId);
                            string[] hierarchies = LocatorManipulator.SplitHierarchies(m_currentTablePath);
                            int count = hierarchies.Length - 1;
                            string outerTableName = hierarchies[count];
                            string[] innerRowStrings = SplitInnerRowStrings(m_currentRowString);
                            int i = innerRowStrings.Length - 1;
                            m_currentRowString = innerRowStrings[i];
                            if (m_currentRowString != string.Empty)
                            {
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count], innerRowStrings[i]);
                            }
                            DataRelation relation = CurrentRelation;
                            Boolean keyFound = false;
                            // Walks up through each parent relation, attaching one outer row index
                            // per level.
                            while (relation.ParentTable.ParentRelations.Count > 0)
                            {
                                count--;
                                i--;
                                relation = relation.ParentTable.ParentRelations[0];
                                if (!keyFound)
                                {
                                    outerTableName = innerRowStrings[i] + RelationRowNameSeparator + outerTableName;
                                    keyFound = true;
                                }
                                hierarchies[count] = LocatorManipulator.CombineIndex(hierarchies[count], innerRowStrings[i]);
                            }
                            string locator = string.Empty;
                            foreach (string hierarchy in hierarchies)
                            {
                                locator = LocatorManipulator.CombineLocators(locator, hierarchy);
                            }
                            m_currentFieldPath = locator;
                            // The parent table is nested in another row, so the cursor stays in
                            // inner mode one level higher.
                            if (CurrentRelation.ParentTable.ParentRelations.Count > 0)
                            {
                                m_currentRelationName = CurrentRelation.ParentTable.ParentRelations[0].RelationName;
                                m_inner = true;
                                m_innerRelationId = outerTableName;
                            }
                            else
                            {
                                m_inner = false;
                                m_innerRelationId = string.Empty;
                                m_currentRelationName = string.Empty;
                                m_currentColumnName = string.Empty;
                            }
                            return true;
                        }
                        return false;
                    }
                    string[] hierarchies1 = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    if (IsCurrentRow(hierarchies1[hierarchies1.Length - 1]))
                    {
                        // From an outer row, what is left after removing the row segment is the
                        // table's own path.
                        if (CurrentTable.Rows.Contains(m_currentRowString))
                        {
                            m_currentRowString = string.Empty;
                            m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                            m_currentTablePath = m_currentFieldPath;
                            return true;
                        }
                        // From an inner row, only the row segment is removed; the table path keeps
                        // the inner table name.
                        if (m_inner && CurrentTable.Rows.Contains(InnerRowString))
                        {
                            m_currentRowString = string.Empty;
                            m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                            return true;
                        }
                        return false;
                    }
                    // From a column back to its row: the column segment is dropped.
                    if (hierarchies1[hierarchies1.Length - 1] == m_currentColumnName)
                    {
                        if (CurrentTable.Columns.Contains(m_currentColumnName))
                        {
                            m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                            m_currentColumnName = string.Empty;
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                // Plain XML: the parent node becomes current and the last segment is removed.
                XmlNode parentNode1 = m_currentNode.ParentNode;
                if (parentNode1 == null)
                {
                    return false;
                }
                m_currentFieldPath = LocatorManipulator.RemoveLast(m_currentFieldPath);
                m_currentNode = parentNode1;
                m_currentNodePath = m_currentFieldPath;
                return true;
            }

            #endregion Document Navigation Methods

            #endregion internal methods

            #region internal properties

            /// <summary>
            /// True when the last create-mode SetFieldPath found an existing XML element at the
            /// target. AddNode then replaces it.
            /// </summary>
            internal bool FieldExists
            {
                get
                {
                    if (m_nodeExists == null)
                    {
                        return false;
                    }
                    return true;
                }
            }

            internal XmlNode ExistingNode
            {
                get { return m_nodeExists; }
            }

            internal System.Xml.XmlNode CurrentNode
            {
                get { return m_currentNode; }
            }

            /// <summary>
            /// Null outside DataSet mode or when no table has the current table path. SetFieldPath
            /// relies on that null to decide whether to create one.
            /// </summary>
            internal DataTable CurrentTable
            {
                get
                {
                    if (m_inDataSet)
                    {
                        if (m_dataSet.Tables.Contains(m_currentTablePath))
                        {
                            return m_dataSet.Tables[m_currentTablePath];
                        }
                        return null;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Resolves the DataRow under the cursor, or null. An outer table is searched by key. A
            /// table marked with a Relation property while not in inner mode derives its relation
            /// id from the field path. An inner table is searched among the rows related to the
            /// parent row.
            /// </summary>
            internal DataRow CurrentRow
            {
                get
                {
                    if (m_inDataSet && !m_inner)
                    {
                        if (CurrentTable.Rows.Contains(m_currentRowString))
                        {
                            return CurrentTable.Rows.Find(m_currentRowString);
                        }
                        if (CurrentTable.ExtendedProperties.Contains(ResultsManager.Relation))
                        {
                            string relationName = (string) CurrentTable.ExtendedProperties[ResultsManager.Relation];
                            DataRelation relation = m_dataSet.Relations[relationName];
                            // Outside inner mode the relation id is rebuilt from the path through
                            // GetRelationId.
                            string tempInnerRelationId = GetRelationId(FieldPath);
                            DataRow[] rows = relation.ParentTable.Rows.Find(GetParentRowId(tempInnerRelationId)).GetChildRows(relation);
                            // A single related row keyed "parent_::" is the unindexed row and
                            // matches whatever row string is current.
                            if (rows.Length == 1 && rows[0][PrimaryColumn].Equals(GetParentRowId(tempInnerRelationId) + RelationRowNameSeparator + ""))
                            {
                                return rows[0];
                            }
                            // Indexed inner rows carry parent key + separator + row string as
                            // their primary key.
                            string tempPrimaryKey = GetParentRowId(tempInnerRelationId) + RelationRowNameSeparator + m_currentRowString;
                            foreach (System.Data.DataRow tempRow in rows)
                            {
                                if (tempRow[PrimaryColumn].Equals(tempPrimaryKey))
                                {
                                    return tempRow;
                                }
                            }
                        }
                        return null;
                    }
                    if (m_inner)
                    {
                        // Only rows whose hidden child column links them to the parent row are
                        // candidates.
                        DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                        if (rows.Length == 1 && rows[0][PrimaryColumn].Equals(GetParentRowId(m_innerRelationId) + RelationRowNameSeparator + ""))
                        {
                            return rows[0];
                        }
                        foreach (System.Data.DataRow row in rows)
                        {
                            if (row[PrimaryColumn].Equals(InnerRowString))
                            {
                                return row;
                            }
                        }
                        return null;
                    }
                    return null;
                }
            }

            /// <summary>
            /// True when the parent row of the current inner table has exactly one related row.
            /// </summary>
            internal bool HasSingleInnerRows
            {
                get
                {
                    if (m_inDataSet && m_inner)
                    {
                        DataRow[] rows = CurrentRelation.ParentTable.Rows.Find(GetParentRowId(m_innerRelationId)).GetChildRows(CurrentRelation);
                        return rows.Length == 1;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Null unless the cursor is in an inner table with a relation name set.
            /// </summary>
            internal DataRelation CurrentRelation
            {
                get
                {
                    if (m_inDataSet && m_inner)
                    {
                        if (m_currentRelationName != string.Empty)
                        {
                            return m_dataSet.Relations[RelationName];
                        }
                        return null;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Full primary key of the current inner row. For example, relation id "r1_::Inner" and
            /// row string "r2" give "r1_::r2".
            /// </summary>
            internal string InnerRowString
            {
                get
                {
                    if (m_inDataSet && m_inner)
                    {
                        return GetParentRowId(m_innerRelationId) + RelationRowNameSeparator + m_currentRowString;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Empty in XML mode even if a stale row string remains from an earlier table.
            /// </summary>
            internal string CurrentRowString
            {
                get
                {
                    if (!m_inDataSet)
                    {
                        return string.Empty;
                    }
                    return m_currentRowString;
                }
            }

            internal string FieldPath
            {
                get { return m_currentFieldPath; }
            }

            internal string TablePath
            {
                get { return m_currentTablePath; }
            }

            internal bool InDataSet
            {
                get { return m_inDataSet; }
            }

            internal string RelationName
            {
                get { return m_currentRelationName; }
            }

            internal bool IsInner
            {
                get { return m_inner; }
            }

            internal string RelationId
            {
                get { return m_innerRelationId; }
            }

            #endregion internal properties

            #region internal helper methods

            /// <summary>
            /// Builds a relation id from a path with at least four segments: the index of the
            /// fourth-from-last segment, the separator, then the third-from-last segment. Without
            /// an index there, it returns empty.
            /// </summary>
            private string GetRelationId(string fieldPath)
            {
                string[] hierarchies = LocatorManipulator.SplitHierarchies(fieldPath);
                string indexString = string.Empty;
                if (LocatorManipulator.ContainsIndexString(hierarchies[hierarchies.Length - 4], ref indexString))
                {
                    return indexString + RelationRowNameSeparator + hierarchies[hierarchies.Length - 3];
                }
                return string.Empty;
            }

            /// <summary>
            /// Name of the hidden column in an inner table that holds the relation id. For example,
            /// "Col" becomes "Col_::InnerHidden".
            /// </summary>
            internal static string GetChildColumnName(string columnName)
            {
                return columnName + ChildColumnAppend;
            }

            /// <summary>
            /// The relation column in the parent table uses the field name unchanged.
            /// </summary>
            internal static string GetParentColumnName(string columnName)
            {
                return columnName;
            }

            /// <summary>
            /// Relation id for a new inner field below the current row. For example, outer row "r1"
            /// and column "Inner" give "r1_::Inner"; inner row "r1_::r2" and column "Col" give
            /// "r1_::r2_::Col".
            /// </summary>
            internal string GetInnerRelationId(string columnName)
            {
                if (InnerRowString != string.Empty)
                {
                    return InnerRowString + RelationRowNameSeparator + columnName;
                }
                return CurrentRowString + RelationRowNameSeparator + columnName;
            }

            /// <summary>
            /// For example, "T/Inner" becomes "T/Inner_::Relation". The same text is stored in the
            /// Relation extended properties.
            /// </summary>
            internal static string GetRelationName(string columnName)
            {
                return columnName + RelationRowNameSeparator + Relation;
            }

            /// <summary>
            /// Recovers the inner table name by cutting the relation name before "_::Relation".
            /// That literal matches RelationRowNameSeparator followed by Relation.
            /// </summary>
            internal string GetInnerTableName()
            {
                if (m_inner)
                {
                    int index = m_currentRelationName.IndexOf("_::Relation");
                    return m_currentRelationName.Substring(0, index);
                }
                return string.Empty;
            }

            /// <summary>
            /// A segment names the current row when it equals the row string, when it is only an
            /// index equal to the row string, or, inside an inner table, when the parent row key,
            /// separator and index equal the row string.
            /// </summary>
            internal bool IsCurrentRow(string fieldName)
            {
                if (fieldName == m_currentRowString)
                {
                    return true;
                }
                string rowString = string.Empty;
                fieldName = LocatorManipulator.RemoveIndexString(fieldName, ref rowString);
                if (fieldName == string.Empty && rowString == m_currentRowString)
                {
                    return true;
                }
                if (RelationId != string.Empty && GetParentRowId(RelationId) + RelationRowNameSeparator + rowString == m_currentRowString)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A column leads into an inner table only when it carries a Relation property ending
            /// with the name's relation suffix. CreateInnerTable sets that property on parent
            /// columns.
            /// </summary>
            internal bool IsInnerTable(string fieldName)
            {
                if (!CurrentTable.Columns.Contains(GetParentColumnName(fieldName)))
                {
                    return false;
                }
                if (!CurrentTable.Columns[GetParentColumnName(fieldName)].ExtendedProperties.Contains(Relation))
                {
                    return false;
                }
                // Relation names end with the column name and the suffix, so EndsWith matches even
                // though the stored name starts with the full table path.
                if (((string) CurrentTable.Columns[GetParentColumnName(fieldName)].ExtendedProperties[Relation]).EndsWith(GetRelationName(fieldName)))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Everything before the last separator. For example, "r1_::r2_::Col" gives "r1_::r2".
            /// The input must contain the separator; otherwise Substring receives -1 and throws.
            /// </summary>
            internal static string GetParentRowId(string relationId)
            {
                int index = relationId.LastIndexOf(RelationRowNameSeparator);
                return relationId.Substring(0, index);
            }

            /// <summary>
            /// Everything after the last separator. For example, "r1_::r2_::Col" gives "Col".
            /// </summary>
            internal static string GetColumnName(string relationId)
            {
                int index = relationId.LastIndexOf(RelationRowNameSeparator);
                return relationId.Substring(index + RelationRowNameSeparator.Length, relationId.Length - index - RelationRowNameSeparator.Length);
            }

            /// <summary>
            /// An XML element owns a DataSet table exactly when it carries the TableName attribute,
            /// whose value is the table name.
            /// </summary>
            private static bool IsTable(XmlNode xmlNode, ref string tableName)
            {
                if (xmlNode.Attributes[ResultsManager.TableName] != null)
                {
                    tableName = xmlNode.Attributes[ResultsManager.TableName].Value;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// True when the cursor is on a table rather than on a row or column. For an outer
            /// table the two paths must be equal. For an inner table, field segments are matched in
            /// order against the index-free table path. A differing segment is skipped only when
            /// the prefix matched so far names a table, and extra segments after the last table
            /// segment mean the cursor is below it.
            /// </summary>
            internal bool IsTable()
            {
                if (m_inner)
                {
                    string[] names = LocatorManipulator.SplitHierarchies(m_currentFieldPath);
                    string[] innerTablenames = LocatorManipulator.SplitHierarchies(m_currentTablePath);
                    if (names.Length < innerTablenames.Length)
                    {
                        return false;
                    }
                    string locator = string.Empty;
                    int i = 0;
                    foreach (string name in names)
                    {
                        if (i >= innerTablenames.Length)
                        {
                            return false;
                        }
                        if (name.Equals(innerTablenames[i]))
                        {
                            i++;
                            locator = LocatorManipulator.CombineLocators(locator, name);
                        }
                        else if (!m_dataSet.Tables.Contains(locator))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return (m_currentFieldPath == m_currentTablePath);
            }

            /// <summary>
            /// Turns a location specifier into a path. A string is used as is. A service provider
            /// or a component is asked for an IRunInfoService and its current path. Otherwise an
            /// ITmComponent's Locator is used, and anything else gives null.
            /// </summary>
            internal string GetFieldPath(object locationSpecifier)
            {
                string fieldPath = null;

                if (locationSpecifier is string)
                {
                    fieldPath = locationSpecifier as string;
                }
                else
                {
                    IRunInfoService runInfoSvc = null;
                    if (locationSpecifier is IServiceProvider)
                    {
                        runInfoSvc = ((IServiceProvider) locationSpecifier).GetService(typeof (IRunInfoService)) as IRunInfoService;
                    }
                    else if (locationSpecifier is IComponent)
                    {
                        runInfoSvc = m_resultsManager.GetService(locationSpecifier, typeof (IRunInfoService)) as IRunInfoService;
                    }
                    if (runInfoSvc != null)
                    {
                        fieldPath = runInfoSvc.CurrentFieldPath;
                    }
                    else
                    {
                        if (locationSpecifier is ITmComponent)
                        {
                            fieldPath = ((ITmComponent) locationSpecifier).Locator;
                        }
                    }
                }
                return fieldPath;
            }

            /// <summary>
            /// Strips every leading copy of the locator root, so paths are stored root-free.
            /// </summary>
            private string RemoveRoot(string path)
            {
                while (path.StartsWith(LocatorManipulator.LocatorRoot))
                {
                    path = path.Remove(0, LocatorManipulator.LocatorRoot.Length);
                } // end while loop
                return path;
            }

            internal Boolean SetFieldPath(object locationSpecifier, Boolean forCreate, ref string name)
            {
                return SetFieldPath(locationSpecifier, forCreate, ref name, false);
            }

            /// <summary>
            /// Positions the cursor at the specifier path plus name, where isRow appends name as an
            /// index. In create mode it stops on the parent, returns the last segment or index
            /// through name, notes an existing element, and makes a table when an indexed segment
            /// needs one. Otherwise it lands on the target. It returns false when a segment is
            /// missing.
            /// </summary>
            internal Boolean SetFieldPath(object locationSpecifier, Boolean forCreate, ref string name, Boolean isRow)
            {
                // Cleared first so FieldExists only reflects this call.
                m_nodeExists = null;
                //	locationSpecifier can be string or object.
                string path = GetFieldPath(locationSpecifier);

                if (isRow)
                {
                    path = LocatorManipulator.CombineIndex(path, name);
                }
                else
                {
                    path = LocatorManipulator.CombineLocators(path, name);
                }

                if (path != null)
                {
                    //				Remove the leading root
                    path = RemoveRoot(path);

                    // An empty path is the root: the cursor is reset there.
                    if (path.Equals(string.Empty))
                    {
                        Initialize();
                        return true;
                    }
                    string[] names = LocatorManipulator.SplitHierarchies(path);

                    XmlNode nodeExists = m_xmlDocument.DocumentElement;
                    string nodePath = string.Empty;
                    string originalFieldPath = string.Empty;
                    string tablePath = string.Empty;
                    Boolean originalInDataSet = false;
                    string originalRelationName = string.Empty;
                    string originalRelationId = string.Empty;
                    Boolean originalInner = false;


                    // Shortcut when the target is the current field path. In create mode the
                    // cursor steps back to the parent.
                    if (CheckCurrentFieldPath(path, forCreate))
                    {
                        // In create mode the caller still needs a field name, so the last segment
                        // is reported.
                        if ((name == null) || (name == "") || name == string.Empty)
                        {
                            name = names[names.Length - 1];
                        }
                        return true;
                    }
                    if (CheckCurrentNodePath(path, forCreate))
                    {
                        if ((name == null) || (name == "") || name == string.Empty)
                        {
                            name = names[names.Length - 1];
                        }
                        return true;
                    }
                    // The target lies below the current position, so the walk resumes from the
                    // current node and table state instead of the root.
                    if (path.StartsWith(m_currentFieldPath + LocatorManipulator.LocatorSeparator))
                    {
                        if (m_currentFieldPath.Length > 0)
                        {
                            path = path.Remove(0, m_currentFieldPath.Length + 1);
                            originalFieldPath = m_currentFieldPath;
                        }
                        nodeExists = m_currentNode;
                        nodePath = m_currentNodePath;
                        if (m_inDataSet)
                        {
                            tablePath = m_currentTablePath;
                            DataTable table = m_dataSet.Tables[m_currentTablePath];
                            originalInDataSet = true;
                            originalRelationName = m_currentRelationName;
                            originalRelationId = m_innerRelationId;
                            originalInner = m_inner;
                        }
                    }

                    // The target is a row of the current node's table. The row key is the text
                    // between the index start and the first index end, and the walk resumes from
                    // the node's table.
                    if (path.StartsWith(m_currentNodePath)
                        && path[m_currentNodePath.Length] == LocatorManipulator.Index_Start)
                    {
                        if (m_currentNodePath.Length > 1)
                        {
                            path = path.Remove(0, m_currentNodePath.Length);
                        }
                        int index = path.IndexOf(LocatorManipulator.Index_End);
                        m_currentRowString = path.Substring(1, index - 1);
                        nodeExists = m_currentNode;
                        nodePath = m_currentNodePath;
                        originalFieldPath = m_currentNodePath;
                        m_currentTablePath = tablePath = m_currentNodePath;
                        if (m_dataSet.Tables.Contains(m_currentTablePath))
                        {
                            DataTable table1 = m_dataSet.Tables[m_currentTablePath];
                            originalInDataSet = true;
                        }
                        // Nothing follows the index, so the cursor state is set to the table with
                        // that row.
                        if (path.Length < index + 2)
                        {
                            m_currentFieldPath = originalFieldPath;
                            m_currentNodePath = nodePath;
                            m_currentTablePath = tablePath;
                            m_currentNode = nodeExists;
                            m_inDataSet = originalInDataSet;
                        }
                    }

                    // Restores the saved starting state, either the current position or the root
                    // defaults, before walking the remaining segments one by one with MoveToChild.
                    names = LocatorManipulator.SplitHierarchies(path);
                    m_currentFieldPath = originalFieldPath;
                    m_currentNodePath = nodePath;
                    m_currentTablePath = tablePath;
                    m_currentNode = nodeExists;
                    m_inDataSet = originalInDataSet;
                    m_currentRelationName = originalRelationName;
                    m_innerRelationId = originalRelationId;
                    m_inner = originalInner;
                    int count = 0;
                    foreach (string s in names)
                    {
                        count++;
                        // The last segment is handled specially because in create mode the cursor
                        // must stop on its parent.
                        if (count == names.Length)
                        {
                            if (forCreate)
                            {
                                // Inside a table, the last segment is either an indexed row, whose
                                // index becomes both row string and name, or a column name. The
                                // cursor stays on the row's table.
                                if (m_inDataSet)
                                {
                                    String strRow = string.Empty;
                                    if (LocatorManipulator.ContainsIndexString(s, ref strRow))
                                    {
                                        name = LocatorManipulator.RemoveIndexString(s, ref m_currentRowString);
                                        name = strRow;
                                    }
                                    else
                                    { 
                                        name = s;
                                    }
                                    return true;
                                }
                                // In XML mode an indexed last segment turns the current element
                                // into a table owner (created on first use) and selects that row.
                                name = s;
                                string indexString = string.Empty;
                                if (LocatorManipulator.ContainsIndexString(s, ref indexString))
                                {
                                    if (CurrentTable == null)
                                    {
                                        CreateTable(m_currentFieldPath);
                                        m_currentTablePath = m_currentFieldPath;
                                    }
                                    m_inDataSet = true;
                                    LocatorManipulator.RemoveIndexString(s, ref m_currentRowString);
                                    name = indexString;
                                    return true;
                                }
                                // An existing element is noted for replacement, and the cursor
                                // goes back to its parent where AddNode will write.
                                if (MoveToChild(name))
                                {
                                    m_nodeExists = CurrentNode;
                                    Parent();
                                }
                                return true;
                            }
                            // Without create, the last segment must exist and the cursor ends on
                            // it.
                            if (MoveToChild(s))
                            {
                                return true;
                            }
                            return false;
                        }
                        // A missing intermediate segment fails, except in create mode when it is
                        // the indexed second-to-last segment. That row's table is created on the
                        // fly, and the final segment becomes the column name.
                        if (!MoveToChild(s))
                        {
                            string indexString = string.Empty;
                            if (LocatorManipulator.ContainsIndexString(s, ref indexString) && count == names.Length - 1)
                            {
                                if (forCreate)
                                {
                                    if (CurrentTable == null)
                                    {
                                        CreateTable(m_currentFieldPath);
                                        m_currentTablePath = m_currentFieldPath;
                                    }
                                    m_inDataSet = true;
                                    LocatorManipulator.RemoveIndexString(s, ref m_currentRowString);
                                    name = names[names.Length - 1];
                                    return true;
                                }
                            }
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Adds a table keyed on PrimaryColumn. When it is named after the current element's
            /// path, the element is marked with TableName so navigation enters DataSet mode there.
            /// The element's tag is kept in Kind when the element has a Name attribute.
            /// </summary>
            internal DataTable CreateTable(string tableName)
            {
                DataTable dataTable = new DataTable(tableName);
                m_dataSet.Tables.Add(dataTable);
                dataTable.Columns.Add(PrimaryColumn);
                dataTable.PrimaryKey = new DataColumn[] {dataTable.Columns[PrimaryColumn]};
                if (tableName == m_currentNodePath)
                {
                    ((XmlElement) m_currentNode).SetAttribute(ResultsManager.TableName, m_currentNodePath);
                    System.Xml.XmlAttribute node = m_currentNode.Attributes[ResultsManager.Name];
                    if (node != null)
                    {
                        dataTable.ExtendedProperties.Add(Kind, m_currentNode.Name);
                    }
                }
                return dataTable;
            }

            /// <summary>
            /// Links an inner table to the current outer row. On first use it creates the table, a
            /// hidden child column in it and a hidden parent column in the outer table, joins them
            /// with a nested relation created without constraints, and records the relation name on
            /// both. Every call then writes the relation id into the current row, so CurrentRow
            /// must exist.
            /// </summary>
            internal DataTable CreateInnerTable(string outerTablePath, string columnName, out Boolean newlyCreated)
            {
                string[] indexStrings = new string[0];
                // Row indexes are stripped, so every outer row shares one inner table. For
                // example, outer path T indexed r1 plus "Inner" gives table "T/Inner".
                string innerTableName = LocatorManipulator.RemoveAllIndexString(outerTablePath, ref indexStrings);
                innerTableName = LocatorManipulator.CombineLocators(innerTableName, columnName);
                DataTable dataTable = null;
                DataColumn parentColumn = null;
                if (!m_dataSet.Tables.Contains(innerTableName))
                {
                    dataTable = CreateTable(innerTableName);
                    newlyCreated = true;
                    DataColumn childColumn = new DataColumn(GetChildColumnName(columnName), typeof (string), null, MappingType.Hidden);
                    parentColumn = new DataColumn(GetParentColumnName(columnName), typeof (string), null, MappingType.Hidden);
                    dataTable.Columns.Add(childColumn);
                    CurrentTable.Columns.Add(parentColumn);
                    DataRelation relation = new DataRelation(GetRelationName(innerTableName), parentColumn, childColumn, false);
                    relation.Nested = true;
                    m_dataSet.Relations.Add(relation);
                    dataTable.ExtendedProperties.Add(Relation, GetRelationName(innerTableName));
                    parentColumn.ExtendedProperties.Add(Relation, GetRelationName(innerTableName));
                }
                else
                {
                    newlyCreated = false;
                    dataTable = (DataTable) m_dataSet.Tables[innerTableName];
                    parentColumn = CurrentTable.Columns[GetParentColumnName(columnName)];
                }
                // The parent row's relation column gets an id such as "r1_::Inner". New inner rows
                // copy it into their hidden child column, which makes them children of this row.
                CurrentRow[parentColumn] = GetInnerRelationId(columnName);
                return dataTable;
            }

            /// <summary>
            /// Moves the cursor into an inner table without touching data. The field path becomes
            /// outer path plus column, the table path becomes the index-free inner table name, and
            /// the row string is cleared until a row is chosen.
            /// </summary>
            internal Boolean SetToInnerTable(string outerTablePath, string columnName, string columnValue)
            {
                string[] indexStrings = new string[0];
                string innerTableName = LocatorManipulator.RemoveAllIndexString(outerTablePath, ref indexStrings);
                innerTableName = LocatorManipulator.CombineLocators(innerTableName, columnName);
                m_currentFieldPath = LocatorManipulator.CombineLocators(outerTablePath, columnName);
                m_currentRelationName = GetRelationName(innerTableName);
                m_currentTablePath = innerTableName;
                m_currentColumnName = GetChildColumnName(columnName);
                m_innerRelationId = columnValue;
                m_currentRowString = string.Empty;
                m_inner = true;
                return true;
            }

            /// <summary>
            /// Target equals the current field path. In create mode the cursor steps to the parent;
            /// an existing element is noted only in XML mode, since cells are simply overwritten.
            /// </summary>
            private Boolean CheckCurrentFieldPath(string path, bool forCreate)
            {
                if (path == m_currentFieldPath)
                {
                    if (forCreate)
                    {
                        if (!m_inDataSet)
                        {
                            m_nodeExists = m_currentNode;
                        }
                        Parent();
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Target equals the current element's path, so the cursor leaves any table and stands
            /// on the element itself.
            /// </summary>
            private Boolean CheckCurrentNodePath(string path, bool forCreate)
            {
                if (path == m_currentNodePath)
                {
                    m_inDataSet = false;
                    m_currentTablePath = string.Empty;
                    m_currentFieldPath = m_currentNodePath;
                    if (forCreate)
                    {
                        m_nodeExists = m_currentNode;
                        Parent();
                    }
                    return true;
                }
                return false;
            }

            #endregion internal helper methods
        }

        #endregion nested class(es)

        #region public members

        #region Static (Shared) Public Constants

        /// <summary>
        /// Joins the parts of composite row keys, relation ids and relation names. For example,
        /// "r1_::r2" is an inner row key and "r1_::Inner" is a relation id.
        /// </summary>
        public const string RelationRowNameSeparator = "_::";
        public const char EscapeCharacter = '&';

        // Element/Attribute names.
        public const string Type = "Type";
        /// <summary>
        /// Key column added to every table the navigator or AddNode creates. It holds the row key,
        /// composite for inner rows.
        /// </summary>
        public const string PrimaryColumn = "RM_PrimaryColumn";
        public const string DefaultRow = "RM_DefaultRow";
        public const string Name = "Name";
        public const string PropertyState = "PropertyState";
        public const string Label = "Label";
        public const string Description = "Description";
        public const string Units = "Units";
        public const string FormatString = "FormatString";
        public const string FormatProvider = "FormatProvider";
        public const string PublishAction = "PublishAction";
        public const string Parametric = "Parametric";
        public const string Kind = "Kind";
        /// <summary>
        /// XML attribute that links an element to its DataSet table.
        /// </summary>
        public const string TableName = "TableName";
        public const string ReportSystem = "ReportSystem";
        public const string ReportTemplateFile = "ReportTemplateFile";
        public const string ReportTemplateId = "ReportTemplateId";

        /// <summary>
        /// Extended property key that holds a relation name, and the suffix used to build relation
        /// names.
        /// </summary>
        public const string Relation = "Relation";
        public const string ParentColumnAppend = "_::Hidden";
        /// <summary>
        /// Suffix of the hidden inner-table column that stores the relation id. Navigation skips
        /// columns with this suffix.
        /// </summary>
        public const string ChildColumnAppend = "_::InnerHidden";

        #endregion Static (Shared) Public Constants

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the ResultsManager class.
        /// </summary>
        public ResultsManager()
            : base()
        {
            // The document and adapters must exist before the navigator, which captures
            // ResultsDocument and ResultsDataSet.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the ResultsManager class with a <see cref="IServiceContainer"/>
        /// to store services available to this component.
        /// </summary>
        public ResultsManager(IServiceContainer serviceContainer)
            : base(serviceContainer)
        {
            Initialize();
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Builds an empty TM document, then the adapter collection and the cursor. It registers
        /// the manager as a service when a container is present and attaches a log trace listener
        /// in the current domain. Properties of container, site and event-list types are skipped by
        /// default in AddProperties.
        /// </summary>
        private void Initialize()
        {
            m_xmlDocument = new XmlDocument();
            // Clear reloads this same root text, so a cleared manager looks like a new one.
            m_xmlDocument.LoadXml("<TM Name=\"TM\"/>");
            m_resultsAdapterCollection = new AdapterCollection<ResultsAdapter>(ServiceContainer);
            m_fieldPathNavigator = new FieldPathNavigator(this);
            // Without a service container the manager is not registered, and components must be
            // given it directly.
            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof (IResultsService), this);
                ServiceContainer.AddService(typeof (ResultsManager), this);
            }
            AddLogTracingToAppDomain(null);
            m_filterTypes.Add(typeof (IContainer));
            m_filterTypes.Add(typeof (ISite));
            m_filterTypes.Add(typeof (EventHandlerList));
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Empties both stores in place. The DataSet reset drops every table and relation, and the
        /// cursor is reset to the newly loaded root element. The same XmlDocument instance is kept,
        /// so references held by the navigator remain valid.
        /// </summary>
        public void Clear()
        {
            m_xmlDocument.RemoveAll();
            m_dataSet.Reset();
            m_xmlDocument.LoadXml("<TM Name=\"TM\"/>");
            m_fieldPathNavigator.Initialize();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// On disposal, detaches every listener this manager registered and disposes the adapters.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing == true)
            {
                RemoveLogTraceListener();
                m_resultsAdapterCollection.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #endregion public members

        #region IResultsService Members

        /// <summary>
        /// Wraps units in an attribute array for the general overload.
        /// </summary>
        void IResultsService.AddValue(object locationSpecifier, string name, object value, string units)
        {
            ((IResultsService) this).AddValue(locationSpecifier, name, value, new System.Attribute[] {new UnitsAttribute(units)});
        }

        void IResultsService.AddValue(object locationSpecifier, string name, object value, string units, string format)
        {
            ((IResultsService) this).AddValue(locationSpecifier, name, value, new System.Attribute[]
                                                                                  {new UnitsAttribute(units), new FormatAttribute(format)});
        }

        /// <summary>
        /// The cursor stops on the parent of the target, and name becomes its last segment. A bad
        /// path restores the previous position and throws FieldPathException. The value is then
        /// written as a "Value" field under the cursor.
        /// </summary>
        void IResultsService.AddValue(object locationSpecifier, string name, object value, System.Attribute[] decorationAttributes)
        {
            lock (this)
            {
                CheckSetFieldPath(locationSpecifier, true, ref name);
                AddNode(name, "Value", value, decorationAttributes, null);
            }
        }

        /// <summary>
        /// Opening through the interface always asks for a run-info push when a name is given.
        /// </summary>
        void IResultsService.Open(object locationSpecifier, string name, string kind, System.Attribute[] attributes)
        {
            Open(locationSpecifier, name, kind, attributes, true);
        }

        /// <summary>
        /// Publishes an object's properties as value fields below the location. Properties marked
        /// with the UI publish action, properties whose type matches a filter type, and DesignMode,
        /// Site and Container are skipped. A null value means the location specifier itself is
        /// read.
        /// </summary>
        void IResultsService.AddProperties(object locationSpecifier, object value, System.Attribute[] filterAttributes)
        {
            lock (this)
            {
                string name = string.Empty;
                PropertyDescriptorCollection pdc;
                PropertyDescriptorCollection filteredPdc;
                if (value == null)
                {
                    value = locationSpecifier;
                }
                pdc = null;
                // Runtime objects supply their own descriptor set; other objects go through
                // TypeDescriptor.
                if (value is ITmRuntime)
                {
                    pdc = ((ITmRuntime) value).GetProperties(BindingFlags.Default, filterAttributes);
                }
                else
                {
                    pdc = TypeDescriptor.GetProperties(value, filterAttributes);
                }
                filteredPdc = new PropertyDescriptorCollection(null);

                foreach (PropertyDescriptor pd in pdc)
                {
                    if (!pd.Attributes.Contains(new PublishActionAttribute(PublishActions.UI)) && !ShouldFilter(pd.PropertyType))
                    {
                        filteredPdc.Add(pd);
                    }
                }
                foreach (PropertyDescriptor pd in filteredPdc)
                {
                    name = pd.Name;
                    System.Attribute[] attributes = new System.Attribute[pd.Attributes.Count];
                    pd.Attributes.CopyTo(attributes, 0);
                    if (Array.IndexOf(new String[] {"DesignMode", "Site", "Container"}, name) == -1)
                    {
                        // The cursor is set again for every property, because each write leaves it
                        // on the parent of that property's field.
                        CheckSetFieldPath(locationSpecifier, true, ref name);
                        AddNode(pd.Name, "Value", pd.GetValue(value), attributes, null);
                    }
                }
            }
        }

        /// <summary>
        /// Publishes one named property, taking its attributes for units, format and similar
        /// metadata. TypeDescriptor returns null for an unknown name, and the next line then fails.
        /// </summary>
        void IResultsService.AddProperty(object locationSpecifier, object value, string propertyName)
        {
            lock (this)
            {
                string name = string.Empty;
                if (value == null)
                {
                    value = locationSpecifier;
                }
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value)[propertyName];

                System.Attribute[] attributes = new System.Attribute[pd.Attributes.Count];
                pd.Attributes.CopyTo(attributes, 0);
                name = pd.Name;
                CheckSetFieldPath(locationSpecifier, true, ref name);
                AddNode(pd.Name, "Value", pd.GetValue(value), attributes, null);
            }
        }

        #endregion IResultsService Members

        #region private members

        /// <summary>
        /// Number of frames skipped when GetTraceStackFrame captures a caller frame for the log.
        /// </summary>
        private const int LoggingStackFrameLocator = 6;

        /// <summary>
        /// Tabular half of the results, shared with the navigator.
        /// </summary>
        private readonly DataSet m_dataSet = new DataSet();

        /// <summary>
        /// Holds either TraceListeners added in this domain or registrars for other domains.
        /// RemoveLogTraceListener handles each kind differently.
        /// </summary>
        private readonly ArrayList m_logTraceListeners = new ArrayList();
        private ArrayList m_filterTypes = new ArrayList();

        /// <summary>
        /// Cached ResultField for CurrentField. AddNode drops it when it rewrites that field.
        /// </summary>
        private ResultField m_currentField;

        private FieldPathNavigator m_fieldPathNavigator;
        private Boolean m_logStackFrame = false;
        private AdapterCollection<ResultsAdapter> m_resultsAdapterCollection;

        private XmlDocument m_xmlDocument;

        #endregion private members

        #region private properties

        private ITestEnvironmentService m_testEnvironmentService;

        /// <summary>
        /// Resolved lazily on first use and cached. A null result is looked up again on the next
        /// access.
        /// </summary>
        private ITestEnvironmentService TestEnvironmentService
        {
            get
            {
                if (m_testEnvironmentService == null)
                {
                    m_testEnvironmentService = GetService(typeof (ITestEnvironmentService)) as ITestEnvironmentService;
                }
                return m_testEnvironmentService;
            }
        }

        #endregion private properties

        #region public properties

        /// <summary>
        /// Gets an XML-based representation of the results.
        /// </summary>
        public XmlDocument ResultsDocument
        {
            get { return m_xmlDocument; }
        }

        /// <summary>
        /// Gets a DataSet-based representation of the tabular results.
        /// </summary>
        [Browsable(false)] 
        public DataSet ResultsDataSet
        {
            get { return m_dataSet; }
        }

        /// <summary>
        /// Gets a string that defines the results field path that points to the current results field.
        /// </summary>
        public string CurrentFieldPath
        {
            // Root text with trailing separators trimmed, one separator, then the cursor path with
            // leading separators trimmed. Any trailing separator is finally removed, so the root
            // path alone is returned when the cursor is at the root.
            get
            {
                string rootPath =
					LocatorManipulator.LocatorRoot.TrimEnd(LocatorManipulator.LocatorSeparator);
                string resultFieldPath =
                    rootPath + Agilent.TMDeveloper.ComponentModel.Utility.LocatorManipulator.LocatorSeparator
                    + m_fieldPathNavigator.FieldPath.TrimStart(
                          Agilent.TMDeveloper.ComponentModel.Utility.LocatorManipulator.LocatorSeparator);
                return resultFieldPath.TrimEnd(Agilent.TMDeveloper.ComponentModel.Utility.LocatorManipulator.LocatorSeparator);
            }
        }

        /// <summary>
        /// Gets the results object for the current results field.
        /// </summary>
        public ResultField CurrentField
        {
            // Rebuilds the cached field when there is none, when it was published with the Status
            // action, or when the cursor has moved to another path. Initialize may return a
            // different object, and that object replaces the cache.
            get
            {
                if (m_currentField == null)
                {
                    m_currentField = new ResultField(this, CurrentFieldPath);
					m_currentField = m_currentField.Initialize();
                    return m_currentField;
                }
                if (m_currentField.PublishAction == PublishActions.Status)
                {
                    m_currentField = new ResultField(this, CurrentFieldPath);
					m_currentField = m_currentField.Initialize();
                    return m_currentField;
                }
                if (m_currentField.FieldPath != m_fieldPathNavigator.FieldPath)
                {
                    m_currentField = new ResultField(this, CurrentFieldPath);
					m_currentField = m_currentField.Initialize();
                    return m_currentField;
                }
                return m_currentField;
            }
        }

        /// <summary>
        /// Gets a TmComponentCollection containing the results adapters.
        /// </summary>
        public AdapterCollection<ResultsAdapter> Adapters
        {
            get { return m_resultsAdapterCollection; }
        }

        /// <summary>
        /// Gets a list of all registered Type objects that can optionally be used to filter properties that are added to the results data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]	
        public Type[] FilterTypeCollection
        {
            // Returns a new array each time, so editing it does not change the filter list.
            get
            {
                return (Type[]) m_filterTypes.ToArray(typeof(Type));
            }
        }

        /// <summary>
        /// Gets an arraylist of all registered Type objects that can optionally be used to filter properties that are added to the results data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Obsolete("Use the property FilterTypeCollection, and the method AddFilterType(string) instead.")]
        public System.Collections.ArrayList FilterTypes
        {
            get { return m_filterTypes; }
            set{ m_filterTypes = value; }
        }

        /// <summary>
        ///  Loads a type into the collection of types used to filter properties added to the results data.
        /// </summary>
        /// <param name="filterType">Type to filter.</param>
        public void AddFilterType(string filterType)
        {
            // GetType with throwOnError true throws when the name cannot be resolved, so an
            // unknown type is never added.
            m_filterTypes.Add(System.Type.GetType(filterType, true));
        }
        
        
        /// <summary>
        /// A property is skipped when its type is, derives from or implements any registered filter
        /// type.
        /// </summary>
        private Boolean ShouldFilter(Type propertyType)
        {
            foreach (Type type in FilterTypes)
            {
                if (type.IsAssignableFrom(propertyType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include the calling 
        /// stack frame when sending trace output to the log. 
        /// The LogStackFrame property is set to false by default, because 
        /// obtaining the stack frame can degrade system performance. However, this
        /// property can be set to true to debug an issue.
        /// </summary>
        [DefaultValue(false)]
        public bool LogStackFrame
        {
            get { return m_logStackFrame; }
            set { m_logStackFrame = value; }
        }

        /// <summary>
        /// Gets or sets a value controlling how RESULTS fields will be shown by reports.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        public bool AddQuotesToResultsFields { get; set; }
        #endregion public properties

        #region public methods

        #region Log Tracing & Bsp Outline methods

        /// <summary>
        /// Formats and routes the given trace message to all log trace listeners and any log trace
        /// adapters registered with the current context. Clients will not send messages 
        /// to the listeners directly; they will use the Trace methods of this object.
        /// </summary>
        /// <param name="newLine">Indicates whether to follow the message with a newline character.</param>
        public void TraceMessage(DateTime timeStamp, String category, String subCategory,
                                 String message, Exception exception, TmTraceLevel level, object caller, bool newLine)
        {
            // Sends one trace entry to every adapter under the manager lock. The caller is named
            // by its ReportingName, or by ToString for other objects. The progress-bar category
            // reaches only ProgressBarAdapter instances. Asynchronous adapters get the call
            // through BeginInvoke and are not waited on.
            String callerLocator = String.Empty;
            lock (this)
            {
                if (caller != null)
                {
                    if (caller is ITmComponent)
                    {
                        callerLocator = ((ITmComponent) caller).ReportingName;
                    }
                    else
                    {
                        callerLocator = caller.ToString();
                    }
                }

                foreach (ResultsAdapter adapter in m_resultsAdapterCollection)
                {
                    if (category == "TmProgressBarSwitch" && !(adapter is ProgressBarAdapter))
                    {
                        continue;
                    }
                    if (!adapter.IsAsynchronous)
                    {
                        // A stack frame is captured per adapter, and only when LogStackFrame is
                        // set.
                        adapter.WriteTrace(timeStamp, category, subCategory, level, message, exception,callerLocator, GetTraceStackFrame(), newLine);
                    }
                    else
                    {
                        var dd = new WriteTraceHandler(adapter.WriteTrace);
                        dd.BeginInvoke(timeStamp, category, subCategory, level, message, exception, callerLocator, GetTraceStackFrame(), newLine, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// When newLine is true, formats and routes the given trace message to all log trace listeners
        /// and any log trace adapters registered with the current context. Or, when 
        /// newLine is false, routes the message as-is to these destinations. 
        /// Clients will not send messages to the listeners directly; 
        /// they will use the Trace methods of this object.
        /// </summary>
        public void TraceMessage(DateTime timeStamp, string category, string subCategory,
                                 string message, bool newLine)
        {
            // Plain overload: every adapter receives the message at Status level with no exception
            // and an empty caller.
            lock (this)
            {
                foreach (ResultsAdapter adapter in m_resultsAdapterCollection)
                {
                    if (!adapter.IsAsynchronous)
                    {
                        adapter.WriteTrace(timeStamp, category, subCategory,
                                           TmTraceLevel.Status,
                                           message,
                                           null, String.Empty, GetTraceStackFrame(), newLine);
                    }
                    else
                    {
                        var dd = new WriteTraceHandler(adapter.WriteTrace);
                        dd.BeginInvoke(timeStamp, category, subCategory, TmTraceLevel.Status, message, null, String.Empty, GetTraceStackFrame(), newLine, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects all log trace listeners from the listeners collection.
        /// </summary>
        public void RemoveLogTraceListener()
        {
            // Undoes AddLogTracingToAppDomain. Local listeners leave Trace.Listeners, and
            // registrars are asked to unregister in their own domain.
            foreach (object obj in m_logTraceListeners)
            {
                if (obj is TraceListener)
                {
                    Trace.Listeners.Remove((TraceListener) obj);
                }
                else if (obj is LogTraceListenerRegistrar)
                {
                    // A domain that has already been unloaded took its listener with it, so those
                    // exceptions are ignored.
                    try
                    {
                        ((LogTraceListenerRegistrar) obj).Unregister();
                    }
                    catch (AppDomainUnloadedException)
                    {
                        // the domain (e.g. a component adapter's loader domain) is gone, and its listener with it
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        // the same under Mono: the registrar's server in the unloaded domain is gone
                    }
                }
            }
        }

        /// <summary>
        /// Associates a log trace listener with a specified range of application 
        /// domains. Typically, clients will not use this method, because by default 
        /// TestMetro establishes the trace listener for all application domains in 
        /// the executable. Use this method when you instantiate ResultsManager components that 
        /// span multiple application domains to connect to a single log.
        /// </summary>
        /// <param name="appDomain">Application domain to add.</param>
        public void AddLogTracingToAppDomain(AppDomain appDomain)
        {
            // With no domain, or the current one, the listener is added to Trace.Listeners here.
            // Otherwise a registrar is created inside the target domain and registers the same
            // listener there.
            LogTraceListener listener = new LogTraceListener(this);
            if (appDomain == null
                || appDomain == AppDomain.CurrentDomain)
            {
                Trace.Listeners.Add(listener);
                m_logTraceListeners.Add(listener);
            }
            else
            {
                LogTraceListenerRegistrar registrar =
                    (LogTraceListenerRegistrar) appDomain.CreateInstanceAndUnwrap(typeof (LogTraceListenerRegistrar).Assembly.FullName,
                                                                                  typeof (LogTraceListenerRegistrar).FullName);
                registrar.Register(listener);
                m_logTraceListeners.Add(registrar);
            }
        }

        #endregion Log Tracing & Bsp Outline methods

        #region Extra Internal methods

        #region private methods

        /// <summary>
        /// Removes every child of the node except those whose PublishAction attribute is Start.
        /// Removal happens after the scan, because removing during enumeration would disturb
        /// ChildNodes.
        /// </summary>
        private void ClearNode(XmlNode node)
        {
            ArrayList removeList = new ArrayList();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Attributes[PublishAction] == null
                    || !childNode.Attributes[PublishAction].Value.Equals(PublishActions.Start.ToString()))
                {
                    removeList.Add(childNode);
                }
            }

            foreach (XmlNode node1 in removeList)
            {
                node.RemoveChild(node1);
            }
        }

        private void CheckSetFieldPath(object locationSpecifier, Boolean forCreate, ref string name)
        {
            CheckSetFieldPath(locationSpecifier, forCreate, ref name, false);
        }

        /// <summary>
        /// Moves the cursor or throws. On failure it notes the path the walk reached and returns
        /// the cursor to the position held before the call. It then traces and throws a
        /// FieldPathException naming both the requested location and the reached path.
        /// </summary>
        private void CheckSetFieldPath(object locationSpecifier, Boolean forCreate, ref string name, Boolean isRow)
        {
            string origLocation = m_fieldPathNavigator.GetFieldPath(locationSpecifier);
            string error = CurrentFieldPath;
            if (m_fieldPathNavigator.SetFieldPath(locationSpecifier, forCreate, ref name, isRow))
            {
                return;
            }
            string attempt = CurrentFieldPath;
            SetCurrentField(error, true);
            FieldPathException exception = new FieldPathException(
                string.Format(Resources.Culture, Resources.FieldPathAccess, origLocation, attempt));
            Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo,
                              new TmTraceEntry(this,
                                               TmTraceSwitch.SystemSwitch,
                                               TmTraceLevel.Error,
                                               exception));
            throw exception;
        }

        #endregion private methods

        #region public methods

        /// <summary>
        /// Sets the results adapters to an indicated results field path. When the operation succeeds, the adapters will
        /// track the results object that this path points to. If the specified path is not available (that is, it is
        /// misspelled or does not exist), and <paramref name="throwException"/> is true, an exception is thrown. If
        /// <paramref name="throwException"/> is false, however, the action fails, and the current results field remains
        /// the last known good results field.
        /// </summary>
        /// <param name="locationSpecifier">A string that specifies a location in the results hierarchy.</param>
        /// <param name="throwException">Indicates whether a failure throws an exception.</param>
        /// <returns>True on success, false on failure.</returns>
        public bool SetCurrentField(object locationSpecifier, bool throwException)
        {
            // With throwException the failure surfaces as FieldPathException. Without it, a failed
            // move returns false and the cursor goes back to the last recorded path.
            lock (this)
            {
                string name = string.Empty;
                if (throwException)
                {
                    CheckSetFieldPath(locationSpecifier, false, ref name);
                    return true;
                }
                string lastRecorded = CurrentFieldPath;
                Boolean check = m_fieldPathNavigator.SetFieldPath(locationSpecifier, false, ref name);
                if (!check)
                {
                    name = string.Empty;
                    m_fieldPathNavigator.SetFieldPath(lastRecorded, false, ref name);
                    return check;
                }
                return check;
            }
        }

        /// <summary>
        /// Switches the adapter attention to the specified result field, and then returns the value of the result field. 
        /// </summary>
        /// <param name="locationSpecifier">The location of the result field.</param>
        /// <returns>Value of the requested result field.</returns>
        public Object GetValueObject(object locationSpecifier, Type t)
        {
            // Moves the cursor to the field and returns its raw value; the cursor stays there
            // afterwards. A missing field gives null.
            lock (this)
            {
                String name = string.Empty;
                if (m_fieldPathNavigator.SetFieldPath(locationSpecifier, false, ref name))
                {
                    return CurrentField.Value;
                }
                return null;
            }
        }
        #endregion public methods

        #endregion Extra Internal methods

        #region Node management

        /// <summary>
        /// Fills in a kind only when none was given and the value is an ITmComponent with a
        /// category attribute.
        /// </summary>
        private void FindNameType(object value, ref String nameType)
        {
            if (nameType == null
                && value is ITmComponent)
            {
                TmComponentCategoryAttribute attribute =
                    (TmComponentCategoryAttribute) TypeDescriptor.GetAttributes(value)[
                        typeof (TmComponentCategoryAttribute)];
                if (attribute != null)
                {
                    nameType = attribute.Category;
                }
            }
        }

        /// <summary>
        /// A kind counts as given only when it is neither null nor empty.
        /// </summary>
        private Boolean IsExists(String nameKind)
        {
            if (nameKind == null || nameKind == "" || nameKind == string.Empty)
            {
                return false;
            }
            return true;
        }

        ///<summary>
        ///Converts value into an Xml string representation according to XmlConvert .
        ///</summary>
        ///<param name="value">The value to convert.</param>
        ///<returns>The XmlConvert equivalent string representation of value.</returns>
        public static String ToXmlString(object value)
        {
            // Serializes a value for XML text. DateTime, TimeSpan and Guid use XmlConvert formats,
            // other types use a type converter's invariant string, and ToString is the fallback.
            // AddNode calls it only for non-null values.
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime) value);
            }
            if (value is TimeSpan)
            {
                return XmlConvert.ToString((TimeSpan) value);
            }
            if (value is Guid)
            {
                return XmlConvert.ToString((Guid) value);
            }
            TypeConverter converter = TmTypeDescriptor.GetConverter(value.GetType());
            if (converter != null && converter.CanConvertTo(typeof (string)))
            {
                return converter.ConvertToInvariantString(null, value);
            }
            return value.ToString();
        }

        ///<summary>
        ///Converts the supplied Xml representation to the specified type according to XmlConvert.
        ///</summary>
        ///<param name="xmlString">The Xml representation of the value.</param>
        ///<param name="objType">The type of the value after conversion.</param>
        ///<returns>An object that is the XmlConvert equivalent of the supplied Xml representation.</returns>
        public static Object ToValue(String xmlString, Type objType)
        {
            // Inverse of ToXmlString for a known type. A null type gives an empty string, and
            // types without a string converter fall back to Convert.ChangeType with the invariant
            // culture.
            if (objType == null)
            {
                return string.Empty;
            }
            if (objType.Equals(typeof (DateTime)))
            {
                return XmlConvert.ToDateTime(xmlString);
            }
            if (objType.Equals(typeof (TimeSpan)))
            {
                return XmlConvert.ToTimeSpan(xmlString);
            }
            if (objType.Equals(typeof (Guid)))
            {
                return XmlConvert.ToGuid(xmlString);
            }
            TypeConverter converter = TmTypeDescriptor.GetConverter(objType);
            if (converter != null && converter.CanConvertFrom(typeof (string)))
            {
                return converter.ConvertFromInvariantString(null, xmlString);
            }
            return Convert.ChangeType(xmlString, objType, CultureInfo.InvariantCulture);
        }

        #endregion Node management 

        #region Adding nodes - private

        /// <summary>
        /// Maps a property kind to a state and a parametric flag. Only SecondaryParameter is
        /// parametric; raw data is Out or In, and everything else is Both.
        /// </summary>
        private PropertyState ConvertToPropertyState(PropertyKinds kind, out Parametric parametric)
        {
            switch (kind)
            {
                case PropertyKinds.RawDataOut:
                    parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    return Agilent.TMDeveloper.ComponentModel.PropertyState.Out;
                case PropertyKinds.RawDataIn:
                    parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    return Agilent.TMDeveloper.ComponentModel.PropertyState.In;
                case PropertyKinds.PrimaryParameter:
                    parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    return Agilent.TMDeveloper.ComponentModel.PropertyState.Both;
                case PropertyKinds.SecondaryParameter:
                    parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Parametric;
                    return Agilent.TMDeveloper.ComponentModel.PropertyState.Both;
                default:
                    parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    return Agilent.TMDeveloper.ComponentModel.PropertyState.Both;
            }
        }

        /// <summary>
        /// Add Attributes to DataSource.
        /// </summary>
        /// <param name="attributes">The Attributes to add.</param>
        /// <param name="propCollection">The PropertyCollection of the DataSource to add the Attribute to.</param>
        private void AddDSAttributes(System.Attribute[] attributes, ref PropertyCollection propCollection)
        {
            // Copies metadata attributes into DataSet extended properties; a later attribute with
            // the same key overwrites an earlier one. Kind, state, parametric, report template and
            // label have fixed keys. Many design-time and descriptive attributes are skipped.
            // Name-value pairs use their own name, and the rest are stored under their TypeId.
            foreach (System.Attribute attribute in attributes)
            {
                if (attribute is PropertyKindAttribute)
                {
                    Parametric parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    PropertyState state = ConvertToPropertyState(
                        ((PropertyKindAttribute) attribute).Kind, out parametric);
                    // A kind sets both PropertyState and Parametric, so a later explicit state or
                    // parametric attribute wins.
                    if (propCollection.Contains(PropertyState))
                    {
                        propCollection[PropertyState] = state;
                    }
                    else
                    {
                        propCollection.Add(PropertyState, state);
                    }
                    if (propCollection.Contains(Parametric))
                    {
                        propCollection[Parametric] = parametric;
                    }
                    else
                    {
                        propCollection.Add(Parametric, parametric);
                    }
                }
                else if (attribute is PropertyStateAttribute)
                {
                    if (propCollection.Contains(PropertyState))
                    {
                        propCollection[PropertyState] = ((PropertyStateAttribute) attribute).State;
                    }
                    else
                    {
                        propCollection.Add(PropertyState, ((PropertyStateAttribute)attribute).State);
                    }
                }
                else if (attribute is ParametricAttribute)
                {
                    if (propCollection.Contains(Parametric))
                    {
                        propCollection[Parametric] = ((ParametricAttribute) attribute).Value;
                    }
                    else
                    {
                        propCollection.Add(Parametric, ((ParametricAttribute) attribute).Value);
                    }
                }
                else if (attribute is ReportTemplateAttribute)
                {
                    // Report templates are keyed by report system name, so each system keeps one
                    // template.
                    if (propCollection.Contains((attribute as ReportTemplateAttribute).System))
                    {
                        propCollection[(attribute as ReportTemplateAttribute).System] = (attribute as ReportTemplateAttribute).Template;
                    }
                    else
                    {
                        propCollection.Add((attribute as ReportTemplateAttribute).System, (attribute as ReportTemplateAttribute).Template);
                    }
                }
                else if (attribute is LabelAttribute)
                {
                    if (propCollection.Contains(Label))
                    {
                        propCollection[Label] = ((LabelAttribute)attribute).Label;
                    }
                    else
                    {
                        propCollection.Add(Label, ((LabelAttribute)attribute).Label);
                    }
                }
                else if (!(attribute is AutoImplementedAttribute)
                    && !(attribute is SupportedTypesAttribute)
                    && !(attribute is IsThreadSafeAttribute)
                    && !(attribute is SupportsMeasurementUncertaintyAttribute)
                    && !(attribute is CompatibleEquipmentAttribute)
                    && !(attribute is ResourceKindAttribute)
                    && !(attribute is ResourceTypeAttribute)
                    && !(attribute is ResourceAttribute)
                    && !(attribute is RequiredAttribute)
                    && !(attribute is System.ComponentModel.DescriptionAttribute)
                    && !(attribute is System.ComponentModel.AmbientValueAttribute)
                    && !(attribute is System.ComponentModel.BindableAttribute)
                    && !(attribute is System.ComponentModel.ReadOnlyAttribute)
                    && !(attribute is CLSCompliantAttribute)
                    && !(attribute is PositionAttribute)
                    && !(attribute is RuntimeBrowsableAttribute)
                    && !(attribute is InterpolationAttribute)
                    && !(attribute is SourceVersionAttribute)
                    && !(attribute is AuthorAttribute)
                    && !(attribute is OrganizationAttribute)
                    && !(attribute is KeywordsAttribute)
                    && !(attribute is DocumentLocationAttribute)
                    && !(attribute is DefaultMemberAttribute)
                    && !(attribute is GuidAttribute)
                    && !(attribute is BrowsableAttribute))
                {
                    if (attribute is System.ComponentModel.DescriptionAttribute)
                    {
                        if (propCollection.Contains(Description))
                        {
                            propCollection[Description] = ((System.ComponentModel.DescriptionAttribute) attribute).Description;
                        }
                        else
                        {
                            propCollection.Add(Description, ((System.ComponentModel.DescriptionAttribute)attribute).Description);
                        }
                    }
                    else if (attribute is NameValuePairAttribute)
                    {
                        NameValuePairAttribute limitAttribute = (NameValuePairAttribute) attribute;
                        if (propCollection.Contains(limitAttribute.Name))
                        {
                            propCollection[limitAttribute.Name] = limitAttribute.Value;
                        }
                        else
                        {
                            propCollection.Add(limitAttribute.Name, limitAttribute.Value);
                        }
                    }
                    else if (attribute is UnitsAttribute)
                    {
                        if (propCollection.Contains(Units))
                        {
                            propCollection[Units] = ((UnitsAttribute) attribute).Units;
                        }
                        else
                        {
                            propCollection.Add(Units, ((UnitsAttribute)attribute).Units);
                        }
                    }
                    else if (attribute is FormatAttribute)
                    {
                        if (propCollection.Contains(FormatString))
                        {
                            propCollection[FormatString] = ((FormatAttribute) attribute).Format;
                        }
                        else
                        {
                            propCollection.Add(FormatString, ((FormatAttribute)attribute).Format);
                        }
                    }
                    else
                    {
                        // PublishAction is kept as the enum so that AddNode can compare it with
                        // Status directly.
                        if (attribute is PublishActionAttribute)
                        {
                            if (propCollection.Contains(PublishAction))
                            {
                                propCollection[PublishAction] = ((PublishActionAttribute) attribute).Actions;
                            }
                            else
                            {
                                propCollection.Add(PublishAction, ((PublishActionAttribute)attribute).Actions);
                            }
                        }
                        // Attributes are keyed by TypeId, so one instance per attribute type is
                        // kept.
                        if (propCollection.Contains(attribute.TypeId))
                        {
                            propCollection[attribute.TypeId] = attribute;
                        }
                        else
                        {
                            propCollection.Add(attribute.TypeId, attribute);
                        }
                    }
                }//Handle standard .Net Framework attributes
            }
        }

        /// <summary>
        /// Writes one field below the cursor. In a table it fills a cell of the current row, making
        /// the column and row when needed; "Row" only ensures the row. In XML it adds or replaces
        /// an element. New rows and Status fields notify adapters at once.
        /// </summary>
        private void AddNode(string name, string nameKind, object value, System.Attribute[] attributes, Type valueType)
        {
            // Rewriting the cached current field invalidates it, so CurrentField rebuilds from
            // fresh data.
            if (m_currentField != null && m_currentField.FieldPath == Agilent.TMDeveloper.ComponentModel.Utility.LocatorManipulator.CombineLocators(m_fieldPathNavigator.FieldPath, name))
            {
                m_currentField = null;
            }
            Boolean exportImmediately = false;

            if (m_fieldPathNavigator.InDataSet)
            {
                DataTable table = m_fieldPathNavigator.CurrentTable;
                if (nameKind != "Row")
                {
                    DataColumn columnType;
                    // A column is created on first write. Its type comes from that first non-null
                    // value, and later writes to the column reuse it.
                    if (!m_fieldPathNavigator.CurrentTable.Columns.Contains(name))
                    {
                        columnType = new DataColumn(name);
                        if (IsExists(nameKind))
                        {
                            columnType.ExtendedProperties.Add(Kind, nameKind);
                        }

                        if (value != null)
                        {
                            if (value is Enum)
                            {
                                // Enums are stored as strings, and the enum type is kept in the
                                // Type property so the value can be restored.
                                columnType.DataType = typeof (String);
                                columnType.ExtendedProperties.Add(Type, value.GetType());
                            }
                            else
                            {
                                columnType.DataType = value.GetType();
                            }
                        }

                        // Rows added before this column existed read it as DBNull.
                        columnType.DefaultValue = DBNull.Value;
                        if (attributes != null)
                        {
                            PropertyCollection properties = columnType.ExtendedProperties;
                            AddDSAttributes(attributes, ref properties);
                        }
                        m_fieldPathNavigator.CurrentTable.Columns.Add(columnType);
                    }
                    else
                    {
                        columnType = m_fieldPathNavigator.CurrentTable.Columns[name];
                    }
                    // Columns whose publish action is Status are published as soon as they are
                    // written.
                    if (columnType.ExtendedProperties != null && columnType.ExtendedProperties.Contains(PublishAction)
                        && ((PublishActions) columnType.ExtendedProperties[PublishAction]) == PublishActions.Status)
                    {
                        exportImmediately = true;
                    }
                }
                Boolean newRow = false;
                DataRow row;
                if (m_fieldPathNavigator.CurrentRow != null)
                {
                    row = m_fieldPathNavigator.CurrentRow;
                    // Opening a row that already exists in an inner table still counts as a new
                    // row for notification.
                    if (nameKind == "Row" && m_fieldPathNavigator.IsInner)
                    {
                        newRow = true;
                    }
                }
                else
                {
                    row = table.NewRow();
                    if (!table.Columns.Contains(PrimaryColumn))
                    {
                        DataColumn primaryColumn = new DataColumn(PrimaryColumn);
                        table.Columns.Add(primaryColumn);
                        table.PrimaryKey = new DataColumn[] {primaryColumn};
                    }
                    if (m_fieldPathNavigator.IsInner)
                    {
                        // An inner row takes the full composite key and copies the relation id
                        // into its hidden child column. For example, relation id "r1_::Inner" and
                        // row "r2" give key "r1_::r2" with "Inner_::InnerHidden" set to
                        // "r1_::Inner".
                        row[PrimaryColumn] = m_fieldPathNavigator.InnerRowString;
                        row[ResultsManager.FieldPathNavigator.GetChildColumnName(ResultsManager.FieldPathNavigator.GetColumnName(m_fieldPathNavigator.RelationId))] = m_fieldPathNavigator.RelationId;
                    }
                    else
                    {
                        row[PrimaryColumn] = m_fieldPathNavigator.CurrentRowString;
                    }
                    table.Rows.Add(row);
                    // A value that creates a row reports the row as started. For "Row" itself,
                    // Open does the reporting.
                    if (nameKind != "Row")
                    {
                        newRow = true;
                    }
                }
                if (nameKind != "Row")
                {
                    if (value == null)
                    {
                        row[name] = DBNull.Value;
                    }
                    else if (value is Enum)
                    {
                        // Enum text is interned, so repeated values share one string.
                        row[name] = string.Intern(value.ToString());
                    }
                    else
                    {
                        row[name] = value;
                    }
                }
                // The cursor steps onto the new field just long enough for each adapter to receive
                // its path, then returns.
                if (newRow)
                {
                    m_fieldPathNavigator.MoveToChild(name);
                    foreach (ResultsAdapter adapter in m_resultsAdapterCollection)
                    {
                        if (!adapter.IsAsynchronous)
                        {
                            adapter.ResultsStarted(this, CurrentFieldPath);
                        }
                        else
                        {
                            var dd = new ResultsStarted(adapter.ResultsStarted);
                            dd.BeginInvoke(this, CurrentFieldPath, null, null);
                        }
                    }
                    m_fieldPathNavigator.Parent();
                }
            }
            else
            {
                String childFieldPath = String.Empty;
                childFieldPath = LocatorManipulator.CombineLocators(m_fieldPathNavigator.FieldPath, name);
                XmlElement xmlElement;
                // "NoType" elements use the field name as their tag. Names that are not valid XML
                // names fall back to a "Property" element carrying the name in its Name attribute.
                if (nameKind == "NoType")
                {
                    try
                    {
                        xmlElement = m_xmlDocument.CreateElement(name);
                    }
                    catch (XmlException)
                    {
                        xmlElement = m_xmlDocument.CreateElement("Property");
                        xmlElement.SetAttribute(ResultsManager.Name, name);
                    }
                }
                else
                {
                    // Other kinds become the tag, "Property" by default, with the field name in
                    // the Name attribute.
                    if (!IsExists(nameKind))
                    {
                        nameKind = "Property";
                    }
                    xmlElement = m_xmlDocument.CreateElement(nameKind);
                    xmlElement.SetAttribute(ResultsManager.Name, name);
                }
                // The Type attribute records an explicit type, or the value's own type, so ToValue
                // can rebuild the value from its text.
                if (value != null)
                {
                    if (valueType != null)
                    {
                        xmlElement.SetAttribute(Type, valueType.AssemblyQualifiedName);
                    }
                    else
                    {
                        xmlElement.SetAttribute(Type, value.GetType().AssemblyQualifiedName);
                    }
                    xmlElement.InnerText = ToXmlString(value);
                }
                else if (valueType != null)
                {
                    xmlElement.SetAttribute(Type, valueType.AssemblyQualifiedName);
                }

                if (attributes != null)
                {
                    AddAttributes(attributes, ref xmlElement);
                }

                // Replacing a field first drops every table and relation under its path, along
                // with the old element's TableName mark.
                if (m_fieldPathNavigator.FieldExists)
                {
                    DeleteTables(childFieldPath, m_fieldPathNavigator.ExistingNode as XmlElement);
                }

                if (xmlElement.HasAttribute(ResultsManager.PublishAction)
                    && xmlElement.GetAttribute(ResultsManager.PublishAction).Equals(PublishActions.Status.ToString()))
                {
                    exportImmediately = true;
                }

                // New fields are appended; an existing field is replaced in place, keeping its
                // position among its siblings.
                if (!m_fieldPathNavigator.FieldExists || m_fieldPathNavigator.ExistingNode.ParentNode == m_xmlDocument)
                {
                    m_fieldPathNavigator.CurrentNode.AppendChild(xmlElement);
                }
                else
                {
                    m_fieldPathNavigator.CurrentNode.ReplaceChild(xmlElement, m_fieldPathNavigator.ExistingNode);
                }
            }
            // Status fields are published at once and left open, and the cursor returns to the
            // parent.
            if (exportImmediately)
            {
                m_fieldPathNavigator.MoveToChild(name);
                ((IResultsService) this).Publish(CurrentFieldPath, true);
                m_fieldPathNavigator.Parent();
            }
        }

        /// <summary>
        /// Removes every relation and table whose name starts with the path text, plus the related
        /// parent relations and child tables. Relations go first, because the DataSet will not
        /// remove a table that a relation still uses. The TableName mark on the given element is
        /// cleared as well.
        /// </summary>
        private void DeleteTables(String fieldPath, XmlElement existingNode)
        {
            ArrayList datatablesToRemove = new ArrayList();
            ArrayList datarelationsToRemove = new ArrayList();
            foreach (DataRelation relation in m_dataSet.Relations)
            {
                if (relation.RelationName.StartsWith(fieldPath))
                {
                    datarelationsToRemove.Add(relation);
                }
            }
            foreach (DataTable table in m_dataSet.Tables)
            {
                if (table.TableName.StartsWith(fieldPath))
                {
                    foreach (DataRelation relation in table.ParentRelations)
                    {
                        if (!datarelationsToRemove.Contains(relation))
                        {
                            datarelationsToRemove.Add(relation);
                        }
                    }
                    foreach (DataRelation relation in table.ChildRelations)
                    {
                        if (!datatablesToRemove.Contains(relation.ChildTable))
                        {
                            datatablesToRemove.Add(relation.ChildTable);
                        }
                        if (!datarelationsToRemove.Contains(relation))
                        {
                            datarelationsToRemove.Add(relation);
                        }
                    }
                    if (!datatablesToRemove.Contains(table))
                    {
                        datatablesToRemove.Add(table);
                    }
                }
            }
            foreach (DataRelation relation in datarelationsToRemove)
            {
                m_dataSet.Relations.Remove(relation);
            }
            foreach (DataTable table in datatablesToRemove)
            {
                m_dataSet.Tables.Remove(table);
                if (existingNode != null && existingNode.Attributes[TableName] != null)
                {
                    existingNode.RemoveAttribute(TableName);
                }
            }
        }

        /// <summary>
        /// Add Attributes to new XML Element.
        /// </summary>
        /// <param name="attributes">The Attribute array to add.</param>
        /// <param name="newElem">The new XML element.</param>
        private void AddAttributes(System.Attribute[] attributes, ref XmlElement newElem)
        {
            // Writes metadata attributes as XML attributes on an element, with the same skip list
            // as AddDSAttributes. A report template writes three attributes (system, id and file).
            // Enum values are written as their names.
            foreach (System.Attribute attribute in attributes)
            {
                if (attribute is PropertyKindAttribute)
                {
                    Parametric parametric = Agilent.TMDeveloper.ComponentModel.Parametric.Not;
                    PropertyState state = ConvertToPropertyState(
                        ((PropertyKindAttribute) attribute).Kind, out parametric);
                    newElem.SetAttribute(PropertyState, state.ToString());
                    newElem.SetAttribute(Parametric, parametric.ToString());
                }
                else if (attribute is PropertyStateAttribute)
                {
                    newElem.SetAttribute(PropertyState, ((PropertyStateAttribute) attribute).State.ToString());
                }
                else if (attribute is ParametricAttribute)
                {
                    newElem.SetAttribute(Parametric, ((ParametricAttribute) attribute).Value.ToString());
                }
                else if (attribute is ReportTemplateAttribute)
                {
                    newElem.SetAttribute(ReportSystem, (attribute as ReportTemplateAttribute).System);
                    newElem.SetAttribute(ReportTemplateId, (attribute as ReportTemplateAttribute).TemplateId);
                    newElem.SetAttribute(ReportTemplateFile, (attribute as ReportTemplateAttribute).Template);
                }
                else if (attribute is LabelAttribute)
                {
                    newElem.SetAttribute(Label, ((LabelAttribute) attribute).Label);
                }
                else if (!(attribute is AutoImplementedAttribute)
                    && !(attribute is SupportedTypesAttribute)
                    && !(attribute is IsThreadSafeAttribute)
                    && !(attribute is SupportsMeasurementUncertaintyAttribute)
                    && !(attribute is CompatibleEquipmentAttribute)
                    && !(attribute is ResourceKindAttribute)
                    && !(attribute is ResourceTypeAttribute)
                    && !(attribute is ResourceAttribute)
                    && !(attribute is RequiredAttribute)
                    && !(attribute is System.ComponentModel.DescriptionAttribute)
                    && !(attribute is System.ComponentModel.AmbientValueAttribute)
                    && !(attribute is System.ComponentModel.BindableAttribute)
                    && !(attribute is System.ComponentModel.ReadOnlyAttribute)
                    && !(attribute is CLSCompliantAttribute)
                    && !(attribute is PositionAttribute)
                    && !(attribute is RuntimeBrowsableAttribute)
                    && !(attribute is InterpolationAttribute)
                    && !(attribute is SourceVersionAttribute)
                    && !(attribute is AuthorAttribute)
                    && !(attribute is OrganizationAttribute)
                    && !(attribute is KeywordsAttribute)
                    && !(attribute is DocumentLocationAttribute)
                    && !(attribute is DefaultMemberAttribute)
                    && !(attribute is GuidAttribute)
                    && !(attribute is BrowsableAttribute))
                    //Handles for Standard .Net Attributes.
                {
                    if (attribute is NameValuePairAttribute)
                    {
                        NameValuePairAttribute limitAttribute = (NameValuePairAttribute) attribute;
                        newElem.SetAttribute(limitAttribute.Name, limitAttribute.Value);
                    }
                    else if (attribute is System.ComponentModel.DescriptionAttribute)
                    {
                        newElem.SetAttribute(Description, ((System.ComponentModel.DescriptionAttribute) attribute).Description);
                    }
                    else if (attribute is UnitsAttribute)
                    {
                        newElem.SetAttribute(Units, ((UnitsAttribute) attribute).Units);
                    }
                    else if (attribute is FormatAttribute)
                    {
                        newElem.SetAttribute(FormatString, ((FormatAttribute) attribute).Format);
                    }
                    else if (attribute is PublishActionAttribute)
                    {
                        newElem.SetAttribute(PublishAction, ((PublishActionAttribute) attribute).Actions.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gives the navigator and the lazy service property access to the base service lookup.
        /// </summary>
        internal object GetService(Type serviceType)
        {
            return base.GetService(serviceType);
        }

        /// <summary>
        /// Add Attributes to new XML Element.
        /// </summary>
        /// <param name="attributes">The Attribute array to add.</param>
        /// <param name="newElem">The new XML element.</param>
        private void AddAttributes(XmlAttributeCollection attributes, ref XmlElement newElem)
        {
            // Copies every XML attribute by name and value onto the element, overwriting any
            // attribute with the same name.
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name == PropertyState)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else if (attribute.Name == Parametric)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else if (attribute.Name == Description)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else if (attribute.Name == Units)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else if (attribute.Name == FormatString)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else if (attribute.Name == PublishAction)
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
                else
                {
                    newElem.SetAttribute(attribute.Name, attribute.Value);
                }
            }
        }

        /// <summary>
        /// Returns null unless LogStackFrame is set, because capturing frames with file information
        /// is costly.
        /// </summary>
        private StackFrame GetTraceStackFrame()
        {
            StackFrame stackFrame = null;
            if (m_logStackFrame)
            {
                stackFrame = new StackFrame(LoggingStackFrameLocator, true);
            }
            return stackFrame;
        }

        #endregion Adding nodes - private

        #region Open and Close

        /// <summary>
        /// Creates a container field and reports it as started. Inside a table, a non-row kind
        /// becomes a linked inner table with no XML element. Otherwise an element is added through
        /// AddNode. With pushInRunInfo and a name, the field is pushed onto the caller's run info.
        /// The cursor always ends back on the parent.
        /// </summary>
        private void Open(object locationSpecifier, string name, string kind, System.Attribute[] attributes,
                          bool pushInRunInfo)
        {
            lock (this)
            { 
                Boolean moveIntoNode = true;
                if (name != null && name != string.Empty && pushInRunInfo != false)
                {
                    pushInRunInfo = true;
                }
                else
                {
                    pushInRunInfo = false;
                }
                // "Row" opens append the name as an index, so the new field is a row of the
                // current table.
                CheckSetFieldPath(locationSpecifier, true, ref name, kind == "Row");

                Type valueType = null;
                object value = null;
                if (!(locationSpecifier is string))
                {
                    // For a component specifier, its type is stored on the new field.
                    valueType = locationSpecifier.GetType();
                }
                if (kind == null)
                {
                    // With no kind given, a component's category is used, and failing that
                    // "NoType".
                    FindNameType(locationSpecifier, ref kind);
                    if (kind == null)
                    {
                        kind = "NoType";
                    }
                }

                if (m_fieldPathNavigator.InDataSet && kind != "Row")
                {
                    Boolean newlyCreated = false;
                    // CreateInnerTable must run while the cursor is still on the outer row,
                    // because it writes the relation id into that row. Only then does
                    // SetToInnerTable move the cursor inside.
                    DataTable dataTable = m_fieldPathNavigator.CreateInnerTable(m_fieldPathNavigator.FieldPath, name, out newlyCreated);
                    m_fieldPathNavigator.SetToInnerTable(m_fieldPathNavigator.FieldPath, name,
                                                       m_fieldPathNavigator.GetInnerRelationId(name));
                    moveIntoNode = false;
                    if (newlyCreated)
                    {
                        PropertyCollection propCollection = dataTable.ExtendedProperties;
                        dataTable.ExtendedProperties.Add(Kind, kind);
                        dataTable.ExtendedProperties.Add(Type, valueType);
                        if (attributes != null)
                        {
                            AddDSAttributes(attributes, ref propCollection);
                        }
                    }
                }
                else
                {
                    AddNode(name, kind, value, attributes, valueType);
                }
                if (pushInRunInfo)
                {
                    IRunInfoService runInfoSvc =
                        GetService(locationSpecifier, typeof (IRunInfoService)) as IRunInfoService;
                    if (runInfoSvc != null)
                    {
                        runInfoSvc.Push(name, kind == "Row");
                    }
                }
                // An inner table is already entered by SetToInnerTable, so only XML elements and
                // rows need MoveToChild.
                if (moveIntoNode)
                {
                    m_fieldPathNavigator.MoveToChild(name);
                }
                foreach (ResultsAdapter adapter in m_resultsAdapterCollection)
                {
                    if (!adapter.IsAsynchronous)
                    {
                        adapter.ResultsStarted(this, CurrentFieldPath);
                    }
                    else
                    {
                        var dd = new ResultsStarted(adapter.ResultsStarted);
                        dd.BeginInvoke(this, CurrentFieldPath, null, null);
                    }
                }
                // Returns the cursor to the container, so the next call starts from the parent.
                m_fieldPathNavigator.Parent();
            }
        }

        #endregion Open and Close

        #region Closing methods/ Publishing Method

        /// <summary>
        /// Without leaveOpen the field is closed, and run info is popped for component specifiers.
        /// </summary>
        void IResultsService.Publish(object locationSpecifier)
        {
            ((IResultsService) this).Publish(locationSpecifier, false);
        }

        /// <summary>
        /// Notifies every adapter that the field is published. The field is then removed unless an
        /// adapter stores items or its publish action is Status or Results. A row, a table with its
        /// element and dependent tables, or an element with its tables under its path is removed.
        /// Unless leaveOpen is set or the specifier is a string, the run info is popped.
        /// </summary>
        void IResultsService.Publish(object locationSpecifier, Boolean leaveOpen)
        {
            lock (this)
            {
                string name = string.Empty;
                CheckSetFieldPath(locationSpecifier, false, ref name);
                Boolean removeNode = true;

                foreach (ResultsAdapter adapter in m_resultsAdapterCollection)
                {
                    if (!adapter.IsAsynchronous)
                    {
                        adapter.ResultsPublished(this, CurrentFieldPath, CurrentField);
                    }
                    else
                    {
                        var dd = new ResultsPublished(adapter.ResultsPublished);
                        dd.BeginInvoke(this, CurrentFieldPath, CurrentField, null, null);
                    }
                    if (adapter.StoreItems
                        || CurrentField.PublishAction == PublishActions.Status
                        || CurrentField.PublishAction == PublishActions.Results
                        )
                    {
                        removeNode = false;
                    }
                }

                name = string.Empty;
                // The cursor is positioned again before removal, because adapters receive the
                // manager during notification.
                if (removeNode && m_fieldPathNavigator.SetFieldPath(locationSpecifier, false, ref name))
                {
                    // A row field is removed from its table, and other rows are untouched.
                    if (CurrentField.Value is DataRow)
                    {
                        ((DataRow) CurrentField.Value).Table.Rows.Remove((DataRow) CurrentField.Value);
                    }
                    else if (CurrentField.Value is DataTable)
                    {
                        // The element is removed only when its TableName names this very table.
                        if (CurrentField.CurrentNode.Attributes[TableName] != null
                            && CurrentField.CurrentNode.Attributes[TableName].Value ==
                            ((DataTable) CurrentField.Value).TableName)
                        {
                            XmlNode node = CurrentField.Parent.CurrentNode;
                            node.RemoveChild(CurrentField.CurrentNode);
                        }
                        DeleteTables(m_fieldPathNavigator.FieldPath, null);
                    }
                    else
                    {
                        // Tables under the path are dropped first; the cursor then moves to the
                        // parent so the element can be detached from it.
                        DeleteTables(m_fieldPathNavigator.FieldPath, null);
                        XmlNode node = m_fieldPathNavigator.CurrentNode;
                        m_fieldPathNavigator.Parent();
                        m_fieldPathNavigator.CurrentNode.RemoveChild(node);
                    }
                }
                if (!leaveOpen && locationSpecifier.GetType() != typeof (String))
                {
                    IRunInfoService runInfoSvc =
                        GetService(locationSpecifier, typeof (IRunInfoService)) as IRunInfoService;
                    if (runInfoSvc != null)
                    {
                        runInfoSvc.Pop();
                    }
                }
            }
        }

        #endregion Closing methods/ Publishing Method

        #region Value management

        /// <summary>
        /// Switches the adapter attention to the specified result field, and then returns  the formatted result of the result field. 
        /// </summary>
        /// <param name="locationSpecifier">The location of the result field.</param>
        /// <returns>The formatted value of the requested result field, or a null value if the results field could not be found.</returns>
        public string GetValue(object locationSpecifier)
        {
            // Moves the cursor to the field and returns its formatted value, leaving the cursor
            // there. A missing field gives null.
            lock (this)
            {
                string name = string.Empty;
                if (m_fieldPathNavigator.SetFieldPath(locationSpecifier, false, ref name))
                {
                    return CurrentField.FormattedValue;
                }
                return null;
            }
        }
        #endregion Value management

        #endregion public methods
    }
}
