/*
 * Makes an object show up in a PropertyGrid through ICustomTypeDescriptor. Every lookup goes to
 * TypeDescriptor with this instance. The ExpandableObjectConverter attribute lets a wrapper nested
 * as a property value expand in the grid. All members are virtual so that derived wrappers can
 * supply their own properties, events or names.
 */
using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Represents a property (ie property or method call)
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	internal class TmPropertyWrapper : ICustomTypeDescriptor
	{
		#region ICustomTypeDescriptor Members

		/// <summary>
		/// Passing true tells TypeDescriptor to skip this object's custom descriptor and use
		/// reflected metadata. Otherwise the lookup would call back into this method.
		/// </summary>
		public virtual TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter( this, true );
		}

		public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public virtual EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public virtual string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>
		/// note that the wrapper serves as the owner, (used by PropertyGrid)
		/// </summary>
		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			// The grid passes the owner to each property descriptor's GetValue and SetValue.
			// Returning the wrapper means descriptors act on the wrapper itself.
			return this;
		}

		public virtual AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// Unlike the other members, the property methods pass false for the
			// no-custom-descriptor flag.
			return TypeDescriptor.GetProperties(this, attributes, false);
		}

		public virtual PropertyDescriptorCollection GetProperties()
		{
			return TypeDescriptor.GetProperties(this, false);
		}

		public virtual object GetEditor(System.Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public virtual PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public virtual EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public virtual string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		#endregion
	}
}
