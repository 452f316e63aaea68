using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Serialization
{
	/// <summary>
	/// Base class of the serializers that write objects into, and read them from, an XML DOM document.
	/// </summary>
	/// <remarks>
	/// The document is the <see cref="XmlDocument"/> on the serialization manager's context stack; an
	/// <see cref="XmlFormatContext"/> on the stack chooses the format written. Each property is one element whose
	/// text is the value converted by the property's type converter to an invariant string. A value whose converter
	/// cannot parse a string but creates instances (<see cref="TypeConverter.CreateInstance(IDictionary)"/>) is
	/// written as one child element per property and read back through that converter; any other value is written
	/// as its properties and read back into a new instance. A value whose type is not the property's type carries a
	/// <c>type</c> attribute. A read-only property marked <see cref="DesignerSerializationVisibility.Content"/>
	/// is written as its content: through the serializer its value's type names by a
	/// <see cref="DesignerSerializerAttribute"/>, else one element per item (with a <c>type</c> attribute) for a
	/// list, else its value's properties. Reading does the reverse; errors go to
	/// <see cref="IDesignerSerializationManager.ReportError"/>.
	/// </remarks>
	public abstract class XmlDomSerializer
	{
		#region nested class XmlFormatContext
		/// <summary>
		/// Chooses the format that an <see cref="XmlDomSerializer"/> writes; it is pushed on the serialization
		/// manager's context stack.
		/// </summary>
		public class XmlFormatContext
		{
			/// <summary>
			/// The forms of the <c>type</c> attribute.
			/// </summary>
			public enum TypeAttributeFormat
			{
				/// <summary>"Ns.Type, Assembly".</summary>
				AttributeWithAssemblyAndTypeName,
				/// <summary>"Ns.Type, Assembly, Version=1.2.3.4".</summary>
				AssemblyNameVersion
			}

			private bool m_SuppressAllNamespaces;
			private bool m_UsePropertyNamesForElements;
			private TypeAttributeFormat m_TypeFormat;

			/// <summary>
			/// Gets or sets whether elements are written without namespace.
			/// </summary>
			public bool SuppressAllNamespaces
			{
				get { return m_SuppressAllNamespaces; }
				set { m_SuppressAllNamespaces = value; }
			}

			/// <summary>
			/// Gets or sets whether a property element is named by the property (<c>&lt;Name&gt;</c>) rather than
			/// <c>&lt;Property name="Name"&gt;</c>.
			/// </summary>
			public bool UsePropertyNamesForElements
			{
				get { return m_UsePropertyNamesForElements; }
				set { m_UsePropertyNamesForElements = value; }
			}

			/// <summary>
			/// Gets or sets the form of the <c>type</c> attribute.
			/// </summary>
			public TypeAttributeFormat TypeFormat
			{
				get { return m_TypeFormat; }
				set { m_TypeFormat = value; }
			}
		}
		#endregion

		#region Member Variables
		private const string PropertyElementName = "Property";
		private const string NameAttributeName = "name";
		private const string TypeAttributeName = "type";
		#endregion

		#region Properties
		/// <summary>
		/// Gets the namespace of the elements written, unless namespaces are suppressed.
		/// </summary>
		protected virtual string NamespaceUri
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the prefix of the namespace of the elements written.
		/// </summary>
		protected virtual string Prefix
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets the location of the schema of the namespace, written on the document's root element.
		/// </summary>
		protected virtual string SchemaLocation
		{
			get { return string.Empty; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Serializes an object into XML nodes of the document on the manager's context.
		/// </summary>
		/// <param name="manager">The serialization manager.</param>
		/// <param name="value">The object to serialize.</param>
		/// <returns>The node or nodes written.</returns>
		public abstract object Serialize(IDesignerSerializationManager manager, object value);

		/// <summary>
		/// Deserializes an object from an XML node.
		/// </summary>
		/// <param name="manager">The serialization manager.</param>
		/// <param name="xml">The node to read.</param>
		/// <returns>The object read.</returns>
		public abstract object Deserialize(IDesignerSerializationManager manager, object xml);

		/// <summary>
		/// Gets the serializer that a type names through its <see cref="DesignerSerializerAttribute"/>.
		/// </summary>
		/// <param name="objectType">The type of the object to serialize.</param>
		/// <param name="serializerType">The base type of the serializer wanted.</param>
		/// <returns>A new serializer, or null when the type names none of that kind.</returns>
		public static object GetSerializer(Type objectType, Type serializerType)
		{
			foreach (Attribute attribute in TypeDescriptor.GetAttributes(objectType))
			{
				DesignerSerializerAttribute serializerAttribute = attribute as DesignerSerializerAttribute;
				if (serializerAttribute != null &&
					serializerAttribute.SerializerBaseTypeName == serializerType.AssemblyQualifiedName)
				{
					Type type = TypeInformation.ParseType(serializerAttribute.SerializerTypeName).ResolveToType(true, true);
					return Activator.CreateInstance(type);
				}
			}
			return null;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Creates an element in the serializer's namespace.
		/// </summary>
		protected XmlElement CreateElement(IDesignerSerializationManager manager, string name)
		{
			return CreateElement(manager, name, NamespaceUri, Prefix);
		}

		/// <summary>
		/// Creates an element in the given namespace, or in none when the format suppresses namespaces.
		/// A namespaced element made while the document has no root element yet carries the schema location.
		/// </summary>
		protected XmlElement CreateElement(IDesignerSerializationManager manager, string name, string namespaceUri, string prefix)
		{
			XmlDocument document = GetDocument(manager);
			if (GetFormat(manager).SuppressAllNamespaces || namespaceUri.Length == 0)
			{
				return document.CreateElement(name);
			}

			XmlElement element = document.CreateElement(prefix, name, namespaceUri);
			if (document.DocumentElement == null && SchemaLocation.Length > 0)
			{
				XmlAttribute location = document.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
				location.Value = namespaceUri + " " + SchemaLocation;
				element.Attributes.Append(location);
			}
			return element;
		}

		/// <summary>
		/// Creates an attribute on a node.
		/// </summary>
		/// <returns>The attribute, already added to the node.</returns>
		protected XmlAttribute CreateAttribute(IDesignerSerializationManager manager, XmlNode node, string name)
		{
			XmlAttribute attribute = GetDocument(manager).CreateAttribute(name);
			node.Attributes.Append(attribute);
			return attribute;
		}

		/// <summary>
		/// Creates the <c>type</c> attribute that names a type, in the form the format chooses.
		/// </summary>
		/// <param name="manager">The serialization manager.</param>
		/// <param name="node">The node the attribute is added to.</param>
		/// <param name="type">The type to name.</param>
		/// <param name="format">The format; null for the one on the manager's context.</param>
		/// <returns>The attribute, already added to the node.</returns>
		protected XmlAttribute CreateTypeAttribute(IDesignerSerializationManager manager, XmlNode node, Type type, XmlFormatContext format)
		{
			if (format == null)
				format = GetFormat(manager);

			AssemblyName assemblyName = type.Assembly.GetName();
			string typeName = type.FullName + ", " + assemblyName.Name;
			if (format.TypeFormat == XmlFormatContext.TypeAttributeFormat.AssemblyNameVersion)
				typeName += ", Version=" + assemblyName.Version;

			XmlAttribute attribute = CreateAttribute(manager, node, TypeAttributeName);
			attribute.Value = typeName;
			return attribute;
		}

		/// <summary>
		/// Writes the properties of an object as child elements of a node. A property is written when it is not
		/// hidden from serialization and, for a read-only property, when it is content; other properties are written
		/// when they can be set back and their descriptor says they should be serialized. Null values and elements
		/// left empty are not written.
		/// </summary>
		/// <param name="manager">The serialization manager.</param>
		/// <param name="properties">The properties to write.</param>
		/// <param name="value">The object that has the properties.</param>
		/// <param name="node">The node to write into.</param>
		/// <param name="name">The name of the object, for error messages; null for its type name.</param>
		protected void WriteProperties(IDesignerSerializationManager manager, PropertyDescriptorCollection properties,
			object value, XmlNode node, string name)
		{
			XmlFormatContext format = GetFormat(manager);
			foreach (PropertyDescriptor property in properties)
			{
				if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
					continue;

				try
				{
					XmlElement element = null;
					if (IsContent(property))
					{
						object content = property.GetValue(value);
						if (content != null)
						{
							element = CreatePropertyElement(manager, property.Name, format);
							WriteContent(manager, content, element, format);
						}
					}
					else if (ShouldWrite(property, value))
					{
						object propertyValue = property.GetValue(value);
						if (propertyValue != null)
							element = WriteValue(manager, property.Name, propertyValue, property.PropertyType, property.Converter, format);
					}

					if (element != null && IsWritten(element))
						node.AppendChild(element);
				}
				catch (Exception e)
				{
					manager.ReportError(new SerializationException(string.Format("Unable to write the property, {0}, of {1}. {2}",
						property.Name, name == null ? value.GetType().Name : name, e.Message), e));
				}
			}
		}

		/// <summary>
		/// Reads a property element into the object that has the property; nodes that are not elements, such as
		/// comments, are skipped.
		/// </summary>
		protected void ReadProperty(IDesignerSerializationManager manager, XmlNode node, object value)
		{
			ReadProperty(manager, node, value, null);
		}

		/// <summary>
		/// Reads a property element into the object that has the property; nodes that are not elements, such as
		/// comments, are skipped. A content property is read into its current value, which is pushed on the
		/// manager's context meanwhile.
		/// </summary>
		/// <param name="manager">The serialization manager.</param>
		/// <param name="node">The property element.</param>
		/// <param name="value">The object that has the property.</param>
		/// <param name="properties">The properties of the object; null for those the type descriptor gives.</param>
		protected void ReadProperty(IDesignerSerializationManager manager, XmlNode node, object value, PropertyDescriptorCollection properties)
		{
			if (node.NodeType != XmlNodeType.Element)
				return;

			string name = GetPropertyName(node);
			try
			{
				if (properties == null)
					properties = TypeDescriptor.GetProperties(value);

				PropertyDescriptor property = properties[name];
				if (property == null)
				{
					manager.ReportError(new DeserializationException(string.Format("The property, {0}, does not exist on {1}.",
						name, value.GetType().Name)));
				}
				else if (IsContent(property))
				{
					ReadContent(manager, node, property.GetValue(value));
				}
				else
				{
					object propertyValue = ReadValue(manager, node, property.PropertyType, property.Converter);
					if (!property.IsReadOnly)
					{
						property.SetValue(value, propertyValue);
					}
					else
					{
						MethodInfo setter = GetSetter(property);
						if (setter == null)
							throw new DeserializationException(string.Format("The property, {0}, is read-only.", name));
						setter.Invoke(value, new object[] { propertyValue });
					}
				}
			}
			catch (Exception e)
			{
				manager.ReportError(new DeserializationException(string.Format("Unable to read the property, {0}. {1}", name, e.Message), e));
			}
		}
		#endregion

		#region Private Methods
		private static XmlDocument GetDocument(IDesignerSerializationManager manager)
		{
			return (XmlDocument)manager.Context[typeof(XmlDocument)];
		}

		private static XmlFormatContext GetFormat(IDesignerSerializationManager manager)
		{
			XmlFormatContext format = (XmlFormatContext)manager.Context[typeof(XmlFormatContext)];
			return format == null ? new XmlFormatContext() : format;
		}

		private static bool IsContent(PropertyDescriptor property)
		{
			return property.IsReadOnly && property.SerializationVisibility == DesignerSerializationVisibility.Content;
		}

		// The public setter of a property that is read-only only through a ReadOnly attribute.
		private static MethodInfo GetSetter(PropertyDescriptor property)
		{
			PropertyInfo info = property.ComponentType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
			return info == null ? null : info.GetSetMethod();
		}

		private static bool ShouldWrite(PropertyDescriptor property, object value)
		{
			if (!property.IsReadOnly)
				return property.ShouldSerializeValue(value);
			if (GetSetter(property) == null)
				return false;

			DefaultValueAttribute defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
			return defaultValue == null || !object.Equals(defaultValue.Value, property.GetValue(value));
		}

		// An element is written when it holds a value (an empty text is a full element without child) or an attribute;
		// an empty one would read back nothing.
		private static bool IsWritten(XmlElement element)
		{
			return element.HasChildNodes || !element.IsEmpty || element.Attributes.Count > 0;
		}

		private static string GetPropertyName(XmlNode node)
		{
			XmlAttribute nameAttribute = node.Attributes[NameAttributeName];
			if (node.LocalName == PropertyElementName && nameAttribute != null)
				return nameAttribute.Value;
			return node.LocalName;
		}

		private XmlElement CreatePropertyElement(IDesignerSerializationManager manager, string name, XmlFormatContext format)
		{
			if (format.UsePropertyNamesForElements)
				return CreateElement(manager, name);

			XmlElement element = CreateElement(manager, PropertyElementName);
			CreateAttribute(manager, element, NameAttributeName).Value = name;
			return element;
		}

		// Writes a value as an element: as text; as one element per property when its converter creates instances;
		// else as the properties that can be set back on a new instance.
		private XmlElement WriteValue(IDesignerSerializationManager manager, string name, object value, Type propertyType,
			TypeConverter converter, XmlFormatContext format)
		{
			Type type = value.GetType();
			if (type != propertyType)
				converter = TmTypeDescriptor.GetConverter(type);

			XmlElement element = CreatePropertyElement(manager, name, format);
			if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
			{
				string text = converter.ConvertToInvariantString(value);
				if (text.Length > 0)
					element.InnerText = text;
				else
					element.IsEmpty = false;
			}
			else if (converter.GetCreateInstanceSupported())
			{
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
				{
					object propertyValue = property.GetValue(value);
					if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden || propertyValue == null)
						continue;

					XmlElement child = WriteValue(manager, property.Name, propertyValue, property.PropertyType, property.Converter, format);
					if (IsWritten(child))
						element.AppendChild(child);
				}
			}
			else
			{
				WriteProperties(manager, TypeDescriptor.GetProperties(value), value, element, name);
			}

			if (type != propertyType)
				CreateTypeAttribute(manager, element, type, format);
			return element;
		}

		private object ReadValue(IDesignerSerializationManager manager, XmlNode node, Type propertyType, TypeConverter converter)
		{
			Type type = propertyType;
			XmlAttribute typeAttribute = node.Attributes[TypeAttributeName];
			if (typeAttribute != null)
			{
				type = manager.GetType(typeAttribute.Value);
				if (type == null)
					throw new DeserializationException(string.Format("Unable to resolve the type, {0}.", typeAttribute.Value));
				if (type != propertyType)
					converter = TmTypeDescriptor.GetConverter(type);
			}

			if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
				return converter.ConvertFromInvariantString(node.InnerText);

			if (!converter.GetCreateInstanceSupported())
			{
				object instance = manager.CreateInstance(type, null, null, false);
				foreach (XmlNode child in node.ChildNodes)
					ReadProperty(manager, child, instance, null);
				return instance;
			}

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(type);
			IDictionary values = new Hashtable();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;

				string name = GetPropertyName(child);
				PropertyDescriptor property = properties[name];
				if (property == null)
					throw new DeserializationException(string.Format("The property, {0}, does not exist on {1}.", name, type.Name));
				values[name] = ReadValue(manager, child, property.PropertyType, property.Converter);
			}
			return converter.CreateInstance(values);
		}

		private void WriteContent(IDesignerSerializationManager manager, object content, XmlElement element, XmlFormatContext format)
		{
			XmlDomSerializer serializer = manager.GetSerializer(content.GetType(), typeof(XmlDomSerializer)) as XmlDomSerializer;
			if (serializer != null)
			{
				object nodes = serializer.Serialize(manager, content);
				if (nodes is XmlNode)
				{
					element.AppendChild((XmlNode)nodes);
				}
				else if (nodes != null)
				{
					foreach (XmlNode node in (IEnumerable)nodes)
						element.AppendChild(node);
				}
			}
			else if (content is IList)
			{
				foreach (object item in (IList)content)
				{
					if (item == null)
						continue;

					XmlElement itemElement = CreateElement(manager, item.GetType().Name);
					CreateTypeAttribute(manager, itemElement, item.GetType(), format);
					WriteProperties(manager, TypeDescriptor.GetProperties(item), item, itemElement, null);
					element.AppendChild(itemElement);
				}
			}
			else
			{
				WriteProperties(manager, TypeDescriptor.GetProperties(content), content, element, null);
			}
		}

		private void ReadContent(IDesignerSerializationManager manager, XmlNode node, object content)
		{
			manager.Context.Push(content);
			try
			{
				XmlDomSerializer serializer = manager.GetSerializer(content.GetType(), typeof(XmlDomSerializer)) as XmlDomSerializer;
				if (serializer != null)
				{
					serializer.Deserialize(manager, node);
				}
				else if (content is IList)
				{
					foreach (XmlNode itemNode in node.ChildNodes)
					{
						if (itemNode.NodeType == XmlNodeType.Element)
							ReadItem(manager, itemNode, (IList)content);
					}
				}
				else
				{
					foreach (XmlNode child in node.ChildNodes)
						ReadProperty(manager, child, content, null);
				}
			}
			finally
			{
				manager.Context.Pop();
			}
		}

		// Makes an item of the type its type attribute names, reads its properties and then adds it to the list.
		private void ReadItem(IDesignerSerializationManager manager, XmlNode node, IList list)
		{
			try
			{
				XmlAttribute typeAttribute = node.Attributes[TypeAttributeName];
				Type type = typeAttribute == null ? null : manager.GetType(typeAttribute.Value);
				if (type == null)
				{
					throw new DeserializationException(string.Format("Unable to resolve the type of the item, {0}.",
						typeAttribute == null ? node.LocalName : typeAttribute.Value));
				}

				object item = manager.CreateInstance(type, null, null, false);
				foreach (XmlNode child in node.ChildNodes)
					ReadProperty(manager, child, item, null);
				list.Add(item);
			}
			catch (Exception e)
			{
				manager.ReportError(new DeserializationException(string.Format("Unable to read the item, {0}. {1}", node.LocalName, e.Message), e));
			}
		}
		#endregion
	}
}
