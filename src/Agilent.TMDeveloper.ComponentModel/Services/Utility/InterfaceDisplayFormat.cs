namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>Indicates how to display an interface type.</summary>
	public enum InterfaceDisplayFormat
	{
		/// <summary>Display as in code</summary>
		Name = 0,

		/// <summary>Display the full name of the type</summary>
		FullName = 1,

		/// <summary>Display the fully qualified name and the assembly containing the type</summary>
		AssemblyQualifiedName = 2,
	}
}
