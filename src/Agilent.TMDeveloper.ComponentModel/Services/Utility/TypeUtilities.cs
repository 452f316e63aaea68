/*
 * Presents a type's identity and assembly details as a read-only object for property grids.
 * TypeViewConverter makes it expandable and fixes the order of its rows.
 */
using System;
using System.ComponentModel;

using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    internal class TypeViewConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Ignores the context and the attribute filter and takes the value's properties straight
        /// from TypeDescriptor, then sorts them by the list below. Any property whose name is not
        /// in the list follows the listed ones in alphabetical order.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            System.ComponentModel.PropertyDescriptorCollection filteredProps = System.ComponentModel.TypeDescriptor.GetProperties(value);

            // This display order differs from the declaration order in TypeView, so a renamed or
            // added property must also be listed here to keep its place.
            var list = new[] { "Name", "Namespace", "FullName", "AssemblyName", "Version", "Culture", "PublicKeyToken", "AssemblyQualifiedName", "CodeBase" };

            return filteredProps.Sort(list);
        }
    }

    [TypeConverter(typeof(TypeViewConverter))]
    internal class TypeView
	{
        readonly TypeInformation m_TypeInformation;

        public TypeView(TypeInformation t)
		{
            m_TypeInformation = t;
		}
        
        public string Name
        {
            get
            {
                return m_TypeInformation.Name;
            }
        }

        public string Namespace
        {
            get
            {
                return m_TypeInformation.Namespace;
            }
        }

        public string FullName
        {
            get
            {
                return m_TypeInformation.FullName;
            }
        }

        public string CodeBase
        {
            get
            {
                return m_TypeInformation.CodeBase;
            }
        }

        /// <summary>
        /// Culture, PublicKeyToken and Version read the assembly-prefixed members of
        /// TypeInformation, so the grid labels differ from the source member names.
        /// </summary>
        public string Culture
        {
            get
            {
                return m_TypeInformation.AssemblyCulture;
            }
        }

        public string AssemblyName
        {
            get
            {
                return m_TypeInformation.AssemblyName;
            }
        }

        public string PublicKeyToken
        {
            get
            {
                return m_TypeInformation.AssemblyPublicKeyToken;
            }
        }

        public string AssemblyQualifiedName
        {
            get
            {
                return m_TypeInformation.AssemblyQualifiedName;
            }
        }

        public string Version
        {
            get
            {
                return m_TypeInformation.AssemblyVersion;
            }
        }
    }
}
