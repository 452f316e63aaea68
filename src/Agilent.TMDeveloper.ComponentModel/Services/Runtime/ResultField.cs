using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	/// <summary>
	/// A field of the results of a <see cref="ResultsManager"/>: an element of its results document, or a table,
	/// a row or a column of its results data set. A field enumerates its child fields. <see cref="Initialize"/>
	/// turns a field into the typed field of its kind (a test, a test point, a limit, tracked equipment, ...),
	/// which reads its well-known child fields in <see cref="AddInitialize"/>.
	/// </summary>
	public class ResultField : IEnumerable
	{
		#region Nested Types

		/// <summary>
		/// The names of the child fields a typed result field reads; each typed field's list derives from its base's.
		/// </summary>
		public class WellKnownNames
		{
		}

		/// <summary>
		/// A list of result fields.
		/// </summary>
		public class ResultFieldList : List<ResultField>
		{
		}

		#endregion

		#region Private Members

		private const string FieldTypeSuffix = "ResultField";
		private const string RowKind = "Row";

		/// <summary>
		/// The typed result field of each kind; a kind is the name of its field type without "ResultField".
		/// </summary>
		private static readonly Hashtable m_fieldTypes = CreateFieldTypes(
			typeof(TmExecutableResultField), typeof(TestResultField), typeof(SequenceResultField),
			typeof(TestPointResultField), typeof(TestPointCollectionResultField),
			typeof(LimitResultField), typeof(EqualityLimitResultField), typeof(SingleSidedLimitResultField),
			typeof(TwoSidedLimitResultField), typeof(SingleSidedGuardBandLimitResultField),
			typeof(TwoSidedGuardbandLimitResultField), typeof(SingleSidedLogGuardbandLimitResultField),
			typeof(TwoSidedLogGuardbandLimitResultField),
			typeof(TrackedInformationResultField), typeof(TrackedEquipmentResultField), typeof(TrackedComponentResultField),
			typeof(TrackedConnectionResultField), typeof(TrackedDataResultField), typeof(TrackedCalibrationDataResultField));

		private ResultsManager m_resultsManager;
		private string m_fieldPath = string.Empty;
		private string m_name = string.Empty;
		private XmlNode m_currentNode;
		private DataTable m_table;
		private bool m_isTable;
		private DataRow m_row;
		private DataColumn m_column;
		private string m_units;
		private string m_formatString;
		private object m_value;
		private bool m_valueRead;
		private IDictionary m_attributeCollection;
		private ResultFieldList m_childFields;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an uninitialized field; <see cref="Initialize"/> creates typed fields this way and completes them
		/// through <see cref="AddInitialize"/>.
		/// </summary>
		public ResultField()
		{
		}

		/// <summary>
		/// Creates the field that a results field path points to.
		/// </summary>
		/// <param name="resultsManager">The results manager holding the results.</param>
		/// <param name="fieldPath">The results field path, with or without the locator root.</param>
		internal ResultField(ResultsManager resultsManager, string fieldPath)
		{
			m_resultsManager = resultsManager;
			ResultsManager.FieldPathNavigator navigator = new ResultsManager.FieldPathNavigator(resultsManager, fieldPath);
			m_fieldPath = navigator.FieldPath;
			m_currentNode = navigator.CurrentNode;
			if (navigator.InDataSet)
			{
				string[] names = LocatorManipulator.SplitHierarchies(m_fieldPath);
				string lastName = names[names.Length - 1];
				m_table = navigator.CurrentTable;
				m_isTable = navigator.IsTable();
				m_name = lastName;
				if (!m_isTable)
				{
					m_row = navigator.CurrentRow;
					if (navigator.IsCurrentRow(lastName))
					{
						m_name = navigator.CurrentRowString;
					}
					else
					{
						m_column = m_table.Columns[lastName];
					}
				}
			}
			else
			{
				XmlAttribute name = m_currentNode.Attributes == null ? null : m_currentNode.Attributes[ResultsManager.Name];
				m_name = name != null ? name.Value : m_currentNode.Name;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the child field with the given name, or null.
		/// </summary>
		public ResultField this[string name]
		{
			get
			{
				foreach (ResultField childField in ChildFields)
				{
					if (childField.Name == name)
					{
						return childField;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the name of the field: its name in the results, the key of a row, the name of a column.
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// Gets the results field path of the field, without the locator root.
		/// </summary>
		public string FieldPath
		{
			get { return m_fieldPath; }
		}

		/// <summary>
		/// Gets the element of the results document that holds the field (for a table, a row or a column, the
		/// element the table belongs to).
		/// </summary>
		public XmlNode CurrentNode
		{
			get { return m_currentNode; }
		}

		/// <summary>
		/// Gets the value of the field: the value recorded, typed through its recorded type; the DataTable of a table
		/// and the DataRow of a row; the element of a field that has child fields; null when no value was recorded.
		/// </summary>
		public object Value
		{
			get
			{
				if (!m_valueRead)
				{
					m_value = ReadValue();
					m_valueRead = true;
				}
				return m_value;
			}
		}

		/// <summary>
		/// Gets the value as text: formatted with <see cref="FormatString"/> and followed by the <see cref="Units"/>;
		/// empty when there is no value.
		/// </summary>
		public string FormattedValue
		{
			get
			{
				object value = Value;
				if (value == null || value == DBNull.Value)
				{
					return string.Empty;
				}
				string text;
				string formatString = FormatString;
				if (value is IFormattable)
				{
					text = ((IFormattable)value).ToString(string.IsNullOrEmpty(formatString) ? null : formatString, CultureInfo.CurrentCulture);
				}
				else
				{
					text = value.ToString();
				}
				string units = Units;
				if (!string.IsNullOrEmpty(units))
				{
					text += " " + units;
				}
				return text;
			}
		}

		/// <summary>
		/// Gets the attributes recorded with the field (units, format string, property state, named values, ...), by name.
		/// </summary>
		public IDictionary AttributeCollection
		{
			get
			{
				if (m_attributeCollection == null)
				{
					if (m_isTable)
					{
						m_attributeCollection = m_table.ExtendedProperties;
					}
					else if (m_column != null)
					{
						m_attributeCollection = m_column.ExtendedProperties;
					}
					else
					{
						Hashtable attributes = new Hashtable();
						if (m_table == null)
						{
							foreach (XmlAttribute attribute in m_currentNode.Attributes)
							{
								attributes[attribute.Name] = attribute.Value;
							}
						}
						m_attributeCollection = attributes;
					}
				}
				return m_attributeCollection;
			}
		}

		/// <summary>
		/// Gets the units of the value: those set through <see cref="SetUnits"/>, else those recorded, else null.
		/// </summary>
		public string Units
		{
			get { return m_units ?? AttributeCollection[ResultsManager.Units] as string; }
		}

		/// <summary>
		/// Gets the format string of the value: the one set through <see cref="SetFormatString"/>, else the one
		/// recorded, else null.
		/// </summary>
		public string FormatString
		{
			get { return m_formatString ?? AttributeCollection[ResultsManager.FormatString] as string; }
		}

		/// <summary>
		/// Gets the role of the field; <see cref="Agilent.TMDeveloper.ComponentModel.PropertyState.Both"/> when none
		/// was recorded.
		/// </summary>
		public PropertyState PropertyState
		{
			get { return GetEnumAttribute(ResultsManager.PropertyState, PropertyState.Both); }
		}

		/// <summary>
		/// Gets the publish actions of the field; none when none were recorded.
		/// </summary>
		public PublishActions PublishAction
		{
			get { return GetEnumAttribute(ResultsManager.PublishAction, default(PublishActions)); }
		}

		/// <summary>
		/// Gets whether the field is a table.
		/// </summary>
		public bool HasTable
		{
			get { return m_isTable; }
		}

		/// <summary>
		/// Gets the name of the table of a table field, else null.
		/// </summary>
		public string TableName
		{
			get { return m_isTable ? m_table.TableName : null; }
		}

		/// <summary>
		/// Gets the child fields, each initialized as the typed field of its kind.
		/// </summary>
		public ResultFieldList ChildFields
		{
			get
			{
				if (m_childFields == null)
				{
					ResultFieldList childFields = new ResultFieldList();
					ResultsManager.FieldPathNavigator navigator = new ResultsManager.FieldPathNavigator(m_resultsManager, m_fieldPath);
					if (navigator.FirstChild())
					{
						do
						{
							ResultField childField = new ResultField(m_resultsManager, navigator.FieldPath);
							// The primary key column of a table is the results manager's, not a result.
							if (childField.m_column == null || childField.m_column.ColumnName != ResultsManager.PrimaryColumn)
							{
								childFields.Add(childField.Initialize());
							}
						}
						while (navigator.Next());
					}
					m_childFields = childFields;
				}
				return m_childFields;
			}
		}

		/// <summary>
		/// Gets whether the field has child fields.
		/// </summary>
		public bool HasChildren
		{
			get { return ChildFields.Count > 0; }
		}

		/// <summary>
		/// Gets the last child field, or null.
		/// </summary>
		public ResultField LastChild
		{
			get { return ChildFields.Count == 0 ? null : ChildFields[ChildFields.Count - 1]; }
		}

		/// <summary>
		/// Gets the parent field, or null for the root of the results.
		/// </summary>
		public ResultField Parent
		{
			get
			{
				if (m_fieldPath.Length == 0)
				{
					return null;
				}
				return new ResultField(m_resultsManager, LocatorManipulator.RemoveLast(m_fieldPath)).Initialize();
			}
		}

		/// <summary>
		/// Gets whether the field is a test.
		/// </summary>
		public bool IsTest
		{
			get { return IsKind("Test"); }
		}

		/// <summary>
		/// Gets whether the field is a sequence.
		/// </summary>
		public bool IsSequence
		{
			get { return IsKind("Sequence"); }
		}

		/// <summary>
		/// Gets whether the field is a test point.
		/// </summary>
		public bool IsTestPoint
		{
			get { return IsKind("TestPoint"); }
		}

		/// <summary>
		/// Gets whether the field is a test point collection.
		/// </summary>
		public bool IsTestPointCollection
		{
			get { return IsKind("TestPointCollection"); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the typed field of this field's kind (this field itself when it is of that type, or when its kind
		/// has no typed field), completed through <see cref="AddInitialize"/>.
		/// </summary>
		public ResultField Initialize()
		{
			Type fieldType = GetFieldType(Kind) ?? typeof(ResultField);
			ResultField field = fieldType.IsInstanceOfType(this) ? this : (ResultField)Activator.CreateInstance(fieldType);
			field.AddInitialize(this);
			return field;
		}

		/// <summary>
		/// Returns whether the field is of the given kind, or is a typed field derived from that kind's.
		/// </summary>
		public bool IsKind(string kind)
		{
			if (kind == Kind)
			{
				return true;
			}
			Type fieldType = GetFieldType(kind);
			return fieldType != null && fieldType.IsInstanceOfType(this);
		}

		/// <summary>
		/// Returns the child fields of the given kind.
		/// </summary>
		public ResultFieldList GetChildren(string kind)
		{
			ResultFieldList children = new ResultFieldList();
			foreach (ResultField childField in ChildFields)
			{
				if (childField.IsKind(kind))
				{
					children.Add(childField);
				}
			}
			return children;
		}

		/// <summary>
		/// Returns the child fields recorded with all of the given attributes (a
		/// <see cref="PropertyStateAttribute"/> or a <see cref="ParametricAttribute"/>).
		/// </summary>
		public ResultFieldList GetChildren(params Attribute[] attributes)
		{
			ResultFieldList children = new ResultFieldList();
			foreach (ResultField childField in ChildFields)
			{
				bool matches = true;
				foreach (Attribute attribute in attributes)
				{
					matches = matches && childField.HasAttribute(attribute);
				}
				if (matches)
				{
					children.Add(childField);
				}
			}
			return children;
		}

		/// <summary>
		/// Sets the units the value is shown with; null returns to the recorded units.
		/// </summary>
		public void SetUnits(string units)
		{
			m_units = units;
		}

		/// <summary>
		/// Sets the format string the value is shown with; null returns to the recorded format string.
		/// </summary>
		public void SetFormatString(string formatString)
		{
			m_formatString = formatString;
		}

		/// <summary>
		/// Returns an enumerator over the child fields.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ChildFields.GetEnumerator();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Completes the initialization of this field from the given field (the same field, or the untyped field
		/// this typed field stands for). Typed fields override it to read their well-known child fields, after
		/// calling the base.
		/// </summary>
		/// <param name="resultField">The field to initialize from.</param>
		protected virtual void AddInitialize(ResultField resultField)
		{
			m_resultsManager = resultField.m_resultsManager;
			m_fieldPath = resultField.m_fieldPath;
			m_name = resultField.m_name;
			m_currentNode = resultField.m_currentNode;
			m_table = resultField.m_table;
			m_isTable = resultField.m_isTable;
			m_row = resultField.m_row;
			m_column = resultField.m_column;
			m_units = resultField.m_units;
			m_formatString = resultField.m_formatString;
			m_value = resultField.m_value;
			m_valueRead = resultField.m_valueRead;
			m_attributeCollection = resultField.m_attributeCollection;
			m_childFields = resultField.m_childFields;
		}

		#endregion

		#region Private Methods

		private static Hashtable CreateFieldTypes(params Type[] fieldTypes)
		{
			Hashtable table = new Hashtable();
			foreach (Type fieldType in fieldTypes)
			{
				table.Add(fieldType.Name.Substring(0, fieldType.Name.Length - FieldTypeSuffix.Length), fieldType);
			}
			return table;
		}

		private static Type GetFieldType(string kind)
		{
			return kind == null ? null : (Type)m_fieldTypes[kind];
		}

		/// <summary>
		/// The kind of the field: the element name in the results document, the kind recorded with a table or a
		/// column, "Row" for a row.
		/// </summary>
		private string Kind
		{
			get
			{
				if (m_table == null)
				{
					return m_currentNode.Name;
				}
				if (m_isTable)
				{
					return m_table.ExtendedProperties[ResultsManager.Kind] as string;
				}
				if (m_column != null)
				{
					return m_column.ExtendedProperties[ResultsManager.Kind] as string;
				}
				return RowKind;
			}
		}

		private object ReadValue()
		{
			if (m_table != null)
			{
				if (m_isTable)
				{
					return m_table;
				}
				if (m_column == null)
				{
					return m_row;
				}
				object value = m_row[m_column];
				// An enumeration is stored as its name, its type kept with the column.
				Type valueType = m_column.ExtendedProperties[ResultsManager.Type] as Type;
				if (value is string && valueType != null)
				{
					return ResultsManager.ToValue((string)value, valueType);
				}
				return value;
			}
			if (!m_currentNode.HasChildNodes)
			{
				return null;
			}
			if (m_currentNode.FirstChild is XmlElement)
			{
				return m_currentNode;
			}
			XmlAttribute type = m_currentNode.Attributes[ResultsManager.Type];
			return ResultsManager.ToValue(m_currentNode.InnerText, type == null ? null : Type.GetType(type.Value));
		}

		private T GetEnumAttribute<T>(string name, T defaultValue)
		{
			object value = AttributeCollection[name];
			if (value is string)
			{
				return (T)Enum.Parse(typeof(T), (string)value);
			}
			if (value is T)
			{
				return (T)value;
			}
			return defaultValue;
		}

		private bool HasAttribute(Attribute attribute)
		{
			if (attribute is PropertyStateAttribute)
			{
				return PropertyState == ((PropertyStateAttribute)attribute).State;
			}
			if (attribute is ParametricAttribute)
			{
				return GetEnumAttribute(ResultsManager.Parametric, Parametric.Not) == ((ParametricAttribute)attribute).Value;
			}
			return false;
		}

		#endregion
	}
}
