using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// What the <see cref="ServiceEditorControl"/> shows in its property grid for an adapter collection: the adapters
	/// of the collection, which the user adds, removes and moves in a collection dialog.
	/// </summary>
	public class AdapterCollectionWrapper
	{
		private readonly ServiceEditorControl m_Editor;
		private readonly AdapterCollection m_AdapterCollection;

		/// <summary>
		/// Wraps an adapter collection shown by an editor control.
		/// </summary>
		/// <param name="editor">The editor control, refreshed after the adapters change.</param>
		/// <param name="adapterCollection">The adapter collection.</param>
		public AdapterCollectionWrapper(ServiceEditorControl editor, AdapterCollection adapterCollection)
		{
			m_Editor = editor;
			m_AdapterCollection = adapterCollection;
		}

		/// <summary>
		/// The wrapped adapter collection.
		/// </summary>
		[Browsable(false)]
		public AdapterCollection AdapterCollection
		{
			get
			{
				return m_AdapterCollection;
			}
		}

		/// <summary>
		/// The adapters of the collection, in order. Setting it removes the adapters that are missing, adds the new
		/// ones (named after their type) and moves each to its place.
		/// </summary>
		[Description("The adapters of the collection, in order.")]
		[Editor(typeof(AdaptersEditor), typeof(UITypeEditor))]
		public ServiceAdapter[] Adapters
		{
			get
			{
				ServiceAdapter[] adapters = new ServiceAdapter[m_AdapterCollection.Count];
				int i = 0;
				foreach (ServiceAdapter adapter in m_AdapterCollection)
				{
					adapters[i++] = adapter;
				}
				return adapters;
			}
			set
			{
				foreach (ServiceAdapter adapter in Adapters)
				{
					if (Array.IndexOf(value, adapter) < 0)
					{
						m_AdapterCollection.Remove(adapter);
					}
				}

				IContainer container = m_AdapterCollection;
				for (int i = 0; i < value.Length; i++)
				{
					if (m_AdapterCollection.IndexOf(value[i]) < 0)
					{
						container.Add(value[i], MakeAdapterName(value[i]));
					}
					m_AdapterCollection.MoveTo(value[i], i);
				}

				m_Editor.DataChanged();
			}
		}

		/// <summary>
		/// The type of the adapters the collection holds: T of an AdapterCollection&lt;T&gt;, else ServiceAdapter.
		/// </summary>
		private Type AdapterType
		{
			get
			{
				for (Type type = m_AdapterCollection.GetType(); type != null; type = type.BaseType)
				{
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof (AdapterCollection<>))
					{
						return type.GetGenericArguments()[0];
					}
				}
				return typeof (ServiceAdapter);
			}
		}

		/// <summary>
		/// Names a new adapter after its type, numbered when the name is taken.
		/// </summary>
		private string MakeAdapterName(ServiceAdapter adapter)
		{
			string name = adapter.GetType().Name;
			for (int i = 1; m_AdapterCollection[name] != null; i++)
			{
				name = adapter.GetType().Name + i;
			}
			return name;
		}

		#region AdaptersEditor class

		/// <summary>
		/// Opens the collection dialog for the adapters of the wrapper being edited.
		/// </summary>
		private class AdaptersEditor : UITypeEditor
		{
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				// A collection editor keeps the item types it first computes, so each edit gets a new one.
				AdapterCollectionWrapper wrapper = (AdapterCollectionWrapper) context.Instance;
				return new AdapterArrayEditor(wrapper.AdapterType).EditValue(context, provider, value);
			}
		}

		/// <summary>
		/// The collection dialog for an array of the collection's adapter type: add (of the public adapter types, from
		/// the loaded assemblies, that can be created), remove and move adapters. The item types come from the array
		/// type alone, because Mono asks for them while the base constructor runs.
		/// </summary>
		private class AdapterArrayEditor : ArrayEditor
		{
			public AdapterArrayEditor(Type adapterType) : base(adapterType.MakeArrayType())
			{
			}

			protected override Type[] CreateNewItemTypes()
			{
				ArrayList adapterTypes = new ArrayList();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException ex)
					{
						types = ex.Types;
					}

					foreach (Type type in types)
					{
						try
						{
							if (type != null && type.IsPublic && !type.IsAbstract && CollectionItemType.IsAssignableFrom(type) &&
								type.GetConstructor(Type.EmptyTypes) != null)
							{
								adapterTypes.Add(type);
							}
						}
						catch (TypeLoadException)
						{
							// A type whose fields name a missing assembly (WPF under Mono) is not an adapter we can create.
						}
					}
				}
				return (Type[]) adapterTypes.ToArray(typeof (Type));
			}
		}

		#endregion
	}
}
