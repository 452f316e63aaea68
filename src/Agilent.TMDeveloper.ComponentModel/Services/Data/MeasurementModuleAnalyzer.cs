/*
 * Finds types whose TM component category is MeasurementModule and adds a row for each one. It
 * then records on that row the interfaces in the MeasurementInterface category and, when the type
 * carries the attribute, its SupportsUncertainty value.
 */
using System;
using System.IO;
using System.Data;
using System.ComponentModel;

using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    class MeasurementModuleAnalyzer : ComponentAnalyzer
    {
        /// <summary>
        /// Creates an AnalyzerWorker.
        /// </summary>
        /// <returns>AnalyzerWorker for MeasurementModule type search</returns>
        public override AnalyzerWorker CreateWorker()
        {
            return new MeasurementModuleAnalyzerWorker();
        }

        [Serializable]
        class MeasurementModuleAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// IncludeInterface uses this as its category filter, so ExtractInterfaces records only
            /// interfaces in this category.
            /// </summary>
            private static readonly String[] m_InterfacesCategories = new String[] { "MeasurementInterface" };
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!CheckTmComponentCategory(type,"MeasurementModule")) { return; }
                // The row returned here must come before the next two calls, because both of them
                // write into it.
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, @"MeasurementModule");
                ExtractInterfaces(dRow, type);
                ExtractSupportsUncertainty(dataset, type, dRow);
            }

            protected override bool IncludeInterface(Type type)
            {
                return CheckTmComponentCategory(type, m_InterfacesCategories);
            }
            protected void ExtractSupportsUncertainty(DataSet dSet, System.Type type, DataRow dRow)
            {
                Attribute attr = TypeDescriptor.GetAttributes(type)[typeof(SupportsMeasurementUncertaintyAttribute)];
                if (attr != null)
                {
                    // The SupportsUncertainty column is added only when some type carries the
                    // attribute. Rows for types without the attribute leave that column unset.
                    AddColumn(dSet, @"SupportsUncertainty", typeof(String));
                    // The value is stored as its ToString() text, to match the String column type.
                    dRow["SupportsUncertainty"] = ((SupportsMeasurementUncertaintyAttribute)attr).SupportsUncertainty.ToString();
                }
            }
        }
    }
}
