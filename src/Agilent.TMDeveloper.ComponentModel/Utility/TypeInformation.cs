using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// Describes a type by its name and the identity of its assembly, without needing the type to be loaded.
	/// Two descriptions are equal when their assembly qualified names are equal.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeInformationConverter))]
	public class TypeInformation
	{
		#region Private Member Variables

		private static readonly TypeInformation s_Empty = new TypeInformation(string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty, string.Empty);

		private readonly string m_FullName;
		private readonly string m_AssemblyName;
		private readonly string m_AssemblyVersion;
		private readonly string m_AssemblyCulture;
		private readonly string m_AssemblyPublicKeyToken;
		private readonly string m_CodeBase;

		#endregion

		#region Constructors

		/// <summary>
		/// Describes a loaded type.
		/// </summary>
		/// <param name="type">The type to describe.</param>
		public TypeInformation(Type type)
			: this(type.FullName, type.Assembly.FullName, type.Assembly.CodeBase)
		{
		}

		/// <summary>
		/// Describes a type by its full name and the display name of its assembly.
		/// </summary>
		/// <param name="typeName">The full name of the type, e.g. "Ns.Type".</param>
		/// <param name="assemblyName">The display name of the assembly, e.g. "Asm, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null".</param>
		/// <param name="codeBase">The location of the assembly; empty when unknown.</param>
		public TypeInformation(string typeName, string assemblyName, string codeBase)
		{
			AssemblyName name = new AssemblyName(assemblyName);
			byte[] token = name.GetPublicKeyToken();

			m_FullName = typeName;
			m_AssemblyName = name.Name;
			m_AssemblyVersion = name.Version == null ? string.Empty : name.Version.ToString();
			m_AssemblyCulture = name.CultureInfo == null ? string.Empty
				: (name.CultureInfo.Name.Length == 0 ? "neutral" : name.CultureInfo.Name);
			m_AssemblyPublicKeyToken = token == null ? string.Empty : (token.Length == 0 ? "null" : ToHex(token));
			m_CodeBase = codeBase == null ? string.Empty : codeBase;
		}

		/// <summary>
		/// Describes a type by its full name and each part of its assembly's identity.
		/// </summary>
		/// <param name="fullName">The full name of the type.</param>
		/// <param name="assemblyName">The simple name of the assembly.</param>
		/// <param name="assemblyVersion">The version of the assembly; empty when unknown.</param>
		/// <param name="assemblyCulture">The culture of the assembly, "neutral" for none; empty when unknown.</param>
		/// <param name="assemblyPublicKeyToken">The public key token of the assembly, "null" for none; empty when unknown.</param>
		/// <param name="codeBase">The location of the assembly; empty when unknown.</param>
		public TypeInformation(string fullName, string assemblyName, string assemblyVersion, string assemblyCulture,
			string assemblyPublicKeyToken, string codeBase)
		{
			m_FullName = fullName;
			m_AssemblyName = assemblyName;
			m_AssemblyVersion = assemblyVersion;
			m_AssemblyCulture = assemblyCulture;
			m_AssemblyPublicKeyToken = assemblyPublicKeyToken;
			m_CodeBase = codeBase;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The description of no type.
		/// </summary>
		public static TypeInformation Empty
		{
			get { return s_Empty; }
		}

		/// <summary>
		/// Gets the name of the type without its namespace (and without its generic arguments).
		/// </summary>
		public string Name
		{
			get
			{
				string name = m_FullName.Split('[')[0];
				return name.Substring(name.LastIndexOfAny(new char[] { '.', '+' }) + 1);
			}
		}

		/// <summary>
		/// Gets the namespace of the type.
		/// </summary>
		public string Namespace
		{
			get
			{
				string outerName = m_FullName.Split('[')[0].Split('+')[0];
				int dot = outerName.LastIndexOf('.');
				return dot < 0 ? string.Empty : outerName.Substring(0, dot);
			}
		}

		/// <summary>
		/// Gets the full name of the type, namespace included.
		/// </summary>
		public string FullName
		{
			get { return m_FullName; }
		}

		/// <summary>
		/// Gets the simple name of the type's assembly.
		/// </summary>
		public string AssemblyName
		{
			get { return m_AssemblyName; }
		}

		/// <summary>
		/// Gets the version of the type's assembly.
		/// </summary>
		public string AssemblyVersion
		{
			get { return m_AssemblyVersion; }
		}

		/// <summary>
		/// Gets the culture of the type's assembly.
		/// </summary>
		public string AssemblyCulture
		{
			get { return m_AssemblyCulture; }
		}

		/// <summary>
		/// Gets the public key token of the type's assembly.
		/// </summary>
		public string AssemblyPublicKeyToken
		{
			get { return m_AssemblyPublicKeyToken; }
		}

		/// <summary>
		/// Gets the assembly qualified name of the type, with the parts of the assembly's identity that are known.
		/// </summary>
		public string AssemblyQualifiedName
		{
			get
			{
				string assemblyName = GetAssemblyDisplayName();
				return assemblyName.Length == 0 ? m_FullName : m_FullName + ", " + assemblyName;
			}
		}

		/// <summary>
		/// Gets the location of the type's assembly.
		/// </summary>
		public string CodeBase
		{
			get { return m_CodeBase; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Describes the type that an assembly qualified name names.
		/// </summary>
		/// <param name="assemblyQualifiedName">"Ns.Type, Asm[, Version=..., Culture=..., PublicKeyToken=...]" or "Ns.Type",
		/// optionally followed by ";" and the code base of the assembly (as the component catalog lists interfaces).</param>
		/// <returns>The description; <see cref="Empty"/> for an empty name.</returns>
		public static TypeInformation ParseType(string assemblyQualifiedName)
		{
			if (string.IsNullOrEmpty(assemblyQualifiedName))
			{
				return Empty;
			}

			string codeBase = string.Empty;
			int semicolon = assemblyQualifiedName.IndexOf(';');
			if (semicolon >= 0)
			{
				codeBase = assemblyQualifiedName.Substring(semicolon + 1).Trim();
				assemblyQualifiedName = assemblyQualifiedName.Substring(0, semicolon);
			}

			// The assembly name follows the first comma outside the brackets of generic arguments.
			int comma = -1;
			int depth = 0;
			for (int i = 0; i < assemblyQualifiedName.Length && comma < 0; i++)
			{
				char c = assemblyQualifiedName[i];
				depth += c == '[' ? 1 : (c == ']' ? -1 : 0);
				if (c == ',' && depth == 0)
				{
					comma = i;
				}
			}
			if (comma < 0)
			{
				return new TypeInformation(assemblyQualifiedName.Trim(), string.Empty, string.Empty, string.Empty,
					string.Empty, codeBase);
			}
			return new TypeInformation(assemblyQualifiedName.Substring(0, comma).Trim(),
				assemblyQualifiedName.Substring(comma + 1).Trim(), codeBase);
		}

		/// <summary>
		/// Gets the identity of the type's assembly, with its code base.
		/// </summary>
		public AssemblyName ToAssemblyName()
		{
			AssemblyName name = new AssemblyName(GetAssemblyDisplayName());
			if (m_CodeBase.Length > 0)
			{
				name.CodeBase = m_CodeBase;
			}
			return name;
		}

		/// <summary>
		/// Finds the type described.
		/// </summary>
		/// <param name="loadAssembly">false to look only in the assemblies already loaded; true to load the
		/// assembly, by its name or else from its code base, when it is not loaded.</param>
		/// <param name="throwOnError">true to throw a <see cref="TypeLoadException"/> when the type is not found.</param>
		/// <returns>The type, or null when it is not found and <paramref name="throwOnError"/> is false.</returns>
		public Type ResolveToType(bool loadAssembly, bool throwOnError)
		{
			Type type = null;
			if (m_FullName.Length > 0)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (m_AssemblyName.Length == 0 || assembly.GetName().Name == m_AssemblyName)
					{
						type = assembly.GetType(m_FullName, false);
						if (type != null)
						{
							return type;
						}
					}
				}

				if (loadAssembly)
				{
					type = Type.GetType(AssemblyQualifiedName, false);
					if (type == null && m_CodeBase.Length > 0)
					{
						type = Assembly.LoadFrom(new Uri(m_CodeBase).LocalPath).GetType(m_FullName, false);
					}
				}
			}

			if (type == null && throwOnError)
			{
				throw new TypeLoadException(string.Format("Unable to resolve the type, {0}.", AssemblyQualifiedName));
			}
			return type;
		}

		/// <summary>
		/// Checks whether the object describes the same type of the same assembly.
		/// </summary>
		public override bool Equals(object obj)
		{
			TypeInformation other = obj as TypeInformation;
			return other != null && other.AssemblyQualifiedName == AssemblyQualifiedName;
		}

		/// <summary>
		/// Gets the hash code of the assembly qualified name.
		/// </summary>
		public override int GetHashCode()
		{
			return AssemblyQualifiedName.GetHashCode();
		}

		#endregion

		#region Private Methods

		private string GetAssemblyDisplayName()
		{
			StringBuilder name = new StringBuilder(m_AssemblyName);
			if (m_AssemblyName.Length > 0)
			{
				if (m_AssemblyVersion.Length > 0)
				{
					name.Append(", Version=").Append(m_AssemblyVersion);
				}
				if (m_AssemblyCulture.Length > 0)
				{
					name.Append(", Culture=").Append(m_AssemblyCulture);
				}
				if (m_AssemblyPublicKeyToken.Length > 0)
				{
					name.Append(", PublicKeyToken=").Append(m_AssemblyPublicKeyToken);
				}
			}
			return name.ToString();
		}

		private static string ToHex(byte[] bytes)
		{
			StringBuilder hex = new StringBuilder();
			foreach (byte b in bytes)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}

		#endregion
	}
}
