using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Serialization
{
	/// <summary>
	/// A serialization manager for serializers that work outside a designer: it keeps a context stack and
	/// a table of named instances, creates instances through reflection, finds serializers through the
	/// <see cref="DesignerSerializerAttribute"/> of a type and resolves type names through the loaded assemblies.
	/// </summary>
	public class SimpleManager : IDesignerSerializationManager
	{
		#region Member Variables
		private readonly ContextStack m_Context = new ContextStack();
		private readonly IDictionary m_Instances = new Hashtable();
		#endregion

		#region Events
		/// <summary>
		/// Occurs when a name cannot be resolved.
		/// </summary>
		public event ResolveNameEventHandler ResolveName;

		/// <summary>
		/// Occurs when serialization is complete.
		/// </summary>
		public event EventHandler SerializationComplete;
		#endregion

		#region Public Methods
		/// <summary>
		/// Gets the context stack that serializers share information through.
		/// </summary>
		public virtual ContextStack Context
		{
			get { return m_Context; }
		}

		/// <summary>
		/// Reports a serialization error. Every error stops the serialization: an exception is thrown as it is,
		/// any other information as a <see cref="SerializationException"/> with its text.
		/// </summary>
		/// <param name="errorInformation">The exception or text describing the error.</param>
		public virtual void ReportError(object errorInformation)
		{
			if (errorInformation is Exception)
				throw (Exception)errorInformation;
			throw new SerializationException(Convert.ToString(errorInformation));
		}

		/// <summary>
		/// Gets the instance created or named with the given name.
		/// </summary>
		/// <param name="name">The name of the instance.</param>
		/// <returns>The instance, or null when no instance has the name.</returns>
		public virtual object GetInstance(string name)
		{
			return m_Instances[name];
		}

		/// <summary>
		/// Creates an instance of a type through its constructor that takes the arguments given.
		/// </summary>
		/// <param name="type">The type to create.</param>
		/// <param name="arguments">The constructor arguments, or null for none.</param>
		/// <param name="name">The name to give the instance, or null for none.</param>
		/// <param name="addToContainer">Not used: this manager has no container.</param>
		/// <returns>The new instance.</returns>
		public virtual object CreateInstance(Type type, ICollection arguments, string name, bool addToContainer)
		{
			object[] args = new object[arguments == null ? 0 : arguments.Count];
			if (arguments != null)
				arguments.CopyTo(args, 0);

			object instance = Activator.CreateInstance(type, args);
			if (name != null)
				m_Instances[name] = instance;
			return instance;
		}

		/// <summary>
		/// Gets the serializer that a type names through its <see cref="DesignerSerializerAttribute"/>.
		/// </summary>
		/// <param name="objectType">The type of the object to serialize.</param>
		/// <param name="serializerType">The base type of the serializer wanted.</param>
		/// <returns>The serializer, or null when the type names none of that kind.</returns>
		public virtual object GetSerializer(Type objectType, Type serializerType)
		{
			return XmlDomSerializer.GetSerializer(objectType, serializerType);
		}

		/// <summary>
		/// Gets the type an assembly qualified (or, for a loaded assembly, partial) name names.
		/// </summary>
		/// <param name="typeName">The name of the type.</param>
		/// <returns>The type, or null when it is not found.</returns>
		public virtual Type GetType(string typeName)
		{
			return TypeInformation.ParseType(typeName).ResolveToType(true, false);
		}
		#endregion

		#region Implementation of IDesignerSerializationManager
		PropertyDescriptorCollection IDesignerSerializationManager.Properties
		{
			get { return new PropertyDescriptorCollection(new PropertyDescriptor[] {}); }
		}

		void IDesignerSerializationManager.AddSerializationProvider(IDesignerSerializationProvider provider)
		{
			// no-op. Serializers are found through the DesignerSerializer attribute only.
		}

		void IDesignerSerializationManager.RemoveSerializationProvider(IDesignerSerializationProvider provider)
		{
			// no-op. Serializers are found through the DesignerSerializer attribute only.
		}

		string IDesignerSerializationManager.GetName(object value)
		{
			foreach (DictionaryEntry entry in m_Instances)
			{
				if (entry.Value == value)
					return (string)entry.Key;
			}
			return null;
		}

		void IDesignerSerializationManager.SetName(object instance, string name)
		{
			m_Instances[name] = instance;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			// This manager offers no services.
			return null;
		}
		#endregion
	}
}
