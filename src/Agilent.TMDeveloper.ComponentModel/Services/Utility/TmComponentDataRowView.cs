/*
 * Wraps a DataRowView so a designer or property grid sees the row's columns, but gets Interfaces
 * and Keywords as string arrays instead of comma-delimited text. The constructor parses those two
 * columns through ComponentExplorer. The DisplayFormat setter then formats the interface names.
 * The ICustomTypeDescriptor members forward to the row when there is one and otherwise describe
 * this object itself. CreateProperties and GetPropertyOwner substitute this class's own Interfaces
 * and Keywords descriptors and owner, so the array converters and editors act on these arrays
 * rather than the raw column values.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;

    //- not meant to stand alone.  Must be used in conjunction with TmExplorer class.
    internal class TmComponentDataRowView: ICustomTypeDescriptor {
        //  Note - can't be ReadOnly because designer won't let us update anything then.

        private readonly ICustomTypeDescriptor m_row;
        private InterfaceDisplayFormat m_displayFormat;
        /// <summary>
        /// Empty-array defaults mean a null row yields empty Interfaces and Keywords instead of
        /// null.
        /// </summary>
        private string[] m_formattedInterfaces = new string[0];
        private string[] m_interfaces = new string[0];
        private string[] m_keywords = new string[0];

        /// <summary>
        /// SetInterfaces must run before DisplayFormat is assigned, because the setter formats
        /// m_interfaces. With a null row the formatter works on the empty default array.
        /// </summary>
        public TmComponentDataRowView(DataRowView row, InterfaceDisplayFormat format) {

            if (row != null) {
                SetInterfaces(row);
                SetKeywords(row);
            }

            DisplayFormat = format;

            // DataRowView implements ICustomTypeDescriptor, so the row is kept through that
            // interface for the forwarding members below.
            m_row = row;
        }

        [TypeConverter(typeof(ExplorerArrayConverter))]
        public string[] Interfaces {
            get {
                return m_formattedInterfaces;
            }
        }

        [TypeConverter(typeof(ExplorerArrayConverter))]
        public string[] Keywords {
            get {
                return m_keywords;
            }
        }

        public InterfaceDisplayFormat DisplayFormat {
            get {
                return m_displayFormat;
            }
            set {
                m_displayFormat = value;
                SetFormattedInterfaces();
            }
        }


        private void SetInterfaces(DataRowView row) {

            string interfaceString = row["Interfaces"] as string;

            // Create the interfaces
            // In the config file, this is a comma delimited string.
            m_interfaces = ComponentExplorer.Parse(interfaceString);

            // A placeholder of the same length with null elements. Assigning DisplayFormat in the
            // constructor replaces it with the formatted names.
            m_formattedInterfaces = (string[])System.Array.CreateInstance(typeof(string), m_interfaces.GetLength(0));
        }

        /// <summary>
        /// Formatting narrows in stages: assembly-qualified names are always built first.
        /// AssemblyQualifiedName stops there, FullName stops after reducing them to full names, and
        /// any other format goes on to short names.
        /// </summary>
        private void SetFormattedInterfaces() {
            string[] quallifiedInterfaces = ComponentExplorer.ParseAqn(m_interfaces);

            if (m_displayFormat == InterfaceDisplayFormat.AssemblyQualifiedName) {
                m_formattedInterfaces = quallifiedInterfaces;
                return;
            }
			
            string[] fullNamedInterfaces = ComponentExplorer.ParseFullName(quallifiedInterfaces);
            m_formattedInterfaces = fullNamedInterfaces;

            if (m_displayFormat == InterfaceDisplayFormat.FullName) {
                m_formattedInterfaces = fullNamedInterfaces;
                return;
            }

            m_formattedInterfaces = ComponentExplorer.ParseShortName(fullNamedInterfaces);

        }

        private void SetKeywords(DataRowView row) {

            // A DBNull or non-string column value becomes null through the "as" cast before
            // reaching ComponentExplorer.Parse.
            string keywordsString = row["Keywords"] as string;

            // Create the keywords
            // In the config file, this is a comma delimited string.
            m_keywords = ComponentExplorer.Parse(keywordsString);
        }

        #region ICustomTypeDescriptor
        public TypeConverter GetConverter() {

            if (m_row != null) {
                return m_row.GetConverter();
            }

            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes) {

            if (m_row != null) {
                return m_row.GetEvents(attributes);
            }

            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents() {

            if (m_row != null) {
                return m_row.GetEvents();
            }

            return TypeDescriptor.GetEvents(this, true);
        }

        public string GetComponentName() {

            if (m_row != null) {
                return m_row.GetComponentName();
            }

            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// This object owns Interfaces and Keywords, any null descriptor, and every property when
        /// there is no row. All other properties are owned by the row.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) {

            if (pd != null && pd.Name != "Interfaces" && pd.Name != "Keywords") {
                if (m_row != null) {
                    return m_row.GetPropertyOwner(pd);
                }
            }

            return this;
        }

        public AttributeCollection GetAttributes() {

            if (m_row != null) {
                return m_row.GetAttributes();
            }

            return TypeDescriptor.GetAttributes(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
            if (m_row != null) {
                // CreateProperties reads this class's descriptors without the attribute filter;
                // only the row's list is filtered.
                return CreateProperties(m_row.GetProperties(attributes));
            }

            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties() {
            if (m_row != null) {
                return CreateProperties(m_row.GetProperties());
            }

            return TypeDescriptor.GetProperties(this, true);
        }

        public object GetEditor(System.Type editorBaseType) {
            if (m_row != null) {
                return m_row.GetEditor(editorBaseType);
            }

            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty() {
            if (m_row != null) {
                return m_row.GetDefaultProperty();
            }

            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public EventDescriptor GetDefaultEvent() {
            if (m_row != null) {
                return m_row.GetDefaultEvent();
            }

            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public string GetClassName() {
            if (m_row != null) {
                return m_row.GetClassName();
            }

            return TypeDescriptor.GetClassName(this, true);
        }
        #endregion
        /// <summary>
        /// Keeps the row's property list, order and count, swapping only descriptors named
        /// Interfaces or Keywords. As a result, a row without those columns exposes neither array,
        /// and DisplayFormat never appears while a row is present.
        /// </summary>
        PropertyDescriptorCollection CreateProperties(PropertyDescriptorCollection rowProps) {
            // in the case of collections, we need to make sure we hand back the proper object for the designer editor.
            ArrayList propList = new ArrayList();
            // Passing true bypasses this class's own ICustomTypeDescriptor methods, avoiding
            // recursion back into GetProperties.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this, true);

            foreach (PropertyDescriptor prop in rowProps) {
                if (prop.Name == "Interfaces") {
                    propList.Add(props["Interfaces"]);
                }
                else if (prop.Name == "Keywords") {
                    propList.Add(props["Keywords"]);
                }
                else {
                    propList.Add(prop);
                }
            }

            return new PropertyDescriptorCollection((PropertyDescriptor[])propList.ToArray(typeof(PropertyDescriptor)));

        }
    }
}
