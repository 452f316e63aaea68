using System;
using System.IO;
using System.Data;
using System.Security;
using System.Runtime.InteropServices;

using Agilent.TMFramework.InstrumentDriverInterop;

using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Analyzers.DataBuilder;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// DriverTypeAnalyzer is the interface which should be implemented by all analyzers
    /// seeking to interrogate driver types.
    /// </summary>
    public abstract class DriverTypeAnalyzer : ComponentAnalyzer
    {
        /// <summary>
        /// The name of the column which contains the technology
        /// name in the ComponentList dataset.
        /// </summary>
        public static readonly String TechnologyDataColumnName = "TechnologyData";

        /// <summary>
        /// Gets the names of technologies interrogated by this analyzer.
        /// </summary>
        /// <returns>An array containing the TechnologyName.</returns>
        public abstract string[] GetTechnologyNames();

        /// <summary>
        /// This method enables testing of a given driver type to see if it is a plausible
        /// (not definitive -- but plausible) match for a given asset.
        /// </summary>
        /// <param name="driverType">The driver type to be tested.</param>
        /// <param name="assetInfo">The asset with which the driver type should be compared.</param>
        /// <returns></returns>
        public abstract bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo);
    }

    /// <summary>
    /// DriverTypeAnalyzer is the Analyzer which determines if a given type
    /// is an IVI-COM driver based on DataBuilder's TypeBuilder's analyses.
    /// </summary>
    internal class DriverIviComAnalyzer : DriverTypeAnalyzer
    {
        // Technology name which this analyzer seeks to identify.
        public static readonly string TechnologyName = "IVI-COM";

        /// <summary>
        /// Test a type to determine if it's an IVI-COM Driver.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Because this class/method cannot use the Owner property of AnalyzerWorker, it relies on the file in which the
        /// driver exists being a COM-compliant DLL being exposed to .NET via Microsoft's RCW (RuntimeCallableWrapper).
        /// Jedi drivers are .NET interop assemblies, and have all types exposed in them. Therefore it cannot effectively distinguish
        /// between a driver for IConnection and a driver for IConnection2. This type analyzer therefore will only return false negatives.</remarks>
        public override AnalyzerWorker CreateWorker()
        {
            return new DriverIviComAnalyzerWorker();
        }

        public override bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo)
        {
            // It's a match if the model part of the asset corresponds with the name part of the
            // driver.

            if((driverType != null)
                && (assetInfo != null)
                && (assetInfo.ManufacturerInformation != null)
                && (string.Compare(assetInfo.ManufacturerInformation.Model, string.Empty) > 0))
            {
                string sAsset = assetInfo.ManufacturerInformation.Model;
                
                // The last character in an VXI "model" is the index of processor and/or trigger bus.
                // It is not part of the model name.
                sAsset = sAsset.Substring(0, sAsset.Length - 1);

                string sDriver = driverType.Name;

                // The driver type name pattern is <model>_<index> where <index> is a number. The
                // model pattern is given by assetInfo.

                return System.Text.RegularExpressions.Regex.IsMatch(sDriver, sAsset, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            
            return false;
        }
            
        /// <summary>
        /// Each analyzer reports exactly one technology name, and the same string is written to the
        /// TechnologyData column.
        /// </summary>
        public override string[] GetTechnologyNames()
        {
            return new string[] { TechnologyName };
        }

        [Serializable]
        class DriverIviComAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// Analyzes a type to determine if it is an IVI-COM driver. If so, add it to the dataset.
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the driver will be stored if the analyzer determines the type is a driver.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                // Types that are not IVI-COM drivers add nothing to the dataset.
                if (!IsIviComDriver(type)) { return; }
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, TechnologyName, Services.ResourceKind.DriverType.ToString());
                // The column must exist before the row value is set, or the assignment below
                // throws.
                AddColumn(dataset, DriverTypeAnalyzer.TechnologyDataColumnName, typeof(String));
                dRow[DriverTypeAnalyzer.TechnologyDataColumnName] = TechnologyName;
                if (!type.IsInterface)
                {
                    // Every interface the type implements is recorded, because IncludeInterface
                    // accepts all of them.
                    ExtractInterfaces(dRow, type);
                }
            }

            /// <summary>
            /// Detects whether a type is an IVI-COM driver or not.
            /// </summary>
            /// <param name="type">Type to be analyzed to determine if it's an IVI-COM driver.</param>
            /// <returns>true iff type is an IVI-COM driver loaded with DataBuilder's TypeBuilder.</returns>
            protected bool IsIviComDriver(Type type)
            {
                // SECURITY NOTE: Must be loaded using TypeBuilder's methods
                if (!type.IsInterface && type.GetInterface("Ivi.Driver.Interop.IIviDriver") != null)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// IviCom drivers might implement multiple interfaces, like IConnection and IConnection2.
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            protected override bool IncludeInterface(Type type)
            {
                // Filters out no interface, so IConnection and IConnection2 are both kept.
                return true;
            }
        }
    }

    /// <summary>
    /// DriverTypeAnalyzer is the Analyzer which determines if a given type
    /// is a VXI-PlugN'Play driver based on DataBuilder's TypeBuilder's analyses.
    /// </summary>
    internal class DriverVxiPnpAnalyzer : DriverTypeAnalyzer
    {
        public static readonly string TechnologyName = "VXIPlug&Play";

        /// <summary>
        /// Create a VXI-PnP Driver type analyzer worker.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Because this class/method cannot use the Owner property of AnalyzerWorker, it relies on the file in which the
        /// driver exists being a VXI-PnP DLL being exposed to .NET via Microsoft's RCW (RuntimeCallableWrapper).
        /// Jedi drivers are .NET interop assemblies, and have all types exposed in them. Therefore it cannot effectively distinguish
        /// between a driver for IConnection and a driver for IConnection2. This type analyzer therefore will only return false negatives.</remarks>
        public override AnalyzerWorker CreateWorker()
        {
            return new DriverVxiPnpAnalyzerWorker();
        }

        public override bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo)
        {

            // It's a match if the model part of the asset corresponds with the name part of the
            // driver.

            if((driverType != null)
                && (assetInfo != null)
                && (assetInfo.ManufacturerInformation != null)
                && (string.Compare(assetInfo.ManufacturerInformation.Model, string.Empty) > 0))
            {
                string sAsset = assetInfo.ManufacturerInformation.Model;
                
                // The last character in an VXI "model" is the index of processor and/or trigger bus.
                // It is not part of the model name.
                sAsset = sAsset.Substring(0, sAsset.Length - 1);

                string sDriver = driverType.Name;

                // The driver type name pattern is <model>_<index> where <index> is a number. The
                // model pattern is given by assetInfo.

                return System.Text.RegularExpressions.Regex.IsMatch(sDriver, sAsset, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            
            return false;
        }

        public override string[] GetTechnologyNames()
        {
            return new string[] { TechnologyName };
        }

        [Serializable]
        class DriverVxiPnpAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// Analyzes a type to determine if it is a VXI-PlugN'Play driver. If so, add it to the dataset.
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the driver will be stored if the analyzer determines the type is a driver.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!IsVxiPnpDriver(type)) { return; }
                // The row records asmFile, the assembly in which the type was found.
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, TechnologyName, Services.ResourceKind.DriverType.ToString());
                // The column must exist before the row value is set, or the assignment below
                // throws.
                AddColumn(dataset, DriverTypeAnalyzer.TechnologyDataColumnName, typeof(String));
                dRow[DriverTypeAnalyzer.TechnologyDataColumnName] = TechnologyName;
                // VXI-PnP drivers are not allowed to have any connection interfaces, so there's no need to do anything else.
            }

            /// <summary>
            /// Detects whether a type is an VXI-PlugN'Play driver or not.
            /// </summary>
            /// <param name="type">Type to be analyzed to determine if it's an VXI-PlugN'Play driver.</param>
            /// <returns>true iff type is an VXI-PlugN'Play driver</returns>
            protected bool IsVxiPnpDriver(Type type)
            {
                // Interfaces and System.Object have no base type. The guard also keeps the
                // ToString call below from throwing.
                if (type.BaseType == null) { return false; }  // type has no base type, so it can't possibly be derived
                // SECURITY NOTE: Cannot use type inheritance -- VxipnpDriver not in CustomComponents
                if (type.BaseType.ToString().CompareTo("Agilent.TMFramework.InstrumentDriverInterop.VxipnpDriver") == 0)
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// DriverTypeAnalyzer is the Analyzer which determines if a given type
    /// is a DirectIO "driver" based on DataBuilder's TypeBuilder's analyses.
    /// </summary>
    internal class DriverDirectIOAnalyzer : DriverTypeAnalyzer
    {
        // Technology name which this analyzer seeks to identify.
        public static readonly string TechnologyName = "DirectIO";

        /// <summary>
        /// Create a DirectIO Driver type analyzer worker.
        /// </summary>
        /// <returns></returns>
        public override AnalyzerWorker CreateWorker()
        {
            return new DriverDirectIOAnalyzerWorker();
        }

        /// <summary>
        /// Always true, so every DirectIO driver type is offered for every asset, including a null
        /// asset.
        /// </summary>
        public override bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo)
        {
            // There isn't anything in the resource string or the name which ties
            // this very well to an asset.  This always returns true -- which means
            // you need to select drivers carefully in the instrument driver wizard

            return true;
        }

        /// <summary>
        /// Get the list of recognized technology names.
        /// </summary>
        /// <returns></returns>
        public override string[] GetTechnologyNames()
        {
            return new string[] { TechnologyName };
        }

        [Serializable]
        class DriverDirectIOAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// Analyzes a type to determine if it is a DirectIO "driver". If so, add it to the dataset.
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the driver will be stored if the analyzer determines the type is a driver.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!IsDirectIODriver(type)) { return; }
                // DirectIO rows point at the tool's own assembly, not at asmFile. A null or empty
                // path, or a missing file, adds no row.
                string directIoPath = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.DirectIo);
                if (string.Compare(directIoPath, string.Empty) > 0)
                {
                    FileInfo directIoAssemblyFile = new FileInfo(directIoPath);
                    if (!directIoAssemblyFile.Exists) { return; }
                    DataRow dRow = ExtractStandardInfo(dataset, type, directIoAssemblyFile, TechnologyName, Services.ResourceKind.DriverType.ToString());
                    // The column must exist before the row value is set, or the assignment below
                    // throws.
                    AddColumn(dataset, DriverTypeAnalyzer.TechnologyDataColumnName, typeof(String));
                    dRow[DriverTypeAnalyzer.TechnologyDataColumnName] = TechnologyName;
                }
            }

            /// <summary>
            /// Detects whether a type is an DirectIO "driver" or not.
            /// </summary>
            /// <param name="type">Type to be analyzed to determine if it's an DirectIO "driver".</param>
            /// <returns>true iff type is an DirectIO "driver"</returns>
            protected bool IsDirectIODriver(Type type)
            {
                // This is true for DirectIO itself as well as for every class derived from it.
                if (typeof(Agilent.TMFramework.InstrumentIO.DirectIO).IsAssignableFrom(type))
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// DriverTypeAnalyzer is the Analyzer which determines if a given type
    /// is a VISA "driver" -- really just a collection of static methods for
    /// accessing VISA -- based on static analysis of the type begin analyzed.
    /// </summary>
    internal class DriverVisaIOAnalyzer : DriverTypeAnalyzer
    {
        // Technology name which this analyzer seeks to identify.
        public static readonly string TechnologyName = "VisaIO";

        /// <summary>
        /// Create a VisaIO Driver type analyzer worker.
        /// </summary>
        /// <returns></returns>
        public override AnalyzerWorker CreateWorker()
        {
            return new DriverVisaIOAnalyzerWorker();
        }

        /// <summary>
        /// Always true, so every VisaIO type is offered for every asset, including a null asset.
        /// </summary>
        public override bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo)
        {
            // There isn't anything in the resource string or the name which ties
            // this very well to an asset.  This always returns true -- which means
            // you need to select drivers carefully in the instrument driver wizard

            return true;
        }

        /// <summary>
        /// Get the list of recognized technology names.
        /// </summary>
        /// <returns></returns>
        public override string[] GetTechnologyNames()
        {
            return new string[] { TechnologyName };
        }

        [Serializable]
        class DriverVisaIOAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// Analyzes a type to determine if it is a VisaIO "driver" (i.e., a class
            /// for performing static VISA I/O). If so, add it to the dataset.
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the driver will be stored if the analyzer determines the type is a driver.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!IsVisaIODriver(type)) { return; }
                // VisaIO rows point at the tool's own assembly, not at asmFile. A null or empty
                // path, or a missing file, adds no row.
                string visaIoPath = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.VisaIo);
                if (string.Compare(visaIoPath, string.Empty) > 0)
                {
                    FileInfo visaIoAssemblyFile = new FileInfo(visaIoPath);
                    if (!visaIoAssemblyFile.Exists) { return; }
                    DataRow dRow = ExtractStandardInfo(dataset, type, visaIoAssemblyFile, TechnologyName, Services.ResourceKind.DriverType.ToString());
                    // The column must exist before the row value is set, or the assignment below
                    // throws.
                    AddColumn(dataset, DriverTypeAnalyzer.TechnologyDataColumnName, typeof(String));
                    dRow[DriverTypeAnalyzer.TechnologyDataColumnName] = TechnologyName;
                }
            }

            /// <summary>
            /// Detects whether a type is an VisaIO "driver" (i.e., a class for performing
            /// static VISA I/O) or not.
            /// </summary>
            /// <param name="type">Type to be analyzed to determine if it's an VisaIO ("driver").</param>
            /// <returns>true iff type is an VisaIO "driver"</returns>
            protected bool IsVisaIODriver(Type type)
            {
                // This is true for VisaIO itself and for any class derived from it, at any depth.
                if (typeof(VisaIO).IsAssignableFrom(type))
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// DriverTypeAnalyzer is the Analyzer which determines if a given type
    /// is a JEDI-COM driver based on DataBuilder's TypeBuilder's analyses.
    /// </summary>
    internal class JediDriverModuleAnalyzer : DriverTypeAnalyzer
    {
        // Technology name which this analyzer seeks to identify.
        public static readonly string TechnologyName = "Jedi.Net-Driver";

        /// <summary>
        /// Create a JediModule Driver type analyzer worker.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Because this class/method cannot use the Owner property of AnalyzerWorker, it relies on the file in which the
        /// driver exists being a DLL with the type exposed explicitly.
        /// </remarks>
        public override AnalyzerWorker CreateWorker()
        {
            return new DriverJediModuleAnalyzerWorker();
        }

        public override bool IsPlausibleMatch(TypeInformation driverType, AssetInfo assetInfo)
        {
            // It's a match if the model part of the asset corresponds with the name part of the
            // driver.

            if((driverType != null)
                && (assetInfo != null)
                && (assetInfo.ManufacturerInformation != null)
                && (string.Compare(assetInfo.ManufacturerInformation.Model, string.Empty) > 0))
            {
                string sAsset = assetInfo.ManufacturerInformation.Model;
                
                // The last character in an VXI "model" is the index of processor and/or trigger bus.
                // It is not part of the model name.
                sAsset = sAsset.Substring(0, sAsset.Length - 1);

                string sDriver = driverType.Name;

                // The driver type name pattern is <model>_<index> where <index> is a number. The
                // model pattern is given by assetInfo.

                return System.Text.RegularExpressions.Regex.IsMatch(sDriver, sAsset, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Get the list of recognized technology names.
        /// </summary>
        /// <returns></returns>
        public override string[] GetTechnologyNames()
        {
            return new string[] { TechnologyName };
        }

        [Serializable]
        class DriverJediModuleAnalyzerWorker : AnalyzerWorker
        {
            /// <summary>
            /// Analyzes a type to determine if it is an JediModule driver. If so, add it to the dataset.
            /// </summary>
            /// <param name="dataset">Dataset in which properties of the driver will be stored if the analyzer determines the type is a driver.</param>
            /// <param name="type">Type to be analyzed for inclusion in the dataset.</param>
            /// <param name="asmFile">File of assembly containing type to be analyzed.</param>
            public override void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile)
            {
                if (!IsJediDriver(type)) { return; }
                // Unlike DirectIO and VisaIO, the row records the assembly in which the type was
                // found.
                DataRow dRow = ExtractStandardInfo(dataset, type, asmFile, TechnologyName, Services.ResourceKind.DriverType.ToString());
                // The column must exist before the row value is set, or the assignment below
                // throws.
                AddColumn(dataset, DriverTypeAnalyzer.TechnologyDataColumnName, typeof(String));
                dRow[DriverTypeAnalyzer.TechnologyDataColumnName] = TechnologyName;
            }

            /// <summary>
            /// Detects whether a type is an JediModule driver or not.
            /// </summary>
            /// <param name="type">Type to be analyzed to determine if it's an JediModule driver.</param>
            /// <returns>true iff type is an JediModule driver</returns>
            protected bool IsJediDriver(Type type)
            {
                // Interfaces and System.Object are rejected here before the assignability test.
                if (type.BaseType == null) { return false; }                            // type has no base type, so it can't possibly be derived
                // Unlike the VXI-PnP check, this accepts JediDriver itself and derived classes at
                // any depth.
                if (!typeof(JediDriver).IsAssignableFrom(type)) { return false; }       // type is not assignable from TMDeveloper JediDriver, so its base is wrong
                return true;
            }
        }
    }
}
