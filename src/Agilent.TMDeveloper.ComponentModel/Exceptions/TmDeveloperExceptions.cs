using System;
using System.Runtime.Serialization;
using Agilent.TMFramework.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Exceptions
{
	/// <summary>
	/// Raised when an asset descriptor does not fit the equipment configuration.
	/// </summary>
	[Serializable]
	public class AssetException : ServiceException
	{
		protected AssetException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public AssetException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when an asset descriptor cannot be acquired.
	/// </summary>
	[Serializable]
	public class AssetResourceAcquisitionException : ServiceException
	{
		protected AssetResourceAcquisitionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public AssetResourceAcquisitionException(string msg) : base(msg)
		{
		}

		public AssetResourceAcquisitionException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when configuration data cannot be accessed.
	/// </summary>
	[Serializable]
	public class ConfigurationDataAccessException : ServiceException
	{
		protected ConfigurationDataAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ConfigurationDataAccessException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when the configuration data store fails.
	/// </summary>
	[Serializable]
	public class ConfigurationDataException : ServiceException
	{
		protected ConfigurationDataException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ConfigurationDataException(string msg) : base(msg)
		{
		}

		public ConfigurationDataException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when the configuration data file cannot be read or written.
	/// </summary>
	[Serializable]
	public class ConfigurationDataSerializationException : ServiceException
	{
		protected ConfigurationDataSerializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ConfigurationDataSerializationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a connection cannot be acquired.
	/// </summary>
	[Serializable]
	public class ConnectionResourceAcquisitionException : ServiceException
	{
		protected ConnectionResourceAcquisitionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ConnectionResourceAcquisitionException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when no data component matches a request.
	/// </summary>
	[Serializable]
	public class DataComponentNotFoundException : ServiceException
	{
		protected DataComponentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		private readonly object m_request;

		public DataComponentNotFoundException(string msg, object request) : base(msg)
		{
			m_request = request;
		}

		/// <summary>
		/// The request that found no data.
		/// </summary>
		public object Request
		{
			get { return m_request; }
		}
	}

	/// <summary>
	/// Raised when a data component cannot be read or written.
	/// </summary>
	[Serializable]
	public class DataComponentSerializationException : ServiceException
	{
		protected DataComponentSerializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DataComponentSerializationException(string msg) : base(msg)
		{
		}

		public DataComponentSerializationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a name is already in use.
	/// </summary>
	[Serializable]
	public class DuplicateException : ServiceException
	{
		protected DuplicateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DuplicateException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when an expression cannot be compiled.
	/// </summary>
	[Serializable]
	public class ExpressionCompilationException : ServiceException
	{
		protected ExpressionCompilationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ExpressionCompilationException(string msg) : base(msg)
		{
		}

		public ExpressionCompilationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a results field path cannot be accessed.
	/// </summary>
	[Serializable]
	public class FieldPathException : ServiceException
	{
		protected FieldPathException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public FieldPathException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when an object is not of the type an operation needs.
	/// </summary>
	[Serializable]
	public class IncompatibleTypeException : ArgumentException
	{
		protected IncompatibleTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public IncompatibleTypeException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when an instrument driver cannot be created.
	/// </summary>
	[Serializable]
	public class InstrumentDriverInstantiationException : ServiceException
	{
		protected InstrumentDriverInstantiationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentDriverInstantiationException(string msg) : base(msg)
		{
		}

		public InstrumentDriverInstantiationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when no driver technology adapter supports a driver type.
	/// </summary>
	[Serializable]
	public class InstrumentDriverTechnologyAdapterException : ServiceException
	{
		protected InstrumentDriverTechnologyAdapterException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentDriverTechnologyAdapterException()
		{
		}

		public InstrumentDriverTechnologyAdapterException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when an instrument driver type is not supported.
	/// </summary>
	[Serializable]
	public class InstrumentDriverTypeException : ServiceException
	{
		protected InstrumentDriverTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentDriverTypeException(string msg) : base(msg)
		{
		}

		public InstrumentDriverTypeException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when an IVI-COM instrument driver fails.
	/// </summary>
	[Serializable]
	public class InstrumentIviComDriverException : ServiceException
	{
		protected InstrumentIviComDriverException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentIviComDriverException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when an instrument driver cannot be acquired.
	/// </summary>
	[Serializable]
	public class InstrumentResourceAcquisitionException : ServiceException
	{
		protected InstrumentResourceAcquisitionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentResourceAcquisitionException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when an instrument session cannot be opened.
	/// </summary>
	[Serializable]
	public class InstrumentSessionOpenException : ServiceException
	{
		protected InstrumentSessionOpenException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentSessionOpenException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when an instrument does not answer in time.
	/// </summary>
	[Serializable]
	public class InstrumentTimeoutException : ServiceException
	{
		protected InstrumentTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public InstrumentTimeoutException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a log file cannot be read or written.
	/// </summary>
	[Serializable]
	public class LoggingSerializationException : ServiceException
	{
		protected LoggingSerializationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public LoggingSerializationException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	/// <summary>
	/// Raised when a registry entry is missing.
	/// </summary>
	[Serializable]
	public class MissingRegistryEntryException : ServiceException
	{
		protected MissingRegistryEntryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public MissingRegistryEntryException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when a driver session is not found.
	/// </summary>
	[Serializable]
	public class SessionConfigurationNotFoundException : ServiceException
	{
		protected SessionConfigurationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public SessionConfigurationNotFoundException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Raised when the driver type named by a session configuration cannot be loaded.
	/// </summary>
	[Serializable]
	public class SessionConfigurationSpecifiedDriverTypeException : ServiceException
	{
		protected SessionConfigurationSpecifiedDriverTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public SessionConfigurationSpecifiedDriverTypeException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
