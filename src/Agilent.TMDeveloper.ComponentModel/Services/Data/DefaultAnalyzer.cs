/*
 * Turns a configured category into a type filter for the component list. ComponentCategory,
 * FilterType and ResourceKind are set on the analyzer, and CreateWorker copies their current
 * values into each new worker. That worker's AnalyzeType skips any type whose TM component
 * category differs from the copied category. For a matching type, it adds a row of standard
 * information carrying the filter and resource kind. Changing a property later has no effect on
 * workers that already exist, so set all three properties before workers are created.
 */
using System;
using System.IO;
using System.Data;
using System.ComponentModel;

using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// DefaultAnalyzer is the ComponentAnalyzer used for custom ComponentTypes
    /// and can be overridden by any user who needs to extend the default parsing.
    /// </summary>
    internal class DefaultAnalyzer : ComponentAnalyzer
    {
        private string m_category = null;
        private string m_resourceKind = null;

        public string ComponentCategory
        {
            get { return m_category; }
            // Assigning a category also renames the adapter, so AdapterName always equals the last
            // value set here.
            set { AdapterName = (m_category = value); }
        }

        public string ResourceKind
        {
            get
            {
                return m_resourceKind;
            }
            set
            {
                string rk = value;
                // A null value is stored as the empty string, and the empty string skips the enum
                // check below.
                if (rk == null) { rk = string.Empty; }
                // Enum.Parse is called with ignoreCase false, so the name must match an enum
                // member exactly. For example, "DriverType" is accepted but "drivertype" is not. A
                // name that doesn't match makes Enum.Parse throw an ArgumentException, and
                // m_resourceKind then keeps its old value.
                if (rk != string.Empty && Enum.Parse(typeof(Agilent.TMDeveloper.ComponentModel.Services.ResourceKind), rk, false) == null)
                {
                    throw new ArgumentException("resourceKind could not be parsed to a matching ResourceKind enum value.");
                }
                m_resourceKind = rk;
            }
        }

        public ToolboxItemFilterType FilterType { get; set; }

        /// <summary>
        /// Creates an AnalyzerWorker.
        /// </summary>
        /// <returns>AnalyzerWorker for type search</returns>
        public override AnalyzerWorker CreateWorker()
        {
            // The worker gets copies of the three settings, because it is serializable and holds
            // no reference back to this analyzer.
            return new DefaultAnalyzerWorker(ComponentCategory, FilterType, ResourceKind);
        }

        [Serializable]
        class DefaultAnalyzerWorker : AnalyzerWorker
        {
            private readonly string m_category;
            private readonly ToolboxItemFilterType m_filter;
            private readonly string m_resourceKind;

            public DefaultAnalyzerWorker(string category,
                                         ToolboxItemFilterType filter,
                                         string resourceKind)
            {
                m_category = category;
                m_filter = filter;
                m_resourceKind = resourceKind;
            }

            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!CheckTmComponentCategory(type, m_category)) { return; }
                ExtractStandardInfo(dataset, type, asmFile, m_category, m_filter, m_resourceKind);
            }
        }
    }
}
