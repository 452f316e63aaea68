using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Base of the TM components (tests, measurements, asset descriptors...): a component with a locator that
	/// keeps the data components it acquires at run time.
	/// </summary>
	public class TmComponent : Component, ITmComponent, ITmRuntime
	{
		#region Fields

		private string m_Locator;
		private readonly List<IComponent> m_DataComponents = new List<IComponent>();

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the locator of the component, the path that places it among the components of a run.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Locator
		{
			get { return m_Locator; }
			set { m_Locator = value; }
		}

		/// <summary>
		/// Gets the name under which the component appears in results and logs: its locator, else its site name,
		/// else the name of its type.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReportingName
		{
			get
			{
				if (!string.IsNullOrEmpty(m_Locator))
				{
					return m_Locator;
				}
				if (Site != null && !string.IsNullOrEmpty(Site.Name))
				{
					return Site.Name;
				}
				return GetType().Name;
			}
		}

		/// <summary>
		/// Gets the data components (e.g. calibration data) the component has acquired.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<IComponent> DataComponents
		{
			get { return m_DataComponents; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the properties of the component that are found with the binding flags and have the given attributes.
		/// </summary>
		/// <param name="bindingFlags">How the properties are searched for; Default means the public instance properties.</param>
		/// <param name="attributes">The attributes the properties must have, or null.</param>
		/// <returns>The property descriptors.</returns>
		public PropertyDescriptorCollection GetProperties(BindingFlags bindingFlags, Attribute[] attributes)
		{
			if (bindingFlags == BindingFlags.Default)
			{
				bindingFlags = BindingFlags.Public | BindingFlags.Instance;
			}

			List<string> names = new List<string>();
			foreach (PropertyInfo info in GetType().GetProperties(bindingFlags))
			{
				names.Add(info.Name);
			}

			PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this, attributes))
			{
				if (names.Contains(property.Name))
				{
					properties.Add(property);
				}
			}
			return properties;
		}

		#endregion
	}
}
