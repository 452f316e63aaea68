using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// DriverSessionConfiguration dervied class with properties specific to
	/// VisaIO driver.
	/// </summary>
    /// <remarks>
    /// You SHOULD NOT DERIVE FROM THIS CLASS!  It is intended for
    /// internal use only.
    /// </remarks>
	[TypeConverter( typeof( VisaIOSessionConfigurationConverter) ) ]
	public class VisaIOSessionConfiguration : DriverSessionConfiguration
	{
        #region Public Constructors

        /// <summary>
        /// Leaves LockedAtOpen false and both timeouts at the 3000 ms field defaults, with an empty
        /// description and resource name.
        /// </summary>
        [Obsolete("The method is no longer supported.", false)]
        public VisaIOSessionConfiguration() : base(string.Empty, string.Empty
                                                   , VisaIoTypeInfo) {
        }
        /// <summary>
        /// parameterized constructor.
        /// </summary>
        public VisaIOSessionConfiguration( string description, string visaResourceName
			,bool lockedAtOpen, int openTimeout, int timeout)
        : base(description, visaResourceName, VisaIoTypeInfo)
		{
			m_LockedAtOpen = lockedAtOpen;
			m_Timeout = timeout;
			m_OpenTimeout = openTimeout;
		}
        #endregion
        #region Public static properties

        /// <summary>
        /// Returns the assembly qualified name of visa io.
        /// </summary>
        public static string VisaIoAqn {
            get {
                return typeof(VisaIO).AssemblyQualifiedName;
            }
        }

        /// <summary>
        /// Returns the type information for visa io.
        /// </summary>
        public static TypeInformation VisaIoTypeInfo {
            get {
                // Built once on first access and kept for the life of the process. A parse failure
                // caches TypeInformation.Empty, so it is not retried.
                if (m_VisaIoTypeInfo == null) {
                    TypeInformation typeInfo = TypeInformation.ParseType(VisaIoAqn);
                    string codeBase = String.Empty;
                    // now store off an updated code base such that it points to the IO Libraries
                    if (typeInfo != null && typeInfo != TypeInformation.Empty) {
                        codeBase = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.VisaIo);
                        // Greater than zero for any non-empty path; a null or empty path keeps the
                        // parsed type information and its own code base.
                        if (String.Compare(codeBase, String.Empty) > 0) {
                            Uri codeBaseUri = new Uri(codeBase);
                            m_VisaIoTypeInfo = new TypeInformation(typeInfo.FullName, typeInfo.AssemblyName,
                                                                   typeInfo.AssemblyVersion, typeInfo.AssemblyCulture,
                                                                   typeInfo.AssemblyPublicKeyToken, codeBaseUri.ToString());
                        } else {
                            m_VisaIoTypeInfo = typeInfo;
                        }
                    } else {
                        m_VisaIoTypeInfo = TypeInformation.Empty;
                    }
                }
                return m_VisaIoTypeInfo;
            }
        }
        #endregion
        #region Public Fields
		/// <summary>
		/// Open Timeout in milliseconds.
		/// </summary>
		public int OpenTimeout { get{ return m_OpenTimeout; }}

		/// <summary>
		/// DirectIO Timeout in milliseconds.
		/// </summary>
		public int Timeout { get{ return m_Timeout; }}

		/// <summary>
		/// Indicates if I/O session gets locked at open.
		/// </summary>
		public bool LockedAtOpen { get{ return m_LockedAtOpen; }}


		#endregion
        #region Private Fields

        // The design time session type info for visa io 
		private static TypeInformation m_VisaIoTypeInfo = null;

        #endregion
        #region Private Methods

        /// <summary>
        /// Value equality: the base configuration plus open timeout, timeout and lock flag must all
        /// match. Equals has already made sure s is not null.
        /// </summary>
        bool EqualToValue(VisaIOSessionConfiguration  s)
		{	
			if(base.Equals(s))
			{
				if (s.m_OpenTimeout.Equals(m_OpenTimeout))
				{
					if(s.m_Timeout.Equals(m_Timeout))
					{
						if(s.m_LockedAtOpen.Equals(m_LockedAtOpen))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

        readonly bool m_LockedAtOpen;
        /// <summary>
        /// These initializers only matter for the obsolete constructor; the parameterized one
        /// overwrites all three.
        /// </summary>
        readonly int m_OpenTimeout = 3000;
        readonly int m_Timeout = 3000;

        #endregion
        #region Public override methods

        public override bool Equals(object obj)
		{
			return ((obj is VisaIOSessionConfiguration) && 
				(EqualToValue(obj as VisaIOSessionConfiguration)));
		}

		/// <summary>
		/// Hashes the same fields Equals compares, so equal configurations get equal hash codes.
		/// </summary>
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			result ^= m_OpenTimeout.GetHashCode();
			result ^= m_Timeout.GetHashCode();
			result ^= m_LockedAtOpen.GetHashCode();
			return result;
		}

		#endregion

	}
}
