using System;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that collects the results of a test run in a tree of results fields and publishes them. A location
	/// specifier names where a field goes: a results field path, or a component whose current field path is used.
	/// </summary>
	public interface IResultsService
	{
		/// <summary>
		/// Adds a value, with its units.
		/// </summary>
		/// <param name="locationSpecifier">Where the value goes.</param>
		/// <param name="name">The name of the value.</param>
		/// <param name="value">The value.</param>
		/// <param name="units">The units of the value.</param>
		void AddValue(object locationSpecifier, string name, object value, string units);

		/// <summary>
		/// Adds a value, with its units and format.
		/// </summary>
		/// <param name="locationSpecifier">Where the value goes.</param>
		/// <param name="name">The name of the value.</param>
		/// <param name="value">The value.</param>
		/// <param name="units">The units of the value.</param>
		/// <param name="format">The format string of the value.</param>
		void AddValue(object locationSpecifier, string name, object value, string units, string format);

		/// <summary>
		/// Adds a value, decorated with attributes (units, format, label...).
		/// </summary>
		/// <param name="locationSpecifier">Where the value goes.</param>
		/// <param name="name">The name of the value.</param>
		/// <param name="value">The value.</param>
		/// <param name="decorationAttributes">The attributes describing the value.</param>
		void AddValue(object locationSpecifier, string name, object value, Attribute[] decorationAttributes);

		/// <summary>
		/// Opens a results field of a kind (e.g. "Test"), into which the following results go until it is published.
		/// </summary>
		/// <param name="locationSpecifier">Where the field goes.</param>
		/// <param name="name">The name of the field.</param>
		/// <param name="kind">The kind of the field, or null.</param>
		/// <param name="attributes">The attributes describing the field, or null.</param>
		void Open(object locationSpecifier, string name, string kind, Attribute[] attributes);

		/// <summary>
		/// Adds the properties of an object as values.
		/// </summary>
		/// <param name="locationSpecifier">Where the values go.</param>
		/// <param name="value">The object, or null for the location specifier itself.</param>
		/// <param name="filterAttributes">The attributes the properties must have, or null.</param>
		void AddProperties(object locationSpecifier, object value, Attribute[] filterAttributes);

		/// <summary>
		/// Adds a property of an object as a value.
		/// </summary>
		/// <param name="locationSpecifier">Where the value goes.</param>
		/// <param name="value">The object, or null for the location specifier itself.</param>
		/// <param name="propertyName">The name of the property.</param>
		void AddProperty(object locationSpecifier, object value, string propertyName);

		/// <summary>
		/// Publishes the results field at the location, and closes it.
		/// </summary>
		/// <param name="locationSpecifier">The field to publish.</param>
		void Publish(object locationSpecifier);

		/// <summary>
		/// Publishes the results field at the location.
		/// </summary>
		/// <param name="locationSpecifier">The field to publish.</param>
		/// <param name="leaveOpen">Whether the field stays open for more results.</param>
		void Publish(object locationSpecifier, bool leaveOpen);
	}
}
