using System;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// VxipnpSessionConfiguration contains the properties for a instrument IO session.
	/// </summary>
	[Serializable,
    System.ComponentModel.TypeConverter(typeof(VxipnpSessionConfigurationConverter)),
	System.Obsolete("VXI drivers are obsoleted. Please Use IviCom Drivers")]
    public class VxipnpSessionConfiguration : DriverSessionConfiguration
	{
		/// <summary>
		/// Both flags are set only in constructors. The parameterless, resource-name-only and
		/// internal constructors leave them false.
		/// </summary>
		private readonly bool m_IdQueryAtInitialize;
		private readonly bool m_ResetAtInitialize;

		/// <summary>
		/// Initializes a new instance of the <see cref="VxipnpSessionConfiguration"/> class.
		/// </summary>
		[Obsolete("The method is no longer supported.", false)]
		public VxipnpSessionConfiguration() {}

		/// <summary>
		/// Empty strings go to the base for the description and the resource name, and only the
		/// driver type is recorded.
		/// </summary>
		internal VxipnpSessionConfiguration(TypeInformation driverType) : base(string.Empty, string.Empty, driverType) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="VxipnpSessionConfiguration"/> class.
        /// </summary>
        /// <param name="visaResourceName">VISA resource name</param>
        public VxipnpSessionConfiguration(string visaResourceName) : base(visaResourceName) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="VxipnpSessionConfiguration"/> class.
		/// </summary>
		/// <param name="visaResourceName">VISA Resource Name</param>
		/// <param name="idQueryAtInitialize">Perform IdQuery on initialization</param>
		/// <param name="resetAtInitialize">Perform Reset on initialization</param>
        public VxipnpSessionConfiguration(string visaResourceName, bool idQueryAtInitialize, bool resetAtInitialize) : base(visaResourceName) 
		{	
			m_IdQueryAtInitialize = idQueryAtInitialize;
			m_ResetAtInitialize = resetAtInitialize;			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VxipnpSessionConfiguration"/> class.
		/// </summary>
		/// <param name="description">Session description</param>
		/// <param name="visaResourceName">VISA Resource Name</param>
		/// <param name="idQueryAtInitialize">Perform IdQuery on initialization</param>
		/// <param name="resetAtInitialize">Perform Reset on initialization</param>
		/// <param name="driverType">Driver type</param>
		public VxipnpSessionConfiguration(string description, string visaResourceName, 
			bool idQueryAtInitialize, bool resetAtInitialize, TypeInformation driverType) : 
			base(description, visaResourceName, driverType)
		{
			m_IdQueryAtInitialize = idQueryAtInitialize;
			m_ResetAtInitialize = resetAtInitialize;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="VxipnpSessionConfiguration"/> class.
        /// </summary> 
        /// <param name="description">Session description</param>
        /// <param name="visaResourceName">VISA Resource Name</param>
        /// <param name="idQueryAtInitialize">Perform IdQuery on initialization</param>
        /// <param name="resetAtInitialize">Perform Reset on initialization</param>
        /// <param name="driverType">Driver type</param>
        public VxipnpSessionConfiguration(string description, string visaResourceName,
            bool idQueryAtInitialize, bool resetAtInitialize, Type driverType) :
            base(description, visaResourceName, new TypeInformation(driverType))
        {
            m_IdQueryAtInitialize = idQueryAtInitialize;
            m_ResetAtInitialize = resetAtInitialize;
        }
		/// <summary>
		/// Gets the id query at initialize flag.
		/// </summary>
		/// <value><c>true</c> if id query at initialize; otherwise, <c>false</c>.</value>
		public bool IdQueryAtInitialize
		{
			get {return m_IdQueryAtInitialize;}
		}

		/// <summary>
		/// Gets the reset at initialize flag.
		/// </summary>
		/// <value><c>true</c> if reset at initialize; otherwise, <c>false</c>.</value>
		public bool ResetAtInitialize
		{
			get {return m_ResetAtInitialize;}
		}

		/// <summary>
		/// Two configurations are equal only when the base comparison holds and both initialize
		/// flags match.
		/// </summary>
		private bool EqualToValue(VxipnpSessionConfiguration s)
		{
			bool equal =  (base.Equals(s) &&
				s.m_IdQueryAtInitialize.Equals(m_IdQueryAtInitialize));
			equal = equal && s.m_ResetAtInitialize.Equals(m_ResetAtInitialize);

			return equal;
		}

		public override bool Equals(object obj)
		{
			// The type test runs first, so the cast handed to EqualToValue is never null. An
			// instance of a derived type also passes this test.
			return obj is VxipnpSessionConfiguration && EqualToValue(obj as VxipnpSessionConfiguration);
		}

		public override int GetHashCode()
		{
			int code = base.GetHashCode();

			// Boolean hash codes are 1 for true and 0 for false, so both flags true cancel out:
			// base 6 gives 6 ^ 1 ^ 1 = 6. Equal objects still get equal codes, which is all Equals
			// requires.
			code = code ^ m_IdQueryAtInitialize.GetHashCode();
			code = code ^ m_ResetAtInitialize.GetHashCode();

			return code;
		}	

	}
}
