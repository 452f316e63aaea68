namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using Agilent.TMFramework;
	using Agilent.TMDeveloper.ComponentModel.Utility;
	using Agilent.TMDeveloper.ComponentModel.Services.Utility;
	using Agilent.TMFramework.ComponentModel.Services.Driver;

	#endregion

    /// <summary>
    /// Contains configuration for DirectIO instruments used within a solution.  See <see cref="DirectIOInstrumentDriver"/> to get more information about DirectIO instruments.
    /// </summary>
    /// <seealso cref="DirectIOInstrumentDriver"/>
	[TypeConverter(typeof(DirectIOSessionConfigurationConverter))]
	public class DirectIOSessionConfiguration : DriverSessionConfiguration
	{
		#region "Private Member Variables"
		readonly private bool m_LockedAtOpen;
		/// <summary>
		/// The 3000 ms values apply only to the parameterless constructor; the other constructor
		/// overwrites both.
		/// </summary>
		readonly private int m_OpenTimeout = 3000;
		readonly private int m_Timeout = 3000;
		/// <summary>
		/// Built once on first use and kept in a static field. TypeInformation.Empty is stored as a
		/// result too, so a failed parse is not retried.
		/// </summary>
		static private TypeInformation m_DirectIoTypeInfo = null;

		#endregion

		#region "Constructors"
		// As the user interface is currently structured, the constructor must
		// be public.

		/// <summary>
		/// Initializes a new instance of DirectIOSessionConfiguration type.
		/// </summary>
		[Obsolete("The method is no longer supported.")]
		public DirectIOSessionConfiguration() : base(String.Empty, String.Empty, DirectIoTypeInfo)
		{
		}
		/// <summary>
		/// Initializes a new instance of DirectIOSessionConfiguration type. 
		/// </summary>
		public DirectIOSessionConfiguration(string description, string visaResourceName, bool lockedAtOpen, int openTimeout, int timeout)
			: base(description, visaResourceName, DirectIoTypeInfo)
		{
			// Timeouts are stored as given, with no range check.
			m_LockedAtOpen = lockedAtOpen;
			m_Timeout = timeout;
			m_OpenTimeout = openTimeout;
		}
		#endregion

		#region "Public Methods"
		/// <summary>
		/// Determines the timeout to use while attempting to open an instrument (in milliseconds).
		/// </summary>
		public int OpenTimeout 
		{ 
			get
			{ 
				return m_OpenTimeout;		
			}
		}

		/// <summary>
		/// Determines operation timeout to use when performing IO to the instrument (in milliseconds).
		/// </summary>
		public int Timeout
		{
			get
			{
				return m_Timeout;
			}
		}

		/// <summary>
		/// Determines whether the instrument should be locked when this session configuration is used to open
		/// an instrument session.  If this value is false, the VISA name is just opened.  If it is true,
		/// the session is locked but the exclusive lock is not.  Set this to true to prevent sharing an instrument
		/// session.
		/// </summary>
		public bool LockedAtOpen { get { return m_LockedAtOpen; } }
		#endregion

		#region "Static Properties"

		/// <summary>
		/// Gets the Assembly Qualified Name of the DirectIO type.
		/// </summary>
		public static string DirectIoAqn
		{
			get
			{ 
				return "Agilent.TMFramework.InstrumentIO.DirectIO, Agilent.TMFramework.InstrumentIO, Version=2.1.8910.0, Culture=neutral, PublicKeyToken=7a01cdb2a9131f73";
			}
		}

		/// <summary>
		/// Retrieves a <see cref="TypeInformation"/> object corresponding to the <see cref="DirectIoAqn">DirectIo Assembly
		/// Qualified Name (AQN).</see>
		/// </summary>
		public static TypeInformation DirectIoTypeInfo
		{
			get
			{
				// if we have not got a good TypeInformation object, then see if we can construct one

				if (m_DirectIoTypeInfo == null)
				{
					// test the AQN
					TypeInformation ti = TypeInformation.ParseType(DirectIoAqn);

					string fp = string.Empty;

					// Parsing the fixed AQN yields a type with no file location; the tool path,
					// when known, supplies one.
					if (ti != null && ti != TypeInformation.Empty)
					{
						// we know it's not fully populated because it doesn't have a fully qualified path

						fp = CommonDirectories.GetAgilentToolPath(CommonDirectories.AgilentTool.DirectIo);

						// string.Compare ranks null below the empty string, so this is true only
						// for a non-empty path. Null and "" fall back to the bare parsed type.
						if (string.Compare(fp, string.Empty) > 0)
						{
							// For an absolute local path, ToString gives a file: URI, which is
							// stored as the assembly location.
							Uri uri = new Uri(fp);
							// we know it's good because it came from our Directory manager
							m_DirectIoTypeInfo = new TypeInformation(ti.FullName, ti.AssemblyName, ti.AssemblyVersion,
								ti.AssemblyCulture, ti.AssemblyPublicKeyToken, uri.ToString());
						}
						else
						{
							// the AQN is good, but we can't find the file path ... just let configuration manger try
							// to find it
							m_DirectIoTypeInfo = ti;
						}
					}
					else
					{
						// if we had a problem with the AQN, there's nothing we can do to resolve it
						m_DirectIoTypeInfo = TypeInformation.Empty;
					}
				}
				return m_DirectIoTypeInfo;
			}
		}
		#endregion

		#region "Private Methods"
		/// <summary>
		/// Checks to see if the two values are equal.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private bool EqualToValue(DirectIOSessionConfiguration s)
		{
			// The base comparison must pass first; only then are the timeouts and lock flag
			// compared.
			if (base.Equals(s))
			{
				if (s.m_OpenTimeout.Equals(this.m_OpenTimeout))
					if (s.m_Timeout.Equals(this.m_Timeout))
						if (s.m_LockedAtOpen.Equals(this.m_LockedAtOpen))
							return true;
			}
			return false;
		}
		#endregion

		#region "Overrides from base class"
		/// <summary>
		/// Checks to see if the object is equal to this.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// A null or differently typed obj is never equal.
			if (obj is DirectIOSessionConfiguration)
				return EqualToValue(obj as DirectIOSessionConfiguration);
			else
				return false;
		}
		/// <summary>
		/// Retrieves the hash code for this object.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Int32 hashes are the value itself, so equal timeouts cancel out: 3000 ^ 3000 = 0,
			// and swapping OpenTimeout with Timeout gives the same hash. Every field Equals
			// compares also feeds the hash, so equal objects hash alike.
			int hcode = base.GetHashCode();

			hcode ^= this.m_OpenTimeout.GetHashCode();
			hcode ^= this.m_Timeout.GetHashCode();
			hcode ^= this.m_LockedAtOpen.GetHashCode();

			return hcode;
		}
		#endregion
	}
}
