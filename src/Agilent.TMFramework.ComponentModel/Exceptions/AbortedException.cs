using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel.Exceptions
{
	/// <summary>
	/// Raised when the operator aborts a test run.
	/// </summary>
	[Serializable]
	public class AbortedException : ServiceException
	{
		protected AbortedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public AbortedException(string msg) : base(msg)
		{
		}
	}
}
