/*
 * Holds the IVI-COM settings for one session: the ID-query flag, the reset flag and the option
 * string, added to the base driver session configuration. All values are fixed at construction, so
 * changing a setting means building a new instance; IviComSessionConfigurationConverter does this
 * for the property grid. Two configurations are equal only when the base comparison passes and all
 * three settings match, and the hash combines the same parts.
 */
using System;
using System.ComponentModel;

using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	[global::System.ComponentModel.TypeConverter(typeof(IviComSessionConfigurationConverter))]
	public class IviComSessionConfiguration : DriverSessionConfiguration
	{
		private readonly Boolean m_IdQueryAtInitialize;

		private readonly Boolean m_ResetAtInitialize;

		/// <summary>
		/// A constructor may store null here. The Options property maps null to an empty string, so
		/// equality and hashing never see null.
		/// </summary>
		private readonly string m_Options = string.Empty;

		#region Constructors

		/// <summary>
		/// Sets none of the three settings, so both flags stay false and the option string stays
		/// empty.
		/// </summary>
		[Obsolete("The method is no longer supported.", false)]
		public IviComSessionConfiguration()
		{
		}

		/// <summary>
		/// Starts with an empty description, an empty VISA address, both flags false and an empty
		/// option string.
		/// </summary>
		internal IviComSessionConfiguration(TypeInformation driverType)
			:
			base(string.Empty, string.Empty, driverType)
		{
		}

		public IviComSessionConfiguration(string visaResourceName, bool idQueryAtInitialize,
			bool resetAtInitialize, String options, TypeInformation driverType)
			:
			base(string.Empty, visaResourceName, driverType)
		{
			this.m_IdQueryAtInitialize = idQueryAtInitialize;
			this.m_ResetAtInitialize = resetAtInitialize;
			this.m_Options = options;
		}

		public IviComSessionConfiguration(string visaResourceName, bool idQueryAtInitialize,
			bool resetAtInitialize, String options, Type driverType)
			:
			base(string.Empty, visaResourceName, new TypeInformation(driverType))
		{
			this.m_IdQueryAtInitialize = idQueryAtInitialize;
			this.m_ResetAtInitialize = resetAtInitialize;
			this.m_Options = options;
		}


		public IviComSessionConfiguration(string description, string visaResourceName, bool idQueryAtInitialize,
			bool resetAtInitialize, String options, TypeInformation driverType)
			:
			base(description, visaResourceName, driverType)
		{
			this.m_IdQueryAtInitialize = idQueryAtInitialize;
			this.m_ResetAtInitialize = resetAtInitialize;
			this.m_Options = options;
		}

		/// <summary>
		/// This constructor has no options argument, so Options stays an empty string.
		/// </summary>
		public IviComSessionConfiguration(string description, string visaResourceName, bool idQueryAtInitialize,
			bool resetAtInitialize, TypeInformation driverType)
			:
			base(description, visaResourceName, driverType)
		{
			this.m_IdQueryAtInitialize = idQueryAtInitialize;
			this.m_ResetAtInitialize = resetAtInitialize;
		}

		public IviComSessionConfiguration(string description, string visaResourceName, bool idQueryAtInitialize,
			bool resetAtInitialize, Type driverType)
			:
			base(description, visaResourceName, new TypeInformation(driverType))
		{
			this.m_IdQueryAtInitialize = idQueryAtInitialize;
			this.m_ResetAtInitialize = resetAtInitialize;
		}
		#endregion

		#region Public Properties
		public Boolean IdQueryAtInitialize
		{
			get
			{
				return m_IdQueryAtInitialize;
			}
		}

		public Boolean ResetAtInitialize
		{
			get
			{
				return m_ResetAtInitialize;
			}
		}
			
		[Description("IVI COM attributes for the session: the format is, \"Name=Value\", where allowable Name/Value pairs are defined by the IIviDriver.Initialize method.")]
		public string Options
		{
			get
			{
				if (m_Options == null)
					return string.Empty;
				return m_Options;
			}
		}

		#endregion
		/// <summary>
		/// The base comparison runs first, and the value checks run only if it passes. For example,
		/// configurations that match in the base and in both flags but have options "A=1" and ""
		/// are not equal.
		/// </summary>
		private bool EqualToValue(IviComSessionConfiguration s)
		{
			bool val = base.Equals(s);
            val = val ? s.m_IdQueryAtInitialize.Equals(this.m_IdQueryAtInitialize) : false;
            val = val && s.m_ResetAtInitialize.Equals(this.m_ResetAtInitialize);
			val = val && s.Options.Equals(this.Options);
			return val;
		}
								
		public override bool Equals(object obj)
		{
			return obj is IviComSessionConfiguration && this.EqualToValue(obj as IviComSessionConfiguration);
		}
    
		/// <summary>
		/// XORs the base hash with the three values, which are the same parts Equals compares.
		/// Since bool hashes are 1 and 0, two true flags give 1^1=0, the same result as two false
		/// flags.
		/// </summary>
		public override int GetHashCode()
		{
			int val = base.GetHashCode();
			val ^= m_IdQueryAtInitialize.GetHashCode();
			val ^= m_ResetAtInitialize.GetHashCode();
			val ^= Options.GetHashCode();
			return val;
		}

	}
}
