/*
 * Maps encoded directory strings to real paths and finds where related tools are installed.
 * Encoded strings use placeholder codes such as "{ApplicationData}" or "{TmDeveloperData}".
 * DecodeDirectoryName swaps each code for a special folder, the application base folder or the
 * product data folder, then makes the result absolute. CheckPath and GetAllDirectories build on it
 * for validation and for drop-down lists. The tool lookups read the registry: the product's
 * installed version key gives install directories and supported versions, and those versions lead
 * to the framework and toolkit keys. The private lookups keep what they find in static fields and
 * query again only while a field is still null or empty.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Text.RegularExpressions;

using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    public static class CommonDirectories
    {
        //The code for the directories specified in AdapterDirectoryNameConverter.
        public const string ApplicationBaseDirectory = "{ApplicationBase}";
        /// <summary>
        /// Placeholder codes. DecodeDirectoryName replaces each one, and any "{" left after the
        /// replacements makes decoding fail.
        /// </summary>
        public const string ApplicationDataCode = "{ApplicationData}";
        public const string CommonApplicationDataCode = "{CommonApplicationData}";
        /// <summary>
        /// The default directories all sit under the product data code; e.g. this one decodes to
        /// the CalibrationData folder inside the product data folder.
        /// </summary>
        public const string DefaultCalibrationDataDirectory = TmDeveloperDefaultCode + "\\CalibrationData";
        public const string DefaultComponentsDirectory = TmDeveloperDefaultCode + "\\Components";
        public const string DefaultConfigurationDataDirectory = TmDeveloperDefaultCode + "\\Configuration";
        public const string DefaultDrivingDataDirectory = TmDeveloperDefaultCode + "\\DrivingData";
        public const string DefaultInvalidatedCalibrationDataDirectory = TmDeveloperDefaultCode + "\\CalibrationData\\ExpiredData";
        public const string DefaultResourceNameDirectory = TmDeveloperDefaultCode + "\\ResourceName";
        public const string DefaultResultsDirectory = TmDeveloperDefaultCode + "\\Results";
        public const string DefaultStationDirectory = TmDeveloperDefaultCode + "\\EquipmentConfiguration";
        public const string LocalApplicationDataCode = "{LocalApplicationData}";
        /// <summary>
        /// Single folder names passed to GetAllDirectories; each matches the last folder of one of
        /// the defaults above.
        /// </summary>
        public const string SuffixCalibrationData = "CalibrationData";
        public const string SuffixComponents = "Components";
        public const string SuffixConfigurationData = "Configuration";
        public const string SuffixDrivingData = "DrivingData";
        public const string SuffixInvalidatedCalibrationData = "ExpiredData";
        public const string SuffixResourceName = "ResourceName";
        public const string SuffixResultsData = "Results";
        public const string SuffixStationData = "EquipmentConfiguration";
        /// <summary>
        /// Also used as the name of the product data folder that DecodeDirectoryName builds under
        /// common application data.
        /// </summary>
        public const string SuffixTmDeveloper = "TM Developer v2010";
        public const string TmDeveloperDefaultCode = "{TmDeveloperData}";
        /// <summary>
        /// Base for relative paths in DecodeDirectoryName. It is set from the process's current
        /// directory when the type initializes and can be reassigned, and later decoding follows
        /// the new value.
        /// </summary>
        public static string CurrentDirectory = Environment.CurrentDirectory;
        private static Regex s_productVersionConvert = new Regex(@"(?<before>[^\.]*[\.][^\.]*[\.][^\.]*)(?<DeleteMe>[\.])(?<after>[^\.]*)", RegexOptions.Compiled);

        /// <summary>
        /// Validates a path and returns it trimmed but still encoded. Null becomes the empty
        /// string, which is returned without checks. Decoding throws an IOException for an unknown
        /// code, Path.GetFullPath throws for a malformed path, and both reach the caller.
        /// </summary>
        public static string CheckPath(string path, bool ensureExists)
        {
            if (path == null)
            {
                path = string.Empty;
            }

            path = path.Trim();
            if (path != string.Empty)
            {
                string expandedPath = CommonDirectories.DecodeDirectoryName(path);
                // The full path is discarded; this line runs only for the exceptions it can raise.
                Path.GetFullPath(expandedPath);
            }
            return path;
        }

        /// <summary>
        /// Turns an encoded path into an absolute one, and null or empty gives the empty string.
        /// Codes are replaced in a fixed order, and the product data code maps to the
        /// SuffixTmDeveloper folder under common application data, so "{TmDeveloperData}\Results"
        /// becomes that folder plus "\Results". Paths containing "res:" are returned after
        /// substitution only. Other rooted paths are normalized by Path.GetFullPath, and relative
        /// ones are resolved against CurrentDirectory.
        /// </summary>
        public static string DecodeDirectoryName(string path)
        {
            string actualPath = path;
            if (string.Compare(path, string.Empty) <= 0)
            {
                return string.Empty;
            }


            string TmDeveloperFolderPath = null;
            TmDeveloperFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                 "Agilent" + Path.DirectorySeparatorChar + SuffixTmDeveloper);

            actualPath = actualPath.Replace(ApplicationDataCode, System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            actualPath = actualPath.Replace(LocalApplicationDataCode, System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            actualPath = actualPath.Replace(CommonApplicationDataCode, System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory normally ends in a separator. Dropping it keeps
            // "{ApplicationBase}\Bin" from decoding to a path with two separators in a row.
            if (baseDirectory[baseDirectory.Length - 1].Equals(System.IO.Path.DirectorySeparatorChar))
            {
                baseDirectory = baseDirectory.Substring(0, baseDirectory.Length - 1);
            }
            actualPath = actualPath.Replace(ApplicationBaseDirectory, baseDirectory);
            actualPath = actualPath.Replace(TmDeveloperDefaultCode, TmDeveloperFolderPath);
            // Any brace that is left, from an unknown code such as "{Temp}" or from a literal
            // brace in a folder name, makes the path fail with an IOException.
            if (actualPath.IndexOf('{') != -1)
            {
                throw new IOException(string.Format("Invalid substituation code in path '{0}'.", path));
            }

            //handle res paths properly.
            if (actualPath.IndexOf("res:") >= 0)
            {
                return actualPath;
            }


            if (Path.IsPathRooted(actualPath))
            {
                return Path.GetFullPath(actualPath);
            }
            // A relative "Data\x" with CurrentDirectory "D:\Work" becomes "D:\Work\Data\x".
            return Path.GetFullPath(Path.Combine(CommonDirectories.CurrentDirectory, actualPath));
        }

        /// <summary>
        /// Lists the five placeholder-rooted directories for the drop-down of
        /// AdapterDirectoryNameConverter, in a fixed order. A null or empty suffix yields the bare
        /// codes; otherwise each code gets a separator and the suffix.
        /// </summary>
        internal static string[] GetAllDirectories(string suffix)
        {
            string suffixDirectory = string.Empty;
            if (suffix != null && suffix != string.Empty)
            {
                suffixDirectory = Path.DirectorySeparatorChar + suffix;
            }
            return new string[]
            {
                CommonDirectories.ApplicationDataCode + suffixDirectory,
                CommonDirectories.LocalApplicationDataCode + suffixDirectory,
				CommonDirectories.CommonApplicationDataCode + suffixDirectory,
				CommonDirectories.TmDeveloperDefaultCode + suffixDirectory,
				CommonDirectories.ApplicationBaseDirectory + suffixDirectory
            };
        }

        /// <summary>
        /// Opens the key of the installed product version in three steps: the product key, then its
        /// "CurrentVersionv2010" value naming the version, then the subkey of that name. A missing
        /// key or value at any step throws MissingRegistryEntryException, with a message that names
        /// the missing path.
        /// </summary>
        public static RegistryKey GetTmDeveloperInstallRegKey()
        {
            RegistryKey TmDeveloperReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Agilent\\TMDeveloper");
            if (TmDeveloperReg == null)
            {
                throw new MissingRegistryEntryException(
                   String.Format(Resources.Culture, Resources.MissingRegistryKey,
                   Registry.LocalMachine.Name + "\\SOFTWARE\\Agilent\\TMDeveloper."));
            }

            // A value stored with a type other than string also counts as missing, because the as
            // cast yields null.
            string TmDeveloperInstalledVersion = TmDeveloperReg.GetValue("CurrentVersionv2010") as string;
            if (TmDeveloperInstalledVersion == null)
            {
                throw new MissingRegistryEntryException(
                  String.Format(Resources.Culture, Resources.MissingRegistryKey,
                  Registry.LocalMachine.Name + "\\SOFTWARE\\Agilent\\TMDeveloper\\CurrentVersionv2010."));
            }

            RegistryKey tmApplicationVersionRegKey = TmDeveloperReg.OpenSubKey(TmDeveloperInstalledVersion);
            if (tmApplicationVersionRegKey == null)
            {
                throw new MissingRegistryEntryException(
                  String.Format(Resources.Culture, Resources.MissingRegistryKey,
                  Registry.LocalMachine.Name + "\\SOFTWARE\\Agilent\\TMDeveloper\\" + TmDeveloperInstalledVersion));
            }
            return tmApplicationVersionRegKey;
        }

        /// <summary>
        /// Reads the value named after the enum member from the version key, e.g. "InstallDir" for
        /// TmInstallLocations.InstallDir. Returns the empty string when the key chain is missing,
        /// and null when the key exists but the value does not.
        /// </summary>
        public static string GetTmDeveloperInstallLocations(TmInstallLocations location)
        {
            try
            {
                string installLocation = GetTmDeveloperInstallRegKey().GetValue(location.ToString()) as string;
                return installLocation;
            }
            catch (MissingRegistryEntryException )
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a tool's path from an install location found in the registry. Each case starts
        /// from its own location lookup and adds a fixed subfolder and file name. An enum value
        /// that has no case gives the empty string.
        /// </summary>
        public static string GetAgilentToolPath(AgilentTool tool)
        {
            string toolPath = string.Empty;
            switch (tool)
            {
                case AgilentTool.VisaIo:
                    // The install directory is extended with "Bin" and the assembly file name; a
                    // null or empty location is returned as it is.
                    toolPath = GetTmDeveloperInstallLocations(
                        TmInstallLocations.InstallDir);
                    if (!string.IsNullOrEmpty(toolPath))
                    {
                        toolPath = Path.Combine(toolPath, "Bin");
                        toolPath = Path.Combine(toolPath, "Agilent.TMDeveloper.ComponentModel.Common.dll");
                    }
                    break;
                case AgilentTool.DirectIo:
                    toolPath = GetTmFrameworkInstallDir();
                    // The location is extended only when it is neither null nor empty.
                    if (string.Compare(toolPath, string.Empty) > 0)
                    {
                        toolPath = Path.Combine(toolPath, "Assemblies");
                        toolPath = Path.Combine(toolPath, "Agilent.TMFramework.InstrumentIO.dll");
                    }
                    break;
                case AgilentTool.VxipnpWrappers:
                    toolPath = GetTmFrameworkInstallDir();
                    if (string.Compare(toolPath, string.Empty) > 0)
                    {
                        toolPath = Path.Combine(toolPath, "Driver Wrappers");
                    }
                    break;
                case AgilentTool.InteractiveIo:
                    toolPath = GetTmProgrammersToolkitInstallDir();
                    if (string.Compare(toolPath, string.Empty) >= 0)
                    {
                        toolPath = Path.Combine(toolPath, "bin");
                        toolPath = Path.Combine(toolPath, "InteractiveIO.exe");
                    }
                    break;
                case AgilentTool.IoMonitor:
                    toolPath = GetTmProgrammersToolkitInstallDir();
                    if (string.Compare(toolPath, string.Empty) >= 0)
                    {
                        toolPath = Path.Combine(toolPath, "bin");
                        toolPath = Path.Combine(toolPath, "IOMonitor.exe");
                    }
                    break;
                case AgilentTool.IoConfig:
                    toolPath = GetAgilentIoLibrariesLocation();
                    if (string.Compare(toolPath, string.Empty) >= 0)
                    {
                        toolPath = Path.Combine(toolPath, "bin");
                        toolPath = Path.Combine(toolPath, "iocfg32.exe");
                    }
                    break;

                case AgilentTool.ConnectionExpert:
                    toolPath = GetAgilentIoLibrariesLocation();
                    if (string.Compare(toolPath, string.Empty) >= 0)
                    {
                        toolPath = Path.Combine(toolPath, "Agilent.TMFramework.Connectivity.AceApplication.exe");
                    }
                    break;

                case AgilentTool.VisaAssistant:
                    // Returned as read from the registry, with no file name added.
                    toolPath = GetVisaAssistantLocation();
                    break;
            }
            return toolPath;
        }

        #region Setup and File Location Stuff

        /// <summary>
        /// Tools whose location GetAgilentToolPath can work out.
        /// </summary>
        public enum AgilentTool
        {
            DirectIo,
            VisaIo,
            VxipnpWrappers,
            IoConfig,       /* i/o library control panel */
            ConnectionExpert,     /* "Connection Expert" - vcci navigator (new io config ). */
            VisaAssistant,
            InteractiveIo,
            IoMonitor
        };

        /// <summary>
        /// Member names double as value names in the installed version key.
        /// </summary>
        public enum TmInstallLocations
        {
            InstallDir,
            SupportedTmFrameworkVersion,
            SupportedTmProgrammersToolkitVersion
        }

        /// <summary>
        /// Finds the toolkit install folder and caches it. The supported toolkit version from the
        /// product key selects a toolkit key, and that key's "InstallDir" value is stored. A
        /// missing key or value is only traced, which leaves the cache null so the next call tries
        /// again. When no version is known, a fixed default folder is stored instead.
        /// </summary>
        private static string GetTmProgrammersToolkitInstallDir()
        {
            if (string.Compare(m_TmToolkitToolsLocation, string.Empty) <= 0)
            {
                string tmToolkitVersion = TmProgrammersToolkitProductVersion();
                if (string.Compare(tmToolkitVersion, string.Empty) > 0)
                {
                    RegistryKey toolkitKey = Registry.LocalMachine;
                    string keyPath = @"SOFTWARE\Agilent\TMToolkit\" + tmToolkitVersion;
                    toolkitKey = toolkitKey.OpenSubKey(keyPath);
                    if (toolkitKey == null)
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                "Unable to find the registry key, " + keyPath +
                                ", that identifies the location of the T&M Programmer's Toolkit."));
                        }
                    }
                    else
                    {
                        string valueName = "InstallDir";
                        m_TmToolkitToolsLocation = (string)toolkitKey.GetValue(valueName, null);
                        if (string.Compare(m_TmToolkitToolsLocation, string.Empty) <= 0)
                        {
                            if (TmTraceSwitch.DataSwitch.TraceInfo)
                            {
                                Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                    "Unable to find the value, " + valueName +
                                    ", in the registry key, " + keyPath +
                                    ", that identifies the location of the T&M Programmer's Toolkit."));
                            }

                        }
                    }
                }
                else
                {
                    m_TmToolkitToolsLocation = @"C:\Program Files\Agilent\TMToolkit 2.0\";
                }
            }
            return m_TmToolkitToolsLocation;
        }

        /// <summary>
        /// Reads the default value, named by the empty string, of a LocalServer32 key under a fixed
        /// class ID; that value names the registered server executable. It is cached, and a missing
        /// key or value is traced rather than thrown.
        /// </summary>
        private static string GetVisaAssistantLocation()
        {
            if (string.Compare(m_AgilentVisaAssistantLocation, string.Empty) <= 0)
            {
                RegistryKey visaAssistantKey = Registry.ClassesRoot;
                string keyPath = @"CLSID\{127A9660-FD21-11CF-B284-08000968DABF}\LocalServer32";
                visaAssistantKey = visaAssistantKey.OpenSubKey(keyPath);
                if (visaAssistantKey == null)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                            "Unable to find the registry key, " + keyPath +
                            ", that identifies the location of the Agilent VISA Library."));
                    }
                }
                else
                {
                    string valueName = "";
                    m_AgilentVisaAssistantLocation = (string)visaAssistantKey.GetValue(valueName, null);
                    if (string.Compare(m_AgilentVisaAssistantLocation, string.Empty) <= 0)
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                "Unable to find the value, " + valueName +
                                ", in the registry key, " + keyPath +
                                ", that identifies the location of the Agilent VISA Library."));
                        }
                    }
                }
            }
            return m_AgilentVisaAssistantLocation;
        }

        /// <summary>
        /// Reads "BaseDir" from the I/O libraries' current version key and caches it. A missing key
        /// or value is traced rather than thrown, and the lookup runs again on the next call.
        /// </summary>
        private static string GetAgilentIoLibrariesLocation()
        {
            if (string.Compare(m_AgilentIoLibrariesLocation, string.Empty) <= 0)
            {
                RegistryKey ioLibraryKey = Registry.LocalMachine;
                string keyPath = @"SOFTWARE\Agilent\IO Libraries\CurrentVersion";
                ioLibraryKey = ioLibraryKey.OpenSubKey(keyPath);
                if (ioLibraryKey == null)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                            "Unable to find the registry key, " + keyPath +
                            ", that identifies the location of the Agilent I/O Libraries."));
                    }
                }
                else
                {
                    string valueName = "BaseDir";
                    m_AgilentIoLibrariesLocation = (string)ioLibraryKey.GetValue(valueName, null);
                    if (string.Compare(m_AgilentIoLibrariesLocation, string.Empty) <= 0)
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                "Unable to find the value, " + valueName +
                                ", in the registry key, " + keyPath +
                                ", that identifies the location of the Agilent I/O Libraries."));
                        }

                    }
                }
            }
            return m_AgilentIoLibrariesLocation;
        }

        /// <summary>
        /// Caches the supported framework version read from the product's version key. Exceptions
        /// are traced and swallowed. GetTmDeveloperInstallLocations already turns a missing key
        /// into the empty string, so a failed read leaves the cache null or empty and the lookup
        /// repeats on the next call.
        /// </summary>
        private static string TmFrameworkVersion()
        {
            if (string.Compare(m_TmFrameworkProductVersion, string.Empty) <= 0)
            {
                try
                {
                    m_TmFrameworkProductVersion = GetTmDeveloperInstallLocations(TmInstallLocations.SupportedTmFrameworkVersion);
                }
                catch (Exception ex)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                            "Unable to obtain the supported T&M Programmer's Toolkit version from the registry",
                            ex));
                    }
                }
            }
            return m_TmFrameworkProductVersion;
        }

        /// <summary>
        /// Same caching as TmFrameworkVersion, for the supported toolkit version.
        /// </summary>
        private static string TmProgrammersToolkitProductVersion()
        {
            if (string.Compare(m_TmToolkitProductVersion, string.Empty) <= 0)
            {
                try
                {
                    m_TmToolkitProductVersion = GetTmDeveloperInstallLocations(TmInstallLocations.SupportedTmProgrammersToolkitVersion);
                }
                catch (Exception ex)
                {
                    if (TmTraceSwitch.DataSwitch.TraceInfo)
                    {
                        Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                            "Unable to obtain the supported T&M Programmer's Toolkit version from the registry",
                            ex));
                    }
                }
            }
            return m_TmToolkitProductVersion;
        }

        /// <summary>
        /// Finds the framework install folder from the supported framework version. The version is
        /// tried as a key name first and then with a "v" prefix, so version "2.1" tries a key
        /// ending "TMFramework\2.1" and then one ending "TMFramework\v2.1". The "InstallDir" value
        /// of whichever key opens is cached. When no version is known, a fixed default folder is
        /// stored.
        /// </summary>
        private static string GetTmFrameworkInstallDir()
        {
            if (string.Compare(m_TmToolkitInstallLocation, string.Empty) <= 0)
            {
                string tmFrameworkVersion = TmFrameworkVersion();
                if (string.Compare(tmFrameworkVersion, string.Empty) > 0)
                {
                    RegistryKey tmFrameworkKey = null;
                    string keyPath = @"SOFTWARE\Agilent\TMFramework\" + tmFrameworkVersion;
                    tmFrameworkKey = Registry.LocalMachine.OpenSubKey(keyPath);
                    if (tmFrameworkKey == null)
                    {
                        keyPath = @"SOFTWARE\Agilent\TMFramework\v" + tmFrameworkVersion;
                        tmFrameworkKey = Registry.LocalMachine.OpenSubKey(keyPath);
                    }
                    if (tmFrameworkKey == null)
                    {
                        if (TmTraceSwitch.DataSwitch.TraceInfo)
                        {
                            Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                "Unable to find the registry key, " + keyPath +
                                ", that identifies the location of the TM Toolkit IO Library assembly. Unable to load for component explorer browsing."));
                        }
                    }
                    else
                    {
                        string valueName = "InstallDir";
                        m_TmToolkitInstallLocation = (string)tmFrameworkKey.GetValue(valueName, null);
                        if (string.Compare(m_TmToolkitInstallLocation, string.Empty) <= 0)
                        {
                            if (TmTraceSwitch.DataSwitch.TraceInfo)
                            {
                                Trace.Write(new TmTraceEntry(null, TmTraceSwitch.DataSwitch, TmTraceLevel.Info,
                                    "Unable to find the value, " + valueName +
                                    ", in the registry key, " + keyPath +
                                    ", that identifies the location of the T&M Programmer's Toolkit."));
                            }

                        }
                    }
                }
                else
                {
                    m_TmToolkitInstallLocation = @"C:\Program Files\Common Files\Agilent\TMFramework\v2.1.8910\";
                }
            }
            return m_TmToolkitInstallLocation;
        }

        /// <summary>
        /// Static caches for the lookups above. Null or empty means not yet found, so the matching
        /// lookup runs again on its next call.
        /// </summary>
        private static string m_TmFrameworkProductVersion;
        private static string m_AgilentVisaAssistantLocation;
        private static string m_AgilentIoLibrariesLocation;
        private static string m_TmToolkitToolsLocation;
        private static string m_TmToolkitProductVersion;
        private static string m_TmToolkitInstallLocation;
        #endregion

    }
}
