using System;
using System.IO;
using System.Data;
using System.ComponentModel;

using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// ConnectionModuleAnalyzer does exactly what it sounds like; it's used by ComponentManager to
    /// locate ConnectionModules associated with Component.
    /// </summary>
    class ConnectionModuleAnalyzer : ComponentAnalyzer
    {
        /// <summary>
        /// Creates an AnalyzerWorker.
        /// </summary>
        /// <returns>AnalyzerWorker for ConnectionModuleAnalyzer type search</returns>
        public override AnalyzerWorker CreateWorker()
        {
            return new ConnectionModuleAnalyzerWorker();
        }

        [Serializable]
        class ConnectionModuleAnalyzerWorker : AnalyzerWorker
        {
            private static readonly String[] m_InterfacesCategories = new String[] { "ConnectionInterface" };

            /// <summary>
            /// Examines a given type to determine if it's a connection module, and if so,
            /// extracts relevant information and adds a row to the DataSet concerning the
            /// module and any interfaces it implements.
            /// </summary>
            /// <param name="dataset"></param>
            /// <param name="type"></param>
            /// <param name="asmFile"></param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!CheckTmComponentCategory(type, @"ConnectionModule")) { return; }
                // Unlike the measurement analyzers, this passes the Configuration resource kind,
                // as its enum name string, to the standard row.
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, @"ConnectionModule", Services.ResourceKind.Configuration.ToString());
                ExtractInterfaces(dRow, type);
                // Runs after the row exists; it may add a column to ComponentList, so it needs the
                // dataset as well as the row.
                ExtractSupportsUncertainty(dataset, type, dRow);
            }

            /// <summary>
            /// Only interfaces in the ConnectionInterface category are recorded for a connection
            /// module.
            /// </summary>
            protected override bool IncludeInterface(Type type)
            {
                return CheckTmComponentCategory(type, m_InterfacesCategories);
            }
            protected void ExtractSupportsUncertainty(DataSet dSet, System.Type type, DataRow dRow)
            {
                // The indexer yields null when the type has no
                // SupportsMeasurementUncertaintyAttribute, and then nothing is written.
                Attribute attr = TypeDescriptor.GetAttributes(type)[typeof(SupportsMeasurementUncertaintyAttribute)];
                if (attr != null)
                {
                    // The column is created lazily, the first time an attributed type is seen; the
                    // check keeps a second Columns.Add from throwing on the duplicate name. Rows
                    // for types without the attribute hold DBNull.
                    if (dSet.Tables["ComponentList"].Columns["SupportsUncertainty"] == null)
                    {
                        DataColumn col = new DataColumn(@"SupportsUncertainty", typeof(String));
                        col.Unique = false; col.ReadOnly = false; col.AutoIncrement = false;
                        dSet.Tables["ComponentList"].Columns.Add(col);
                    }
                    dRow["SupportsUncertainty"] = ((SupportsMeasurementUncertaintyAttribute)attr).SupportsUncertainty;
                }
            }
        }
    }
}
