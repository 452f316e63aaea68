using System;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Security;
using System.Reflection;
using System.Security.Permissions;
using System.Collections;
using System.Data.SqlTypes;
using System.Diagnostics;

using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.InstrumentDriverInterop;

using Agilent.TMDeveloper.ComponentModel.Analyzers.DataBuilder;
using Agilent.TMDeveloper.ComponentModel.Analyzers.DataGenerator.DataSchema;
using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// TmDeveloperComponentAdapter is an Adapter which expresses the components
    /// within TM Developer. It calls all necessary subroutines to find
    /// them and prepare a dataset for display.
    /// </summary>
    [DesignerCategory("Code")]
    class TmDeveloperComponentAdapter : ComponentAdapter
    {
        bool m_needsRefresh = true;

        public override bool NeedsRefresh
        {
            get { return m_needsRefresh; }
        }

        /// <summary>
        /// Refresh the adapter with information from TM Developer. Subclasses should
        /// implement this method to locate the components with which they will
        /// produce a Component Dataset.
        /// </summary>
        /// <param name="errors"></param>
        /// <returns>DataSet containing information on located components</returns>
        protected internal override DataSet Refresh(out ErrorInfo errors)
        {
            // Errors start empty on every refresh, and the out parameter hands the caller this
            // adapter's own error collection.
            ClearErrors();
            errors = Errors;
            try
            {
                DataSet ds = InternalRefresh();
                // Cleared only on success; after an exception the failure is traced, null is
                // returned and NeedsRefresh stays true.
                m_needsRefresh = false;
                return ds;
            }
            catch (Exception x)
            {
                if(TmTraceSwitch.DataSwitch.TraceError) { Trace.WriteLine(new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Error, x, "Error refreshing component adapter " + AdapterName + "."), @"Component Manager"); }
            }
            return null;
        }

        private DataSet InternalRefresh()
        {
            DataSet m_dsComponentData = Agilent.TMDeveloper.ComponentModel.Services.Data.ComponentManager.CreateFormattedDataSet();

			// Parallel lists: entry i of the assembly list belongs to type i, so both must always
			// grow together.
			System.Collections.ArrayList TypesToSearch= new ArrayList();
			System.Collections.ArrayList TypesAssembliesToSearch = new ArrayList();

			// Search all of the types in the components assembly
			Assembly asm = typeof(Agilent.TMComponents.Limits.SingleSidedLimit).Assembly;
			TypesToSearch.AddRange(asm.GetTypes());
			// Pads the assembly list to the same length, pairing every type found in the
			// components assembly with that assembly.
			while(TypesAssembliesToSearch.Count < TypesToSearch.Count)
			{	TypesAssembliesToSearch.Add(asm);}

			// Add the I/O session types directly, without searching for them.
			TypesToSearch.Add(Type.GetType(Agilent.TMDeveloper.ComponentModel.Services.Station.VisaIOSessionConfiguration.VisaIoAqn));
			// A null assembly means no assembly file is passed to the analyzers for this type.
			// Type.GetType gives null when the type cannot be resolved, and such entries are
			// skipped below.
			TypesAssembliesToSearch.Add(null);
			TypesToSearch.Add(Type.GetType(Agilent.TMDeveloper.ComponentModel.Services.Station.DirectIOSessionConfiguration.DirectIoAqn));
			TypesAssembliesToSearch.Add(null);

			for(int i=0; i < TypesToSearch.Count; i++)
            {
                Type type = (Type)TypesToSearch[i];
                Assembly assembly = (System.Reflection.Assembly)TypesAssembliesToSearch[i];

                if(type==null)
                { continue; }

                FileInfo asmFile = null;

                // asmFile stays null when the assembly has no location on disk.
                if(assembly != null)
                {				
                    string path = assembly.Location;
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        asmFile = new FileInfo(path);
                    }
                }

                foreach (ComponentAnalyzer analyzer in Analyzers)
                {
                    // A failing analyzer is skipped for this type only, so the other analyzers and
                    // types still run.
                    try
                    {
						analyzer.CreateWorker().AnalyzeType(m_dsComponentData, type, asmFile);
					}
					catch(Exception )
					{
						// do nothing	
					}
				}
            } // foreach Type, Assembly

            // Tagged once, after every analyzer has added its rows.
            TagDataWithAdapterName(m_dsComponentData);
            return m_dsComponentData;
		}
		
		private Type[] GetTmDeveloperTypes()
        {
			return new Type[0];
        } // TmDeveloperComponentAdapter.GetTmDeveloperTypes

	} // TmDeveloperComponentAdapter class
}
