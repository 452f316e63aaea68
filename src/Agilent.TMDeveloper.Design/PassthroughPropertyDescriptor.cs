using System;
using System.ComponentModel;

namespace Agilent.TMDeveloper.Design
{
	/// <summary>
	/// A property descriptor that passes every call to another descriptor. It starts with the attributes of that
	/// descriptor; a derived class changes them through <see cref="MemberDescriptor.AttributeArray"/>.
	/// </summary>
	public class PassthroughPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor m_Descriptor;

		/// <summary>
		/// Initializes a descriptor that passes its calls to <paramref name="descriptor"/>.
		/// </summary>
		/// <param name="descriptor">The descriptor to pass the calls to.</param>
		public PassthroughPropertyDescriptor(PropertyDescriptor descriptor)
			: base(descriptor)
		{
			m_Descriptor = descriptor;
		}

		/// <summary>
		/// Gets the type of the component the property belongs to.
		/// </summary>
		public override Type ComponentType
		{
			get { return m_Descriptor.ComponentType; }
		}

		/// <summary>
		/// Gets whether the property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get { return m_Descriptor.IsReadOnly; }
		}

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		public override Type PropertyType
		{
			get { return m_Descriptor.PropertyType; }
		}

		/// <summary>
		/// Gets whether resetting the component's property changes its value.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return m_Descriptor.CanResetValue(component);
		}

		/// <summary>
		/// Gets the value of the component's property.
		/// </summary>
		public override object GetValue(object component)
		{
			return m_Descriptor.GetValue(component);
		}

		/// <summary>
		/// Resets the component's property to its default value.
		/// </summary>
		public override void ResetValue(object component)
		{
			m_Descriptor.ResetValue(component);
		}

		/// <summary>
		/// Sets the value of the component's property.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			m_Descriptor.SetValue(component, value);
		}

		/// <summary>
		/// Gets whether the value of the component's property is persisted.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return m_Descriptor.ShouldSerializeValue(component);
		}
	}
}
