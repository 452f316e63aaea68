using System;
using System.IO;
using System.Data;

using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// CompositeMeasurementAnalyzer is the ComponentAnalyzer used for CompositeMeasurement objects.
    /// </summary>
    class CompositeMeasurementAnalyzer : ComponentAnalyzer
    {
        /// <summary>
        /// Creates an AnalyzerWorker.
        /// </summary>
        /// <returns>AnalyzerWorker for CompositeMeasurement object search</returns>
        public override AnalyzerWorker CreateWorker()
        {
            return new CompositeMeasurementAnalyzerWorker();
        }

        /// <summary>
        /// Marked serializable, so any instance field added to this worker must itself be
        /// serializable; the static category array is not part of the serialized state.
        /// </summary>
        [Serializable]
        class CompositeMeasurementAnalyzerWorker : AnalyzerWorker
        {
            private static readonly String[] m_InterfacesCategories = new String[] { "MeasurementInterface" };

            /// <summary>
            /// Analyzes a type to determine if it is a Composite Measurement
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the DUT will be stored
            /// if the analyzer determines the type is a measurement object.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                // Types outside the CompositeMeasurement category return here without adding any
                // row to the dataset.
                if (!CheckTmComponentCategory(type, @"CompositeMeasurement")) { return; }
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, @"CompositeMeasurement");
                // Needs the row returned by ExtractStandardInfo, so it must stay after that call.
                ExtractInterfaces(dRow, type);
            }

            /// <summary>
            /// This method implements filter for resources by supported interface;
            /// this method will only return true if the type in question supports the MeasurementInterface.
            /// </summary>
            /// <param name="type">Type of resource to be checked for MeasurementInterface support.</param>
            /// <returns></returns>
            protected override bool IncludeInterface(Type type)
            {
                // Only interfaces in the MeasurementInterface category are recorded for a
                // composite measurement.
                return CheckTmComponentCategory(type, m_InterfacesCategories);
            }
        }
    }
}
