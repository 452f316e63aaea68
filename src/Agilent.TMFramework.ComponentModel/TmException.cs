using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Base class of the exceptions raised by the test and measurement framework.
	/// </summary>
	[Serializable]
	public class TmException : Exception
	{
		protected TmException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public TmException()
		{
		}

		public TmException(string msg) : base(msg)
		{
		}

		public TmException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
