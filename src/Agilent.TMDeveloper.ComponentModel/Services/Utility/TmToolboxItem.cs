/*
 * A toolbox item that records category, resource kind, acquisition name and the toolbox items of
 * the interfaces the type implements. CreateAssemblyName parses an assembly display string into an
 * AssemblyName with a code base, and SetAssemblyName stores the result. GetItemType then resolves
 * the type through the overridden GetType. When a reference is requested, that override also
 * resolves every interface item and every base type, so their assemblies get referenced too.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;


namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    public class TmToolboxItem : System.Drawing.Design.ToolboxItem
    {
        public bool IsAResource { get; set; }
        private string m_AcquisitionName = String.Empty;
        public string Category 
        { 
            get
            {
                return m_category;
            }
            set
            {
                m_category = value;
            }
        }
        private string m_category = String.Empty;
        public ResourceKind ResourceKind { get; set; }
        public string AcquisitionName
        {
            get 
            {
                return m_AcquisitionName;
            }
            set 
            {
                m_AcquisitionName = value;
            }
        }

        public TmToolboxItem[] Interfaces
        {
            get
            {
                return m_interfaces;
            }
            set
            {
                // Null is stored as an empty array, so ImplementsInterface and GetType can loop
                // without a null check.
                m_interfaces = value == null ? new TmToolboxItem[] { } : value;
            }
        }
        private TmToolboxItem[] m_interfaces = new TmToolboxItem[] { };
        public bool SupportsITmExecutable { get; set; }

        public bool ImplementsInterface(Type type)
        {
            return this.ImplementsInterface(type.FullName);
        }
        /// <summary>
        /// Matches by exact, case-sensitive comparison with each interface item's TypeName. An
        /// empty interface list gives false.
        /// </summary>
        public bool ImplementsInterface(string typeName)
        {
            foreach (TmToolboxItem item in m_interfaces)
            {
                if (item.TypeName == typeName)
                {
                    return true;
                }
            }
            return false;
        }
        public Type GetItemType(IDesignerHost host, bool reference)
        {
            return this.GetType(host, this.AssemblyName, this.TypeName, reference);
        }
        public void SetAssemblyName(string assemblyCodeBase, string assemblyName)
        {
            this.AssemblyName = TmToolboxItem.CreateAssemblyName(assemblyCodeBase, assemblyName);
        }
        
        public static AssemblyName CreateAssemblyName(string assemblyCodeBase, string assemblyName)
        {
            //this is here to provide backwards compatibility with id's that were using type name+assembly name before we started using full name including version and public key
            AssemblyName newAssemblyName = new AssemblyName();
            System.Text.RegularExpressions.GroupCollection groupCollection;

            // Group 0 is the whole match: everything before the first comma, or the entire string
            // when there is no comma.
            string name = System.Text.RegularExpressions.Regex.Match(assemblyName, "([^,]*)").Groups[0].Value;
            newAssemblyName.Name = name;

            groupCollection = System.Text.RegularExpressions.Regex.Match(assemblyName, "Version=([^,]*)").Groups;
            // A pattern with one capture group always has two groups, even when it fails to match.
            // So a missing key yields an empty value here, and the version becomes 0.0.
            string version = groupCollection.Count > 0 ? groupCollection[1].Value : string.Empty;
            newAssemblyName.Version = version != string.Empty ? new Version(version) : new Version();


            groupCollection = System.Text.RegularExpressions.Regex.Match(assemblyName, "Culture=([^,]*)").Groups;
            string culture = groupCollection.Count > 0 ? groupCollection[1].Value : "";
            // "neutral" and a missing culture both map to the invariant culture. Any other unknown
            // name makes the CultureInfo constructor throw.
            newAssemblyName.CultureInfo = new System.Globalization.CultureInfo(culture == "neutral" ? "" : culture);

            groupCollection = System.Text.RegularExpressions.Regex.Match(assemblyName, "PublicKeyToken=([^,]*)").Groups;
            // When the key is absent, the captured value is empty rather than "null". The loop
            // then runs zero times and an empty token is set.
            string publicKeyToken = groupCollection.Count > 0 ? groupCollection[1].Value : "null";
            if (publicKeyToken != "null")
            {
                // Each byte takes two hex characters; an odd trailing character is dropped. A
                // non-hex pair makes byte.Parse throw a FormatException.
                int num = publicKeyToken.Length / 2;
                byte[] buffer = new byte[num];
                for (int i = 0; i < num; i++)
                {
                    buffer[i] = byte.Parse(publicKeyToken.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                newAssemblyName.SetPublicKeyToken(buffer);
            }

            newAssemblyName.CodeBase = assemblyCodeBase;
            return newAssemblyName;
        }

        protected override Type GetType(IDesignerHost host, AssemblyName assemblyName, string typeName, bool reference)
        {
            Type type = null;

            try
            {
                type = base.GetType(host, assemblyName, typeName, reference);
            }
            catch //throws in Visual Studio environment when you do a rebuild.
            {
                // The retry is the same call. If it fails again, the exception reaches the caller.
                type = base.GetType(host, assemblyName, typeName, reference);
            }

            // Only a successful reference request walks the interfaces and the base-type chain, so
            // plain type lookups add nothing to the host.
            if (reference && type != null)
            {
                foreach (TmToolboxItem item in m_interfaces)
                {
                    item.GetItemType(host, true);
                }

                for (Type resType = type.BaseType; resType != null; resType = resType.BaseType)
                {
                    // Each ancestor is resolved with reference set, which brings every assembly in
                    // the chain into the designer host, up to and including System.Object's.
                    base.GetType(host, resType.Assembly.GetName(), resType.FullName, true);
                }
            }
            return type;
        }

        
    }
}
