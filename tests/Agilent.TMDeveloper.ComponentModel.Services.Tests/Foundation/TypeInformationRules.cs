using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rules of TypeInformation: it parses the type names the equipment file, the XML type attributes and the
	/// component catalog ("AQN;code base" for the interfaces of a driver) hold, and writes them back the same.
	/// </summary>
	public class TypeInformationParsing
	{
		/// <summary>
		/// The core library's full name, spelled out once so the generic argument and the assembly
		/// part of the IList name match character for character.
		/// </summary>
		private const string Mscorlib = "mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

		/// <param name="expected">FullName|AssemblyName|Version|Culture|PublicKeyToken|CodeBase|Name|Namespace</param>
		[Theory]
		[InlineData("Ns.Type", "Ns.Type||||||Type|Ns")]
		[InlineData("Ns.Outer+Inner, Drivers", "Ns.Outer+Inner|Drivers|||||Inner|Ns")]
		[InlineData("Ns.Dmm, Drivers, Version=1.2.3.4, Culture=neutral, PublicKeyToken=66d10a1c8bddf6f9",
			"Ns.Dmm|Drivers|1.2.3.4|neutral|66d10a1c8bddf6f9||Dmm|Ns")]
		[InlineData("Ns.IDmm, Drivers, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null;file:///opt/drivers/Drivers.dll",
			"Ns.IDmm|Drivers|1.0.0.0|neutral|null|file:///opt/drivers/Drivers.dll|IDmm|Ns")]
		[InlineData("System.Collections.Generic.IList`1[[System.Int32, " + Mscorlib + "]], " + Mscorlib,
			"System.Collections.Generic.IList`1[[System.Int32, " + Mscorlib + "]]|mscorlib|4.0.0.0|neutral|b77a5c561934e089||IList`1|System.Collections.Generic")]
		public void ANameIsParsedIntoItsPartsAndWrittenBack(string name, string expected)
		{
			// The commas inside "[[...]]" belong to the generic argument; only the comma after the
			// closing brackets starts the assembly part, as the IList case shows.
			TypeInformation info = TypeInformation.ParseType(name);

			// A part the name lacks joins as an empty slot, so "Ns.Type" gives five empty slots
			// between its full name and its name.
			Assert.Equal(expected, string.Join("|", new[] { info.FullName, info.AssemblyName, info.AssemblyVersion,
				info.AssemblyCulture, info.AssemblyPublicKeyToken, info.CodeBase, info.Name, info.Namespace }));
			// Text after ';' is kept as CodeBase but is not part of the assembly-qualified name; a
			// name without ';' must come back unchanged.
			Assert.Equal(name.Split(';')[0], info.AssemblyQualifiedName);
		}

		/// <summary>
		/// The equipment file stores a driver type through the converter; read back, it equals the catalog's
		/// description (GetTypeHolder) and resolves to the type.
		/// </summary>
		[Theory]
		[InlineData(typeof(Uri))]
		[InlineData(typeof(Environment.SpecialFolder))]
		[InlineData(typeof(List<int>))]
		public void ATypeSurvivesTheConverterAndResolves(Type type)
		{
			TypeInformation info = new TypeInformation(type);
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(TypeInformation));

			// Written and read with the invariant culture, as the equipment file holds it.
			TypeInformation read = (TypeInformation)converter.ConvertFromInvariantString(converter.ConvertToInvariantString(info));

			Assert.Equal(info, read);
			// Equal descriptions must also hash alike, or they would not work as dictionary keys.
			Assert.Equal(info.GetHashCode(), read.GetHashCode());
			Assert.Same(type, read.ResolveToType(false, true));
		}

		/// <summary>
		/// Callers test for "no type" by reference.
		/// </summary>
		[Fact]
		public void AnEmptyNameIsTheEmptyDescription()
		{
			Assert.Same(TypeInformation.Empty, TypeInformation.ParseType(string.Empty));
			// The converter must also give the shared instance, not a new empty one.
			Assert.Same(TypeInformation.Empty, TypeDescriptor.GetConverter(typeof(TypeInformation)).ConvertFromInvariantString(string.Empty));
		}

		/// <summary>
		/// The XML type attributes name a type with the simple name of its assembly, or none.
		/// </summary>
		[Theory]
		[InlineData("System.Uri, System", typeof(Uri))]
		[InlineData("System.Uri", typeof(Uri))]
		[InlineData("Ns.Missing, Nowhere", null)]
		public void APartialNameResolvesInTheLoadedAssemblies(string name, Type expected)
		{
			TypeInformation info = TypeInformation.ParseType(name);

			Assert.Same(expected, info.ResolveToType(true, false));
			if (expected == null)
			{
				// With the second argument true, the same failed lookup throws instead of giving
				// null.
				Assert.Throws<TypeLoadException>(() => info.ResolveToType(true, true));
			}
		}
	}
}
