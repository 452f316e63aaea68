using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel.Exceptions
{
	/// <summary>
	/// Raised when a framework service fails; base of the service exceptions.
	/// </summary>
	[Serializable]
	public class ServiceException : TmException
	{
		protected ServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ServiceException()
		{
		}

		public ServiceException(string msg) : base(msg)
		{
		}

		public ServiceException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
