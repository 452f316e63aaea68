using System;
using System.Runtime.Serialization;
using Agilent.TMFramework.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Exceptions
{
	/// <summary>
	/// Raised when a service is used before it has been initialized.
	/// </summary>
	[Serializable]
	public class UninitializedServiceException : ServiceException
	{
		/// <summary>
		/// The runtime calls this constructor when it rebuilds the exception from a serialization
		/// stream, so [Serializable] exception types need it.
		/// </summary>
		protected UninitializedServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public UninitializedServiceException()
		{
		}

		public UninitializedServiceException(string msg) : base(msg)
		{
		}

		public UninitializedServiceException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a service is in an error state.
	/// </summary>
	[Serializable]
	public class ServiceErrorStateException : ServiceException
	{
		protected ServiceErrorStateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ServiceErrorStateException()
		{
		}

		public ServiceErrorStateException(string msg) : base(msg)
		{
		}

		public ServiceErrorStateException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a name is not recognized.
	/// </summary>
	[Serializable]
	public class UnrecognizedNameException : ServiceException
	{
		protected UnrecognizedNameException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public UnrecognizedNameException()
		{
		}

		public UnrecognizedNameException(string msg) : base(msg)
		{
		}

		public UnrecognizedNameException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when deserialization fails.
	/// </summary>
	[Serializable]
	public class DeserializationException : ServiceException
	{
		protected DeserializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DeserializationException()
		{
		}

		public DeserializationException(string msg) : base(msg)
		{
		}

		public DeserializationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when deserialization of a file fails; carries the file name and line.
	/// </summary>
	[Serializable]
	public class FileDeserializationException : DeserializationException
	{
		/// <summary>
		/// Zero unless the four-argument constructor supplied a line number.
		/// </summary>
		private readonly int m_Line;
		/// <summary>
		/// Starts empty so that constructors taking no file name expose an empty Filename, never
		/// null. The four-argument constructor stores whatever it is given, null included.
		/// </summary>
		private readonly string m_Filename = string.Empty;

		protected FileDeserializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public FileDeserializationException()
		{
		}

		public FileDeserializationException(string msg) : base(msg)
		{
		}

		public FileDeserializationException(string msg, Exception inner) : base(msg, inner)
		{
		}

		/// <summary>
		/// This is the only constructor that sets Filename and Line. All others leave them empty
		/// and zero.
		/// </summary>
		public FileDeserializationException(string filename, int line, string msg, Exception inner) : base(msg, inner)
		{
			m_Filename = filename;
			m_Line = line;
		}

		/// <summary>
		/// Name of the file that failed to deserialize.
		/// </summary>
		public string Filename
		{
			// Empty when the exception was built without a file name.
			get { return m_Filename; }
		}

		/// <summary>
		/// Line in the file where deserialization failed.
		/// </summary>
		public int Line
		{
			get { return m_Line; }
		}
	}

	/// <summary>
	/// Raised when serialization fails.
	/// </summary>
	[Serializable]
	public class SerializationException : ServiceException
	{
		/// <summary>
		/// Inside this namespace, the name SerializationException means this class rather than
		/// System.Runtime.Serialization.SerializationException, even with the using directive
		/// above. Write the system type's full name where that one is meant.
		/// </summary>
		protected SerializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public SerializationException()
		{
		}

		public SerializationException(string msg) : base(msg)
		{
		}

		public SerializationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a configuration cannot be added to the station.
	/// </summary>
	[Serializable]
	public class StationConfigurationAddException : ServiceException
	{
		/// <summary>
		/// Like the other types here, it derives from ServiceException, so a handler for
		/// ServiceException also catches it.
		/// </summary>
		protected StationConfigurationAddException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public StationConfigurationAddException()
		{
		}

		public StationConfigurationAddException(string msg) : base(msg)
		{
		}

		public StationConfigurationAddException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a session configuration cannot be set.
	/// </summary>
	[Serializable]
	public class SessionConfigurationSetException : ServiceException
	{
		protected SessionConfigurationSetException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public SessionConfigurationSetException()
		{
		}

		public SessionConfigurationSetException(string msg) : base(msg)
		{
		}

		public SessionConfigurationSetException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
